/*
 * Names the kinds of navigation content as string constants. Each value matches its constant's
 * name, so callers such as the general information popup parameters can pass a content type to the
 * navigation base class.
 */
using System;

namespace Dranolio.Plugins.PanNavigation.Models
{
    [Serializable]
    public class ContentTypes
    {
        public const string SubscriptionPopup = "SubscriptionPopup";
        public const string RateUsPopup = "RateUsPopup";
        public const string PurchaseSuccessOverlay = "PurchaseSuccessOverlay";
        public const string PurchaseFailedOverlay = "PurchaseFailedOverlay";
        public const string MainMenuPanel = "MainMenuPanel";
        public const string GeneralInfoPopup = "GeneralInfoPopup";
        public const string UpdateRequiredPopup = "UpdateRequiredPopup";
        public const string LoadingOverlay = "LoadingOverlay";
        public const string NoInternetOverlay = "NoInternetOverlay";
    }
}
