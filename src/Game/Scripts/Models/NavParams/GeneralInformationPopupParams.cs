/*
 * Carries the title, icon, closable flag and up to three buttons for the general information
 * popup. Its navigation settings are fixed to the GeneralInfoPopup content type, shown through the
 * queue.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dranolio.Plugins.PanNavigation.Models;

namespace Game.Scripts.Models.NavParams
{
    public class GeneralInformationPopupParams : PopupParams
    {
        public string Title { get; set; }
        public Sprite Icon { get; set; }
        public bool IsClosable { get; set; }

        public List<CustomizableButtonParams> Buttons;

        public GeneralInformationPopupParams(string title,
            Sprite icon, bool isClosable,
            params CustomizableButtonParams[] buttonsParams) : base(
            ContentTypes.GeneralInfoPopup, NavigationType.Queue, null, false, true)
        {
            Title = title;
            Icon = icon;
            IsClosable = isClosable;
            
            
            // More than three buttons throws ArgumentOutOfRangeException. Zero to three are
            // accepted, and a call with no button arguments gives an empty list.
            if (buttonsParams.Length > 3)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            Buttons = buttonsParams.ToList();
        }
    }
}
