/*
 * Routes Lua ad requests to one of two ad backends and carries ad events back to Lua. Every feed,
 * video, interstitial, banner and full-screen video method checks the static isTopOn flag. When it
 * is true, the call goes to the AnyThink wrappers (Feed, Video, Interstitial, Banner, FullVideo);
 * otherwise it goes to the MAD* methods on SDKManager's CommonSDKInterface. For each ad kind the
 * expected order is init, then load, then show, with the ready and loading queries polled in
 * between. Wrapper events reach Lua through callBack, which queues JSON strings that Update hands
 * to AdManager:TopOnCallBack one per frame.
 */
using DG.Tweening;
using LuaInterface;
using AnyThinkAds.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Controller;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using sdk;
using SLua;

/// <summary>
/// SLua's binding attribute exports this class to Lua, so Lua scripts call these static methods
/// directly.
/// </summary>
[CustomLuaClass]
public class TopOnAdManager : MonoBehaviour
{
    /// <summary>
    /// Size passed to Interstitial.loadInterstitialAd by loadInter; both stay 0 unless set before
    /// loading.
    /// </summary>
    public static int interWidth = 0;
    public static int interHeight = 0;
    /// <summary>
    /// Backend switch read by every routing method; changing it between an init and its load or
    /// show sends those calls to different backends.
    /// </summary>
    public static Boolean isTopOn = true;
    public static Boolean isOFM = false;
    /// <summary>
    /// Video.post reads these two flags: a report for network firm id 15 needs isSendCsj, and one
    /// for id 8 needs isSendGdt; other ids are not filtered by them.
    /// </summary>
    public static Boolean isSendCsj = false;
    public static Boolean isSendGdt = false;
    /// <summary>
    /// Passed to every MADInit* call, and also used by Video.isLoading as the limit after which a
    /// pending load stops counting as loading.
    /// </summary>
    public static int timeOut = 30;
    public static int intervalT = 30;

    public static String aliMsg = "";

    public static string userId = "";
    private static string exstr = "";
    /// <summary>
    /// Passed to SetPostUrl and compared by Video.post with its event code (0 start, 1 end, 2
    /// reward, 3 close); with the default 2, only reward events are reported.
    /// </summary>
    public static int sendType = 2;

    /// <summary>
    /// Pending event JSON strings from ad callbacks, guarded by locking this same queue in both
    /// callBack and Update.
    /// </summary>
    private static Queue<string> msgList = new Queue<string>();
    // Update is called once per frame
    void Update()
    {
        // Only one message is dequeued per frame, so a burst of three events reaches Lua over
        // three frames; the Lua call runs while the lock is held, so callBack waits until it
        // returns.
        lock (msgList)
        {
            if (msgList.Count > 0)
            {
                string msg = msgList.Dequeue();
                UIManager.CallLuaFuncParam("AdManager:TopOnCallBack", msg);
            }
        }
    }

    /// <summary>
    /// Entry point for ad event JSON; queuing instead of calling Lua here means the Lua call always
    /// happens inside Update, and the lock lets this run on a thread other than Update's.
    /// </summary>
    public static void callBack(string msg)
    {
        lock (msgList)
        {
            msgList.Enqueue(msg);
        }
    }

    /// <summary>
    /// Registered with ATSDKAPI.initSDK; both results are ignored, so neither success nor failure
    /// of SDK init is reported to Lua.
    /// </summary>
    private class InitListener : ATSDKInitListener
    {
        public void initSuccess()
        {
        }
        public void initFail(string msg)
        {
        }
    }

