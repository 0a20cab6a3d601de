/*
 * Base class for persistent player data. Most properties are thin wrappers that read and write
 * PlayerStats under fixed keys, while the attribution, cross-promotion and advertising fields are
 * plain statics held only in memory. Load caches the device id, starts the asynchronous
 * advertising-id request, snapshots the play count for per-session counting and settles the
 * first-session state, then raises PanPlayerDataLoaded. SetVipState records or clears subscription
 * data, and IsAdsActive, IsDeeplinkMode and IsRateUsGiftActive combine stored values with the
 * current time or remote settings.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanStats;
using UnityEngine;
using Dranolio.Controllers;
using Dranolio.Plugins.Utility;

namespace Dranolio.Models
{
    public abstract class PanPlayerData
    {
        /// <summary>
        /// Null until Load has run.
        /// </summary>
        private static string _deviceId = null;
        /// <summary>
        /// Play count captured in Load. SessionPlayCount subtracts it from the current count: 40 at
        /// load and 43 now gives 3.
        /// </summary>
        private ObscuredInt _totalPlayCountAtSessionStart;
        
        public static string DeviceId => _deviceId;
        
        public static string AdjustId
        {
            get { return PlayerStats.Get<string>("AdjustId"); }
            set { PlayerStats.Set("AdjustId", value); }
        }

        public static string AdvertisingId = null;
        public static bool IsTrackingEnabled = false;
        
        public static bool IsVip
        {
            get { return PlayerStats.Get<bool>("IsVip"); }
            private set { PlayerStats.Set("IsVip", value); }
        }
        
        /// <summary>
        /// Set once in Load from the stored flag before that flag is cleared, so it stays true for
        /// the whole first launch.
        /// </summary>
        public static bool IsFirstSession {get; private set;}
        private static bool _isFirstSession
        {
            // With SimulateFirstSession on, this is always true, so every Load counts as a first
            // session and resets InitialLaunchTime.
            get{ return PlayerStats.Get<bool>("FirstSession") || GameBaseController.SimulateFirstSession;}
            set { PlayerStats.Set("FirstSession", value); }
        }
        
        public static string RefSource = null;
        public static string RefCampaign = null;
        public static string RefAdGroup = null;
        public static string RefCreative = null;
    
        public static string CrossPromotionId = null;
        public static string CrossPromotionSource = null;

        public static ObscuredBool IsDeeplinkMode
        {
            get
            {
                // Needs the remote switch on, a non-empty RefSource and no cross-promotion id. For
                // example, a set RefSource together with a set CrossPromotionId yields false.
                return IsDeeplinkModeEnabled &&
                    !string.IsNullOrEmpty(RefSource) &&
                    string.IsNullOrEmpty(CrossPromotionId);
            }
        }
        
        public static bool IsAdsActive
        {
            // VIP status overrides the stored ads flag, so ads read as inactive for any VIP.
            get { return PlayerStats.Get<bool>("Ads") && !IsVip; }
            set { PlayerStats.Set("Ads", value); }
        }
        
        public static DateTime LastActiveAt //UTC
        {
            get { return PlayerStats.Get<DateTime>("LastActiveAt"); }
            set { PlayerStats.Set("LastActiveAt", value); }
        }
        
        private static DateTime InitialLaunchTime//UTC
        {
            get { return PlayerStats.Get<DateTime>("InitialLaunchTime");}
            set { PlayerStats.Set("InitialLaunchTime", value);}
        }
        
        /// <summary>
        /// Counts whole days since the first launch, truncated toward zero: 2.9 days gives 2.
        /// </summary>
        public static int UserAge => (int) (DateTime.UtcNow - InitialLaunchTime).TotalDays;

        public static DateTime RateUsGiftExpireDate
        {
            get { return PlayerStats.Get<DateTime>("RateUsGift");}
            set { PlayerStats.Set("RateUsGift", value);}
        }

        public static RemoteBool IsDeeplinkModeEnabled = new RemoteBool("isDeeplinkModeEnabled", true);
        
        public int TotalPlayCount
        {
            get { return PlayerStats.Get<int>("TotalPlayCount"); }
            set { PlayerStats.Set("TotalPlayCount", value); }
        }
        
        DateTime SubscriptionEndDate
        {
            get { return PlayerStats.Get<DateTime>("SubsEndDate"); }
            set { PlayerStats.Set("SubsEndDate", value); }
        }
        
        public string Receipt
        {
            get { return PlayerStats.Get<string>("Receipt"); }
            set { PlayerStats.Set("Receipt", value); }
        }
        
        public ObscuredInt SessionPlayCount => TotalPlayCount - _totalPlayCountAtSessionStart;
        
        /// <summary>
        /// True only while the stored expiry is later than the current UTC time.
        /// </summary>
        public static ObscuredBool IsRateUsGiftActive =>
            RateUsGiftExpireDate > DateTime.UtcNow;

        public static event Action<string, bool> AdvertisingIdReceived;
        public static event Action PanPlayerDataLoaded;
        
        #region Functions

        protected PanPlayerData()
        {
        }
        
        public virtual void Load()
        {
            _deviceId = DeviceUtility.GetDeviceUniqueId();
            // The request is asynchronous and Load does not wait for it, so AdvertisingId may
            // still be null when PanPlayerDataLoaded fires.
            GetAdvertisingId();

            _totalPlayCountAtSessionStart = TotalPlayCount;
        
            IsFirstSession = _isFirstSession;
            if (_isFirstSession)
            {
                _isFirstSession = false;
                InitialLaunchTime = DateTime.UtcNow;
            }

            if (PanPlayerDataLoaded != null)
                PanPlayerDataLoaded();
        }
        
        public static string GetNonEmptyRefSource()
        {
            // A null or empty RefSource is reported as "Organic".
            return string.IsNullOrEmpty(RefSource) ? "Organic" : RefSource;
        }
        
        private void GetAdvertisingId()
        {
            Application.RequestAdvertisingIdentifierAsync(OnAdvertisingIdReceived);
        }
        
        private void OnAdvertisingIdReceived(string advertisingId, bool trackingEnabled, string error)
        {
            // The statics are set before the event is raised, so handlers can read them as well as
            // the arguments.
            AdvertisingId = advertisingId;
            IsTrackingEnabled = trackingEnabled;
            
            if (AdvertisingIdReceived != null)
                AdvertisingIdReceived(advertisingId, trackingEnabled);
        }
        
        public void SetVipState(bool isVip, string receipt = "", long expireDate = 0)
        {
            // Turning VIP off deletes the stored end date and receipt rather than writing empty
            // values; IsVip is written last in both branches.
            if (isVip)
            {
                // expireDate is a Unix timestamp in seconds.
                SubscriptionEndDate = expireDate.FromUnixTimestamp();
                Receipt = receipt;
            }
            else
            {
                ObscuredPrefs.DeleteKey("SubsEndDate");
                ObscuredPrefs.DeleteKey("Receipt");
            }
            
            IsVip = isVip;
        }
        #endregion
    }
}
