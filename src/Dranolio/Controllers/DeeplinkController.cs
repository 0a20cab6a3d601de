using System;
using System.Text.RegularExpressions;
using Dranolio.Models;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;
using UnityEngine;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Finds out whether the app was opened through a deeplink: Application.absoluteURL holds the link,
    /// and its "source" query parameter (else the whole link) becomes PanPlayerData.RefSource. Without a
    /// link a check completes with (false, null), or with a simulated source while
    /// GameBaseController.SimulateDeeplink is set. The game's start runs the first check (see
    /// GameController); a later check runs again and raises DeeplinkCheckCompleted again.
    /// </summary>
    public class DeeplinkController : Singleton<DeeplinkController>
    {
        private const string SimulatedSource = "SimulatedDeeplink";

        public static event Action<bool, string> DeeplinkCheckCompleted;

        protected readonly PanLog Log = new PanLog(nameof(DeeplinkController), DebugLevels.Debug);

        private bool _isChecking;
        private bool _isCheckCompleted;

        public void CheckForDeeplink()
        {
            if (_isChecking)
            {
                return;
            }

            _isChecking = true;
            _isCheckCompleted = false;
            // Completes a fixed update later, so listeners added in the same frame hear it.
            CoroutineController.DoAfterFixedUpdate(() =>
            {
                var link = Application.absoluteURL;
                var isDeeplink = !string.IsNullOrEmpty(link) || GameBaseController.SimulateDeeplink;
                if (!string.IsNullOrEmpty(link))
                {
                    var sourceMatch = Regex.Match(link, "[?&]source=([^&#]+)");
                    PanPlayerData.RefSource = sourceMatch.Success ? Uri.UnescapeDataString(sourceMatch.Groups[1].Value) : link;
                }
                else if (isDeeplink)
                {
                    PanPlayerData.RefSource = SimulatedSource;
                }

                _isChecking = false;
                _isCheckCompleted = true;
                Log.Info($"Deeplink check completed. IsDeeplink: {isDeeplink}", string.Empty);
                DeeplinkCheckCompleted?.Invoke(isDeeplink, isDeeplink ? PanPlayerData.RefSource : null);
            });
        }

        /// <summary>
        /// Runs now if a check has completed and none is running, otherwise after the next one.
        /// </summary>
        public void DoAfterDeeplinkCheckCompleted(Action action)
        {
            if (_isCheckCompleted)
            {
                action();
                return;
            }

            void EventHandler(bool isDeeplink, string source)
            {
                DeeplinkCheckCompleted -= EventHandler;
                action();
            }

            DeeplinkCheckCompleted += EventHandler;
        }
    }
}
