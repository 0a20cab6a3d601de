/*
 * Sets up and shows a subscription landing screen. Open asks the subclass for its localization
 * paths, fills the benefit, detail and legal texts, shows or hides controls by platform, and
 * schedules the close button before activating the object. Close only deactivates it. Subclasses
 * implement InitializeLocalizationPaths, which Open calls first so they can change BenefitsPaths
 * or BenefitsDeeplinkPath before those fields are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Scripts.Controllers;
using Game.Scripts.Models;
using GameMonetization.Controllers;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.Utility;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Game.Scripts.Views.Elements.Subscription
{
    public abstract class SubscriptionLandingElementBase : MonoBehaviour
    {
        [SerializeField] private GameObject _closeButton;
        [SerializeField] private GameObject _restoreButton;
        [SerializeField] private GameObject _subscriptionDetailScrollView;
        [SerializeField] private Text _restoreText;
        [SerializeField] private Text _privacyPolicyText;
        [SerializeField] private Text _termsOfUseText;
        [SerializeField] protected Text BenefitsText;
        [SerializeField] protected Text BenefitsDeeplinkText;
        [SerializeField] protected Text SubscriptionDetailText;

        /// <summary>
        /// The default of true means deeplink opens still show the benefit list unless the remote
        /// value turns it off.
        /// </summary>
        private readonly RemoteBool _showBenefitsDeepLink = new RemoteBool("deepShowBenefits", true);
        private readonly RemoteFloat _closeButtonDuration = new RemoteFloat("vipIntroCloseButtonDuration", 0f);
        /// <summary>
        /// The delay used when Open is called with isDeeplink true. The non-deeplink default above
        /// is 0, so that button is scheduled with no delay.
        /// </summary>
        private readonly RemoteFloat _closeButtonDurationDeeplink = new RemoteFloat("deepVipIntroCloseButtonDuration", 9999f);

        private const string _rootPath = "SubscriptionLandingBase/";
        private const string _subscriptionDetailPath = _rootPath + "SubscriptionDetail";
        private const string _restorePath = _rootPath + "RestorePurchases";
        private const string _privacyPolicyPath = _rootPath + "PrivacyPolicy";
        private const string _termsOfUsePath = _rootPath + "TermsOfUse";

        protected List<string> BenefitsPaths = new List<string>
        {
            _rootPath + "Benefits1",
            _rootPath + "Benefits2",
            _rootPath + "Benefits3"
        };

        protected string BenefitsDeeplinkPath = _rootPath + "BenefitsDeeplink";

        /// <summary>
        /// Open calls this first, with the landingPageName it was given, so every term lookup below
        /// uses the subclass's paths.
        /// </summary>
        protected abstract void InitializeLocalizationPaths(string landingPageName);

        public virtual void Open(bool isDeeplink, string landingPageName)
        {
            InitializeLocalizationPaths(landingPageName);
            
            // Set before any term lookup below so that translations can use the AppName parameter.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("AppName", GameConfig.Instance.AppName, true);

            // The RemoteBool converts to bool here. A normal open gives true. A deeplink open
            // gives the remote value, and when that is false only the single deeplink text is
            // shown.
            var showBenefits = !isDeeplink || _showBenefitsDeepLink;
            BenefitsText.gameObject.SetActive(showBenefits);
            BenefitsDeeplinkText.gameObject.SetActive(!showBenefits);

            if (showBenefits)
            {
                BenefitsText.text = string.Empty;
                foreach (var path in BenefitsPaths)
                {
                    BenefitsText.text += "- " + LocalizationManager.GetTermTranslation(path);
                    // With the three default paths, the result is three "- " lines separated by
                    // newlines, with no trailing newline.
                    if (path != BenefitsPaths.Last())
                    {
                        BenefitsText.text += "\n";
                    }
                }
            }
            else
            {
                BenefitsDeeplinkText.text = LocalizationManager.GetTermTranslation(BenefitsDeeplinkPath);
            }

            // On Android the detail scroll view and restore button are hidden, so
            // SubscriptionDetailText is never filled there.
            if (Application.platform == RuntimePlatform.Android)
            {
                _subscriptionDetailScrollView.SetActive(false);
                _restoreButton.SetActive(false);
            }
            else
            {
                // Japanese and Chinese get a fixed size of 25 because min and max are equal. Other
                // languages auto-size between 10 and 20.
                if (string.Equals(LocalizationManager.CurrentLanguage, "Japanese") ||
                    string.Equals(LocalizationManager.CurrentLanguage, "Chinese"))
                {
                    SubscriptionDetailText.resizeTextMaxSize = 25;
                    SubscriptionDetailText.resizeTextMinSize = 25;
                }
                else
                {
                    SubscriptionDetailText.resizeTextMinSize = 10;
                    SubscriptionDetailText.resizeTextMaxSize = 20;
                }

                SubscriptionDetailText.text = LocalizationManager.GetTermTranslation(_subscriptionDetailPath, true, 0,
                    true, true);
            }

            // The button is hidden first, so when ForceSubscription is true it stays hidden for
            // the whole time the screen is open.
            _closeButton.gameObject.SetActive(false);
            if (!GameMonetizationController.Instance.ForceSubscription)
            {
                CoroutineController.DoAfterGivenTime(isDeeplink ? _closeButtonDurationDeeplink : _closeButtonDuration,
                    () => _closeButton.gameObject.SetActive(true), null, true);
            }

            _termsOfUseText.text = LocalizationManager.GetTermTranslation(_termsOfUsePath);
            _privacyPolicyText.text = LocalizationManager.GetTermTranslation(_privacyPolicyPath);
            _restoreText.text = LocalizationManager.GetTermTranslation(_restorePath);

            // The object is activated only after every text and control state above has been set.
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
