/*
 * Registers the popup and overlay views assigned in the Inspector with the navigation system under
 * content-type keys, so Nav can later show each one by its key.
 */
using Game.Scripts.Views.Overlays;
using UnityEngine;
using Game.Scripts.Views.Popups;
using Dranolio.Plugins.PanNavigation;
using Dranolio.Plugins.PanNavigation.Models;

namespace Dranolio.Controllers
{
    public class GameBaseUiController : MonoBehaviour
    {
        /// <summary>
        /// Each field is set in the Inspector; Awake passes whatever it holds, including an
        /// unassigned one, straight to AddDefinition.
        /// </summary>
        [Header("Popups")]
        public GeneralInformationPopup GeneralInformationPopup;
        public UpdateRequiredPopup UpdateRequiredPopup;
        
        [Header("Overlays")]
        public LoadingOverlay LoadingOverlay;
        public NoInternetOverlay NoInternetOverlay;

        private void Awake()
        {
            // These keys are what callers pass to Nav, e.g. ContentTypes.UpdateRequiredPopup in
            // GameBaseController.
            Nav.Popup.AddDefinition(ContentTypes.GeneralInfoPopup, GeneralInformationPopup);
            Nav.Popup.AddDefinition(ContentTypes.UpdateRequiredPopup, UpdateRequiredPopup);
            Nav.Overlay.AddDefinition(ContentTypes.LoadingOverlay, LoadingOverlay);
            Nav.Overlay.AddDefinition(ContentTypes.NoInternetOverlay, NoInternetOverlay);
        }
    }
}
