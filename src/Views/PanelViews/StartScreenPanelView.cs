/*
 * Start-menu buttons that start the game and toggle the background shop overlay. The shop is shown
 * and hidden through its CanvasGroup's alpha and raycast blocking rather than by deactivating it.
 * Opening the shop hides the ad banner and raises BackgroundShopOpened, and closing it raises
 * ResetOptionButtons and shows the banner again.
 */
using System;
using System.Collections.Generic;
using Game.Scripts.Models.NavParams;
using GameFramework;
using Controllers;
using GameMonetization.Models.NavParams;
using Dranolio.Controllers;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using Nav = Dranolio.Plugins.PanNavigation.Nav;

namespace Views.PanelViews
{
    public class StartScreenPanelView : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Raised when the shop closes and when a game starts.
        /// </summary>
        public static event Action ResetOptionButtons;
        /// <summary>
        /// Raised after the overlay is visible. SnakeRosterController uses it to apply a deferred
        /// rebuild.
        /// </summary>
        public static event Action BackgroundShopOpened;

        #endregion

        #region InspectorFields

        public Transform BackgroundShop;

        #endregion

        #region Callbacks

        public void OnBackgroundShopButtonClicked()
        {
            BackgroundShop.GetComponent<CanvasGroup>().alpha = 1;
            BackgroundShop.GetComponent<CanvasGroup>().blocksRaycasts = true;

            if (YouWonScreenController.Instance != null)
            {
                YouWonScreenController.Instance.Close();
            }

            AdController.Instance.ToggleBannerVisibility(false);

            // Raised last, after the win screen is closed and the banner is hidden.
            BackgroundShopOpened?.Invoke();
        }

        public void OnBackgroundShopCloseButtonClicked()
        {
            ResetOptionButtons?.Invoke();

            BackgroundShop.GetComponent<CanvasGroup>().alpha = 0;
            BackgroundShop.GetComponent<CanvasGroup>().blocksRaycasts = false;

            AdController.Instance.ToggleBannerVisibility(true);
        }

        private void Update()
        {
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current), raycastResults);
        }

        public void OnStartButtonClicked()
        {
            // Guards against a second start. A click after the game has started does nothing, not
            // even the reset event.
            if (!GameFramework.Game.Instance.IsGameStarted)
            {
                ResetOptionButtons?.Invoke();

                GameFramework.Game.Instance.GameStart();
            }
        }

        #endregion
    }
}
