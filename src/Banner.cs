/*
 * Drives one banner placement through the ad SDK and reports its events as JSON strings to
 * TopOnAdManager.callBack. initBanner stores the placement ID that every other call uses, so it
 * must run first. loadBannerAd registers the listener once and starts a load. The static step
 * field is the shared state: a load sets it to 1, the listener's load-success handler sets it to
 * 2, and a failed load, a show call or a load timeout seen by isLoading sets it back to 0. Each
 * listener event is sent as a JSON object with func, type and placement or error details.
 */
using System.Collections.Generic;
using UnityEngine;
using AnyThinkAds.Api;
using AnyThinkAds.ThirdParty.MiniJSON;

public class Banner
{
    /// <summary>
    /// Placement ID set by initBanner; empty until then, and every SDK call below passes it.
    /// </summary>
    static string mPlacementId_banner_all = "";
    static int screenWidth = 0;
    /// <summary>
    /// Written as the type field of every JSON message the listener below sends.
    /// </summary>
    static int type = 4;

    public static int step = 0;//0:不可展示 1:正在加载 2:展示中
    static int loadStartTime = 0;//开始加载的时间
    /// <summary>
    /// Created by the first loadBannerAd and kept afterwards, so the listener is registered with
    /// the SDK only once.
    /// </summary>
    static BannerCallback bannerCallback;

    /**
     * 初始化广告
     */
    public static void initBanner(string codeId, int width)
    {
        mPlacementId_banner_all = codeId;
        screenWidth = width;
    }

    /**
     * 加载广告，可能播放失败，间隔15s,尽量放在倒计时提醒或者初始化加载
     */
    public static void loadBannerAd(int width, int height)
    {
        // The start time and step 1 are what isLoading uses to time the load out.
        loadStartTime = UtilTools.GetServerTime();//记录开始加载时间
        step = 1;

        if (bannerCallback == null)
        {
            bannerCallback = new BannerCallback();
            ATBannerAd.Instance.setListener(bannerCallback);
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();

        ATSize size = new ATSize(width, height, false);
        // The size sent to the SDK is the one built with the last flag true, and its width field
        // also feeds the adaptive-width entry.
        size = new ATSize(width, height, true);

        dic.Add(ATBannerAdLoadingExtra.kATBannerAdLoadingExtraBannerAdSizeStruct, size);
        //横幅自适应参数
        int adaptiveWidth = size.width;
        dic.Add(ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveWidth, adaptiveWidth);
        dic.Add(ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveOrientation, ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveOrientationPortrait);

        // The outcome arrives asynchronously in onAdLoad or onAdLoadFail, which move step to 2 or
        // 0.
        ATBannerAd.Instance.loadBannerAd(mPlacementId_banner_all, dic);
    }

    /**
     * 展示广告
     */
    public static void showBannerAd()
    {
        // Showing consumes the loaded ad: step drops to 0, so isReady reports false until another
        // load succeeds.
        step = 0;//不可展示广告
        ATBannerAd.Instance.showBannerAd(mPlacementId_banner_all, ATBannerAdLoadingExtra.kATBannerAdShowingPisitionBottom);
    }

    /**
     * 在屏幕的指定区域展示广告，且横幅宽高必须和加载时设置的宽高一致
     */
    public static void showBannerAdByPos(int x, int y, int width, int height)
    {
        step = 0;//不可展示广告
        ATRect rect = new ATRect(x, y, width, height, true);
        ATBannerAd.Instance.showBannerAd(mPlacementId_banner_all, rect);
    }

    /**
     * 移除展示，可以用在自动刷新，中onAdAutoRefreshFail调用
     */
    public static void removeBannerAd()
    {
        // Uses the stored placement ID, so onAdCloseButtonTapped clears this class's banner
        // whatever ID the SDK reported.
        ATBannerAd.Instance.cleanBannerAd(mPlacementId_banner_all);
    }

    /**
     * 隐藏横幅广告，适用于自动刷新广告展示
     */
    public static void hideBannerAd()
    {
        ATBannerAd.Instance.hideBannerAd(mPlacementId_banner_all);
    }

    /**
     * 展示广告，须在hide之后调用
     */
    public static void reshowBannerAd()
    {
       // Leaves step untouched, unlike the two show methods above.
       ATBannerAd.Instance.showBannerAd(mPlacementId_banner_all);
    }

    /**
    * 广告可展示
    */
    public static bool isReady()
    {
        // True only between a successful load and the next show or failed load, following the step
        // transitions.
        return step == 2;
    }

    /**
    * 广告正在加载
    */
    public static bool isLoading()
    {
        // Polling has a side effect: a load older than TopOnAdManager.timeOut is given up by
        // resetting step to 0. Example: loadStartTime 100, timeOut 30, current time 135 gives 35
        // >= 30, so step becomes 0 and false is returned; at time 120 step stays 1 and true is
        // returned. Times are in whatever unit UtilTools.GetServerTime returns.
        if (step == 1)
        {
            //判断超时时间，强制刷新
            if ((UtilTools.GetServerTime() - loadStartTime) >= TopOnAdManager.timeOut)
            {
                step = 0;
            }
        }
        return step == 1;
    }

    #region callback

    /// <summary>
    /// Reads the outer class's static step and type directly; each handler forwards one JSON string
    /// to TopOnAdManager.callBack.
    /// </summary>
    class BannerCallback : ATBannerAdListener
    {
        public void onAdAutoRefresh(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onRefresh");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        public void onAdAutoRefreshFail(string placementId, string code, string message)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onError");//回调方法名
            json.AddField("type", type);
            json.AddField("code", code);
            // On refresh failure the message goes in paramStr in place of the placement ID, and
            // func is onError rather than onLoadError.
            json.AddField("paramStr", message);
            TopOnAdManager.callBack(json.ToString());
        }

        /**
         * 广告点击回调
         */
        public void onAdClick(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onAdClicked");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        /**
         * 广告关闭
         */
        public void onAdClose(string placementId)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onClose");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            TopOnAdManager.callBack(json.ToString());
        }

        /**
         *  点击横幅右上角的x
         */
        public void onAdCloseButtonTapped(string placementId, ATCallbackInfo callbackInfo)
        {
           // Nothing is sent to TopOnAdManager here; the banner is only removed.
           Banner.removeBannerAd();
        }

        public void onAdImpress(string placementId, ATCallbackInfo callbackInfo)
        {
            JSONObject json = new JSONObject();
            json.AddField("func", "onShow");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            json.AddField("info", Json.Serialize(callbackInfo.toDictionary()));
            TopOnAdManager.callBack(json.ToString());
        }

        /**
         * 广告加载成功
         */
        public void onAdLoad(string placementId)
        {
            // Step is set before the message is sent, so a receiver that queries isReady while
            // handling it already sees true.
            step = 2;//可以展示广告

            JSONObject json = new JSONObject();
            json.AddField("func", "onLoaded");//回调方法名
            json.AddField("type", type);
            json.AddField("paramStr", placementId);
            TopOnAdManager.callBack(json.ToString());
        }

        /**
         * 广告加载失败
         */
        public void onAdLoadFail(string placementId, string code, string message)
        {
            // Resetting to 0 lets isLoading return false at once instead of waiting for the
            // timeout.
            step = 0;//广告不可展示
            JSONObject json = new JSONObject();
            json.AddField("func", "onLoadError");//回调方法名
            json.AddField("type", type);
            json.AddField("code", code);
            json.AddField("paramStr", message);
            TopOnAdManager.callBack(json.ToString());
        }
    }
    #endregion
}
