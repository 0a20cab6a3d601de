/*
 * Popup whose OK button opens the store URL from GameConfig; its Open and Close add nothing to the
 * base PopupView.
 */
using Game.Scripts.Models;
using Dranolio.Plugins.PanNavigation.Models;
using UnityEngine;

namespace Game.Scripts.Views.Popups
{
	public class UpdateRequiredPopup : PopupView
	{
		protected override void Open(PopupParams popupParams)
		{
			base.Open(popupParams);
		}

		protected override void Close()
		{
			base.Close();
		}

		public void OnOkButtonClick()
		{
			Application.OpenURL(GameConfig.Instance.StoreUrl);
		}
	}
}
