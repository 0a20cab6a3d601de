/*
 * Turns game events from purchases, subscriptions, the rate-us popup, ads and deeplink checks into
 * named analytics events, each with a small parameter dictionary. Initialize hooks these static
 * events and Destroy unhooks them, and the finalizer also calls Destroy. Report sends one event to
 * Unity Analytics, to Facebook app events through FacebookController's deferred call, and to the
 * AdjustController singleton. Successful purchases skip Report and go only to FB.LogPurchase.
 * Startup is chained: once the deeplink check completes, PanGm is started after the Adjust id
 * callback, and FirstSession is reported once Facebook is initialized.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Game.Scripts.Views.Popups;
using GameMonetization.Controllers;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;


namespace Dranolio.Plugins.PanAnalytics
{
    public class PanAnalyticsController
    {
        #region Variables

        /// <summary>
        /// Logs at Debug level under the class name.
        /// </summary>
        protected readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(PanAnalyticsController).Name, DebugLevels.Debug);

        #endregion


        #region Initialization-Destruction

        public PanAnalyticsController()
        {
        }

        /// <summary>
        /// The events are static, so handlers stay attached to this instance until Destroy removes
        /// them.
        /// </summary>
        public virtual void Initialize()
        {
            IapController.PurchaseItemStarted += OnPurchaseItemStarted;
            IapController.PurchaseItemSuccessful += OnPurchaseItemSuccessful;
            IapController.SubscriptionStarted += OnSubscriptionStarted;
            RateUsPopup.RateUsResponded += OnRateUsResponded;
            PanAd.PanAd.AdFinished += OnAdFinished;
            DeeplinkController.DeeplinkCheckCompleted += OnDeeplinkCheckCompleted;
        }

        /// <summary>
        /// OnFacebookInitialized is removed here as well, although it is only added when Facebook
        /// was not ready at deeplink time; removing a handler that was never added does nothing in
        /// C#.
        /// </summary>
        public virtual void Destroy()
        {
            IapController.PurchaseItemStarted -= OnPurchaseItemStarted;
            IapController.PurchaseItemSuccessful -= OnPurchaseItemSuccessful;
            IapController.SubscriptionStarted -= OnSubscriptionStarted;
            RateUsPopup.RateUsResponded -= OnRateUsResponded;
            PanAd.PanAd.AdFinished -= OnAdFinished;
            DeeplinkController.DeeplinkCheckCompleted -= OnDeeplinkCheckCompleted;
            FacebookController.Initialized -= OnFacebookInitialized;
        }

        ~PanAnalyticsController()
        {
            Destroy();
        }

        #endregion

        /// <summary>
        /// Runs once: it detaches itself first, so a later deeplink check does not start PanGm
        /// again or report FirstSession twice.
        /// </summary>
        private void OnDeeplinkCheckCompleted(bool isDeeplink, string deeplinkSource)
        {
            DeeplinkController.DeeplinkCheckCompleted -= OnDeeplinkCheckCompleted;
            // PanGm initialization waits for the Adjust id callback rather than running here
            // directly.
            Singleton<AdjustController>.Instance.DoAfterReceivingAdjustIdCallback(InitializePanGm); //First init pangm
            // If Facebook is already up, the handler runs at once; otherwise it waits for the
            // Initialized event.
            if (Singleton<FacebookController>.Instance.IsInitialized)
            {
                OnFacebookInitialized(Singleton<FacebookController>.Instance.IsInitialized);
            }
            else
            {
                FacebookController.Initialized += OnFacebookInitialized;
            }
        }

        private void OnFacebookInitialized(bool isInitialized)
        {
            FacebookController.Initialized -= OnFacebookInitialized;
            // FirstSession is sent only in the player's first session, with the non-empty referral
            // source.
            if (PanPlayerData.IsFirstSession)
            {
                Report("FirstSession", new Dictionary<string, object>
                {
                    {"Source", PanPlayerData.GetNonEmptyRefSource()}
                });
            }
        }

        public void Report(string eventName, Dictionary<string, object> parameters)
        {
            AnalyticsEvent.Custom(eventName, parameters);
            // The lambda captures this same dictionary object, and 1 is passed as the value to sum
            // for the event.
            FacebookController.DoAfterFacebookInitialized(() => { FB.LogAppEvent(eventName, 1, parameters); });
            // The AdjustController receives only the event name; the parameters go to the other
            // two sinks.
            Singleton<AdjustController>.Instance.LogEvent(eventName);
            Log.Info($"Reported {eventName} event");
        }

        private void OnAdFinished(AdFormat adFormat, AdUserResult adUserResult)
        {
            // Banner and offer-wall results are dropped; every other format is reported with its
            // enum name and the user result.
            if (adFormat == AdFormat.Banner || adFormat == AdFormat.OfferWall)
            {
                return;
            }

            Report("Ad", new Dictionary<string, object>
            {
                {"Type", adFormat.ToString()},
                {"Result", adUserResult.ToString()}
            });
        }


        private void OnSubscriptionStarted(ProductMetadata productMetadata, bool userInitiated)
        {
            // Subscriptions that the user did not start are not reported.
            if (userInitiated)
            {
                Report("Subscription Started", new Dictionary<string, object>
                {
                    {"Name", productMetadata.localizedTitle},
                    {"Source", PanPlayerData.GetNonEmptyRefSource()}
                });
            }
        }

        private void OnPurchaseItemSuccessful(IapController.LocalProduct localProduct, bool userInitiated)
        {
            if (userInitiated)
            {
                // localizedPrice is a decimal in Unity IAP; FB.LogPurchase takes a float price
                // plus the ISO currency code.
                var price = (float) localProduct.Metadata.localizedPrice;
                var currency = localProduct.Metadata.isoCurrencyCode;
                var parameters = new Dictionary<string, object>
                {
                    {"Content ID", localProduct.IapProduct.Id},
                    {"Product Title", localProduct.Metadata.localizedTitle},
                    {"Description", localProduct.Metadata.localizedDescription},
                    {"Transaction Identifier", localProduct.TransactionId},
                    {"Source", PanPlayerData.GetNonEmptyRefSource()}
                };
                // Purchases bypass Report, so Unity Analytics and the AdjustController receive no
                // event for them here.
                FB.LogPurchase(price, currency, parameters);
            }
        }

        /// <summary>
        /// Reported on every purchase start, with no user-initiated check.
        /// </summary>
        private void OnPurchaseItemStarted(IapController.IapProduct inAppProduct)
        {
            Report("Payment Initialized", new Dictionary<string, object>
            {
                {"Type", inAppProduct.Type},
                {"Source", PanPlayerData.GetNonEmptyRefSource()}
            });
        }

        private void OnRateUsResponded(bool isSuccess)
        {
            if (isSuccess)
            {
                Report("RateUsGift", new Dictionary<string, object>
                {
                    {"Source", PanPlayerData.GetNonEmptyRefSource()}
                });
            }
        }

        /// <summary>
        /// Wraps the static PanGm.Initialize so it can be handed over as a parameterless callback.
        /// </summary>
        private void InitializePanGm()
        {
            PanGm.Initialize();
        }

        /// <summary>
        /// Buckets value into ranges of categorySize, with everything above maxValue in one bucket.
        /// For example, value 7 with size 5 gives "6-10", and value 25 with max 20 gives "&gt;20". A
        /// value equal to maxValue still gets a range.
        /// </summary>
        protected string Categorize(int value, int maxValue, int categorySize)
        {
            if (value > maxValue)
            {
                // Any value above the cap gives one label, whatever categorySize is.
                return ">" + maxValue;
            }

            // Value 10 with size 5 gives Ceiling(2) * 5 = 10 and a lower bound of 10 - 4 = 6, so
            // "6-10"; whole-number floats print with no decimals.
            var upperBound = (float) Math.Ceiling(value * 1f / categorySize) * categorySize;
            return (upperBound - (categorySize - 1)) + "-" + upperBound;
        }
    }
}
