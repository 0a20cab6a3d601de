/*
 * Sends gameplay telemetry to the PanGm tracker: session length when the game pauses, ad views and
 * banner fills, and purchase receipts. The constructor subscribes to pause changes at once and to
 * PanAd events only after PanGm is initialized, and the finalizer removes all three handlers. Each
 * report posts a form with the player id to a path under PanGmTrackerUrl, and only payments pass a
 * result back to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Dranolio.Controllers;
using Dranolio.Plugins.PanAd;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster
{
    public class PanGmReporting
    {
        protected readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGm), DebugLevels.Debug);

        /// <summary>
        /// Start of the current session, set at construction and reset on every resume.
        /// </summary>
        private DateTime _initialSessionDate = DateTime.UtcNow;
        
        public PanGmReporting()
        {
            PanGm.DoAfterInitialized(() =>
            {
                PanAd.PanAd.AdFinished += OnAdFinished;
                PanAd.PanAd.AdRequestResult += PanAdOnAdRequestResult;
            });

            GameBaseController.PauseStateChanged += OnPauseStateChanged;
        }

        ~PanGmReporting()
        {
            PanAd.PanAd.AdFinished -= OnAdFinished;
            PanAd.PanAd.AdRequestResult -= PanAdOnAdRequestResult;
            GameBaseController.PauseStateChanged -= OnPauseStateChanged;
        }

        private void OnPauseStateChanged(bool paused)
        {
            if (paused)
            {
                // Whole seconds since the session start, truncated; e.g. 95.7 s is reported as 95.
                ReportSession((int) (DateTime.UtcNow.Subtract(_initialSessionDate).TotalSeconds));
                Log.Error($"Paused: {paused},\nTimeBeforePause: {(int) (DateTime.UtcNow.Subtract(_initialSessionDate).TotalSeconds)}", string.Empty);
            }
            else
            {
                _initialSessionDate = DateTime.UtcNow;
            }
        }

        private void PanAdOnAdRequestResult(AdFormat adFormat, AdNetworkResult result)
        {
            // A banner fill is reported as an ad view of type 3, with eCpm and network name from
            // PanAd.AdInfoDictionary.
            if (adFormat == AdFormat.Banner && result == AdNetworkResult.AdFilled)
            {
                ReportWatchAdRoutine(PanGm.PlayerId, 3, PanAd.PanAd.AdInfoDictionary[adFormat].eCpm, PanAd.PanAd.AdInfoDictionary[adFormat].NetworkName).StartCoroutine();
            }
        }

        private void OnAdFinished(AdFormat adFormat, AdUserResult adUserResult)
        {
            // Banners are counted at fill time instead, and offer walls are not reported.
            if (adFormat == AdFormat.Banner || adFormat == AdFormat.OfferWall)
            {
                return;
            }
            
            if (adUserResult == AdUserResult.Success)
            {
                // Type 1 for interstitials and 2 for every other reported format, sent only when
                // the user completed the ad.
                ReportWatchAdRoutine(PanGm.PlayerId, adFormat == AdFormat.Interstitial ? 1 : 2,
                    PanAd.PanAd.AdInfoDictionary[adFormat].eCpm, PanAd.PanAd.AdInfoDictionary[adFormat].NetworkName).StartCoroutine();
            }
        }

        private IEnumerator ReportWatchAdRoutine(long playerId, int adType, double ecpm, string networkName)
        {
            WWWForm request = new WWWForm();
            request.AddField("playerId", playerId.ToString());
            request.AddField("adType", adType.ToString());
            // Invariant culture keeps a '.' decimal separator whatever the device locale.
            request.AddField("ecpm", ecpm.ToString(CultureInfo.InvariantCulture));
            request.AddField("adNetwork", networkName);
            UnityWebRequest www = UnityWebRequest.Post($"{PanGm.PanGmTrackerUrl}/watchAd", request);
            
            Log.Debug("Sending WATCHAD request", string.Empty);
            yield return www.SendWebRequest();
            if (www.responseCode != 200)
            {
                Log.Error($"WatchAd Request REJECTED! responseCode: {www.responseCode} errorCode: {www.downloadHandler.text}", string.Empty);
            }
            // Runs after the response on both the success and the error path.
            www.Dispose();
        }
        
        private void ReportSession(int duration)
        {
            // Rejects sub-second sessions, which truncate to 0.
            if (duration < 1)
            {
                Log.Error($"Duration can NOT be lower than 1!", string.Empty);
                return;
            }
            WWWForm request = new WWWForm();
            request.AddField("playerId", PanGm.PlayerId.ToString());
            request.AddField("duration", duration.ToString());
            
            UnityWebRequest www = UnityWebRequest.Post($"{PanGm.PanGmTrackerUrl}/sessionEnd", request);
            // Not yielded on, so the session report goes out without waiting for or checking the
            // response.
            www.SendWebRequest();
            Log.Debug($"Session report Duration: {duration}", string.Empty);
        }
        
        public void Payment(int gameId, bool isSubscription, string receipt, bool userInitiated, decimal? price = null, string currency = null, Action<bool, Dictionary<string, object>> callback = null)
        {
            // Deferred until PanGm is initialized so the player id is set; an empty or null
            // receipt fails the callback without sending a request.
            PanGm.DoAfterInitialized(() =>
            {
                if (string.IsNullOrEmpty(receipt))
                {
                    Log.Error($"Receipt is EMPTY!", string.Empty);
                    callback?.Invoke(false, null);
                    return;
                }
                
                Log.Debug("Payment is started", string.Empty);
                PaymentRoutine(PanGm.PlayerId, gameId, isSubscription, receipt, userInitiated, price, currency, callback).StartCoroutine();
            });
        }
        
        private IEnumerator PaymentRoutine(long playerId, int gameId, bool isSubscription, string receipt, bool userInitiated, decimal? price = null, string currency = null, Action<bool, Dictionary<string, object>> callback = null)
        {
            Log.Debug($"Payment:\nPlayerId:{playerId}\nGameId: {gameId}\nIsSubscription: {isSubscription}\nPrice: {price}\nCurrency: {currency}\nIsNewPayment: {userInitiated}\nReceipt: {receipt}", string.Empty);
            WWWForm request = new WWWForm();
            request.AddField("playerId", playerId.ToString());
            request.AddField("gameId", gameId);
            request.AddField("isSubscription", isSubscription ? 1 : 0);
            request.AddField("receipt", receipt);
            // Price and currency are only sent when given; booleans go out as 1 or 0.
            if (price.HasValue)
            {
                request.AddField("price", price.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (currency != null)
            {
                request.AddField("currency", currency);
            }
            request.AddField("userInitiated", userInitiated ? 1 : 0);
            
            UnityWebRequest www = UnityWebRequest.Post($"{PanGm.PanGmTrackerUrl}/payment", request);
            
            Log.Debug("Sending PAYMENT request", string.Empty);
            yield return www.SendWebRequest();

            // The callback gets false with null on an HTTP error, false with the parsed result
            // when GetServerResult rejects the body, and true with the result on success.
            if (www.responseCode != 200)
            {
                Log.Error($"Payment REJECTED! responseCode: {www.responseCode} errorCode: {www.downloadHandler.text}", string.Empty);
                callback?.Invoke(false, null);
                yield break;
            }

            if (!PanGmHelper.GetServerResult(www.downloadHandler.text, out Dictionary<string, object> result))
            {
                callback?.Invoke(false, result);
                yield break;
            }
            
            callback?.Invoke(true, result);
            Log.Info("Payment APPROVED!", string.Empty);
        }
    }
}
