using System;

namespace Dranolio.Plugins.PanNavigation.Models
{
    /// <summary>
    /// A panel that animates after opening; PopupManager holds popups back until it is finished.
    /// The event argument tells whether the animations were skipped.
    /// </summary>
    public interface IPanelAnimationsHandler
    {
        event Action<bool> AllAnimationsFinished;

        bool IsAnimationsFinished();
    }
}
