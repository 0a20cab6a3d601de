/*
 * Overlay content with an optional close button. The button is shown and wired to a click listener
 * on open, and hidden and unwired on close. OpenOverlay stores the params and shows the button
 * before calling the overridable Open. A click asks the overlay manager in Nav to close rather
 * than closing the view directly.
 */
using UnityEngine.UI;

namespace Dranolio.Plugins.PanNavigation.Models
{
    public class OverlayParams : ContentParams
    {
        public bool IgnoreCloseButton;
        public bool ShowBackgroundImage;

        public OverlayParams(string contentType, bool ignoreCloseButton = false, bool showBackgroundImage = true) : base(contentType)
        {
            IgnoreCloseButton = ignoreCloseButton;
            ShowBackgroundImage = showBackgroundImage;
        }
    }

    public class OverlayView : ContentBase
    {
        public Button CloseButton;
        protected OverlayParams OverlayParams;
        
        public void OpenOverlay(OverlayParams overlayParams)
        {
            OverlayParams = overlayParams;
            SetCloseButtonVisibility(true);

            Open(overlayParams);
        }

        protected virtual void Open(OverlayParams overlayParams)
        {
            base.Open(overlayParams);
        }

        public void CloseOverlay()
        {
            Close();
        }

        protected override void Close()
        {
            SetCloseButtonVisibility(false);

            base.Close();
        }

        public virtual void CloseButtonClicked()
        {
            // Ignores clicks when there is no button or it is hidden, as it is after Close.
            if ((CloseButton == null) || !CloseButton.gameObject.activeSelf)
                return;

            Nav.Overlay.Close();
        }

        /// <summary>
        /// AddListener and RemoveListener are paired per open and close, so repeated cycles do not
        /// stack duplicate click listeners.
        /// </summary>
        protected void SetCloseButtonVisibility(bool willBeOpened)
        {
            if (CloseButton != null)
            {
                if (willBeOpened)
                {
                    CloseButton.gameObject.SetActive(true);
                    CloseButton.onClick.AddListener(CloseButtonClicked);
                }
                else
                {
                    CloseButton.gameObject.SetActive(false);
                    CloseButton.onClick.RemoveListener(CloseButtonClicked);
                }
            }
        }
    }
}
