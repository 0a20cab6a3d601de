/*
 * Demo overlay that clears its success flag when opened. It raises the opened and closed
 * notifications right after the base open and close, with no animation in between.
 */
using Dranolio.Plugins.PanNavigation.Models;

namespace Dranolio.Plugins.PanNavigation.Demo
{
    public class MyOverlay : OverlayView
    {
        protected override void Open(OverlayParams overlayParams)
        {
            base.Open(overlayParams);

            IsSuccess = false;
            OnOpened();
        }

        protected override void Close()
        {
            base.Close();
            OnClosed();
        }
    }
}
