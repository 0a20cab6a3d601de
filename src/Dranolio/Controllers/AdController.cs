using Dranolio.Models;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanStats;
using Dranolio.Plugins.Utility;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Asks the ad SDK (VoodooSauce) for ads and raises what it answers on PanAd. Nothing is asked
    /// while ads are off for the player (VIP or ads removed).
    /// </summary>
    public class AdController : SingletonBehaviour<AdController>
    {
        private const string NetworkName = nameof(VoodooSauce);

        protected readonly PanLog Log = new PanLog(nameof(AdController), DebugLevels.Debug);

        private bool _isBannerStarted;
        private bool _isBannerRequested;
        private bool _isBannerHidden;

        private void Awake()
        {
            PlayerStats.Changed += OnPlayerStatsChanged;
        }

        private void OnDestroy()
        {
            PlayerStats.Changed -= OnPlayerStatsChanged;
        }

        public void StartAd(AdFormat adFormat)
        {
            if (!PanPlayerData.IsAdsActive)
            {
                Log.Debug("Ads are NOT active, " + adFormat + " is not started", nameof(StartAd));
                return;
            }

            switch (adFormat)
            {
                case AdFormat.Banner:
                    _isBannerStarted = true;
                    CacheBanner(false);
                    break;
                case AdFormat.Interstitial:
                    if (!VoodooSauce.IsInterstitialAvailable())
                    {
                        PanAd.RaiseAdRequestResult(adFormat, AdNetworkResult.NoFill, NetworkName);
                        return;
                    }
                    PanAd.RaiseAdRequestResult(adFormat, AdNetworkResult.AdFilled, NetworkName);
                    VoodooSauce.ShowInterstitial(() => PanAd.RaiseAdFinished(adFormat, AdUserResult.Success));
                    break;
                default:
                    // The SDK has no offer wall.
                    PanAd.RaiseAdRequestResult(adFormat, AdNetworkResult.NoFill, NetworkName);
                    break;
            }
        }

        /// <summary>
        /// Requests a banner once; force requests again even if one was asked for already.
        /// </summary>
        public void CacheBanner(bool force)
        {
            if (!PanPlayerData.IsAdsActive || (_isBannerRequested && !force))
            {
                return;
            }

            _isBannerRequested = true;
            Log.Debug("Requesting banner", nameof(CacheBanner));
            VoodooSauce.ShowBanner(OnBannerDisplayed);
        }

        public void ToggleBannerVisibility(bool visible)
        {
            _isBannerHidden = !visible;
            if (!visible)
            {
                VoodooSauce.HideBanner();
                PanAd.IsBannerVisible = false;
            }
            else if (_isBannerStarted)
            {
                CacheBanner(true);
            }
        }

        private void OnBannerDisplayed()
        {
            PanAd.RaiseAdRequestResult(AdFormat.Banner, AdNetworkResult.AdFilled, NetworkName);
            // A banner that arrives while it should be hidden (or after ads were turned off) is
            // hidden again at once.
            if (_isBannerHidden || !_isBannerStarted || !PanPlayerData.IsAdsActive)
            {
                VoodooSauce.HideBanner();
                return;
            }

            PanAd.IsBannerVisible = true;
        }

        private void OnPlayerStatsChanged(string statKey)
        {
            if ((statKey == "IsVip" || statKey == "Ads") && !PanPlayerData.IsAdsActive)
            {
                VoodooSauce.HideBanner();
                PanAd.IsBannerVisible = false;
            }
        }
    }
}
