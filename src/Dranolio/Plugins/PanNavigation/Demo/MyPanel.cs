/*
 * Demo panel that clears its success flag on open and reports closing after the base close; the
 * opened notification comes from PanelView's transition.
 */
using Dranolio.Plugins.PanNavigation.Models;

namespace Dranolio.Plugins.PanNavigation.Demo
{
    public class MyPanel : PanelView
    {
        protected override void Open(PanelParams panelParams)
        {
            base.Open(panelParams);

            IsSuccess = false;
        }

        protected override void Close()
        {
            base.Close();
            OnClosed();
        }
    }
}
