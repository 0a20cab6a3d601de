// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): records the events it is asked to track in a public list and,
// like the service, answers a start with the attribution (carrying the device's adid) on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        /// <summary>Every event passed to trackEvent, oldest first (host/test hook).</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        // The id the service gives this device; one per process.
        private static readonly string DeviceAdid = Guid.NewGuid().ToString("N");

        public static void start(AdjustConfig adjustConfig)
        {
            // The first session is sent, then the service answers with the attribution.
            EngineHost.NextFrame.Add(() => adjustConfig.AttributionChangedDelegate?.Invoke(new AdjustAttribution { adid = DeviceAdid }));
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
        }
    }
}
