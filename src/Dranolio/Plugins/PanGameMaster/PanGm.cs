/*
 * Connects the game to its game server. The constructor resets the shared static state, builds the
 * reporting and cross-promotion services at once, and defers remote settings and live tune until
 * the connection status is known. Initialize posts a handshake form as a coroutine. On success it
 * stores the player id, the tracker URL and the whole reply, sets IsInitialized and raises
 * Initialized. On failure it raises InitializationFailed and leaves the state unset.
 * DoAfterInitialized runs work immediately or queues it on Initialized, handing it the stored
 * reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Scripts.Models;
using Dranolio.Controllers;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanGameMaster.CrossPromotion;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Plugins.PanGameMaster
{
    /// <summary>
    /// Hub of the game server services. Constructing it builds them; Initialize shakes hands with
    /// the server, which names the player and the tracker URL the reports go to.
    /// </summary>
    public class PanGm
    {
        /// <summary>
        /// The last successful handshake reply, handed to late DoAfterInitialized callers. It is
        /// null from construction until a handshake succeeds.
        /// </summary>
        private static Dictionary<string, object> _parameters;

        protected static readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGm), DebugLevels.Debug);

        public static bool IsInitialized { get; private set; }
        public static long PlayerId { get; private set; }
        public static string PanGmTrackerUrl { get; private set; }

        public static PanGmReporting Reporting { get; private set; }
        public static PanGmLiveTune LiveTune { get; private set; }
        public static PanGmCrossPromotion CrossPromotion { get; private set; }

        /// <summary>
        /// Raised with the whole handshake reply ("settings", "qualitySetting", ...).
        /// </summary>
        public static event Action<Dictionary<string, object>> Initialized;
        public static event Action InitializationFailed;

        /// <summary>
        /// Everything is static, so constructing again clears IsInitialized and the stored reply
        /// and replaces the service instances.
        /// </summary>
        public PanGm()
        {
            IsInitialized = false;
            _parameters = null;

            new PanGmPlayerStats();
            Reporting = new PanGmReporting();
            CrossPromotion = new PanGmCrossPromotion();
            // Remote settings and live tune pick online or offline mode from HasConnection, so
            // they are built once the first connection check has answered.
            InternetConnectionController.DoAfterStatusKnown(() =>
            {
                new PanGmRemoteSettings();
                LiveTune = new PanGmLiveTune();
            });
        }

        public static void Initialize()
        {
            // Starts the handshake as a coroutine and returns at once; the outcome arrives only
            // through Initialized or InitializationFailed.
            HandshakeRoutine().StartCoroutine();
        }

        private static IEnumerator HandshakeRoutine()
        {
            var request = new WWWForm();
            request.AddField("gameId", GameConfig.Instance.GameId);
            request.AddField("platform", PanGameConfig.PlatformId);
            request.AddField("environment", PanGameConfig.Environment);
            request.AddField("clientVersion", Application.version);
            // A missing device or Adjust id is sent as an empty field rather than being left out.
            request.AddField("deviceId", PanPlayerData.DeviceId ?? string.Empty);
            request.AddField("adjustId", PanPlayerData.AdjustId ?? string.Empty);
            request.AddField("refSource", PanPlayerData.GetNonEmptyRefSource());

            var www = UnityWebRequest.Post($"{PanGameConfig.PanReportingServerUrl}/handshake", request);
            Log.Debug("Sending HANDSHAKE request", string.Empty);
            yield return www.SendWebRequest();

            // A non-200 status short-circuits before the body is parsed. A 200 whose body
            // GetServerResult rejects also counts as failure. Either way nothing is stored and
            // IsInitialized stays false.
            if (www.responseCode != 200 || !PanGmHelper.GetServerResult(www.downloadHandler.text, out var result))
            {
                Log.Error($"Handshake FAILED! responseCode: {www.responseCode} error: {www.error}", string.Empty);
                InitializationFailed?.Invoke();
                yield break;
            }

            PlayerId = Convert.ToInt64(result["playerId"]);
            PanGmTrackerUrl = result["trackerUrl"].ToString();
            _parameters = result;
            // Set before Initialized is raised, so a handler that calls DoAfterInitialized runs
            // its action at once instead of subscribing again.
            IsInitialized = true;
            Log.Info($"Initialized. PlayerId: {PlayerId}, TrackerUrl: {PanGmTrackerUrl}", string.Empty);
            Initialized?.Invoke(result);
        }

        public static void DoAfterInitialized(Action<Dictionary<string, object>> action)
        {
            // Once initialised, the action runs synchronously with the stored reply.
            if (IsInitialized)
            {
                action(_parameters);
                return;
            }

            void EventHandler(Dictionary<string, object> parameters)
            {
                // Unsubscribes before running so the action fires only once. A failed handshake
                // does not raise Initialized, so queued actions wait for a later successful
                // Initialize.
                Initialized -= EventHandler;
                action(parameters);
            }

            Initialized += EventHandler;
        }

        public static void DoAfterInitialized(Action action)
        {
            // Adapts a parameterless action by discarding the reply.
            DoAfterInitialized(parameters => action());
        }
    }
}
