// Stand-in for Unity Analytics (UnityEngine.Analytics): events are not sent anywhere; they are kept in AnalyticsEvent.Sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }

    public static class AnalyticsEvent
    {
        /// <summary>Stand-in only: every custom event in the order it was sent (name, data).</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}
