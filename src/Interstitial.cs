/*
 * Loads and shows an interstitial ad for one placement through the SDK's interstitial API, with
 * UseRewardedVideoAsInterstitial set to 0 and an optional size, and reports events as JSON strings
 * to TopOnAdManager.callBack. initInterAd stores the placement ID and an optional scenario that
 * every later call uses. loadInterstitialAd registers the listener once, marks the load in
 * progress and requests the ad. The listener clears the loading mark on load results and, unlike
 * FullVideo's, has no placement check, so it forwards every event it receives.
 */
using System.Collections.Generic;
using UnityEngine;
using AnyThinkAds.Api;
using AnyThinkAds.ThirdParty.MiniJSON;

/**
 * 插屏
 */
public class Interstitial
{
    /// <summary>
    /// Placement ID set by initInterAd; every SDK call here uses it.
    /// </summary>
    static string mPlacementId_interstitial_all = "";
    static string showingScenario = "";

    /// <summary>
    /// Written as the type field of every JSON message the listener sends.
    /// </summary>
    static int type = 3;

    /**
     * 是否正在加载
     */
    static bool isLoading = false;//true正在加载
    static int loadStartTime = 0;//开始加载的时间
    /// <summary>
    /// Created on the first load only, so setListener runs once from this class.
    /// </summary>
    static InterstitalCallback callback;

    /**
     * 初始化广告
     */
    public static void initInterAd(string codeId, string show)
    {
        mPlacementId_interstitial_all = codeId;
        showingScenario = show;
    }

    /**
     * 加载广告，可能播放失败，间隔15s,尽量放在倒计时提醒或者初始化加载
     */
    public static void loadInterstitialAd(int width, int height)
    {
        //记录开始加载时间
        loadStartTime = UtilTools.GetServerTime();
        isLoading = true;

        if (callback == null)
        {
            callback = new InterstitalCallback();
            ATInterstitialAd.Instance.setListener(callback);
        }
        Dictionary<string, string> serverExtrasDic = new Dictionary<string, string>();
        serverExtrasDic.Add("UseRewardedVideoAsInterstitial", "0");
        // Size keys are added only for a positive width, and height is not checked:
        // loadInterstitialAd(0, 480) sends no size, while loadInterstitialAd(720, 0) sends
        // key_width 720 and key_height 0.
        if (width > 0)
        {
            serverExtrasDic.Add("key_width", width.ToString());
            serverExtrasDic.Add("key_height", height.ToString());
        }

        // The result arrives asynchronously in onInterstitialAdLoad or onInterstitialAdLoadFail.
        ATInterstitialAd.Instance.loadInterstitialAd(mPlacementId_interstitial_all, serverExtrasDic);
    }

    /**
     * 广告是否准备就绪
     */
    public static bool isReady()
    {
        return ATInterstitialAd.Instance.hasInterstitialAdReady(mPlacementId_interstitial_all);
    }

    /**
    * 广告正在加载
    */
    public static bool isAdLoading()
    {
        // Timeout example: start 10, timeOut 20, now 31 gives 21 >= 20, so the flag clears and
        // false is returned.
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
        return ATInterstitialAd.Instance.checkAdStatus(mPlacementId_interstitial_all);
    }

    /**
     * 展示广告
     */
    public static void showInterstitialAd()
    {
        Dictionary<string, string> extraDic = new Dictionary<string, string>();
        extraDic.Add("Scenario", showingScenario);

        // The scenario is sent only when non-empty; otherwise the single-argument overload is
        // called and extraDic is not passed.
        if (string.IsNullOrEmpty(showingScenario))
        {
            ATInterstitialAd.Instance.showInterstitialAd(mPlacementId_interstitial_all);
        }
        else
        {
            ATInterstitialAd.Instance.showInterstitialAd(mPlacementId_interstitial_all, extraDic);
        }
    }

    #region 回调

    /// <summary>
    /// With no ID check here, load results for any placement delivered to this listener clear
    /// isLoading and are forwarded.
    /// </summary>
    class InterstitalCallback : ATInterstitialAdListener
    {
        public void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onAdClicked");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onClose");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        /// <summary>
        /// Video start, end and play-failure events are received, but nothing is forwarded for
        /// them.
        /// </summary>
        public void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
        {
        }

        public void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message)
        {
        }

        public void onInterstitialAdLoad(string placementId)
        {
            isLoading = false;//加载成功


            JSONObject json = new JSONObject();
            json.AddField("func", "onLoaded");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            // info carries the SDK status string from getAdStatus instead of the serialized
            // callback info.
            json.AddField("info", Interstitial.getAdStatus());
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdLoadFail(string placementId, string code, string message)
        {
            isLoading = false;//加载失败

            JSONObject json = new JSONObject();
            json.AddField("func", "onLoadError");//回调方法名
            json.AddField("type", type);
            json.AddField("code", code);
            // paramStr holds the error message here, not the placement ID.
            json.AddField("paramStr", message);
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onShow");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo)
        {
        }

        public void onInterstitialAdFailedToShow(string placementId)
        {
            JSONObject json = new JSONObject();
            // Show failure is reported as onErrorInfo with only the placement ID.
            json.AddField("func", "onErrorInfo");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            TopOnAdManager.callBack(json.ToString());
        }
    }

    #endregion
}
