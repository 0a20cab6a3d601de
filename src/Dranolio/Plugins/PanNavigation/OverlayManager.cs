/*
 * Shows one overlay at a time above the panels, with a black backdrop behind it. Open creates the
 * view through the base Initialize, shows the backdrop and calls OpenOverlay. Close first runs the
 * base close and then asks the view to close. ContentClosed records the view as
 * PreviousOverlayView and hides the backdrop again once nothing is active.
 */
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Dranolio.Plugins.PanNavigation
{
    public class OverlayManager : ContentManagerBase
    {
        public OverlayView PreviousOverlayView;
        public RawImage BackgroundImage;

        protected readonly PanLog.PanLog Log = new PanLog.PanLog(typeof(ContentManagerBase).Name, DebugLevels.Debug);

        public OverlayView ActiveOverlayView
        {
            get { return (OverlayView)ActiveView; }
        }

        /// <summary>
        /// Only this overload refuses to open while another overlay is active; the OverlayParams
        /// overload does not check.
        /// </summary>
        public ContentBase Open(string contentType)
        {
            if (ActiveOverlayView != null)
            {
                Log.Error("Can NOT open " + contentType + " overlay because " + ActiveOverlayView.ContentType + " is ALREADY active!", string.Empty);
                return null;
            }

            OverlayParams overlayParams = new OverlayParams(contentType);
            return Open(overlayParams);
        }

        public virtual ContentBase Open(OverlayParams overlayParams)
        {
            Log.Debug("Opening Overlay: " + overlayParams.ContentType, string.Empty);

            // On a null result the method returns before touching the backdrop or the view.
            ContentBase view = base.Initialize(overlayParams);

            if (view == null)
                return null;

            UpdateBackground(overlayParams.ShowBackgroundImage);
            
            ActiveOverlayView.OpenOverlay(overlayParams);
            return ActiveOverlayView;
        }

        public OverlayView GetOverlayView(string contentType)
        {
            return (OverlayView)Definitions[contentType];
        }

        public override void Close()
        {
            base.Close();

            if (ActiveOverlayView != null)
            {
                Log.Debug("Closing Overlay: " + ActiveView.ContentType, string.Empty);
                ActiveOverlayView.CloseOverlay();
            }
        }

        protected override void ContentClosed(bool isSuccess)
        {
            if (ActiveOverlayView != null)
            {
                // Read before base.ContentClosed is called.
                PreviousOverlayView = ActiveOverlayView;
                Log.Debug("Overlay Closed: " + PreviousOverlayView.ContentType, string.Empty);
            }

            base.ContentClosed(isSuccess);
            UpdateBackground();
        }

        /// <summary>
        /// Hides the backdrop when no view is active. Otherwise it sets the colour only if the
        /// backdrop is still hidden: black at 0.8 alpha, or alpha 0 when showBackgroundImage is
        /// false. A call made while it is already visible keeps the earlier colour.
        /// </summary>
        protected void UpdateBackground(bool showBackgroundImage = true)
        {
            if (ActiveView == null)
            {
                BackgroundImage.gameObject.SetActive(false);
            }
            else if (!BackgroundImage.gameObject.activeSelf)
            {
                Color color = Color.black;
                color.a = showBackgroundImage ? 0.8f : 0;
                BackgroundImage.color = color;

                BackgroundImage.gameObject.SetActive(true);
            }
        }
    }
}
