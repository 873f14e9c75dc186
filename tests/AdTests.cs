/*
 * Tests drive TopOnAdManager through the singleton SDK objects (ATRewardedVideo, ATBannerAd,
 * ATNativeAd, ATInterstitialAd, ATSDKAPI) and through AndroidJavaClass, checking the calls each
 * one records and what reaches Lua. Results come back on two paths: the recorded SDK calls, read
 * straight after each manager call, and the JSON messages that TopOnAdManager.callBack queues for
 * Lua, which Messages() collects after stepping frames. The constructor rebuilds the Lua receiver,
 * starts the manager component and resets every static flag and recorded list. xUnit creates a new
 * AdTests per test, but statics and the shared Lua state carry over, so each test depends on that
 * reset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using AnyThinkAds.Api;
using SLua;
using UnityEngine;
using Xunit;

public class AdTests : EngineScene
{
    /// <summary>
    /// One Lua state is shared by every test, so the tests clear the message table themselves
    /// instead of relying on a fresh state.
    /// </summary>
    static LuaState Lua => Utils.Singleton<sluaAux.luaSvrManager>.getInstance().luaSvr.luaState;
    static readonly ATCallbackInfo info = new ATCallbackInfo { network_firm_id = 22, network_placement_id = "net-1" };

    public AdTests()
    {
        // Each message the manager delivers is appended to AdManager.msgs, so the table keeps
        // arrival order and Messages() can read it back by index.
        Lua.doString("AdManager = {msgs = {}} function AdManager:TopOnCallBack(m) self.msgs[#self.msgs + 1] = m end");
        Make("ads").AddComponent<TopOnAdManager>();
        // Running frames before the clear on the next line drops anything the component delivered
        // while starting, so each test sees only the messages it caused.
        Step(30);
        Lua.doString("AdManager.msgs = {}");
        // These statics keep values set by earlier tests, such as timeOut = 0 or isTopOn = false,
        // so every test starts from TopOn mode with a 30-second timeout and reporting turned off.
        TopOnAdManager.isTopOn = true;
        TopOnAdManager.timeOut = 30;
        TopOnAdManager.isSendGdt = TopOnAdManager.isSendCsj = false;
        sdk.SDKManager.VideoReportUrl = "";
        AndroidJavaClass.Calls.Clear();
        // Interstitial and full video register their SDK listener on their first load: each test starts with neither loaded.
        foreach (var type in new[] { typeof(Interstitial), typeof(FullVideo) })
            type.GetField("callback", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The interstitial listener is cleared along with the callback fields above, so a test
        // only sees the listener that its own first load registers.
        ATInterstitialAd.Instance.listener = null;
    }

    static List<JsonElement> Messages()
    {
        // Stepping lets the queued messages drain into Lua, since the queue test below shows they
        // arrive one per frame.
        Step(30);
        // Lua numbers come back as double, so the count is cast through double to int.
        int n = (int)(double)Lua.doString("return #AdManager.msgs");
        // Lua tables are 1-based, so indexes run from 1 to n, and each entry is parsed as one JSON
        // object.
        var list = Enumerable.Range(1, n).Select(i => JsonDocument.Parse((string)Lua.doString($"return AdManager.msgs[{i}]")).RootElement).ToList();
        Lua.doString("AdManager.msgs = {}");
        return list;
    }

    /// <summary>
    /// The three fields are compared as one tuple, so a failure shows func, type and paramStr
    /// together.
    /// </summary>
    static void Message(JsonElement m, string func, int type, string paramStr)
    {
        Assert.Equal((func, type, paramStr), (m.GetProperty("func").GetString(), m.GetProperty("type").GetInt32(), m.GetProperty("paramStr").GetString()));
    }

    /// <summary>
    /// Returns the arguments of the most recent native call to that method; Last throws if there
    /// was none, which fails the test.
    /// </summary>
    static object[] Native(string method) => AndroidJavaClass.Calls.Last(c => c.method == method).args;

    [Fact]
    public void VideoLoadsShowsAndReportsEachCallback()
    {
        var sdkVideo = ATRewardedVideo.Instance;
        TopOnAdManager.initVideo("v1", "");
        TopOnAdManager.setParam("u1", "ex1");
        TopOnAdManager.loadVideo();
        var load = sdkVideo.Calls.Last();
        Assert.Equal(("loadVideoAd", "v1"), (load.method, load.args[0]));
        Assert.Equal(new Dictionary<string, string> { { "UserId", "u1" }, { "UserExtraData", "ex1" } }, load.args[1]);
        Assert.True(TopOnAdManager.isVideoLoading());
        // With timeOut at 0 a load still waiting counts as not loading, which shows that
        // isVideoLoading checks elapsed time against timeOut.
        TopOnAdManager.timeOut = 0;
        Assert.False(TopOnAdManager.isVideoLoading());

        Assert.False(TopOnAdManager.isVideoReady());
        // Readiness is read from the SDK's Loaded set, not from the load callback.
        sdkVideo.Loaded.Add("v1");
        Assert.True(TopOnAdManager.isVideoReady());
        Assert.Contains("\"isReady\":true", TopOnAdManager.getVideoInfo());
        // The listener callbacks are fired in order and each becomes one Lua message in the same
        // order, with type 2 for video.
        sdkVideo.listener.onRewardedVideoAdLoaded("v1");
        sdkVideo.listener.onRewardedVideoAdLoadFail("v1", "404", "no fill");
        sdkVideo.listener.onRewardedVideoAdPlayStart("v1", info);
        sdkVideo.listener.onReward("v1", info);
        sdkVideo.listener.onRewardedVideoAdPlayClosed("v1", true, info);
        var msgs = Messages();
        Assert.Equal(new[] { "onLoaded", "onLoadError", "onShow", "onRewardVerify", "onClose" }, msgs.Select(m => m.GetProperty("func").GetString()));
        Message(msgs[0], "onLoaded", 2, "v1");
        Assert.Contains("isReady", msgs[0].GetProperty("info").GetString());
        Assert.Equal(("404", "no fill"), (msgs[1].GetProperty("code").GetString(), msgs[1].GetProperty("message").GetString()));
        Assert.Contains("net-1", msgs[3].GetProperty("info").GetString());
        Assert.True(msgs[4].GetProperty("isReward").GetBoolean());

        // With an empty scenario, show passes only the placement id; after initVideo with "home"
        // it also passes a Scenario dictionary.
        TopOnAdManager.showVideo();
        Assert.Equal(new object[] { "v1" }, sdkVideo.Calls.Last().args);
        TopOnAdManager.initVideo("v1", "home");
        TopOnAdManager.showVideo();
        Assert.Equal(new Dictionary<string, string> { { "Scenario", "home" } }, sdkVideo.Calls.Last().args[1]);
    }

    [Fact]
    public void BannerIsReadyOnlyAfterItsLoadAndHandsEachCallToTheSdk()
    {
        var banner = ATBannerAd.Instance;
        TopOnAdManager.initBanner("b1", 720);
        // Banner sizes are sent in pixels (usesPixel true), with the width repeated as the
        // adaptive width and a portrait orientation.
        TopOnAdManager.loadBanner(960, 150);
        var extras = (Dictionary<string, object>)banner.Calls.Last().args[1];
        var size = (ATSize)extras[ATBannerAdLoadingExtra.kATBannerAdLoadingExtraBannerAdSizeStruct];
        Assert.Equal((960, 150, true), (size.width, size.height, size.usesPixel));
        Assert.Equal(960, extras[ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveWidth]);
        Assert.Equal(ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveOrientationPortrait, extras[ATBannerAdLoadingExtra.kATBannerAdLoadingExtraAdaptiveOrientation]);
        Assert.True(TopOnAdManager.isBannerLoading());
        Assert.False(TopOnAdManager.isBannerReady());
        banner.listener.onAdLoad("b1");
        Assert.True(TopOnAdManager.isBannerReady());
        Assert.False(TopOnAdManager.isBannerLoading());
        TopOnAdManager.showBanner();
        // Showing consumes readiness, so the banner has to load again before it reports ready.
        Assert.False(TopOnAdManager.isBannerReady());
        Assert.Equal(new object[] { "b1", ATBannerAdLoadingExtra.kATBannerAdShowingPisitionBottom }, banner.Calls.Last().args);
        TopOnAdManager.showBannerWithPos(1, 2, 960, 150);
        var rect = (ATRect)banner.Calls.Last().args[1];
        Assert.Equal((1, 2, 960, 150), (rect.x, rect.y, rect.width, rect.height));
        TopOnAdManager.hideBanner();
        TopOnAdManager.reshowBanner();
        TopOnAdManager.removeBanner();
        // hide, reshow and remove map to hideBannerAd, showBannerAd and cleanBannerAd in that
        // order.
        Assert.Equal(new[] { "hideBannerAd", "showBannerAd", "cleanBannerAd" }, banner.Calls.TakeLast(3).Select(c => c.method));

        TopOnAdManager.loadBanner();
        TopOnAdManager.timeOut = 0;
        Assert.False(TopOnAdManager.isBannerLoading());
        banner.listener.onAdLoadFail("b1", "3", "timeout");
        banner.listener.onAdImpress("b1", info);
        banner.listener.onAdCloseButtonTapped("b1", info);
        // Tapping the close button makes the manager clean the banner; the count of 3 below shows
        // that it sends Lua no message.
        Assert.Equal("cleanBannerAd", banner.Calls.Last().method);
        var msgs = Messages();
        Message(msgs[0], "onLoaded", 4, "b1");
        // For a banner, the load error's paramStr carries the SDK message ("timeout"), not the
        // placement id.
        Message(msgs[1], "onLoadError", 4, "timeout");
        Message(msgs[2], "onShow", 4, "b1");
        Assert.Equal(3, msgs.Count);
    }

    [Fact]
    public void FeedLoadsRendersAndCleansItsView()
    {
        var native = ATNativeAd.Instance;
        TopOnAdManager.initFeed("f1");
        TopOnAdManager.loadFeed(640, 320);
        var size = (ATSize)((Dictionary<string, object>)native.Calls.Last().args[1])[ATNativeAdLoadingExtra.kATNativeAdLoadingExtraNativeAdSizeStruct];
        // Unlike the banner, the feed size is sent with usesPixel false.
        Assert.Equal((640, 320, false), (size.width, size.height, size.usesPixel));
        Assert.True(TopOnAdManager.isFeedLoading());
        native.listener.onAdLoaded("f1");
        Assert.False(TopOnAdManager.isFeedLoading());
        Assert.False(TopOnAdManager.isFeedReady());
        Assert.Equal(1f, TopOnAdManager.feddGetWidth());
        TopOnAdManager.showFeed(10, 20, 300, 200);
        var view = (ATNativeAdView)native.Calls.Last().args[1];
        Assert.Equal((10, 20, 300, 200), (view.config.parentProperty.x, view.config.parentProperty.y, view.config.parentProperty.width, view.config.parentProperty.height));
        TopOnAdManager.hideFeed();
        // hideFeed cleans the same ATNativeAdView instance that showFeed handed to the SDK.
        Assert.Equal(("cleanAdView", view), (native.Calls.Last().method, native.Calls.Last().args[1]));
        native.listener.onAdLoadFail("f1", "5", "bad");
        var msgs = Messages();
        Message(msgs[0], "onLoaded", 1, "f1");
        // For the feed (type 1), the load error's paramStr is the placement id and the SDK text
        // travels in the message field.
        Message(msgs[1], "onLoadError", 1, "f1");
        Assert.Equal("bad", msgs[1].GetProperty("message").GetString());
    }

    [Fact]
    public void InterstitialSendsItsFormatAndSize()
    {
        var inter = ATInterstitialAd.Instance;
        TopOnAdManager.initInterAd("i1", "lobby");
        // A width of 0 leaves the key_width and key_height entries out of the load extras.
        TopOnAdManager.interWidth = 0;
        TopOnAdManager.loadInter();
        Assert.Equal(new Dictionary<string, string> { { "UseRewardedVideoAsInterstitial", "0" } }, inter.Calls.Last().args[1]);
        TopOnAdManager.interWidth = 300;
        TopOnAdManager.interHeight = 200;
        TopOnAdManager.loadInter();
        // The sizes are reset right after the load because they are statics that would leak into
        // later tests.
        TopOnAdManager.interWidth = TopOnAdManager.interHeight = 0;
        Assert.Equal(new Dictionary<string, string> { { "UseRewardedVideoAsInterstitial", "0" }, { "key_width", "300" }, { "key_height", "200" } }, inter.Calls.Last().args[1]);
        Assert.True(TopOnAdManager.isInterLoading());
        inter.listener.onInterstitialAdLoad("i1");
        Assert.False(TopOnAdManager.isInterLoading());
        inter.listener.onInterstitialAdLoadFail("i1", "2", "no network");
        TopOnAdManager.showInter();
        Assert.Equal(new Dictionary<string, string> { { "Scenario", "lobby" } }, inter.Calls.Last().args[1]);
        var msgs = Messages();
        Message(msgs[0], "onLoaded", 3, "i1");
        Message(msgs[1], "onLoadError", 3, "no network");
    }

    [Fact]
    public void FullVideoListensForItsOwnPlacementAndSendsItsFormat()
    {
        var inter = ATInterstitialAd.Instance;
        TopOnAdManager.initFullVideo("fv", "");
        TopOnAdManager.loadFullVideo();
        Assert.Equal(new Dictionary<string, string> { { "UseRewardedVideoAsInterstitial", "1" } }, inter.Calls.Last().args[1]);
        Assert.True(TopOnAdManager.isFullVideoLoading());
        // A load callback for another placement ("i1") leaves the full video loading, so its
        // listener filters by placement id.
        inter.listener.onInterstitialAdLoad("i1");
        Assert.True(TopOnAdManager.isFullVideoLoading());
        inter.listener.onInterstitialAdLoad("fv");
        Assert.False(TopOnAdManager.isFullVideoLoading());
        inter.listener.onInterstitialAdShow("fv", info);
        var msgs = Messages();
        // Only the callbacks for "fv" produce messages, both with type 5.
        Assert.Equal(2, msgs.Count);
        Message(msgs[0], "onLoaded", 5, "fv");
        Message(msgs[1], "onShow", 5, "fv");

        TopOnAdManager.loadFullVideo();
        TopOnAdManager.timeOut = 0;
        Assert.False(TopOnAdManager.isFullVideoLoading());
        inter.Loaded.Add("fv");
        Assert.True(TopOnAdManager.isFullVideoReady());
        TopOnAdManager.showFullVideo();
        // With an empty scenario, showFullVideo passes only the placement id.
        Assert.Equal(("showInterstitialAd", 1), (inter.Calls.Last().method, inter.Calls.Last().args.Length));
    }

    [Fact]
    public void SdkSetupReachesTheSdk()
    {
        // TopOn initialisation emits setChannel, setLogDebug and initSDK in that order, which the
        // last six recorded calls check together with the three calls that follow.
        TopOnAdManager.initSDK("app", "key", "p", "store", true);
        TopOnAdManager.initCustomMap("{\"level\":3,\"vip\":true,\"name\":\"x\"}");
        TopOnAdManager.setCustomDataForPlacementID("{\"tag\":\"a\"}", "v1");
        TopOnAdManager.setChannel("other");
        var calls = ATSDKAPI.Calls.TakeLast(6).ToList();
        Assert.Equal(new[] { "setChannel", "setLogDebug", "initSDK", "initCustomMap", "setCustomDataForPlacementID", "setChannel" }, calls.Select(c => c.method));
        Assert.Equal(new object[] { "app", "key" }, calls[2].args);
        // Parsed JSON integers arrive as long (3L) and booleans as bool, so the expected
        // dictionary must use the same types.
        Assert.Equal(new Dictionary<string, object> { { "level", 3L }, { "vip", true }, { "name", "x" } }, calls[3].args[0]);
        Assert.Equal(new object[] { new Dictionary<string, object> { { "tag", "a" } }, "v1" }, calls[4].args);
        Assert.Equal("other", calls[5].args[0]);
        // In TopOn mode none of these calls goes through AndroidJavaClass.
        Assert.Empty(AndroidJavaClass.Calls);
    }

    [Fact]
    public void VideoPostReportsOnlyTheChosenEventAndFirms()
    {
        Video.setParam("u9", "extra9");
        void Reward(int firm) => Video.post(2, new ATCallbackInfo { network_firm_id = firm, network_placement_id = "slot" });
        // With no report URL set, a reward event makes no native call.
        Reward(22);
        Assert.Empty(AndroidJavaClass.Calls);
        sdk.SDKManager.VideoReportUrl = "http://127.0.0.1/report";
        // Event 0 sends nothing, and firms 8 and 15 send nothing while isSendGdt and isSendCsj are
        // false.
        Video.post(0, info);
        Reward(8);
        Reward(15);
        Assert.Empty(AndroidJavaClass.Calls);
        TopOnAdManager.isSendGdt = TopOnAdManager.isSendCsj = true;
        Reward(8);
        Reward(15);
        Reward(22);
        // With both flags on, a reward event for firms 8, 15 and 22 sends one request each, 3 in
        // all.
        Assert.Equal(3, AndroidJavaClass.Calls.Count);
        var args = Native("SendCheckRequest");
        Assert.Equal("http://127.0.0.1/report", args[0]);
        // The body takes user_id and extra from setParam, adsType from the firm id and reward_name
        // from the placement id of the last reward.
        Assert.Equal("{\"user_id\":\"u9\",\"extra\":\"extra9\",\"adsType\":22,\"reward_name\":\"slot\"}", args[1]);
    }

    [Fact]
    public void NativePathHandsEveryCallToTheNativeSdk()
    {
        // With isTopOn false, every call goes through AndroidJavaClass instead of the TopOn
        // singletons.
        TopOnAdManager.isTopOn = false;
        TopOnAdManager.timeOut = 12;
        TopOnAdManager.initFeed("f");
        TopOnAdManager.initVideo("v", "");
        TopOnAdManager.initInterAd("i", "");
        TopOnAdManager.initBanner("b", 0);
        TopOnAdManager.initFullVideo("fv", "");
        Assert.Equal(new[] { "MADInitFeed", "MADInitVideo", "MADInitInterAd", "MADInitBanner", "MADInitFullVideo" }, AndroidJavaClass.Calls.Select(c => c.method));
        // Each init sends its ad type (feed 1, video 2, inter 3, banner 4, full video 5), the
        // placement id and timeOut, here 12.
        Assert.Equal(new object[] { 1, "f", 12, 2, "v", 12, 3, "i", 12, 4, "b", 12, 5, "fv", 12 }, AndroidJavaClass.Calls.SelectMany(c => c.args));
        TopOnAdManager.loadBanner(960, 150);
        TopOnAdManager.showBanner();
        // showBanner passes the height of 150 that was given to loadBanner.
        Assert.Equal(150, Native("MADShowBanner")[0]);
        TopOnAdManager.setParam("u2", "ex2");
        TopOnAdManager.loadVideo();
        TopOnAdManager.loadFullVideo();
        TopOnAdManager.showFullVideo();
        // The native load calls take the extra data before the user id, the reverse of setParam's
        // order.
        Assert.Equal(new object[] { "ex2", "u2" }, Native("MADLoadVideo"));
        Assert.Equal(new object[] { "ex2", "u2" }, Native("MADLoadFullVideo"));
        Assert.Equal(new object[] { "u2" }, Native("MADShowFullVideo"));
        TopOnAdManager.showFeed(1, 99);
        Assert.Equal(99, Native("MADShowFeed")[0]);
        AndroidJavaClass.Answers["MADIsVideoReady"] = true;
        AndroidJavaClass.Answers["MADFeedGetWidth"] = 320f;
        Assert.True(TopOnAdManager.isVideoReady());
        // No answer is set for the interstitial, so its readiness comes back false.
        Assert.False(TopOnAdManager.isInterReady());
        Assert.Equal(320f, TopOnAdManager.feddGetWidth());
        // On the native path getVideoInfo returns an empty string.
        Assert.Equal("", TopOnAdManager.getVideoInfo());
        AndroidJavaClass.Answers.Clear();
        sdk.SDKManager.VideoReportUrl = "http://127.0.0.1/r";
        TopOnAdManager.initSDK("app", "key", "p", "ch", false, true);
        // initSDK on the native path sends the report URL to SetPostUrl along with 2 and the last
        // flag passed to it.
        Assert.Equal(new object[] { "http://127.0.0.1/r", 2, true }, Native("SetPostUrl"));
    }

    [Fact]
    public void QueuedMessagesReachLuaOnePerFrameInOrder()
    {
        // Three messages are queued before any frame runs.
        for (int i = 0; i < 3; i++) TopOnAdManager.callBack("m" + i);
        for (int i = 1; i <= 3; i++)
        {
            // One message reaches Lua per frame, so after frame i the table holds i entries in the
            // order they were queued.
            Step();
            Assert.Equal((double)i, Lua.doString("return #AdManager.msgs"));
        }
        Assert.Equal("m0 m1 m2", Lua.doString("return table.concat(AdManager.msgs, ' ')"));
    }
}
