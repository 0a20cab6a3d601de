/*
 * Scene component holding inspector references to the panel, popup and overlay managers; Nav
 * derives from it and requires those managers on the same object.
 */
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility.SerializableDictionary;
using UnityEngine;
using UnityEngine.UI;
using DebugLevels = Dranolio.Plugins.PanLog.DebugLevels;

namespace Dranolio.Plugins.PanNavigation
{
    public class PanNavigation : MonoBehaviour
    {
        public PanelManager PanelManager;
        public PopupManager PopupManager;
        public OverlayManager OverlayManager;
    }
}
