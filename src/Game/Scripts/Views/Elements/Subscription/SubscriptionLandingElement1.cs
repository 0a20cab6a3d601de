/*
 * Fills a subscription landing page with localized text and sends its buttons to the store. Open
 * first pushes the weekly and yearly localized store prices, plus a fixed free-content duration of
 * "7", into the shared localization parameters. It then translates terms whose paths
 * InitializeLocalizationPaths built from the landing page name, so those paths must be set before
 * Open reads them. The deeplink flag switches the layout: it hides the weekly and yearly price
 * texts, centres the duration text and uses a separate try-for-free term. The two click handlers
 * buy the weekly or yearly product by the same product ids used for the prices.
 */
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Views.Elements.Subscription
{
    public class SubscriptionLandingElement1 : SubscriptionLandingElementBase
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

            // The parameters are set before any term is translated below, so terms that use them
            // pick up the current store prices rather than values left from an earlier open.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("WeeklyPrice",
                GameMonetization.Controllers.IapController.Instance
                    .GetUnityProduct("boom_group1_weekly").metadata.localizedPriceString, true);

            GameController.Instance.LocalizationParamsManager.SetParameterValue("YearlyPrice",
                GameMonetization.Controllers.IapController.Instance
                    .GetUnityProduct("boom_group1_yearly").metadata.localizedPriceString, true);

            GameController.Instance.LocalizationParamsManager.SetParameterValue("FreeContentDuration", "7", true);

            _headerText.text = LocalizationManager.GetTermTranslation(_headerPath, true, 0, true, true).ToUpper();
            // In deeplink mode the weekly price is blanked and its object hidden, so no
            // translation is done for it.
            _weeklyPriceText.text = isDeeplink ? string.Empty : LocalizationManager.GetTermTranslation(_weeklyPricePath, true, 0, true, true).ToLower();
            _weeklyPriceText.gameObject.SetActive(!isDeeplink);

            // Only the deeplink layout uses the TryForFreeDeeplink term; the normal layout uses
            // TryForFree.
            var tryForFreePath = isDeeplink ? _tryForFreeDeeplinkPath : _tryForFreePath;
            _tryForFreeText.text = LocalizationManager.GetTermTranslation(tryForFreePath, true, 0, true, false).ToUpper();

            // A centred duration fills the space left by the hidden price texts in deeplink mode.
            _durationText.alignment = isDeeplink ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
            _priceText.gameObject.SetActive(!isDeeplink);
            // The yearly price is translated even when its object has just been hidden for a
            // deeplink.
            _priceText.text = LocalizationManager.GetTermTranslation(_yearlyPricePath, true, 0, true, true).ToLower();

            // The separator line shows on every platform except Android.
            _line.SetActive(Application.platform != RuntimePlatform.Android);
        }

        protected override void InitializeLocalizationPaths(string landingPageName)
        {
            // Every term sits under the landing page name, so "PageA" gives "PageA/Header",
            // "PageA/WeeklyPrice" and so on.
            _headerPath = landingPageName + "/Header";
            _weeklyPricePath = landingPageName + "/WeeklyPrice";
            _yearlyPricePath = landingPageName + "/YearlyPrice";
            _tryForFreePath = landingPageName + "/TryForFree";
            _tryForFreeDeeplinkPath = landingPageName + "/TryForFreeDeeplink";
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
