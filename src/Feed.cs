/*
 * Loads and renders a native feed ad for one placement and reports its events as JSON strings to
 * TopOnAdManager.callBack. setPlacementId must run first, since every SDK call uses the stored ID.
 * loadNative registers the listener once and marks a load in progress, and the listener clears
 * that mark on success or failure. showNative builds a fixed layout, renders it and keeps the
 * view, so cleanView can release the same one; the close-button handler calls it. Readiness is
 * asked of the SDK directly, while loading state is tracked here with a timeout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AnyThinkAds.Api;
using AnyThinkAds.ThirdParty.MiniJSON;

/// <summary>
/// 信息流
/// </summary>
public class Feed
{
    /**
    ** 是否正在加载
    */
    static bool isLoading = false;//true正在加载
    /// <summary>
    /// Start of the current load; isAdLoading compares it with TopOnAdManager.timeOut.
    /// </summary>
    static int loadStartTime = 0;//开始加载的时间

    static string mPlacementId_native_all = "";

    /// <summary>
    /// Written as the type field of every JSON message the listener sends.
    /// </summary>
    static int type = 1;
    /// <summary>
    /// Last view built by showNative; null until the first show and replaced on each later show, so
    /// cleanView reaches only the most recent one.
    /// </summary>
    static ATNativeAdView anyThinkNativeAdView = null;
    private static ATNativeCallbackListener callbackListener;

    public static void setPlacementId(string placementId)
    {
        mPlacementId_native_all = placementId;
    }

    /**
    **
    ** 必须按顺序调用loadNative => 是否isReady/isLoading => showNative
    **
    **      预加载广告，可能播放失败，间隔15s,尽量放在倒计时提醒或者初始化加载
    */
    public static void loadNative(int width = 960, int height = 600)
    {
        //记录开始加载时间
        loadStartTime = UtilTools.GetServerTime();
        // Set before the request so isAdLoading reports true right away; the listener's load
        // handlers clear it.
        isLoading = true;

        Debug.Log("Developer load native, placementId = " + mPlacementId_native_all);

        if (callbackListener == null)
        {
            callbackListener = new ATNativeCallbackListener();
            ATNativeAd.Instance.setListener(callbackListener);
        }
        Dictionary<string, object> dic = new Dictionary<string, object>();
        ATSize size = new ATSize(width, height, false);
        // The size sent to the SDK comes from the two-argument constructor; with the defaults it
        // asks for 960 by 600.
        size = new ATSize(width, height);
        dic.Add(ATNativeAdLoadingExtra.kATNativeAdLoadingExtraNativeAdSizeStruct, size);
        // Asynchronous: the outcome arrives in onAdLoaded or onAdLoadFail.
        ATNativeAd.Instance.loadNativeAd(mPlacementId_native_all, dic);
    }

    /**
     * 颜色转为RGBA整数
     */
    public int ColorToInt(Color c)
    {
        // Packs the channels as RRGGBBAA, each expected in 0..1 so it rounds into 0..255. Example:
        // opaque red (1,0,0,1) gives 255<<24 | 255 = 0xFF0000FF, which as a signed int is
        // -16776961 because the red byte lands in the sign bit.
        int r = Mathf.RoundToInt(c.r * 255f);
        int g = Mathf.RoundToInt(c.g * 255f);
        int b = Mathf.RoundToInt(c.b * 255f);
        int a = Mathf.RoundToInt(c.a * 255f);
        return (r << 24) | (g << 16) | (b << 8) | a;
    }

    /**
    ** 展示信息流广告
    ** rootbasex,rootbasey 根布局左上角的偏移
    ** totalWidth,totalHeight 根布局的宽高
    */
    public static void showNative(int rootbasex = 30, int rootbasey = 90, int totalWidth = 640, int totalHeight = 350, int offset = 75)
    {
        Debug.Log("Developer show native....");
        ATNativeConfig config = new ATNativeConfig();
        //girder variable
        int xDp = rootbasex;
        // Only the root item uses the caller's position and size; every child below gets fixed
        // values that do not scale with totalWidth or totalHeight.
        int yDp = rootbasey;
        int widthDp = totalWidth;
        int heightDp = totalHeight;
        // Passed as the last argument of the root and most children; the description and title
        // pass 10 and 12 instead.
        int isVertical = 17;//水平垂直

        String backgroundParent = "#ffffff";
        String backgroundParentBlack = "#000000";

        //整个外层根布局
        config.parentProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, backgroundParentBlack, isVertical);

        //adlogo:AD显示
        xDp = 0;
        // Child layout as given: logo at the top-left corner (90x60); icon at y=100 and title
        // under it at y=300 in the 180-wide left column; main image (700x290) and description
        // (700x140) in the column starting at x=180; CTA button 900 wide at y=450.
        yDp = 0;
        widthDp = 90;
        heightDp = 60;
        config.adLogoProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, backgroundParentBlack, 17);

        //icon
        xDp = 0;
        yDp = 100;
        widthDp = 180;
        heightDp = 150;
        config.appIconProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, backgroundParentBlack, isVertical);

        //ctaButton按钮
        xDp = 0;
        yDp = 450;
        widthDp = 900;
        heightDp = 150;
        config.ctaButtonProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, "#ff21bcab", "#ffffff", isVertical);

        //描述部展示描述的文字
        xDp = 180;
        yDp = 300;
        widthDp = 700;
        heightDp = 140;
        config.descProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, "#777777", 10);

        //大图部分
        xDp = 180;
        yDp = 20;
        widthDp = 700;
        heightDp = 290;
        config.mainImageProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, backgroundParentBlack, isVertical);

        //标题
        xDp = 0;
        yDp = 300;
        widthDp = 180;
        heightDp = 150;
        config.titleProperty = new ATNativeItemProperty(xDp, yDp, widthDp, heightDp, backgroundParent, backgroundParentBlack, 12);

        // The view is kept in the static field so cleanView can pass the same object back to the
        // SDK.
        anyThinkNativeAdView = new ATNativeAdView(config);
        Debug.Log("Developer renderAdToScene--->");
        ATNativeAd.Instance.renderAdToScene(mPlacementId_native_all, anyThinkNativeAdView);
    }

    /**
     * 清理资源
     */
    public static void cleanView()
    {
        Debug.Log("Developer cleanView native....");
        // Uses the stored placement and the last rendered view; the listener also calls this when
        // the close button is clicked.
        ATNativeAd.Instance.cleanAdView(mPlacementId_native_all, anyThinkNativeAdView);
    }

    /**
     * 广告是否准备就绪
     */
    public static bool isAdReady()
    {
        // Unlike isAdLoading, this queries the SDK on each call instead of tracking state in this
        // class.
        bool isReady = ATNativeAd.Instance.hasAdReady(mPlacementId_native_all);
        Debug.Log("Developer isAdReady native....:" + isReady);
        return isReady;
    }

    /**
    ** 广告正在加载
    */
    public static bool isAdLoading()
    {
        // A load older than TopOnAdManager.timeOut is abandoned on this call. Example: start 200,
        // timeOut 15, now 215 gives 15 >= 15, so the flag clears and false is returned.
        if (isLoading)
        {
            //判断超时时间，强制刷新
            if (UtilTools.GetServerTime() - loadStartTime >= TopOnAdManager.timeOut)
            {
                isLoading = false;
            }
        }
        return isLoading;
    }

    /// <summary>
    /// Registered once by loadNative; it clears the outer static isLoading on load results and
    /// forwards events as JSON.
    /// </summary>
    class ATNativeCallbackListener : ATNativeAdListener
    {
        public void onAdLoaded(string placementId)
        {
            isLoading = false;//加载成功
            JSONObject json = new JSONObject();
            json.AddField("func", "onLoaded");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            TopOnAdManager.callBack(json.ToString());
        }

        public void onAdLoadFail(string placementId, string code, string message)
        {
            isLoading = false;//停止加载
            JSONObject json = new JSONObject();
            json.AddField("func", "onLoadError");//回调方法名
            json.AddField("type", type);
            json.AddField("code", code);
            // Unlike the load-failure messages of Banner, FullVideo and Interstitial, paramStr
            // here holds the placement ID and the text goes in a separate message field.
            json.AddField("paramStr", placementId);
            json.AddField("message", message);
            TopOnAdManager.callBack(json.ToString());
        }

        public void onAdImpressed(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onShow");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onAdClicked(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onAdClicked");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        /// <summary>
        /// Video start, end and progress events are accepted, but nothing is sent for them.
        /// </summary>
        public void onAdVideoStart(string placementId) { }

        public void onAdVideoEnd(string placementId) { }

        public void onAdVideoProgress(string placementId, int progress) { }

        public void onAdCloseButtonClicked(string placementId, AnyThinkAds.Api.ATCallbackInfo callbackInfo)
        {
            // Closing removes the rendered view; no close message is sent to TopOnAdManager.
            Feed.cleanView();
        }
    }
}
