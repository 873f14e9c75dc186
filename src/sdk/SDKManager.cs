using System;
using UnityEngine;

namespace sdk
{
    /// <summary>
    /// Settings and native SDK access shared by the game.
    /// </summary>
    public class SDKManager
    {
        public static string AudioUpUrl = "";
        public static string VideoReportUrl = "";

        /// <summary>
        /// "ip:port" of the protection SDK's login address, empty until the native side gives one.
        /// </summary>
        private static string taiJiDunIpPort = "";

        public CommonSDKInterface CommonSDKInterface = new CommonSDKInterface();

        public static void RequestTaiJiDunLoginIpPort()
        {
            taiJiDunIpPort = new AndroidJavaClass(CommonSDKInterface.JavaClassName).CallStatic<string>("RequestTaiJiDunLoginIpPort") ?? "";
        }

        /// <summary>
        /// The url sent through the protection address when one was given, else the url itself.
        /// </summary>
        public static string GetSaveUrl(string url)
        {
            if (string.IsNullOrEmpty(taiJiDunIpPort) || string.IsNullOrEmpty(url))
            {
                return url;
            }
            string[] ipPort = taiJiDunIpPort.Split(':');
            UriBuilder builder = new UriBuilder(url);
            builder.Host = ipPort[0];
            if (ipPort.Length > 1)
            {
                builder.Port = int.Parse(ipPort[1]);
            }
            return builder.Uri.ToString();
        }
    }
}
