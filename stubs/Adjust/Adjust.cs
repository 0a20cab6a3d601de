// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): records what it is asked in public lists and, like the service,
// answers a start with the attribution (carrying the device's adid) on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        private static string _adid;

        /// <summary>Every config passed to start, oldest first (host/test hook).</summary>
        public static readonly List<AdjustConfig> StartedConfigs = new List<AdjustConfig>();

        /// <summary>Every event passed to trackEvent, oldest first (host/test hook).</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        /// <summary>The id the service gives this device (host/test hook); one per process.</summary>
        public static readonly string DeviceAdid = Guid.NewGuid().ToString("N");

        public static void start(AdjustConfig adjustConfig)
        {
            StartedConfigs.Add(adjustConfig);
            // The first session is sent, then the service answers with the attribution.
            LaterFrame.Run(() =>
            {
                _adid = DeviceAdid;
                adjustConfig.AttributionChangedDelegate?.Invoke(new AdjustAttribution { adid = _adid, network = "Organic" });
            });
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
        }

        /// <summary>Null until the service has answered the first session.</summary>
        public static string getAdid()
        {
            return _adid;
        }
    }
}
