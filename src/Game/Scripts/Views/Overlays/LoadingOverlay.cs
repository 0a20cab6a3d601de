/*
 * Overlay that adds no behaviour of its own and only reports its opening and closing after the
 * base class handles each.
 */
using Dranolio.Plugins.PanNavigation.Models;

namespace Game.Scripts.Views.Overlays
{
    public class LoadingOverlay : OverlayView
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
