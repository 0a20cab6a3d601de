/*
 * Drives the example game end to end to check its subscription offer, purchases, rate-us gift, VIP
 * button, ads and analytics test panel. Each [Fact] hands the names of one or more static bodies
 * to Sandbox.Run. Bodies passed together run as consecutive launches, so a later body sees the
 * earlier one as a previous session. Bodies set static switches before TestGame.Run, such as store
 * prices, deeplink, platform or purchase approval, and server settings through its configure
 * callback. They then step frames with EngineHost and read the popup, overlay and landing through
 * the helpers below. Analytics, Facebook and Adjust activity is checked from recorded lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanStats;
using Facebook.Unity;
using Game.Scripts.Models;
using Game.Scripts.Views.Elements;
using Game.Scripts.Views.Elements.Subscription;
using Game.Scripts.Views.Popups;
using GameMonetization.Controllers;
using GameMonetization.Models.NavParams;
using GameServerStandIn;
using PaperPlaneTools;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Scene = Example.Scene;

namespace Game.Tests
{
    public class MonetizationTests
    {
        /// <summary>
        /// The bodies it names are the public static methods below. Several names run one after
        /// another, which the multi-session facts rely on.
        /// </summary>
        private static void Run(params string[] bodies) => Sandbox.Run(typeof(MonetizationTests), bodies);

        /// <summary>
        /// The as cast makes this null both when no popup is open and when another popup is open.
        /// WaitForOffer and the assertions read that null as no offer.
        /// </summary>
        private static SubscriptionAsyncPopup Offer => Nav.Popup.ActivePopupView as SubscriptionAsyncPopup;

        /// <summary>
        /// Reads the popup's private _activeLandingElement by name, so it needs Offer to be
        /// non-null first. WaitForOffer checks Offer before it reads Landing.
        /// </summary>
        private static SubscriptionLandingElementBase Landing => Scene.Get<SubscriptionLandingElementBase>(Offer, "_activeLandingElement");

        /// <summary>Presses the owner's button of that name (a landing's: the object of its field).</summary>
        private static void Press(Component owner, string button) => owner.transform.Find(button).GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// Reads a private Text field by its name, so the check sees the string the landing or
        /// popup actually filled in.
        /// </summary>
        private static string Text(Component owner, string field) => Scene.Get<Text>(owner, field).text;

        /// <summary>
        /// The null-conditional makes this false rather than throwing when no overlay is open.
        /// </summary>
        private static bool Overlay(string contentType) => Nav.Overlay.ActiveOverlayView?.ContentType == contentType;

        /// <summary>
        /// Counts every recorded event of that name in the current body, so an expected 1 also
        /// proves the event was not repeated.
        /// </summary>
        private static int Sent(string eventName) => AnalyticsEvent.Sent.Count(e => e.Key == eventName);

        /// <summary>
        /// Used as a configure callback. With this setting the offer opens in a single-launch run,
        /// while without it the offer only appears from the second session on.
        /// </summary>
        private static void Forced(GameServer server) => server.Settings["forceSubscription"] = true;

        /// <summary>
        /// The expiry is one day ahead in Unix seconds, so the VIP state stays valid for the whole
        /// body.
        /// </summary>
        private static void MakeVip() => PlayerData.Instance.SetVipState(true, "receipt", DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds());

        /// <summary>Waits until the offer is open with its landing and the loading overlay is gone.</summary>
        private static SubscriptionAsyncPopup WaitForOffer()
        {
            // The && order matters: Offer is tested before Landing reads a field of it. 900 caps
            // the wait, and a false result fails the assertion instead of looping forever.
            Assert.True(EngineHost.RunUntil(() => Offer != null && Landing != null && Landing.gameObject.activeSelf && Nav.Overlay.ActiveOverlayView == null, 900));
            return Offer;
        }

        // The first session gets the loading overlay, the banner and the FirstSession event; later sessions the offer.
        [Fact]
        public void StartUpOffersTheSubscriptionFromTheSecondSession() => Run(nameof(FirstSession), nameof(SecondSession));

        /// <summary>
        /// On the first launch the loading overlay is up at once and gone within 300 frames, with
        /// no popup. A launch without a link reports its source as Organic, both in the
        /// FirstSession event and in the handshake request.
        /// </summary>
        public static void FirstSession() => TestGame.Run(game =>
        {
            Assert.True(Overlay("LoadingOverlay"));
            EngineHost.Frames(300);
            Assert.Null(Nav.Overlay.ActiveOverlayView);
            Assert.Null(Nav.Popup.ActivePopupView);
            Assert.True(IapController.Instance.IsInitialized);
            Assert.Equal(GameConfig.Instance.StoreUrl, RateBox.Instance.AppStoreUrl);
            Assert.Equal("Organic", AnalyticsEvent.Sent.Single(e => e.Key == "FirstSession").Value["Source"]);
            Assert.Equal("Organic", game.Server.Requests.Single(r => r.Path == "/handshake").Field("refSource"));
            Assert.Single(FB.AppEvents, e => e.Name == "FirstSession");
            // Adjust events are matched by token, looked up from the event name in the config's
            // AdjustEventDictionary.
            Assert.Single(Adjust.TrackedEvents, e => e.EventToken == GameConfig.Instance.AdjustEventDictionary["FirstSession"]);
        });

        public static void SecondSession() => TestGame.Run(game =>
        {
            // Unlike the first launch, no loading overlay is open at the start.
            Assert.Null(Nav.Overlay.ActiveOverlayView);
            WaitForOffer();
            Assert.Equal("SubscriptionLanding1", Landing.name);
            // Zero here shows that FirstSession is sent only on the first launch, and that the
            // recorded events start empty in each body.
            Assert.Equal(0, Sent("FirstSession"));
            // The close button becomes active only after some frames, so the body waits for it
            // before pressing.
            Assert.True(EngineHost.RunUntil(() => Landing.transform.Find("_closeButton").gameObject.activeInHierarchy));
            Press(Landing, "_closeButton");
            Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null, 300));
        });

        // The forced offer shows the remote landing with the store's prices over the borrowed video; links, restore.
        [Fact]
        public void OfferShowsTheRemoteLandingWithStorePrices() => Run(nameof(OfferContent));

        public static void OfferContent()
        {
            // Set before TestGame.Run, so the store holds this yearly price when the game reads
            // its products. The weekly price shows as $4.99 without being set here.
            StandInStore.Prices["boom_group1_yearly"] = 29.99m;
            TestGame.Run(game =>
            {
                var offer = WaitForOffer();
                var landing = Assert.IsType<SubscriptionLandingElement2>(Landing);
                // Prices are shown as the store's price with a dollar sign and a "per week" or
                // "per year" suffix, e.g. 29.99m becomes "$29.99 per year".
                Assert.Equal("$4.99 per week", Text(landing, "_weeklyPriceText"));
                Assert.Equal("$29.99 per year", Text(landing, "_priceText"));
                // VideoHandler is shared by everything that shows the video. While the offer is
                // open, it plays under the popup's _background.
                var video = VideoHandler.Instance;
                var background = Scene.Get<Transform>(offer, "_background");
                Assert.True(video.Video.isPlaying);
                Assert.Same(background, video.transform.parent);
                Press(Landing, "_privacyPolicyText");
                Press(Landing, "_termsOfUseText");
                // TakeLast(2) compares only the two most recent URLs, in press order, and ignores
                // anything opened earlier in the launch.
                Assert.Equal(new[] { "http://legal-pages.example/privacy-policy", "http://legal-pages.example/terms-and-conditions" }, Application.OpenedUrls.TakeLast(2));

                // Restoring is for Apple platforms: on Android it reports a failure, without the failed overlay.
                PurchaseFailureReason? failure = null;
                // Subscribed before the press, because the restore failure is reported
                // synchronously within Press. On the default platform the reason is
                // ExistingPurchasePending.
                IapController.PurchaseItemFailed += (product, reason, userInitiated) => failure = reason;
                Press(Landing, "_restoreButton");
                Assert.Equal(PurchaseFailureReason.ExistingPurchasePending, failure);
                Assert.Null(Nav.Overlay.ActiveOverlayView);

                // Closing must give the video back: it stops and leaves _background, so it is not
                // left playing under a closed popup.
                offer.ClosePopup();
                Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null, 300));
                Assert.False(video.Video.isPlaying);
                Assert.NotSame(background, video.transform.parent);
            }, configure: server =>
            {
                Forced(server);
                // Chooses which landing the popup activates. Without it the landing is
                // SubscriptionLanding1, as SecondSession shows.
                server.Settings["activeLanding"] = "SubscriptionLanding2";
            });
        }

        // A deeplink session shows the landing of "deepActiveLanding" with that landing's own texts.
        [Fact]
        public void DeeplinkSessionShowsTheDeeplinkLanding() => Run(nameof(DeeplinkLanding));

        public static void DeeplinkLanding()
        {
            // Set before TestGame.Run so it is in place from the launch's first frame. The landing
            // then comes from deepActiveLanding instead of activeLanding.
            GameBaseController.SimulateDeeplink = true;
            TestGame.Run(game =>
            {
                WaitForOffer();
                var landing = Assert.IsType<SubscriptionLandingElement2>(Landing);
                // The benefits are one Text with line breaks, not separate labels.
                Assert.Equal("- No ads\n- All skins unlocked\n- New content every week", Text(landing, "BenefitsText"));
                Assert.Equal("CONTINUE", Text(landing, "_tryForFreeText"));
            }, configure: server => server.Settings["deepActiveLanding"] = "SubscriptionLanding2");
        }

        // A launch with a link is a deeplink session with the link's source; FirstSession shows one without.
        [Fact]
        public void LaunchWithALinkShowsTheDeeplinkLandingAndReportsItsSource() => Run(nameof(LinkLaunch));

        public static void LinkLaunch()
        {
            // The source parameter is percent-decoded before it is reported, so "Insta%20Ads"
            // arrives as "Insta Ads" in both the handshake field and the FirstSession Source.
            Application.absoluteURL = "snakebooom://open?source=Insta%20Ads";
            TestGame.Run(game =>
            {
                WaitForOffer();
                Assert.IsType<SubscriptionLandingElement2>(Landing);
                Assert.Equal("Insta Ads", game.Server.Requests.Single(r => r.Path == "/handshake").Field("refSource"));
                Assert.Equal("Insta Ads", AnalyticsEvent.Sent.Single(e => e.Key == "FirstSession").Value["Source"]);
            }, configure: server => server.Settings["deepActiveLanding"] = "SubscriptionLanding2");
        }

        // No offer while VIP; the no-internet overlay for a deeplink session offline; the store's failure explained.
        [Fact]
        public void OfferIsHeldBackByItsConditions()
        {
            Run(nameof(NotWhileVip));
            Run(nameof(NoInternet));
            Run(nameof(StoreFailed));
        }

        public static void NotWhileVip() => TestGame.Run(game =>
        {
            // VIP is set at the start of the body. After 600 frames neither the forced offer nor
            // any overlay has appeared.
            MakeVip();
            EngineHost.Frames(600);
            Assert.Null(Nav.Popup.ActivePopupView);
            Assert.Null(Nav.Overlay.ActiveOverlayView);
        }, configure: Forced);

        public static void NoInternet()
        {
            GameBaseController.SimulateDeeplink = true;
            TestGame.Run(game =>
            {
                // A deeplink session started with online: false shows NoInternetOverlay within 600
                // frames. Sixty frames later the offer is still held back behind it.
                Assert.True(EngineHost.RunUntil(() => Overlay("NoInternetOverlay"), 600));
                EngineHost.Frames(60);
                Assert.Null(Nav.Popup.ActivePopupView);
            }, online: false);
        }

        // A forced offer held back by an offline start opens once the server answers again; later popups still open.
        [Fact]
        public void ForcedOfferOpensWhenTheConnectionIsBackAfterAnOfflineStart() => Run(nameof(Forcing), nameof(BackOnline));

        /// <summary>
        /// First launch, with the offer forced. BackOnline has no configure of its own, so the
        /// offer it waits for depends on this launch having run first.
        /// </summary>
        public static void Forcing() => TestGame.Run(game => WaitForOffer(), configure: Forced);

        public static void BackOnline() => TestGame.Run(game =>
        {
            Assert.True(EngineHost.RunUntil(() => Overlay("NoInternetOverlay"), 600));
            // Pointing PAN_SERVER_URL at the running server restores the connection. Once the
            // game's connection check succeeds, the held-back offer opens.
            Environment.SetEnvironmentVariable("PAN_SERVER_URL", game.Server.Url);
            WaitForOffer().ClosePopup();
            Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null, 300));
            // Registering the popup again by hand shows that closing the first offer left the
            // popup queue able to open it again.
            Nav.Popup.Register(new SubscriptionAsyncPopupParams(false, true));
            WaitForOffer();
        }, online: false);

        public static void StoreFailed()
        {
            // With no configured products, store initialization fails, which the body waits for
            // through InitializationFailed.
            GameConfig.Instance.IapProducts.Clear();
            TestGame.Run(game =>
            {
                Assert.True(EngineHost.RunUntil(() => IapController.Instance.InitializationFailed, 300));
                // With the store failed, asking for the offer shows a GeneralInformationPopup with
                // a generic error title instead of the subscription popup.
                Nav.Popup.Register(new SubscriptionAsyncPopupParams(false, true));
                Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView is GeneralInformationPopup, 300));
                Assert.Equal("Something went wrong. Please try again later.", Text(Nav.Popup.ActivePopupView, "_title"));
            });
        }

        // While the store answers unpaid, the purchase fails with the failed overlay and no VIP.
        [Fact]
        public void UnpaidPurchaseFails() => Run(nameof(Unpaid));

        public static void Unpaid() => TestGame.Run(game =>
        {
            PurchaseFailureReason? failure = null;
            // Subscribed before the press. It keeps the last failure reason reported.
            IapController.PurchaseItemFailed += (product, reason, userInitiated) => failure = reason;
            WaitForOffer();
            // Unlike ApprovedSession, this body does not set StandInStore.ApprovePurchases, and
            // the store declines the weekly purchase with PaymentDeclined.
            Press(Landing, "WeeklyButton");
            Assert.True(EngineHost.RunUntil(() => Overlay("PurchaseFailedOverlay"), 300));
            Assert.Equal(PurchaseFailureReason.PaymentDeclined, failure);
            Assert.False(PanPlayerData.IsVip);
            // The offer stays open behind the failed overlay. Nothing reaches /tracker/payment and
            // Facebook gets no purchase, yet "Payment Initialized" was sent once when the purchase
            // began.
            Assert.NotNull(Offer);
            Assert.DoesNotContain(game.Server.Requests, r => r.Path == "/tracker/payment");
            Assert.Equal(1, Sent("Payment Initialized"));
            Assert.Empty(FB.Purchases);
        }, configure: Forced);

        // An approved purchase validated by the server makes the player VIP until the server's date and is
        // reported; at the next launch the stored receipt is checked again and the server's refusal ends VIP.
        [Fact]
        public void ApprovedPurchaseMakesVipUntilTheServerRefusesTheReceipt() => Run(nameof(Approved), nameof(RefusedAtLaunch));

        public static void Approved() => ApprovedSession(game =>
        {
            Press(Landing, "YearlyButton");
            // The 3000-frame cap leaves room for the purchase to pass the server's validation
            // before the success overlay appears.
            Assert.True(EngineHost.RunUntil(() => Overlay("PurchaseSuccessOverlay"), 3000));
            Assert.True(PanPlayerData.IsVip);
            Assert.Contains("StandInStore", PlayerStats.Get<string>("Receipt"));
            // SubsEndDate must lie within the last minute before now plus seven days. The
            // one-minute slack covers the frames spent since the server set it.
            Assert.InRange(PlayerStats.Get<DateTime>("SubsEndDate"), DateTime.UtcNow.AddDays(7).AddMinutes(-1), DateTime.UtcNow.AddDays(7));
            Assert.Empty(StandInStore.PendingTransactions);

            // Closing the success overlay also ends with no popup open within 300 frames.
            Nav.Overlay.Close();
            Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView == null, 300));
            Assert.Equal(1, Sent("Subscription Started"));
            var purchase = Assert.Single(FB.Purchases);
            // Value, currency and Content ID are compared as one tuple, so a mismatch reports all
            // three together.
            Assert.Equal((4.99f, "USD", "boom_group1_yearly"), (purchase.Value, purchase.Currency, purchase.Parameters["Content ID"]));
            Assert.Single(Adjust.TrackedEvents, e => e.EventToken == GameConfig.Instance.AdjustEventDictionary["Payment Initialized"]);
        });

        public static void RefusedAtLaunch() => TestGame.Run(game =>
        {
            // This launch has no configure, so server.AcceptPayments is not set. The receipt
            // stored by Approved is sent to /tracker/payment, the refusal ends VIP within 600
            // frames, and the stored receipt is cleared.
            Assert.True(EngineHost.RunUntil(() => !PanPlayerData.IsVip, 600));
            Assert.Contains("StandInStore", game.Server.Requests.Single(r => r.Path == "/tracker/payment").Field("receipt"));
            Assert.True(string.IsNullOrEmpty(PlayerStats.Get<string>("Receipt")));
        });

        // A subscription recheck while a purchase awaits its validation leaves that purchase to be confirmed.
        [Fact]
        public void RecheckDuringAPurchaseValidationLeavesThePurchaseConfirmed() => Run(nameof(RecheckDuringValidation));

        public static void RecheckDuringValidation() => ApprovedSession(game =>
        {
            Press(Landing, "YearlyButton");
            // _isValidationInProgress is a private flag read by name. Waiting for it makes the
            // recheck below overlap the purchase's validation.
            Assert.True(EngineHost.RunUntil(() => Scene.Get<bool>(IapController.Instance, "_isValidationInProgress"), 600));
            // A recheck with an unrelated receipt must not drop the purchase awaiting validation.
            // It still reaches the success overlay and leaves nothing pending.
            IapController.Instance.ValidateSubscription("receipt");
            Assert.True(EngineHost.RunUntil(() => Overlay("PurchaseSuccessOverlay"), 3000));
            Assert.Empty(StandInStore.PendingTransactions);
        });

        // A purchase started while the one before is validated is a new payment too, and stays pending until validated.
        [Fact]
        public void PurchaseStartedDuringAValidationIsANewPayment() => Run(nameof(SecondPurchaseDuringValidation));

        public static void SecondPurchaseDuringValidation() => ApprovedSession(game =>
        {
            Press(Landing, "YearlyButton");
            Assert.True(EngineHost.RunUntil(() => Scene.Get<bool>(IapController.Instance, "_isValidationInProgress"), 600));
            // The weekly purchase starts while the yearly one is still being validated.
            Press(Landing, "WeeklyButton");
            Assert.True(EngineHost.RunUntil(() => Sent("Subscription Started") == 2, 3000));
            // Both payments reach the server flagged as user-initiated ("1" each), and each counts
            // as a started subscription and a Facebook purchase.
            Assert.Equal(new[] { "1", "1" }, game.Server.Requests.Where(r => r.Path == "/tracker/payment").Select(r => r.Field("userInitiated")));
            Assert.Equal(2, FB.Purchases.Count);
            Assert.Empty(StandInStore.PendingTransactions);
        });

        // A purchase the store declines after an earlier one was validated reports the product the user tried to buy.
        [Fact]
        public void DeclinedPurchaseAfterAValidatedOneReportsItsOwnProduct() => Run(nameof(DeclinedAfterValidated));

        public static void DeclinedAfterValidated() => ApprovedSession(game =>
        {
            Press(Landing, "YearlyButton");
            Assert.True(EngineHost.RunUntil(() => Overlay("PurchaseSuccessOverlay"), 3000));
            IapController.IapProduct failed = null;
            IapController.PurchaseItemFailed += (product, reason, userInitiated) => failed = product;
            // Declining is switched on only after the yearly purchase succeeded. The weekly
            // failure must then report the weekly product, not the last validated one.
            StandInStore.ApprovePurchases = false;
            IapController.Instance.BuyItem("boom_group1_weekly");
            Assert.True(EngineHost.RunUntil(() => failed != null, 300));
            Assert.Equal("boom_group1_weekly", failed.Id);
        });

        /// <summary>
        /// Shared setup for the purchase bodies. The store approves, the server forces the offer
        /// and accepts payments, and test runs once the offer is fully open. ApprovePurchases is
        /// static, so it is set before the launch.
        /// </summary>
        private static void ApprovedSession(Action<TestGame> test)
        {
            StandInStore.ApprovePurchases = true;
            TestGame.Run(game =>
            {
                WaitForOffer();
                test(game);
            }, configure: server =>
            {
                Forced(server);
                server.AcceptPayments = true;
            });
        }

        // In an eligible deeplink session a failed purchase leads to rate-us; rating gives the gift once, even after an
        // earlier failure the player did not see (restore on Android); declining offers the subscription again.
        [Fact]
        public void RatingAfterAFailedPurchaseGivesTheGiftSubscription()
        {
            Run(nameof(Rate));
            Run(nameof(Decline));
        }

        /// <summary>
        /// On the default platform, restore fails without an overlay, and the weekly purchase then
        /// fails with the failed overlay, since approval is not set. Closing that overlay leads to
        /// rate-us, which is returned once its close button is active.
        /// </summary>
        private static RateUsPopup RateUsAfterFailedPurchase()
        {
            WaitForOffer();
            Press(Landing, "_restoreButton");
            Press(Landing, "WeeklyButton");
            Assert.True(EngineHost.RunUntil(() => Overlay("PurchaseFailedOverlay"), 300));
            Nav.Overlay.Close();
            Assert.True(EngineHost.RunUntil(() => Nav.Popup.ActivePopupView is RateUsPopup popup && popup.CloseButton.gameObject.activeSelf, 600));
            return (RateUsPopup)Nav.Popup.ActivePopupView;
        }

        private static void RateUsSession(Action<RateUsPopup> test)
        {
            GameBaseController.SimulateDeeplink = true;
            // rateUsProbability of 1.0 leaves no chance involved, so rate-us always follows the
            // failed purchase.
            TestGame.Run(game => test(RateUsAfterFailedPurchase()), configure: server => server.Settings["rateUsProbability"] = 1.0);
        }

        public static void Rate() => RateUsSession(rateUs =>
        {
            var gifts = 0;
            // Counts changes of the RateUsGift key. A gift granted for each of the two failures
            // would show as 2.
            PlayerStats.Changed += key => gifts += key == "RateUsGift" ? 1 : 0;
            Press(rateUs, "RateButton");
            Assert.Equal(1, gifts);
            Assert.Single(RateBox.Instance.Shown);
            Assert.True(PanPlayerData.IsVip);
            // The gift's VIP expires two to three minutes after now.
            Assert.InRange(PanPlayerData.RateUsGiftExpireDate, DateTime.UtcNow.AddMinutes(2), DateTime.UtcNow.AddMinutes(3));
            Assert.Equal(1, Sent("RateUsGift"));
            EngineHost.Frames(300);
            // After rating, no popup comes back, unlike Decline, where the offer reopens.
            Assert.Null(Nav.Popup.ActivePopupView);
        });

        public static void Decline() => RateUsSession(rateUs =>
        {
            // Closing rate-us instead of rating brings the offer back and grants neither VIP nor a
            // store rating.
            rateUs.CloseButton.onClick.Invoke();
            WaitForOffer();
            Assert.False(PanPlayerData.IsVip);
            Assert.Empty(RateBox.Instance.Shown);
        });

        // The VIP button shows in subscription mode and is refreshed when IsVip changes; without that mode it hides.
        [Fact]
        public void VipButtonShowsInSubscriptionMode()
        {
            Run(nameof(VipButtonOnAndroid));
            Run(nameof(VipButtonOnIPhone));
        }

        public static void VipButtonOnAndroid() => TestGame.Run(game =>
        {
            var button = game.Scene.Canvas.GetComponentInChildren<VipButtonElement>(true);
            // On the default platform the button is active. Hiding it and then setting VIP shows
            // it again, which proves it follows IsVip changes.
            Assert.True(button.gameObject.activeSelf);
            button.gameObject.SetActive(false);
            MakeVip();
            Assert.True(button.gameObject.activeSelf);

            // Once destroyed, the button hears no more IsVip changes.
            button.gameObject.SetActive(false);
            // Unity destroys objects at the end of the frame, hence the extra frame before VIP
            // changes. The destroyed object is still read through the body's reference.
            UnityEngine.Object.Destroy(button.gameObject);
            EngineHost.Frame();
            PlayerData.Instance.SetVipState(false);
            Assert.False(button.gameObject.activeSelf);
        });

        public static void VipButtonOnIPhone()
        {
            // Set before TestGame.Run so the whole launch runs as iPhone, where the button is
            // found inactive.
            Application.platform = RuntimePlatform.IPhonePlayer;
            TestGame.Run(game => Assert.False(game.Scene.Canvas.GetComponentInChildren<VipButtonElement>(true).gameObject.activeSelf));
        }

        // The ad SDK has nothing to show: requests end in NoFill, no banner shows, nothing is asked while ads are off.
        [Fact]
        public void AdsReportNoFillAndNothingWhileAdsAreOff() => Run(nameof(Ads));

        public static void Ads() => TestGame.Run(game =>
        {
            var results = new List<(AdFormat, AdNetworkResult)>();
            // Results are recorded in request order, with their format, so the list can be
            // compared as a whole.
            PanAd.AdRequestResult += (format, result) => results.Add((format, result));
            var finished = 0;
            PanAd.AdFinished += (format, result) => finished++;
            EngineHost.Frames(120);
            AdController.Instance.StartAd(AdFormat.Interstitial);
            AdController.Instance.StartAd(AdFormat.OfferWall);
            // Both requests report NoFill synchronously within StartAd, in the order they were
            // made.
            Assert.Equal(new[] { (AdFormat.Interstitial, AdNetworkResult.NoFill), (AdFormat.OfferWall, AdNetworkResult.NoFill) }, results);
            Assert.False(PanAd.IsBannerVisible);

            MakeVip();
            AdController.Instance.StartAd(AdFormat.Interstitial);
            // Once the player is VIP, the interstitial request is not made at all. The result
            // count stays at 2, no ad finishes and no "Ad" event is sent.
            Assert.Equal(2, results.Count);
            Assert.Equal(0, finished);
            Assert.Equal(0, Sent("Ad"));
        });

        // The analytics test panel sends what its fields hold, then clears them.
        [Fact]
        public void AnalyticsTestPanelSendsItsFields() => Run(nameof(TestPanel));

        public static void TestPanel() => TestGame.Run(game =>
        {
            var panel = game.Scene.InfoHold;
            // Sets the InputField's text directly, as a typed entry would leave it.
            void Type(GameObject field, string text) => field.GetComponent<InputField>().text = text;
            Type(panel.SendEventPanelText, "Tapped");
            Press(panel, "SendEventButton");
            Type(panel.ValuePanelName, "Level");
            Type(panel.ValuePanelValue, "3");
            Press(panel, "SendEventWithValueButton");
            Type(panel.TransactionProduct, "coins");
            Type(panel.TransactionCurrency, "USD");
            Type(panel.TransactionPrice, "0.99");
            Type(panel.TransactionQuantity, "2");
            Press(panel, "TransactionButton");

            // The last three events are checked in send order. The plain event carries a null
            // parameter dictionary, and the valued one puts its value under "Value".
            var sent = AnalyticsEvent.Sent.TakeLast(3).ToList();
            Assert.Equal(("Tapped", null), (sent[0].Key, sent[0].Value));
            Assert.Equal(("Level", "3"), (sent[1].Key, sent[1].Value["Value"]));
            Assert.Equal(("Transaction", "coins", "USD", "0.99", "2"),
                (sent[2].Key, sent[2].Value["Product"], sent[2].Value["Currency"], sent[2].Value["Price"], sent[2].Value["Quantity"]));
            Assert.Contains(FB.AppEvents, e => e.Name == "Tapped");
            // After sending, the panel empties its fields, checked here through the quantity
            // field.
            Assert.Equal("", panel.TransactionQuantity.GetComponent<InputField>().text);
        });
    }
}
