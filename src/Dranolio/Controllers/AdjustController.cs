using System;
using com.adjust.sdk;
using Game.Scripts.Models;
using Dranolio.Models;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Starts Adjust with the game's app token and tracks the events that have an Adjust token in
    /// GameConfig. The Adjust id from the attribution callback is kept in PanPlayerData.
    /// </summary>
    public class AdjustController : Singleton<AdjustController>
    {
        protected readonly PanLog Log = new PanLog(nameof(AdjustController), DebugLevels.Debug);

        private bool _isAdjustIdReceived;
        private event Action AdjustIdReceived;

        public void Initialize()
        {
            // Debug builds (environment 1) report to the sandbox.
            var environment = PanGameConfig.Environment == 1 ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production;
            var config = new AdjustConfig(GameConfig.AppToken, environment);
            config.setAttributionChangedDelegate(OnAttributionChanged);
            Adjust.start(config);
            Log.Debug("Adjust started", nameof(Initialize));
        }

        private void OnAttributionChanged(AdjustAttribution attribution)
        {
            PanPlayerData.AdjustId = attribution.adid;
            Log.Debug("Adjust id received: " + attribution.adid, nameof(OnAttributionChanged));
            _isAdjustIdReceived = true;
            AdjustIdReceived?.Invoke();
            AdjustIdReceived = null;
        }

        public void DoAfterReceivingAdjustIdCallback(Action action)
        {
            if (_isAdjustIdReceived)
            {
                action();
                return;
            }

            AdjustIdReceived += action;
        }

        /// <summary>
        /// Events without an Adjust token in GameConfig are not sent to Adjust.
        /// </summary>
        public void LogEvent(string eventName)
        {
            if (!GameConfig.Instance.AdjustEventDictionary.TryGetValue(eventName, out var eventToken))
            {
                return;
            }

            Adjust.trackEvent(new AdjustEvent(eventToken));
        }
    }
}