    /// <summary>
    /// On the MAD path the report URL and sendType go to CommonSDKInterface first; the channel and
    /// debug flag are set ahead of ATSDKAPI.initSDK.
    /// </summary>
    public static void initSDK(string appId, string appkey, string placementId, string channel, bool bDebug, bool bUseAvmGDT = false)
    {
        if (!TopOnAdManager.isTopOn)
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.SetPostUrl(SDKManager.VideoReportUrl, sendType, bUseAvmGDT);
        }
        ATSDKAPI.setChannel(channel);
        ATSDKAPI.setLogDebug(bDebug);
        ATSDKAPI.initSDK(appId, appkey, new InitListener());
    }

    /// <summary>
    /// Parses the JSON text into a dictionary and passes it to the SDK as custom map data.
    /// </summary>
    public static void initCustomMap(string data)
    {
        JSONObject js = new JSONObject(data, -2, false, false);
        Dictionary<string, object> dictionary = js.ToDictionary();
        ATSDKAPI.initCustomMap(dictionary);
    }

    public static void setChannel(string channel, int nJuHeType = 0)
    {
        ATSDKAPI.setChannel(channel);
    }

    /// <summary>
    /// Same JSON-to-dictionary step as initCustomMap, but scoped to one placement id.
    /// </summary>
    public static void setCustomDataForPlacementID(string data, string placementID)
    {
        JSONObject js = new JSONObject(data, -2, false, false);
        Dictionary<string, object> dictionary = js.ToDictionary();
        ATSDKAPI.setCustomDataForPlacementID(dictionary, placementID);
    }

    public static void initFeed(string codeId)
    {
        if (isTopOn)
        {
            Feed.setPlacementId(codeId);
        }
        else
        {
            // The first argument of each MADInit* call differs per ad kind: 1 feed, 2 video, 3
            // interstitial, 4 banner, 5 full video.
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADInitFeed(1, codeId, timeOut);
        }
    }

    public static void loadFeed(int width = 960, int height = 600)
    {
        if (isTopOn)
        {
            Feed.loadNative(width, height);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADLoadFeed();
        }
    }

    public static void showFeed(int rootbasex = 30, int rootbasey = 90, int totalWidth = 640, int totalHeight = 350, int offset = 75)
    {
        if (isTopOn)
        {
            Feed.showNative(rootbasex, rootbasey, totalWidth, totalHeight, offset);
        }
        else
        {
            // The MAD path positions the feed by rootbasey alone; the x, size and offset arguments
            // apply only to the TopOn path.
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowFeed(rootbasey);
        }
    }

    public static void hideFeed()
    {
        if (isTopOn)
        {
            Feed.cleanView();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADRemoveFeed();
        }
    }

    public static Boolean isFeedReady()
    {
        if (isTopOn)
        {
            return Feed.isAdReady();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsFeedReady();
        }
    }

    public static Boolean isFeedLoading()
    {
        if (isTopOn)
        {
            return Feed.isAdLoading();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsFeedLoading();
        }
    }

    /// <summary>
    /// On the TopOn path the width is a fixed 1; the MAD path returns the backend's own value.
    /// </summary>
    public static float feddGetWidth()
    {
        if (isTopOn)
        {
            return 1f;
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADFeedGetWidth();
        }
    }

    public static float feddGetHeight()
    {
        if (isTopOn)
        {
            return 1f;
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADFeedGetHeight();
        }
    }


    public static void initVideo(string codeId, string show)
    {
        if (isTopOn)
        {
            Video.initVideo(codeId, show);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADInitVideo(2, codeId, timeOut);
        }
    }

    /// <summary>
    /// On the MAD path the id and extra string are kept here for loadVideo, loadFullVideo and
    /// showFullVideo, so call setParam before those; the TopOn path keeps its own copy inside
    /// Video.
    /// </summary>
    public static void setParam(string id, string extrastr)
    {
        if (isTopOn)
        {
            Video.setParam(id, extrastr);
        }
        else
        {
            userId = id;
            exstr = extrastr;
        }
    }

    public static void loadVideo()
    {
        if (isTopOn)
        {
            Video.loadVideo();
        }
        else
        {
            // Argument order is extra string first, then user id.
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADLoadVideo(exstr, userId);
        }
    }

    public static void showVideo()
    {
        if (isTopOn)
        {
            Video.showVideo();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowVideo();
        }
    }

    public static Boolean isVideoReady()
    {
        if (isTopOn)
        {
            return Video.isReady();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsVideoReady();
        }
    }

    public static Boolean isVideoLoading()
    {
        if (isTopOn)
        {
            return Video.isLoading();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsVideoLoading();
        }
    }

    /// <summary>
    /// Only the TopOn path has a status string; the MAD path returns an empty string.
    /// </summary>
    public static String getVideoInfo()
    {
        if (isTopOn)
        {
            return Video.getAdStatus();
        }
        return "";
    }

    public static void cleanVideo()
    {

    }

    public static void initInterAd(string codeId, string show)
    {
        if (isTopOn)
        {
            Interstitial.initInterAd(codeId, show);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADInitInterAd(3, codeId, timeOut);
        }
    }

    /// <summary>
    /// Reads interWidth and interHeight, so set them before loading.
    /// </summary>
    public static void loadInter()
    {
        if (isTopOn)
        {
            Interstitial.loadInterstitialAd(interWidth, interHeight);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADLoadInter();
        }
    }

    public static void showInter()
    {
        if (isTopOn)
        {
            Interstitial.showInterstitialAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowInter();
        }
    }

    public static Boolean isInterReady()
    {
        if (isTopOn)
        {
            return Interstitial.isReady();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsInterReady();
        }
    }

    public static Boolean isInterLoading()
    {
        if (isTopOn)
        {
            return Interstitial.isAdLoading();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsInterLoading();
        }
    }

    public static String getInterInfo()
    {
        if (isTopOn)
        {
            return Interstitial.getAdStatus();
        }
        return "";
    }

    public static void initBanner(string codeId, int width)
    {
        if (isTopOn)
        {
            Banner.initBanner(codeId, width);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADInitBanner(4, codeId, timeOut);
        }
    }
    /// <summary>
    /// Height from the last MAD-path loadBanner, reused as the position argument by showBanner;
    /// loadBanner() with its default height 150 makes a later showBanner call MADShowBanner(150).
    /// It stays 0 until a MAD load runs.
    /// </summary>
    private static int top = 0;
    public static void loadBanner(int width = 960, int height = 150)
    {
        if (isTopOn)
        {
            Banner.loadBannerAd(width, height);
        }
        else
        {
            top = height;
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADLoadBanner();
        }
    }

    public static void showBanner()
    {
        if (isTopOn)
        {
            Banner.showBannerAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowBanner(top);
        }
    }

    /// <summary>
    /// The MAD path takes only y; x, width and height apply only to the TopOn path.
    /// </summary>
    public static void showBannerWithPos(int x, int y, int width, int height)
    {
        if (isTopOn)
        {
            Banner.showBannerAdByPos(x, y, width, height);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowBanner(y);
        }
    }

    public static void removeBanner()
    {
        if (isTopOn)
        {
            Banner.removeBannerAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADRemoveBanner();
        }
    }

    public static void hideBanner()
    {
        if (isTopOn)
        {
            Banner.hideBannerAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADHideBanner();
        }
    }

    public static void reshowBanner()
    {
        if (isTopOn)
        {
            Banner.reshowBannerAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADReshowBanner();
        }
    }

    public static Boolean isBannerReady()
    {
        if (isTopOn)
        {
            return Banner.isReady();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADBannerIsReady();
        }
    }

    public static Boolean isBannerLoading()
    {
        if (isTopOn)
        {
            return Banner.isLoading();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADBannerLoading();
        }
    }

    public static void initFullVideo(string codeId, string show)
    {
        if (isTopOn)
        {
            FullVideo.initInterAd(codeId, show);
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADInitFullVideo(5, codeId, timeOut);
        }
    }

    public static void loadFullVideo()
    {
        if (isTopOn)
        {
            FullVideo.loadInterstitialAd();
        }
        else
        {
            // Uses the id and extra string stored by setParam on the MAD path; showFullVideo
            // passes the user id again.
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADLoadFullVideo(exstr, userId);
        }
    }

    public static void showFullVideo()
    {
        if (isTopOn)
        {
            FullVideo.showInterstitialAd();
        }
        else
        {
            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADShowFullVideo(userId);
        }
    }

    public static Boolean isFullVideoReady()
    {
        if (isTopOn)
        {
            return FullVideo.isReady();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsFullVideoReady();
        }
    }

    public static Boolean isFullVideoLoading()
    {
        if (isTopOn)
        {
            return FullVideo.isAdLoading();
        }
        else
        {
            return Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.MADIsFullVideoLoading();
        }
    }
}
