using System;
using System.Collections;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using UnityEngine;
using UnityEngine.Networking;

namespace Dranolio.Controllers
{
    /// <summary>
    /// The connection counts as available while the game server answers: Initialize sends a GET to
    /// the reporting server at once and then every CheckInterval seconds. HasConnection is false
    /// until the first answer (or failure) arrives.
    /// </summary>
    public static class InternetConnectionController
    {
        private const float CheckInterval = 5f;

        private static bool _isStatusKnown;
        private static event Action StatusKnown;

        private static readonly PanLog Log = new PanLog(nameof(InternetConnectionController), DebugLevels.Debug);

        public static bool HasConnection { get; private set; }

        /// <summary>
        /// Raised on every change, and once with the result of the first check.
        /// </summary>
        public static event Action<bool> StatusChanged;

        public static void Initialize()
        {
            _isStatusKnown = false;
            HasConnection = false;
            CheckRoutine().StartCoroutine(nameof(InternetConnectionController), true);
        }

        private static IEnumerator CheckRoutine()
        {
            while (true)
            {
                var www = UnityWebRequest.Get(PanGameConfig.PanReportingServerUrl);
                yield return www.SendWebRequest();
                // Any HTTP status means the server was reached; 0 means no answer at all.
                SetStatus(www.responseCode != 0);
                www.Dispose();
                yield return new WaitForSecondsRealtime(CheckInterval);
            }
        }

        private static void SetStatus(bool hasConnection)
        {
            if (_isStatusKnown && HasConnection == hasConnection)
            {
                return;
            }

            HasConnection = hasConnection;
            Log.Info("Connection status: " + (hasConnection ? "online" : "offline"), string.Empty);
            if (!_isStatusKnown)
            {
                _isStatusKnown = true;
                StatusKnown?.Invoke();
                StatusKnown = null;
            }
            StatusChanged?.Invoke(hasConnection);
        }

        /// <summary>
        /// Runs the action once the first check has answered, so it can read HasConnection.
        /// </summary>
        public static void DoAfterStatusKnown(Action action)
        {
            if (_isStatusKnown)
            {
                action();
                return;
            }

            StatusKnown += action;
        }

        /// <summary>
        /// Runs now if connected, otherwise once on the first change to connected.
        /// </summary>
        public static void DoAfterConnectionAvailable(Action action)
        {
            if (HasConnection)
            {
                action();
                return;
            }

            void EventHandler(bool hasConnection)
            {
                if (!hasConnection)
                {
                    return;
                }

                StatusChanged -= EventHandler;
                action();
            }

            StatusChanged += EventHandler;
        }
    }
}
