/*
 * Sets up monetization at startup. Awake registers the subscription and rate-us popups and the
 * purchase overlays with navigation under fixed names. Start shows a loading overlay to non-VIP
 * first-session players. Once the game has initialized, it starts the store, rate-us and
 * subscription checks. For non-VIP players it then waits for the deeplink check, closes the
 * overlay, and either registers the subscription popup or starts banner ads.
 */
using Game.Scripts.Controllers;
using Game.Scripts.Models;
using Game.Scripts.Models.NavParams;
using Game.Scripts.Views.Overlays;
using Game.Scripts.Views.Popups;
using GameMonetization.Models.NavParams;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using UnityEngine;

namespace GameMonetization.Controllers
{
	public class GameMonetizationController : SingletonBehaviour<GameMonetizationController>
	{
		[Header("PopupReferences")]
		public SubscriptionAsyncPopup SubscriptionAsyncPopup;
		public RateUsPopup RateUsPopup;
		
		[Header("Overlay References")] 
		public PurchaseFailedOverlay PurchaseFailedOverlay;
		public PurchaseSuccessOverlay PurchaseSuccessOverlay;

		public static bool SimulateRateUs;
		
		/// <summary>
		/// Remote flag that defaults to false; it also lets SubscriptionAsyncPopup retry an offline
		/// open.
		/// </summary>
		public RemoteBool ForceSubscription = new RemoteBool("forceSubscription", false);
		
		protected PanLog Log = new PanLog(nameof(GameMonetizationController), DebugLevels.Debug);

		private void Awake()
		{
			// Keeps this controller and the definitions it registers alive across scene loads.
			DontDestroyOnLoad(this);

			// These names must match the strings used to open them, such as "SubscriptionPopup" in
			// SubscriptionAsyncPopupParams.
			Nav.Popup.AddDefinition("SubscriptionPopup", SubscriptionAsyncPopup);
			Nav.Popup.AddDefinition("RateUsPopup", RateUsPopup);
			Nav.Overlay.AddDefinition("PurchaseSuccessOverlay", PurchaseSuccessOverlay);
			Nav.Overlay.AddDefinition("PurchaseFailedOverlay", PurchaseFailedOverlay);
		}

		public void Start()
		{
			// This overlay is closed later by the CloseAndDo in the non-VIP branch below.
			if (!PanPlayerData.IsVip && PanPlayerData.IsFirstSession)
			{
				Nav.Overlay.Open("LoadingOverlay");
			}
			
			GameController.Instance.DoAfterInitialized(() =>
			{
				// Started before any subscription popup is registered, because that popup polls
				// IapController until initialization finishes.
				IapController.Instance.Initialize();
				Singleton<RateUsController>.Instance.Initialize();
				Singleton<SubscriptionController>.Instance.ValidateSubscription();

				if(!PanPlayerData.IsVip) // Subscription üzerinden de girebiliyoruz kontrolüne ihtiyaçtan dolayı.
				{
					Singleton<DeeplinkController>.Instance.CheckForDeeplink();
					Singleton<DeeplinkController>.Instance.DoAfterDeeplinkCheckCompleted(() =>
					{
						// The popup or banner decision runs only after the overlay close
						// completes.
						Nav.Overlay.CloseAndDo(() =>
						{
							if (PanGameConfig.IsSubscriptionModeActive)
							{
								if (PanPlayerData.IsDeeplinkMode)
								{
									// Deeplink players get the deeplink landing even in their
									// first session and even when the forced flag is off.
									Nav.Popup.Register(new SubscriptionAsyncPopupParams(isDeeplink: true, isUserInitiated:true));
								}
								else if (ForceSubscription || !PanPlayerData.IsFirstSession)
								{
									// Forced or returning users get the offer.
									Nav.Popup.Register(new SubscriptionAsyncPopupParams(isDeeplink: false, isUserInitiated:true));
								}
								else
								{
									// Example: a first-session player with no deeplink and forcing
									// off gets a banner ad and no offer.
									SingletonBehaviour<AdController>.Instance.StartAd(Dranolio.Plugins.PanAd.AdFormat.Banner);
								}
							}
							else
							{
								// With subscription mode off, every non-VIP player goes straight
								// to banner ads.
								SingletonBehaviour<AdController>.Instance.StartAd(Dranolio.Plugins.PanAd.AdFormat.Banner);
							}
						});  
					});   
				}
			});
		}
	}
}
