/*
 * Demo popup that clears its success flag after the base open and leaves closing to PopupView
 * unchanged.
 */
using Dranolio.Plugins.PanNavigation.Models;

namespace Dranolio.Plugins.PanNavigation.Demo
{
    public class MyPopup : PopupView
    {
        protected override void Open(PopupParams popupParams)
        {
            base.Open(popupParams);

            IsSuccess = false;
        }

        protected override void Close()
        {
            base.Close();
        }
    }
}
