/*
 * Async popup parameters fixed to the SubscriptionPopup content type, adding deeplink and
 * user-initiated flags and passing every other argument unchanged to AsyncPopupParams. By default
 * they use a 9999-second wait with the loading overlay shown. RateUsController passes a 30-second
 * wait, deeplink true and user-initiated false when a player declines rating.
 */
using System;
using PanAssetManagement.References;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;
using TypeReference = PanAssetManagement.References.TypeReference;

namespace GameMonetization.Models.NavParams
{
    public class SubscriptionAsyncPopupParams : AsyncPopupParams
    {
        public bool IsDeeplink;
        public bool IsUserInitiated;
        
        public SubscriptionAsyncPopupParams
        (
            bool isDeeplink,
            bool isUserInitiated,
            int waitTimeInSeconds = 9999,
            bool showLoadingOverlay = true,
            string loadingOverlayContentType = null,
            NavigationType navigationType = NavigationType.Queue,
            Action<GameObject, Action> customOpeningAnimation = null,
            bool forceShow = false) 
            : 
            base("SubscriptionPopup", 
                waitTimeInSeconds, 
                showLoadingOverlay, 
                loadingOverlayContentType, 
                navigationType, 
                customOpeningAnimation, 
                forceShow)
        {
            IsDeeplink = isDeeplink;
            IsUserInitiated = isUserInitiated;
        }
    }
}
