/*
 * Fills a subscription landing page with localized text and sends its buttons to the store, and
 * also supplies three benefit terms. Open first pushes the weekly and yearly localized store
 * prices, plus a fixed free-content duration of "7", into the shared localization parameters. It
 * then translates terms whose paths InitializeLocalizationPaths built from the landing page name,
 * so those paths must be set before Open reads them. The deeplink flag hides the weekly and yearly
 * price texts, centres the duration text and picks a separate try-for-free term. The click
 * handlers buy the weekly or yearly product by the ids used for the prices.
 */
using System.Collections.Generic;
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Views.Elements.Subscription
{
    public class SubscriptionLandingElement2 : SubscriptionLandingElementBase
    {
        [SerializeField] private Text _headerText;
        [SerializeField] private Text _weeklyPriceText;
        [SerializeField] private Text _durationText;
        [SerializeField] private Text _priceText;
        [SerializeField] private Text _tryForFreeText;
        [SerializeField] private GameObject _line;

        private string _headerPath;
        private string _weeklyPricePath;
        private string _yearlyPricePath;
        private string _tryForFreePath;
        private string _tryForFreeDeeplinkPath;

        public override void Open(bool isDeeplink, string landingPageName)
        {
            base.Open(isDeeplink, landingPageName);

            // Prices come from the store product metadata and are set before the translations
            // below, so any term using these parameters shows current values.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("WeeklyPrice",
                GameMonetization.Controllers.IapController.Instance
                    .GetUnityProduct("boom_group1_weekly").metadata.localizedPriceString, true);
            
            GameController.Instance.LocalizationParamsManager.SetParameterValue("YearlyPrice",
                GameMonetization.Controllers.IapController.Instance
                    .GetUnityProduct("boom_group1_yearly").metadata.localizedPriceString, true);
            
            GameController.Instance.LocalizationParamsManager.SetParameterValue("FreeContentDuration", "7", true);

            _headerText.text = LocalizationManager.GetTermTranslation(_headerPath, true, 0, true, true).ToUpper();
            // For a deeplink the weekly price is left empty and hidden instead of translated.
            _weeklyPriceText.text = isDeeplink ? string.Empty : LocalizationManager.GetTermTranslation(_weeklyPricePath, true, 0, true, true).ToLower();
            _weeklyPriceText.gameObject.SetActive(!isDeeplink);

            // The deeplink layout reads TryForFreeDeeplink, the normal one TryForFree.
            var tryForFreePath = isDeeplink ? _tryForFreeDeeplinkPath : _tryForFreePath;
            _tryForFreeText.text = LocalizationManager.GetTermTranslation(tryForFreePath, true, 0, true, false).ToUpper();

            // Centring the duration fills the gap left by the hidden price texts in deeplink mode.
            _durationText.alignment = isDeeplink ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
            _priceText.gameObject.SetActive(!isDeeplink);
            // The yearly price text is translated whatever the flag, even after being hidden for a
            // deeplink.
            _priceText.text = LocalizationManager.GetTermTranslation(_yearlyPricePath, true, 0, true, true).ToLower();

            // The separator line is hidden only on Android.
            _line.SetActive(Application.platform != RuntimePlatform.Android);
        }

        protected override void InitializeLocalizationPaths(string landingPageName)
        {
            // All paths are the landing page name plus a suffix, so "PageA" gives "PageA/Header".
            _headerPath = landingPageName + "/Header";
            _weeklyPricePath = landingPageName + "/WeeklyPrice";
            _yearlyPricePath = landingPageName + "/YearlyPrice";
            _tryForFreePath = landingPageName + "/TryForFree";
            _tryForFreeDeeplinkPath = landingPageName + "/TryForFreeDeeplink";
            
            // The inherited BenefitsPaths list is replaced on each call with three terms in order,
            // so "PageA" yields "PageA/Benefits1" through "PageA/Benefits3".
            BenefitsPaths = new List<string>
            {
                landingPageName + "/Benefits1", 
                landingPageName + "/Benefits2", 
                landingPageName + "/Benefits3"
            };
        }

        public void OnWeeklySubscriptionClicked()
        {
            GameMonetization.Controllers.IapController.Instance.BuyItem("boom_group1_weekly");
        }

        public void OnYearlySubscriptionClicked()
        {
            GameMonetization.Controllers.IapController.Instance.BuyItem("boom_group1_yearly");
        }
    }
}
