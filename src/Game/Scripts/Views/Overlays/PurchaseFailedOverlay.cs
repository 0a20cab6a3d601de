/*
 * Overlay for a failed purchase that only reports its opening and closing once the base class has
 * handled each step.
 */
using Dranolio.Plugins.PanNavigation.Models;

namespace Game.Scripts.Views.Overlays
{
    public class PurchaseFailedOverlay : OverlayView
    {
        protected override void Open(OverlayParams overlayParams)
        {
            base.Open(overlayParams);
            OnOpened();
        }

        protected override void Close()
        {
            base.Close();
            OnClosed();
        }
    }
}
