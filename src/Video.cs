/*
 * Wraps the AnyThink rewarded video API for a single placement and turns its callbacks into JSON
 * events for Lua. initVideo and setParam store the placement, scenario, user id and extra data
 * that loadVideo and showVideo use later. A static step value tracks load state (0 idle, 1
 * loading, 2 loaded); loadVideo, the two load callbacks and showVideo set it, and isLoading reads
 * it. The nested listener queues each event through TopOnAdManager.callBack. Start, end, reward
 * and close events also pass through post, which may send a report to SDKManager.VideoReportUrl.
 */
using System;
using System.Collections.Generic;
using AnyThinkAds.Api;
using UnityEngine;
using DG.Tweening;
using LuaInterface;
using UI.Controller;
using sdk;

public class Video
{

    private static string mPlacementId_rewardvideo_all = "";
    private static string showingScenario = "";

    private static string userId = "";
    private static string extra = "";

    /// <summary>
    /// Sent as the "type" field of every event; it equals the code TopOnAdManager passes for video
    /// on the MAD path.
    /// </summary>
    private static int type = 2;

    /// <summary>
    /// Each callback builds one JSON object, with func naming the event and paramStr holding the
    /// placement id, then queues it; no Lua code runs inside these callbacks.
    /// </summary>
    private class ATCallbackListener : ATRewardedVideoListener
    {
        public void onRewardedVideoAdLoaded(string placementId)
        {
            // Marks the load as finished, so isLoading stops reporting loading.
            step = 2;
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onLoaded");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            // Includes the SDK's current status string for this placement.
            js.AddField("info", getAdStatus());
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdLoadFail(string placementId, string code, string message)
        {
            step = 0;
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onLoadError");
            js.AddField("type", type);
            js.AddField("code", code);
            js.AddField("paramStr", placementId);
            js.AddField("message", message);
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onShow");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            js.AddField("info", AnyThinkAds.ThirdParty.MiniJSON.Json.Serialize(callbackInfo.toDictionary()));
            // post gets code 0 here, 1 on play end, 2 on reward and 3 on close; only the code
            // equal to TopOnAdManager.sendType leads to a report.
            post(0, callbackInfo);
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onVideoComplete");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            js.AddField("info", AnyThinkAds.ThirdParty.MiniJSON.Json.Serialize(callbackInfo.toDictionary()));
            post(1, callbackInfo);
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdPlayFail(string placementId, string code, string message)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onErrorInfo");
            js.AddField("type", type);
            js.AddField("code", code);
            js.AddField("paramStr", placementId);
            js.AddField("message", message);
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onClose");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            js.AddField("isReward", isReward);
            js.AddField("info", AnyThinkAds.ThirdParty.MiniJSON.Json.Serialize(callbackInfo.toDictionary()));
            post(3, callbackInfo);
            TopOnAdManager.callBack(js.ToString());
        }

        public void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onAdClicked");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            js.AddField("info", AnyThinkAds.ThirdParty.MiniJSON.Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(js.ToString());
        }

        public void onReward(string placementId, ATCallbackInfo callbackInfo)
        {
            //触发一个事件给LUA
            JSONObject js = new JSONObject();
            js.AddField("func", "onRewardVerify");
            js.AddField("type", type);
            js.AddField("paramStr", placementId);
            js.AddField("info", AnyThinkAds.ThirdParty.MiniJSON.Json.Serialize(callbackInfo.toDictionary()));
            Debug.Log("Developer onReward");
            post(2, callbackInfo);
            TopOnAdManager.callBack(js.ToString());
        }
    }

    private static ATCallbackListener callbackListener;

    public static void initVideo(string codeId, string show)
    {
        mPlacementId_rewardvideo_all = codeId;
        showingScenario = show;
    }

    public static void setParam(string id, string extrastr)
    {
        userId = id;
        extra = extrastr;
    }

    /// <summary>
    /// Load state: 0 idle, 1 loading, 2 loaded.
    /// </summary>
    public static int step = 0;
    private static int loadStartTime = 0;
    public static void loadVideo()
    {
        step = 1;
        loadStartTime = UtilTools.GetServerTime();
        // The listener is created and registered once, on the first load, and later loads reuse
        // it.
        if (callbackListener == null)
        {
            callbackListener = new ATCallbackListener();
            Debug.Log("Developer init video....placementId:" + mPlacementId_rewardvideo_all);
            ATRewardedVideo.Instance.setListener(callbackListener);
        }
        // User id and extra data come from setParam; if loadVideo runs first, both are sent as
        // empty strings.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("UserId", userId);
        dic.Add("UserExtraData", extra);
        ATRewardedVideo.Instance.loadVideoAd(mPlacementId_rewardvideo_all, dic);
    }

    public static void showVideo()
    {
        // Showing clears the loaded state, so isLoading returns false afterwards.
        step = 0;

        Debug.Log("Developer show video....");
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("Scenario", showingScenario);
        // With no scenario, the overload without extras is used; the dictionary is passed only
        // when a scenario is set.
        if (string.IsNullOrEmpty(showingScenario))
        {
            ATRewardedVideo.Instance.showAd(mPlacementId_rewardvideo_all);
        }
        else
        {
            ATRewardedVideo.Instance.showAd(mPlacementId_rewardvideo_all, dic);
        }
    }
    public static Boolean isReady()
    {
        bool ready = ATRewardedVideo.Instance.hasAdReady(mPlacementId_rewardvideo_all);
        Debug.Log("Developer isReady video...." + ready);
        return ready;
    }

    public static Boolean isLoading()
    {
        // A load pending for timeOut or longer stops counting as loading. Started at 1000 with
        // timeOut 30, a check at 1029 returns true, while one at 1030 resets step to 0 and returns
        // false.
        if (step == 1 && UtilTools.GetServerTime() - loadStartTime >= TopOnAdManager.timeOut)
        {
            step = 0;
        }
        return step == 1;
    }

    public static String getAdStatus()
    {
        return ATRewardedVideo.Instance.checkAdStatus(mPlacementId_rewardvideo_all);
    }

    /// <summary>
    /// The type parameter hides the static field of the same name. Filters run in order: the event
    /// code must equal sendType, then firm id 8 needs isSendGdt and id 15 needs isSendCsj, while
    /// other ids pass. A report goes out only when VideoReportUrl is set, carrying the setParam
    /// user id and extra, the firm id and the network placement id.
    /// </summary>
    public static void post(int type, ATCallbackInfo callbackInfo)
    {
        if (TopOnAdManager.sendType != type)
        {
            return;
        }
        if (callbackInfo.network_firm_id == 8 && !TopOnAdManager.isSendGdt)
        {
            return;
        }
        Debug.Log("Developer onReward network_firm_id = " + callbackInfo.network_firm_id);
        if (callbackInfo.network_firm_id == 8 && !TopOnAdManager.isSendGdt)
        {
            return;
        }
        if (callbackInfo.network_firm_id == 15 && !TopOnAdManager.isSendCsj)
        {
            return;
        }
        if (!string.IsNullOrEmpty(SDKManager.VideoReportUrl))
        {
            JSONObject js = new JSONObject();
            js.AddField("user_id", userId);
            js.AddField("extra", extra);
            js.AddField("adsType", callbackInfo.network_firm_id);
            js.AddField("reward_name", callbackInfo.network_placement_id);

            Utils.Singleton<sdk.SDKManager>.getInstance().CommonSDKInterface.SendCheckRequest(SDKManager.VideoReportUrl, js.ToString());
        }
    }
}
