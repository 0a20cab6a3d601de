/*
 * Shows a rate-us popup whose subtitle carries the length of the reward trial. It reports the
 * player's answer through the static RateUsResponded event. The rate button shows
 * RateUsController, marks the popup successful, raises true and closes. Close raises false.
 */
using Game.Scripts.Controllers;
using Game.Scripts.Models.NavParams;
using GameMonetization.Models.NavParams;
using I2.Loc;
using Dranolio.Plugins.PanNavigation.Models;
using Dranolio.Plugins.Utility;
using RateUs = GameMonetization.Controllers.RateUsController;
using System;
using UnityEngine;
using UnityEngine.UI;
using Nav = Dranolio.Plugins.PanNavigation.Nav;

namespace Game.Scripts.Views.Popups
{
    public class RateUsPopup : PopupView
    {
        #region Events

        public static event Action<bool> RateUsResponded;

        #endregion

        #region InspectorFields

        [SerializeField] Text _subTitleText;
        [SerializeField] Text _rateDescription;

        #endregion

        #region PopupOverrides

        protected override void Open(PopupParams popupParams)
        {
            base.Open(popupParams);
            var param = (RateUsPopupParams) popupParams;

            var subscriptionDuration = param.RateUsRewardSubscriptionDuration;

            // TrialDays is the reward duration divided by 24 and then by 60; for example, 4320
            // becomes "3". It is set before the terms are fetched, so the translated subtitle can
            // use it.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("TrialDays",
                (subscriptionDuration / 24 / 60).ToString(), true);
            _subTitleText.text = LocalizationManager.GetTermTranslation("RateUs/SubTitle", true, 0, true, true, null, null);
            // The description is two translated terms joined by one space.
            _rateDescription.text = LocalizationManager.GetTermTranslation("RateUs/RateDescription", true, 0, true, false, null, null) + " " + LocalizationManager.GetTermTranslation("RateUs/RateTerms", true, 0, true, false, null, null);
        }

        protected override void Close()
        {
            base.Close();
            RateUsResponded?.Invoke(false);
        }

        #endregion

        #region Callbacks

        public void OnRateUsButtonClicked()
        {
            RateUs.Instance.Show();
            // Marks the popup result as successful before the close runs.
            IsSuccess = true;
            RateUsResponded?.Invoke(true);
            ClosePopup();
        }

        #endregion
    }
}
