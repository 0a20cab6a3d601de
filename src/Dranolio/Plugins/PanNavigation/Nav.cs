/*
 * Gives static access to the panel, popup and overlay managers, each found once in the scene and
 * then cached, and handles the back/escape action. Escape first closes a popup that has a close
 * button. Otherwise it sends any panel back to the main menu, where two presses within one second
 * quit the application.
 */
using System;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;

namespace Dranolio.Plugins.PanNavigation
{
    [RequireComponent(typeof(PanelManager))]
    [RequireComponent(typeof(PopupManager))]
    [RequireComponent(typeof(OverlayManager))]
    public class Nav : PanNavigation
    {
        private static DateTime _lastQuitRequested;

        private static PopupManager _popup;
        private static PanelManager _panel;
        private static OverlayManager _overlay;

        public static void HandleEscapeButton()
        {
            // A popup without a close button is not closed here; the call falls through to the
            // panel handling below.
            if (Popup.ActivePopupView != null && Popup.ActivePopupView.CloseButton != null)
            {
                Popup.Close();
                return;
            }

            if (Panel.ActivePanelView != null)
            {
                switch (Panel.ActivePanelView.ContentType)
                {
                    case ContentTypes.MainMenuPanel:

                        // _lastQuitRequested starts at DateTime.MinValue, so the first press only
                        // records the time. A second press 0.6 s later quits, while one 1.2 s
                        // later just restarts the window.
                        if (DateTime.UtcNow.Subtract(_lastQuitRequested).TotalMilliseconds < 1000)
                        {
                            Application.Quit();    
                        }
                        else
                        {
                            _lastQuitRequested = DateTime.UtcNow;
                        }
                        break;

                    default:
                        Panel.ChangePanel(ContentTypes.MainMenuPanel);
                        break;
                }
            }
        }

        public static PopupManager Popup
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed manager as null, so the
                // lookup is repeated after the cached object is gone.
                if (_popup == null)
                {
                    _popup = FindObjectOfType<PopupManager>();
                }
                return _popup;
            }
        }

        public static PanelManager Panel
        {
            get
            {
                if (_panel == null)
                {
                    _panel = FindObjectOfType<PanelManager>();
                }
                return _panel;
            }
        }

        public static OverlayManager Overlay
        {
            get
            {
                if (_overlay == null)
                {
                    _overlay = FindObjectOfType<OverlayManager>();
                }
                return _overlay;
            }
        }
    }
}
