/*
 * Supplies game-wide settings: the reporting server URL, numeric platform and environment codes
 * derived from the Unity runtime, a per-platform subscription switch and the client version as a
 * float. GameId and StoreUrl are virtual, with empty defaults for a subclass to override.
 */
using System.Globalization;
using UnityEngine;

namespace Dranolio.Models
{
    public class PanGameConfig
    {
        public const string GoogleSdkVersion = "7.10.1";
        
        /// <summary>
        /// The environment variable is read on each access and wins when set; otherwise the
        /// built-in URL is returned.
        /// </summary>
        public static string PanReportingServerUrl => System.Environment.GetEnvironmentVariable("PAN_SERVER_URL") ?? "https://gm.studio.example";

        public virtual int GameId => 0;

        public virtual string StoreUrl => string.Empty;

        public string AppName => Application.productName;

        public static int PlatformId
        {
            get
            {
                // iOS maps to 2, Android to 1, and the editor or any other platform to 0.
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return 2;
                    case RuntimePlatform.Android:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        public static byte Environment
        {
            get
            {
                if (Debug.isDebugBuild)
                    return 1; // Development
                return 3; // Production
            }
        }

        public static bool IsSubscriptionModeActive
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return false;
                    case RuntimePlatform.Android:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse with a dot on any device locale; a version such
        /// as "1.2.3" is not a valid float, and float.Parse throws.
        /// </summary>
        public static float ClientVersion => float.Parse(Application.version, CultureInfo.InvariantCulture);
    }
}
