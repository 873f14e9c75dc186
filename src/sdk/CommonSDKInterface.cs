/*
 * Forwards ad and report calls to static methods of one Java class. Each public method hands its
 * own name and arguments to CallStatic, and the ready, loading and size queries read a bool or
 * float back. Feed, rewarded video, interstitial, banner and full-screen video each follow the
 * same pattern: Init with type, code id and timeout, then Load, Show and ready checks.
 */
using UnityEngine;

namespace sdk
{
    /// <summary>
    /// Hands each ad and report call, with its arguments, to the native SDK's Java class.
    /// </summary>
    public class CommonSDKInterface
    {
        /// <summary>
        /// Public so that SDKManager can open the same Java class for its own call; renaming it
        /// here moves both.
        /// </summary>
        public const string JavaClassName = "sdk.CommonSDKInterface";

        private readonly AndroidJavaClass javaClass = new AndroidJavaClass(JavaClassName);

        /// <summary>
        /// CallStatic picks the Java method by name and by the C# types of the arguments. So an
        /// int, string or bool here must match the Java parameter type in the same position.
        /// </summary>
        private void Call(string method, params object[] args)
        {
            javaClass.CallStatic(method, args);
        }

        /// <summary>
        /// The generic type is part of the Java signature looked up, so it must match the Java
        /// method's return type.
        /// </summary>
        private bool CallBool(string method)
        {
            return javaClass.CallStatic<bool>(method);
        }

        private float CallFloat(string method)
        {
            return javaClass.CallStatic<float>(method);
        }

        public void SetPostUrl(string url, int sendType, bool bUseAvmGDT) { Call("SetPostUrl", url, sendType, bUseAvmGDT); }
        public void SendCheckRequest(string url, string json) { Call("SendCheckRequest", url, json); }

        public void MADInitFeed(int type, string codeId, int timeOut) { Call("MADInitFeed", type, codeId, timeOut); }
        public void MADLoadFeed() { Call("MADLoadFeed"); }
        public void MADShowFeed(int y) { Call("MADShowFeed", y); }
        public void MADRemoveFeed() { Call("MADRemoveFeed"); }
        public bool MADIsFeedReady() { return CallBool("MADIsFeedReady"); }
        public bool MADIsFeedLoading() { return CallBool("MADIsFeedLoading"); }
        public float MADFeedGetWidth() { return CallFloat("MADFeedGetWidth"); }
        public float MADFeedGetHeight() { return CallFloat("MADFeedGetHeight"); }

        public void MADInitVideo(int type, string codeId, int timeOut) { Call("MADInitVideo", type, codeId, timeOut); }
        /// <summary>
        /// extra comes before userId. Swapped arguments would still match the Java signature, since
        /// both are strings.
        /// </summary>
        public void MADLoadVideo(string extra, string userId) { Call("MADLoadVideo", extra, userId); }
        public void MADShowVideo() { Call("MADShowVideo"); }
        public bool MADIsVideoReady() { return CallBool("MADIsVideoReady"); }
        public bool MADIsVideoLoading() { return CallBool("MADIsVideoLoading"); }

        public void MADInitInterAd(int type, string codeId, int timeOut) { Call("MADInitInterAd", type, codeId, timeOut); }
        public void MADLoadInter() { Call("MADLoadInter"); }
        public void MADShowInter() { Call("MADShowInter"); }
        public bool MADIsInterReady() { return CallBool("MADIsInterReady"); }
        public bool MADIsInterLoading() { return CallBool("MADIsInterLoading"); }

        public void MADInitBanner(int type, string codeId, int timeOut) { Call("MADInitBanner", type, codeId, timeOut); }
        public void MADLoadBanner() { Call("MADLoadBanner"); }
        public void MADShowBanner(int y) { Call("MADShowBanner", y); }
        public void MADRemoveBanner() { Call("MADRemoveBanner"); }
        public void MADHideBanner() { Call("MADHideBanner"); }
        public void MADReshowBanner() { Call("MADReshowBanner"); }
        public bool MADBannerIsReady() { return CallBool("MADBannerIsReady"); }
        public bool MADBannerLoading() { return CallBool("MADBannerLoading"); }

        public void MADInitFullVideo(int type, string codeId, int timeOut) { Call("MADInitFullVideo", type, codeId, timeOut); }
        public void MADLoadFullVideo(string extra, string userId) { Call("MADLoadFullVideo", extra, userId); }
        /// <summary>
        /// Unlike MADShowVideo, showing a full-screen video passes userId again.
        /// </summary>
        public void MADShowFullVideo(string userId) { Call("MADShowFullVideo", userId); }
        public bool MADIsFullVideoReady() { return CallBool("MADIsFullVideoReady"); }
        public bool MADIsFullVideoLoading() { return CallBool("MADIsFullVideoLoading"); }
    }
}
