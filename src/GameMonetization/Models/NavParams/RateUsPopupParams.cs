/*
 * Popup parameters that add the rate-us reward duration and forward the other arguments unchanged
 * to PopupParams; RateUsController builds them with content type RateUsPopup.
 */
using System;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;

namespace GameMonetization.Models.NavParams
{
    public class RateUsPopupParams : PopupParams
    {
        public int RateUsRewardSubscriptionDuration;
        
        public RateUsPopupParams
        (
            int rateUsRewardSubscriptionDuration,
            string contentType,
            NavigationType navigationType = NavigationType.Queue,
            Action<GameObject, Action> customOpeningAnimation = null,
            bool forceShow = false) : base(contentType, navigationType, customOpeningAnimation, forceShow)
        {
            RateUsRewardSubscriptionDuration = rateUsRewardSubscriptionDuration;
        }
    }
}
