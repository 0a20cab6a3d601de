// Stand-in for Rate Box (PaperPlaneTools, Asset Store): the rating prompt. No native alert exists here, so Show records
// the prompt (its texts) when its conditions hold.
using System.Collections.Generic;
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBox
    {
        private static RateBox _instance;

        public static RateBox Instance => _instance ?? (_instance = new RateBox());

        public bool DebugMode { get; set; }

        public string AppStoreUrl { get; private set; }

        private RateBoxConditions _conditions = new RateBoxConditions();
        private RateBoxTextSettings _textSettings = new RateBoxTextSettings();

        /// <summary>Every prompt shown, oldest first; its texts are those given to Init (host/test hook).</summary>
        public readonly List<RateBoxTextSettings> Shown = new List<RateBoxTextSettings>();

        public void Init(string appStoreUrl, RateBoxConditions conditions = null, RateBoxTextSettings textSettings = null, RateBoxSettings settings = null)
        {
            AppStoreUrl = appStoreUrl;
            _conditions = conditions ?? new RateBoxConditions();
            _textSettings = textSettings ?? new RateBoxTextSettings();
        }

        /// <summary>Shows the prompt unless an internet connection is required and missing (no button is ever pressed
        /// here, so the player has neither rated, rejected nor postponed it).</summary>
        public void Show()
        {
            if (_conditions.RequireInternetConnection && Application.internetReachability == NetworkReachability.NotReachable)
                return;
            Shown.Add(_textSettings);
        }
    }
}
