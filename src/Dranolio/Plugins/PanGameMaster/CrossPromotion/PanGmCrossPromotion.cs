using System;
using System.Collections.Generic;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster.CrossPromotion.Models;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster.CrossPromotion
{
    /// <summary>
    /// Gets a promotion of another game from the game server once a promotion element exists,
    /// caches its video and tells the elements when it is ready; tracks impressions and sends the
    /// player to the promoted game's store page.
    /// </summary>
    public class PanGmCrossPromotion
    {
        private const string ShownPromotionsKey = "CrossPromotionShownPromotions";
        private const string LastPromotionKey = "CrossPromotionLastPromotionId";

        private static bool _isInitialized;
        private static event Action Initialized;

        private readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGmCrossPromotion), DebugLevels.Info);
        private bool _isPromotionRequested;

        public static event Action<CrossPromotionData> CrossPromotionIsReady;

        /// <summary>
        /// Raised with false when a store redirect starts and with true once the player was sent.
        /// </summary>
        public static event Action<bool> AppRedirectEvent;

        public static bool IsCrossPromotionVisible { get; set; }

        public CrossPromotionData CrossPromotionData { get; private set; }

        public bool CrossPromotionInfoReady { get; private set; }

        public PanGmCrossPromotion()
        {
            CrossPromoCacheManager.Initialize();
            _isInitialized = true;
            Initialized?.Invoke();
            Initialized = null;
        }

        public static void DoAfterInitialized(Action action)
        {
            if (_isInitialized)
            {
                action();
                return;
            }

            Initialized += action;
        }

        /// <summary>
        /// The first element makes the promotion be fetched, as soon as the game server knows the
        /// player.
        /// </summary>
        public void InitializeCrossPromotionElement(CrossPromotionElement element)
        {
            if (_isPromotionRequested)
            {
                return;
            }

            _isPromotionRequested = true;
            PanGm.DoAfterInitialized(RequestPromotion);
        }

        private void RequestPromotion()
        {
            if (!PanPlayerData.IsAdsActive)
            {
                return;
            }

            var operation = CrossPromotionWebHandler.CreatePanGetCrossPromotionRequest(
                PlayerPrefs.GetString(LastPromotionKey, string.Empty), PlayerPrefs.GetString(ShownPromotionsKey, string.Empty));
            CrossPromotionWebHandler.AsyncWebRequest(operation, OnPromotionReceived);
        }

        private void OnPromotionReceived(UnityWebRequestAsyncOperation op)
        {
            if (op.webRequest.responseCode != 200 ||
                !PanGmHelper.GetServerResult(op.webRequest.downloadHandler.text, out Dictionary<string, object> result))
            {
                Log.Warning("No cross promotion received. responseCode: " + op.webRequest.responseCode, string.Empty);
                return;
            }

            CrossPromoCacheManager.CacheCrossPromotion(new CrossPromotionData(result), OnPromotionCached).StartCoroutine();
        }

        private void OnPromotionCached(CrossPromotionData data)
        {
            // A video that could not be downloaded leaves nothing to show.
            if (string.IsNullOrEmpty(data.CachedVideoLocalPath))
            {
                Log.Warning("Cross promotion video is NOT cached: " + data.VideoUrl, string.Empty);
                return;
            }

            CrossPromotionData = data;
            CrossPromotionInfoReady = true;
            Log.Info("Cross promotion is ready: " + data.Id, string.Empty);
            CrossPromotionIsReady?.Invoke(data);
        }

        public void TrackImpression(CrossPromotionData data)
        {
            CrossPromotionWebHandler.AsyncWebRequest(CrossPromotionWebHandler.CreateImpressionTrackRequest(data));
        }

        /// <summary>
        /// Remembers the promotion as shown; the next request tells the server about it.
        /// </summary>
        public void NotifyPromotionShown(CrossPromotionData data)
        {
            var shown = PlayerPrefs.GetString(ShownPromotionsKey, string.Empty);
            if (!Array.Exists(shown.Split(','), id => id == data.Id))
            {
                PlayerPrefs.SetString(ShownPromotionsKey, string.IsNullOrEmpty(shown) ? data.Id : shown + "," + data.Id);
            }

            PlayerPrefs.SetString(LastPromotionKey, data.Id);
        }

        /// <summary>
        /// Reports the click to the game server and to Adjust, then opens the store page once
        /// Adjust has answered.
        /// </summary>
        public void RedirectToAppPage(CrossPromotionData data)
        {
            AppRedirectEvent?.Invoke(false);
            CrossPromotionWebHandler.AsyncWebRequest(CrossPromotionWebHandler.CreatePanAdClickRequest(data));
            CrossPromotionWebHandler.AsyncWebRequest(CrossPromotionWebHandler.CreateAdjustTrackRequest(data), op =>
            {
                Application.OpenURL(data.StoreUrl);
                AppRedirectEvent?.Invoke(true);
            });
        }
    }
}
