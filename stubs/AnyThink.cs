// Stand-in for the AnyThink (TopOn) ad SDK: serves no ads; keeps each listener and call where a test can read them and plays "not ready" until a test marks a placement loaded.
using System.Collections.Generic;
using System.Text.Json;

namespace AnyThinkAds.Api
{
    public interface ATSDKInitListener
    {
        void initSuccess();
        void initFail(string msg);
    }

    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string placementId);
        void onRewardedVideoAdLoadFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo);
        void onReward(string placementId, ATCallbackInfo callbackInfo);
    }

    public interface ATBannerAdListener
    {
        void onAdAutoRefresh(string placementId, ATCallbackInfo callbackInfo);
        void onAdAutoRefreshFail(string placementId, string code, string message);
        void onAdClick(string placementId, ATCallbackInfo callbackInfo);
        void onAdClose(string placementId);
        void onAdCloseButtonTapped(string placementId, ATCallbackInfo callbackInfo);
        void onAdImpress(string placementId, ATCallbackInfo callbackInfo);
        void onAdLoad(string placementId);
        void onAdLoadFail(string placementId, string code, string message);
    }

    public interface ATNativeAdListener
    {
        void onAdLoaded(string placementId);
        void onAdLoadFail(string placementId, string code, string message);
        void onAdImpressed(string placementId, ATCallbackInfo callbackInfo);
        void onAdClicked(string placementId, ATCallbackInfo callbackInfo);
        void onAdVideoStart(string placementId);
        void onAdVideoEnd(string placementId);
        void onAdVideoProgress(string placementId, int progress);
        void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo);
    }

    public interface ATInterstitialAdListener
    {
        void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message);
        void onInterstitialAdLoad(string placementId);
        void onInterstitialAdLoadFail(string placementId, string code, string message);
        void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdFailedToShow(string placementId);
    }

    public class ATCallbackInfo
    {
        public int network_firm_id;
        public string network_placement_id = "";

        public Dictionary<string, object> toDictionary() => new Dictionary<string, object>
        {
            { "network_firm_id", network_firm_id }, { "network_placement_id", network_placement_id },
        };
    }

    public class ATSize
    {
        public int width, height;
        public bool usesPixel;
        public ATSize(int width, int height, bool usesPixel = false) { this.width = width; this.height = height; this.usesPixel = usesPixel; }
    }

    public class ATRect
    {
        public int x, y, width, height;
        public bool usesPixel;
        public ATRect(int x, int y, int width, int height, bool usesPixel = false)
        { this.x = x; this.y = y; this.width = width; this.height = height; this.usesPixel = usesPixel; }
    }

    public class ATNativeItemProperty
    {
        public int x, y, width, height, textSize;
        public string backgroundColor, textColor;
        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
            this.backgroundColor = backgroundColor; this.textColor = textColor; this.textSize = textSize;
        }
    }

    public class ATNativeConfig
    {
        public ATNativeItemProperty parentProperty, adLogoProperty, appIconProperty, ctaButtonProperty, descProperty, mainImageProperty, titleProperty;
    }

    public class ATNativeAdView
    {
        public ATNativeConfig config;
        public ATNativeAdView(ATNativeConfig config) { this.config = config; }
    }

    public class ATBannerAdLoadingExtra
    {
        public const string kATBannerAdLoadingExtraBannerAdSizeStruct = "banner_ad_size_struct";
        public const string kATBannerAdLoadingExtraAdaptiveWidth = "adaptive_width";
        public const string kATBannerAdLoadingExtraAdaptiveOrientation = "adaptive_orientation";
        public const int kATBannerAdLoadingExtraAdaptiveOrientationPortrait = 1;
        public const string kATBannerAdShowingPisitionBottom = "bottom";
    }

    public class ATNativeAdLoadingExtra
    {
        public const string kATNativeAdLoadingExtraNativeAdSizeStruct = "native_ad_size_struct";
    }

    /// <summary>What every ad kind of the stand-in keeps: its listener, each call, and the placements a test marked loaded.</summary>
    public class ATAdStandIn<TListener>
    {
        public TListener listener;
        public readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();
        public readonly HashSet<string> Loaded = new HashSet<string>();

        public void setListener(TListener listener) => this.listener = listener;
        protected void Record(string method, params object[] args) => Calls.Add((method, args));
        protected bool Ready(string method, string placementId) { Record(method, placementId); return Loaded.Contains(placementId); }

        /// <summary>
        /// In this stub isLoading is always false and isReady follows Loaded, whereas the SDK
        /// reports the native ad state.
        /// </summary>
        public string checkAdStatus(string placementId) =>
            JsonSerializer.Serialize(new Dictionary<string, object> { { "isLoading", false }, { "isReady", Ready("checkAdStatus", placementId) } });
    }

    public static class ATSDKAPI
    {
        public static readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();
        public static ATSDKInitListener initListener;

        public static void setChannel(string channel) => Calls.Add((nameof(setChannel), new object[] { channel }));
        public static void setLogDebug(bool isDebug) => Calls.Add((nameof(setLogDebug), new object[] { isDebug }));
        public static void initCustomMap(Dictionary<string, object> customMap) => Calls.Add((nameof(initCustomMap), new object[] { customMap }));
        public static void setCustomDataForPlacementID(Dictionary<string, object> customData, string placementId) =>
            Calls.Add((nameof(setCustomDataForPlacementID), new object[] { customData, placementId }));

        /// <summary>
        /// This stub only keeps the listener and never calls initSuccess or initFail, while the SDK
        /// answers with one of them once initialization ends.
        /// </summary>
        public static void initSDK(string appId, string appKey, ATSDKInitListener listener)
        {
            initListener = listener;
            Calls.Add((nameof(initSDK), new object[] { appId, appKey }));
        }
    }

    public class ATRewardedVideo : ATAdStandIn<ATRewardedVideoListener>
    {
        public static readonly ATRewardedVideo Instance = new ATRewardedVideo();
        /// <summary>
        /// Loading only records the call, and no listener callback follows. The SDK later calls
        /// onRewardedVideoAdLoaded or onRewardedVideoAdLoadFail.
        /// </summary>
        public void loadVideoAd(string placementId, Dictionary<string, string> pairs) => Record(nameof(loadVideoAd), placementId, pairs);
        /// <summary>
        /// Showing only records the call. No play, reward or close callback follows, so a test must
        /// call the listener itself.
        /// </summary>
        public void showAd(string placementId) => Record(nameof(showAd), placementId);
        public void showAd(string placementId, Dictionary<string, string> pairs) => Record(nameof(showAd), placementId, pairs);
        /// <summary>
        /// hasAdReady is true only for placements a test added to Loaded, whereas the SDK reports
        /// whether an ad has actually loaded.
        /// </summary>
        public bool hasAdReady(string placementId) => Ready(nameof(hasAdReady), placementId);
    }

    public class ATBannerAd : ATAdStandIn<ATBannerAdListener>
    {
        public static readonly ATBannerAd Instance = new ATBannerAd();
        /// <summary>
        /// Banner load and show calls only record here; no onAdLoad or onAdImpress follows, unlike
        /// the SDK.
        /// </summary>
        public void loadBannerAd(string placementId, Dictionary<string, object> pairs) => Record(nameof(loadBannerAd), placementId, pairs);
        public void showBannerAd(string placementId) => Record(nameof(showBannerAd), placementId);
        public void showBannerAd(string placementId, string position) => Record(nameof(showBannerAd), placementId, position);
        public void showBannerAd(string placementId, ATRect rect) => Record(nameof(showBannerAd), placementId, rect);
        public void hideBannerAd(string placementId) => Record(nameof(hideBannerAd), placementId);
        public void cleanBannerAd(string placementId) => Record(nameof(cleanBannerAd), placementId);
    }

    public class ATNativeAd : ATAdStandIn<ATNativeAdListener>
    {
        public static readonly ATNativeAd Instance = new ATNativeAd();
        public void loadNativeAd(string placementId, Dictionary<string, object> pairs) => Record(nameof(loadNativeAd), placementId, pairs);
        public void renderAdToScene(string placementId, ATNativeAdView view) => Record(nameof(renderAdToScene), placementId, view);
        public void cleanAdView(string placementId, ATNativeAdView view) => Record(nameof(cleanAdView), placementId, view);
        public bool hasAdReady(string placementId) => Ready(nameof(hasAdReady), placementId);
    }

    public class ATInterstitialAd : ATAdStandIn<ATInterstitialAdListener>
    {
        public static readonly ATInterstitialAd Instance = new ATInterstitialAd();
        /// <summary>
        /// As with the other ad kinds, no onInterstitialAdLoad or show callback follows in this
        /// stub.
        /// </summary>
        public void loadInterstitialAd(string placementId, Dictionary<string, string> pairs) => Record(nameof(loadInterstitialAd), placementId, pairs);
        public void showInterstitialAd(string placementId) => Record(nameof(showInterstitialAd), placementId);
        public void showInterstitialAd(string placementId, Dictionary<string, string> pairs) => Record(nameof(showInterstitialAd), placementId, pairs);
        public bool hasInterstitialAdReady(string placementId) => Ready(nameof(hasInterstitialAdReady), placementId);
    }
}

namespace AnyThinkAds.ThirdParty.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);
    }
}
