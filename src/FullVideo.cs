/*
 * Loads and shows a full-screen ad for one placement through the SDK's interstitial API, with
 * UseRewardedVideoAsInterstitial set to 1, and reports events as JSON strings to
 * TopOnAdManager.callBack. initInterAd stores the placement ID and an optional scenario.
 * loadInterstitialAd registers the listener once, marks the load in progress and requests the ad.
 * Every listener handler first drops events whose placement ID differs from the stored one,
 * because Interstitial registers on the same ATInterstitialAd.Instance; load success or failure
 * then clears the loading mark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AnyThinkAds.Api;
using AnyThinkAds.ThirdParty.MiniJSON;
/**
 * 全屏视频
 */
public class FullVideo
{
    /// <summary>
    /// Every listener handler compares incoming IDs with this; while it is still empty, only events
    /// carrying an empty ID pass.
    /// </summary>
    static string mPlacementId_fullvideo_all = "";
    /// <summary>
    /// Optional scenario; when null or empty, show runs without extras.
    /// </summary>
    static string showingScenario = "";

    /// <summary>
    /// Written as the type field of every JSON message the listener sends.
    /// </summary>
    static int type = 5;
    /**
    ** 是否正在加载
    */
    static bool isLoading = false;//true正在加载
    static int loadStartTime = 0;//开始加载的时间
    /// <summary>
    /// Created on the first load only, so this class registers its listener once.
    /// </summary>
    static FullVideoCallback callback;

    /**
     * 初始化广告
     */
    public static void initInterAd(string codeId, string show)
    {
        mPlacementId_fullvideo_all = codeId;
        showingScenario = show;
    }

    /**
     * 加载广告，可能播放失败，间隔15s,尽量放在倒计时提醒或者初始化加载
     */
    public static void loadInterstitialAd()
    {
        //记录开始加载时间
        loadStartTime = UtilTools.GetServerTime();
        isLoading = true;
        if (callback == null)
        {
            callback = new FullVideoCallback();
            ATInterstitialAd.Instance.setListener(callback);
        }
        Dictionary<string, string> serverExtrasDic = new Dictionary<string, string>();
        // The value 1 separates this load from Interstitial's, which sends 0 for the same key.
        serverExtrasDic.Add("UseRewardedVideoAsInterstitial", "1");
        ATInterstitialAd.Instance.loadInterstitialAd(mPlacementId_fullvideo_all, serverExtrasDic);
    }

    /**
     * 广告是否准备就绪
     */
    public static bool isReady()
    {
        // Asked of the SDK on each call; the isLoading flag plays no part.
        return ATInterstitialAd.Instance.hasInterstitialAdReady(mPlacementId_fullvideo_all);
    }

    /**
    * 广告正在加载
    */
    public static bool isAdLoading()
    {
        // Polling can end a load: with start 50, timeOut 30 and now 80, the difference 30 meets
        // the limit, so the flag clears and false is returned; at now 79 it stays true.
        if (isLoading)
        {
            //判断超时时间，强制刷新
            if ((UtilTools.GetServerTime() - loadStartTime) >= TopOnAdManager.timeOut)
            {
                isLoading = false;
            }
        }
        return isLoading;
    }

    /**
     * 获取广告状态
     */
    public static string getAdStatus()
    {
        // The returned string is also attached as info in the onLoaded message.
        return ATInterstitialAd.Instance.checkAdStatus(mPlacementId_fullvideo_all);
    }

    /**
     * 展示广告
     */
    public static void showInterstitialAd()
    {
        Dictionary<string, string> extraDic = new Dictionary<string, string>();
        extraDic.Add("Scenario", showingScenario);
        // extraDic is built in every case but is passed only when a scenario is set; an empty
        // scenario calls the single-argument overload.
        if (string.IsNullOrEmpty(showingScenario))
        {
            ATInterstitialAd.Instance.showInterstitialAd(mPlacementId_fullvideo_all);
        }
        else
        {
            ATInterstitialAd.Instance.showInterstitialAd(mPlacementId_fullvideo_all, extraDic);
        }
    }


    #region 回调

    /// <summary>
    /// Shares the ATInterstitialAd singleton with Interstitial's listener; the ID check in each
    /// handler keeps other placements' events out of this class.
    /// </summary>
    class FullVideoCallback : ATInterstitialAdListener
    {
        public void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            JSONObject json = new JSONObject();
            json.AddField("func", "onAdClicked");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            JSONObject json = new JSONObject();
            json.AddField("func", "onClose");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
        {
            // Video start, end and play-failure events only pass through the ID check; nothing is
            // forwarded for them.
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
        }

        public void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
        }

        public void onInterstitialAdLoad(string placementId)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            // The flag is cleared only after the ID check, so another placement's load result
            // leaves it set until the timeout.
            isLoading = false;//加载成功


            JSONObject json = new JSONObject();
            json.AddField("func", "onLoaded");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            // info here is the SDK status string from checkAdStatus, not the serialized callback
            // info used by the other handlers.
            json.AddField("info", FullVideo.getAdStatus());
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdLoadFail(string placementId, string code, string message)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            isLoading = false;//加载失败


            JSONObject json = new JSONObject();
            json.AddField("func", "onLoadError");//回调方法名
            json.AddField("type", type);
            json.AddField("code", code);
            // The error message goes in paramStr, while code carries the SDK error code.
            json.AddField("paramStr", message);
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            JSONObject json = new JSONObject();
            json.AddField("func", "onShow");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
        }

        public void onInterstitialAdFailedToShow(string placementId)
        {
            if (FullVideo.mPlacementId_fullvideo_all.Equals(placementId) == false)
                return;//校验ID，防止串广告
            JSONObject json = new JSONObject();
            // Show failure is reported as onErrorInfo with only the placement ID, and no code or
            // message.
            json.AddField("func", "onErrorInfo");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            TopOnAdManager.callBack(json.ToString());
        }
    }

    #endregion
}
