using Game.Scripts.Views.Overlays;
using UnityEngine;
using Game.Scripts.Views.Popups;
using Dranolio.Plugins.PanNavigation;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Registers the shared popups and overlays by name for Nav.
    /// </summary>
    public class GameBaseUiController : MonoBehaviour
    {
        [Header("Popups")]
        public GeneralInformationPopup GeneralInformationPopup;
        public UpdateRequiredPopup UpdateRequiredPopup;
        
        [Header("Overlays")]
        public LoadingOverlay LoadingOverlay;
        public NoInternetOverlay NoInternetOverlay;

        private void Awake()
        {
            // These keys are what callers pass to Nav, e.g. "UpdateRequiredPopup" in
            // GameBaseController.
            Nav.Popup.AddDefinition("GeneralInfoPopup", GeneralInformationPopup);
            Nav.Popup.AddDefinition("UpdateRequiredPopup", UpdateRequiredPopup);
            Nav.Overlay.AddDefinition("LoadingOverlay", LoadingOverlay);
            Nav.Overlay.AddDefinition("NoInternetOverlay", NoInternetOverlay);
        }
    }
}
