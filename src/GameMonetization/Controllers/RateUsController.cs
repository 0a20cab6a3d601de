/*
 * Offers a rate-us popup with a short VIP reward to some deeplink sessions after a failed
 * purchase. Initialize prepares the RateBox dialog and, once remote settings arrive, rolls a
 * random number against RateUsProbability. Eligible users get a handler on
 * IapController.PurchaseItemFailed. That handler waits for PurchaseFailedOverlay to close, then
 * swaps the open popup for RateUsPopup. A positive RateUsPopup response grants VIP for
 * RateUsRewardSubscriptionDuration minutes.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Game.Scripts.Controllers;
using Game.Scripts.Models;
using Game.Scripts.Views.Popups;
using GameMonetization.Models.NavParams;
using I2.Loc;
using Dranolio.Models;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GameMonetization.Controllers
{
    public class RateUsController : Singleton<RateUsController>
    {
        protected PanLog Log = new PanLog(nameof(RateUsController));

        /// <summary>
        /// Localization term keys under RateUs/ for the native dialog texts.
        /// </summary>
        private const string _rootPath = "RateUs/";
        private const string _rateUsTitlePath = _rootPath + "NativeTitle";
        private const string _rateUsDescriptionPath = _rootPath + "NativeDescription";
        private const string _rateUsRatePath = _rootPath + "RateButton";
        private const string _rateUsNotInterestedPath = _rootPath + "NotInterested";

        /// <summary>
        /// Set by the roll in Initialize and held in an anti-cheat ObscuredBool.
        /// </summary>
        [HideInInspector]
        public ObscuredBool IsUserEligibleForRateUs;

        /// <summary>
        /// Remote values with local defaults; the reward duration is read as minutes by
        /// GiveSubscriptionReward.
        /// </summary>
        public RemoteFloat RateUsProbability = new RemoteFloat("rateUsProbability", 0.1f);
        public RemoteInt RateUsRewardSubscriptionDuration = new RemoteInt("rateUsRewardSubscriptionDuration", 3);
        public RemoteInt RateUsTotalPlayCount = new RemoteInt("rateUsTotalPlayCount", 5);
        
        public void Initialize()
        {
            Log.Info("Initialize");
            
            // The RateBox is set up at once, while eligibility waits for remote settings so the
            // remote probability is used.
            InitializeRateBox();
            
            PanGmRemoteSettings.DoAfterInitialized(() =>
            {
                if (PanPlayerData.IsDeeplinkMode)
                {
                    // Example: with probability 0.1, a roll of 0.07 is eligible and 0.42 is not; a
                    // roll equal to the probability also counts.
                    float value = UnityEngine.Random.value;
                    float rateUsProbability = (float) RateUsProbability;

                    if (GameMonetizationController.SimulateRateUs)
                    {
                        Log.Error("!!! SIMULATING RATE US !!!");
                        // 1 makes every roll eligible, since Random.value never exceeds 1.
                        rateUsProbability = 1;
                    }
                    
                    IsUserEligibleForRateUs = value <= rateUsProbability;
                    // The log shows the remote probability, not the simulated 1.
                    Log.Info($"It is a deeplink session. Rolled dice User: {value}, Requirement: {(float) RateUsProbability}");

                    if (IsUserEligibleForRateUs)
                    {
                        Log.Info("User is ELIGIBLE for rate us");
                        
                        // Only eligible users listen for purchase failures, so only they reach the
                        // rate-us popup through this class.
                        IapController.PurchaseItemFailed += OnPurchaseItemFailed;
                    }

                    else
                    {
                        Log.Info("User is NOT eligible. Rate Us will NOT be shown");
                    }
                }

                else
                {
                    Log.Info("It is NOT deeplink session. Rate Us will NOT be shown");
                }
            });
        }

        private void InitializeRateBox()
        {
            // AppName must be set before the title is fetched with applyParameters, so the title
            // can include the app name.
            GameController.Instance.LocalizationParamsManager.SetParameterValue(
                "AppName", GameConfig.Instance.AppName);
            
            PaperPlaneTools.RateBox.Instance.DebugMode = false;
            PaperPlaneTools.RateBox rateBox = PaperPlaneTools.RateBox.Instance;

            string storeUrl = GetStoreUrl();
            const int minSessionCount = 0;
            const int delayAfterInstallInSeconds = 0;

            // All counts and delays are zero, so an internet connection is the only condition
            // RateBox is given.
            var rateBoxConditions = new PaperPlaneTools.RateBoxConditions()
            {
                MinSessionCount = minSessionCount,
                MinCustomEventsCount = 0,
                DelayAfterInstallInSeconds = delayAfterInstallInSeconds,
                DelayAfterLaunchInSeconds = 0,
                PostponeCooldownInSeconds = 0,
                RequireInternetConnection = true
            };

            var texts = new PaperPlaneTools.RateBoxTextSettings()
            {
                Title = LocalizationManager.GetTermTranslation(_rateUsTitlePath, applyParameters: true),
                Message = LocalizationManager.GetTermTranslation(_rateUsDescriptionPath),
                RateButtonTitle = LocalizationManager.GetTermTranslation(_rateUsRatePath),
                PostponeButtonTitle = LocalizationManager.GetTermTranslation(_rateUsNotInterestedPath),
                RejectButtonTitle = null,
            };
            
            rateBox.Init(storeUrl, rateBoxConditions, texts, new PaperPlaneTools.RateBoxSettings()
            {
                UseIOSReview = true
            });
        }
        
        public void Show()
        {
            // Shows the RateBox dialog configured in InitializeRateBox.
            PaperPlaneTools.RateBox.Instance.Show();
        }

        private void OnPurchaseItemFailed(IapController.IapProduct iapProduct, PurchaseFailureReason purchaseFailureReason, bool userInitiated)
        {
            Log.Info("Wait for purchase failed to be closed");
            // One handler waits however many failures came; it is removed when
            // PurchaseFailedOverlay closes.
            Nav.Overlay.Closed -= OverlayOnClosed;
            Nav.Overlay.Closed += OverlayOnClosed;
        }

        private void OverlayOnClosed(string contentType)
        {
            // Other overlays closing leave the handler subscribed.
            if (contentType != "PurchaseFailedOverlay") return;
            
            Log.Info("Close subscription popup and open rate us popup");
            
            Nav.Overlay.Closed -= OverlayOnClosed;
            // Subscribed before the popup opens; OnRateUsResponded removes it after the first
            // answer.
            RateUsPopup.RateUsResponded += OnRateUsResponded;
            
            // Closes the current popup first, then queues RateUsPopup with the reward duration.
            Nav.Popup.CloseAndDo(() =>
            {
                Nav.Popup.Register(new RateUsPopupParams(RateUsRewardSubscriptionDuration, "RateUsPopup")
                {
                    CloseCallback = isSuccess =>
                    {
                        if (isSuccess == false)
                        {
                            Log.Info("Re-open subscription popup if user declines rating.");
                            // A decline queues the subscription popup again as a deeplink popup,
                            // not user-initiated, with a 30-second wait.
                            Nav.Popup.Register(new SubscriptionAsyncPopupParams(true, false, 30));
                        }
                    },
                });
            });
        }

        private void OnRateUsResponded(bool isSuccess)
        {
            RateUsPopup.RateUsResponded -= OnRateUsResponded;
            
            if (isSuccess)
            {
                GiveSubscriptionReward();
            }
        }

        public void GiveSubscriptionReward()
        {
            Log.Info("Give User Reward Subscription");
            
            // Example: with duration 3, the gift expiry and the VIP expiry both land 3 minutes
            // from now, and VIP gets an empty receipt.
            PanPlayerData.RateUsGiftExpireDate = DateTime.UtcNow.AddMinutes(RateUsRewardSubscriptionDuration);

            PlayerData.Instance.SetVipState(true, String.Empty,  DateTime.UtcNow.AddMinutes(RateUsRewardSubscriptionDuration).ToUnixTimestamp());
        }
        
        private string GetStoreUrl()
        {
            // iOS and the Windows editor get the write-review action appended, Android uses the
            // plain store URL, and any other platform gets an empty URL.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.IPhonePlayer:
                {
                    return GameConfig.Instance.StoreUrl + "?action=write-review";
                }
                case RuntimePlatform.Android:
                {
                    return GameConfig.Instance.StoreUrl;
                }
                default:
                {
                    return String.Empty;
                }
            }
        }
    }
}
