/*
 * Overlay shown while there is no internet connection; it closes itself as soon as the connection
 * controller reports that a connection is back.
 */
using Dranolio.Controllers;
using Dranolio.Plugins.PanNavigation.Models;

namespace Game.Scripts.Views.Overlays
{
    public class NoInternetOverlay : OverlayView
    {
        protected override void Open(OverlayParams overlayParams)
        {
            base.Open(overlayParams);
            
            // The handler is added on each open and removed in Close, so a later reconnect does
            // not try to close an overlay that is already shut.
            InternetConnectionController.StatusChanged += ControllerOnStatusChanged;
            OnOpened();
        }

        private void ControllerOnStatusChanged(bool hasConnection)
        {
            if (hasConnection)
            {
                CloseOverlay();
            }
        }

        protected override void Close()
        {
            base.Close();
            InternetConnectionController.StatusChanged -= ControllerOnStatusChanged;
            
            OnClosed();
        }
    }
}
