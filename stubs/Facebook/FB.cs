// Stand-in for the Facebook SDK for Unity (Facebook.Unity): initialises at once and records what it is asked in public lists.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public sealed class FB
    {
        /// <summary>One LogAppEvent or LogPurchase call (host/test hook).</summary>
        public class LoggedEvent
        {
            public string Name;
            public float? Value;
            public string Currency;
            public Dictionary<string, object> Parameters;
        }

        /// <summary>Every LogAppEvent call, oldest first.</summary>
        public static readonly List<LoggedEvent> AppEvents = new List<LoggedEvent>();

        /// <summary>Every LogPurchase call (Name is null, Value the amount), oldest first.</summary>
        public static readonly List<LoggedEvent> Purchases = new List<LoggedEvent>();

        public static bool IsInitialized { get; private set; }

        // The SDK needs no network to initialise, so the callback runs at once.
        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            AppEvents.Add(new LoggedEvent { Name = logEvent, Value = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Purchases.Add(new LoggedEvent { Value = logPurchase, Currency = currency, Parameters = parameters });
        }
    }
}
