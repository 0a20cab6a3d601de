/*
 * Runs the subscription offer popup and hides the ad banner while it is open.
 * CheckRequiredConditions stores the popup params that the later steps read, and it returns false
 * when store setup has failed, the player is VIP or there is no connection. InitializeContent
 * waits for the shared video to be prepared and for IapController to finish initializing, then
 * attaches the video to the background. Open picks one landing element by a remote name, falling
 * back to that name's Default. A subscription purchase closes the popup, right away or once the
 * purchase-success overlay has closed.
 */
using System;
using System.Collections;
using Game.Scripts.Models.NavParams;
using Game.Scripts.Views.Elements.Subscription;
using GameMonetization.Controllers;
using GameMonetization.Models.NavParams;
using I2.Loc;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using Dranolio.Plugins.Utility.SerializableDictionary;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Game.Scripts.Views.Popups
{
	public class SubscriptionAsyncPopup : AsyncPopupView
	{
		#region Models

		/// <summary>
		/// Inspector-serializable map from landing name to landing element, filled in the editor
		/// and indexed by the remote landing names in Open.
		/// </summary>
		[System.Serializable]
		public class SubscriptionLandingElementDictionary : SerializableDictionary<string, SubscriptionLandingElementBase>
		{
		}

		#endregion Models

		#region Constants

		private const string _rootPath = "Subscription/";
		private const string _enableBillingPath = _rootPath + "EnableBilling";
		private const string _internalErrorPath = _rootPath + "InternalError";

		#endregion Constants
		[Header("Misc")]
		[SerializeField] private Transform _background;
		[Header("Elements")]
		[SerializeField] private SubscriptionLandingElementDictionary _landingElements = new SubscriptionLandingElementDictionary();
		/// <summary>
		/// Remote-configured key into _landingElements for normal opens; Open falls back to its
		/// Default when no element has that key.
		/// </summary>
		private readonly RemoteString _activeLandingName = new RemoteString("activeLanding", "SubscriptionLanding1");
		/// <summary>
		/// Same as _activeLandingName but used when the params mark the open as a deeplink.
		/// </summary>
		private readonly RemoteString _activeLandingDeeplinkName = new RemoteString("deepActiveLanding", "SubscriptionLanding1");

		/// <summary>
		/// Set in CheckRequiredConditions and read by InitializeContent and Open, so those steps
		/// rely on that check running first.
		/// </summary>
		private SubscriptionAsyncPopupParams _subscriptionAsyncPopupParams;

		protected PanLog Log = new PanLog(nameof(SubscriptionAsyncPopup), DebugLevels.Debug);

		private SubscriptionLandingElementBase _activeLandingElement;
		/// <summary>
		/// Banner visibility captured on open so that Close can put the banner back the way it was.
		/// </summary>
		private bool _lastBannerState;

		/// <summary>
		/// On regaining focus the shared video is paused and then played again one fixed update
		/// later.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus)
		{
		    if (hasFocus)
		    {
		        SingletonBehaviour<VideoHandler>.Instance.Video.Pause();
			    CoroutineController.DoAfterFixedUpdate( () =>
			    {
				    SingletonBehaviour<VideoHandler>.Instance.Video.Play();
			    });
			}
		}
		
		/// <summary>
		/// Same pause-then-play restart as on focus, run when the app resumes (pauseStatus false).
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus)
			{
				SingletonBehaviour<VideoHandler>.Instance.Video.Pause();
				CoroutineController.DoAfterFixedUpdate( () =>
				{
					SingletonBehaviour<VideoHandler>.Instance.Video.Play();
				});
			}
		}

		private void Awake()
		{
			// The event is static, so the subscription outlives any single open and must be
			// removed in OnDestroy.
			IapController.PurchaseItemSuccessful += OnPurchaseSucceed;
			foreach (var item in _landingElements.Values)
			{
				// Every landing starts closed so that only the element chosen in Open is ever
				// shown.
				item.Close();	
			}
		}

		private void OnDestroy()
		{
			// Without this the static event would keep calling into a destroyed popup.
			IapController.PurchaseItemSuccessful -= OnPurchaseSucceed;
		}

		protected override bool CheckRequiredConditions(AsyncPopupParams asyncPopupParams)
		{
			// The cast throws if the popup is opened with params of any other type.
			_subscriptionAsyncPopupParams = (SubscriptionAsyncPopupParams)asyncPopupParams;

			// If initialization is failed, handle this situation.
			if (IapController.Instance.InitializationFailed)
			{
				// handling once
				if (_subscriptionAsyncPopupParams.IsUserInitiated)
				{
					// The error popup is shown only for user-initiated opens; automatic opens fail
					// silently.
					HandleStoreProductInitializeFailed();
				}

				return false;
			}
			
			// VIP players already have the subscription, so the offer is skipped.
			if (PanPlayerData.IsVip)
				return false;
			
            if (!InternetConnectionController.HasConnection)
            {
                // Only forced or deeplink offers are retried: closing the no-internet overlay
                // registers the same params again, so the checks run again with the same flags.
                if (GameMonetizationController.Instance.ForceSubscription || PanPlayerData.IsDeeplinkMode)
                {
	                // Reopened with its own params: plain ones by name carry no deeplink or user flag.
	                Nav.Overlay.Open(new OverlayParams("NoInternetOverlay", ignoreCloseButton: false, showBackgroundImage: true)
	                {
		                CloseCallback = b => { Nav.Popup.Register(_subscriptionAsyncPopupParams); }
	                });
                }

                return false;
            }

            return true;
		}

		protected override IEnumerator InitializeContent()
		{
			// Prepare is skipped when the video is already prepared, which avoids preparing it
			// twice on reopen.
			if (!SingletonBehaviour<VideoHandler>.Instance.Video.isPrepared)
				SingletonBehaviour<VideoHandler>.Instance.Prepare();

			yield return new WaitUntil(() => SingletonBehaviour<VideoHandler>.Instance.Video.isPrepared);

			// Polls every 0.1 s of real time, so a paused timeScale does not stall it, until the
			// store is initialized.
			while (!IapController.Instance.IsInitialized || !SingletonBehaviour<VideoHandler>.Instance.Video.isPrepared)
			{
				if (IapController.Instance.InitializationFailed)
				{
					Action doAfterClose = null;
					if (_subscriptionAsyncPopupParams.IsUserInitiated)
					{
						doAfterClose = HandleStoreProductInitializeFailed;
					}
					
					// Closes this popup before any error popup appears; doAfterClose stays null
					// for automatic opens, so nothing follows the close.
					Nav.Popup.CloseAndDo(doAfterClose);
					yield break;
				}

				yield return new WaitForSecondsRealtime(.1f);
			}

			// Runs only after both waits succeed, so a failed store setup never shows the video.
			SingletonBehaviour<VideoHandler>.Instance.Open(_background);
		}

		protected override void Open(PopupParams popupParams)
		{
			// Kapatılma ihtimaline karşı last banner state tutuyoruz.
			_lastBannerState = PanAd.IsBannerVisible;
			
			// Hidden only after the visibility is recorded; reversing these lines would always
			// record false.
			SingletonBehaviour<AdController>.Instance.ToggleBannerVisibility(false);
			
			string landingName = _subscriptionAsyncPopupParams.IsDeeplink ? _activeLandingDeeplinkName : _activeLandingName;
			if (!_landingElements.ContainsKey(landingName))
			{
				// Example: if the remote value names a landing that is missing from
				// _landingElements, the name's Default is used instead.
				landingName = _subscriptionAsyncPopupParams.IsDeeplink
					? _activeLandingDeeplinkName.Default
					: _activeLandingName.Default;
			}
			
			_activeLandingElement = _landingElements[landingName];

			// The base popup opens before the landing, and the landing gets the name it was
			// resolved under.
			base.Open(popupParams);

			_activeLandingElement.Open(_subscriptionAsyncPopupParams.IsDeeplink, landingName);
		}

		protected override void Close()
		{
			base.Close();

			if (PanPlayerData.IsAdsActive)
			{
				// The banner is restored only while ads are active, so a VIP player bought in this
				// popup gets no banner back.
				SingletonBehaviour<AdController>.Instance.ToggleBannerVisibility(_lastBannerState);
			}
		}

		protected override void OnClosed()
		{
			// Releases the shared video only after closing finishes, leaving it in place during
			// the close.
			SingletonBehaviour<VideoHandler>.Instance.Close();

			base.OnClosed();
		}

		private void HandleStoreProductInitializeFailed()
		{
			// PurchasingUnavailable gets the enable-billing text; every other failure reason gets
			// the generic internal-error text.
			var message = IapController.Instance.PurchaseFailureReason == PurchaseFailureReason.PurchasingUnavailable ?
				LocalizationManager.GetTermTranslation(_enableBillingPath) : LocalizationManager.GetTermTranslation(_internalErrorPath);
			Nav.Popup.Register(new GeneralInformationPopupParams(message, null, true));
		}
		public void OnRestoreButtonClicked()
		{
			IapController.Instance.RestorePurchases();
		}

		public void OnPrivacyPolicyClicked()
		{
			Application.OpenURL("http://legal-pages.example/privacy-policy");
		}

		public void OnTermsOfUseClicked()
		{
			Application.OpenURL("http://legal-pages.example/terms-and-conditions");
		}
		
		private void OnPurchaseSucceed(IapController.LocalProduct localProduct, bool isUserInitiated)
		{
			// Non-subscription purchases leave the popup open and keep it listening.
			if (localProduct.IapProduct.Type != ProductType.Subscription) return;

			// Stops listening, so only the first subscription purchase acts on this popup.
			IapController.PurchaseItemSuccessful -= OnPurchaseSucceed;

			if(isUserInitiated)
			{
				// For user purchases the popup stays open until an overlay closes.
				Nav.Overlay.Closed += OverlayOnClosed;
			}
			else
			{
				ClosePopup();
			}
		}

		private void OverlayOnClosed(string contentType)
		{
			// The handler detaches on the first overlay close of any kind and closes the popup
			// only when that overlay is PurchaseSuccessOverlay.
			Nav.Overlay.Closed -= OverlayOnClosed;
			if (contentType.Equals("PurchaseSuccessOverlay"))
			{
				ClosePopup();
			}
		}
	}
}
