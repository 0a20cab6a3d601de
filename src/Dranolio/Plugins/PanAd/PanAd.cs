using System;
using System.Collections.Generic;

namespace Dranolio.Plugins.PanAd
{
    /// <summary>
    /// Ad results shared by the ad controller and its listeners (analytics, game server reporting).
    /// </summary>
    public static class PanAd
    {
        public static event Action<AdFormat, AdNetworkResult> AdRequestResult;
        public static event Action<AdFormat, AdUserResult> AdFinished;

        /// <summary>
        /// Filled in before a result is raised, so listeners can read the format's entry.
        /// </summary>
        public static readonly Dictionary<AdFormat, AdInfo> AdInfoDictionary = new Dictionary<AdFormat, AdInfo>();

        public static bool IsBannerVisible { get; internal set; }

        internal static void RaiseAdRequestResult(AdFormat adFormat, AdNetworkResult result, string networkName)
        {
            AdInfoDictionary[adFormat] = new AdInfo { NetworkName = networkName };
            AdRequestResult?.Invoke(adFormat, result);
        }

        internal static void RaiseAdFinished(AdFormat adFormat, AdUserResult result)
        {
            AdFinished?.Invoke(adFormat, result);
        }
    }
}
