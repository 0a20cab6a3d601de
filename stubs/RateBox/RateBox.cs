// Stand-in for Rate Box (PaperPlaneTools, Asset Store): the rating prompt. No native alert exists here, so Show records
// the prompt when its conditions hold, and the host answers it through the button hooks as the player would.
using System;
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
        public RateBoxConditions Conditions { get; private set; } = new RateBoxConditions();
        public RateBoxTextSettings TextSettings { get; private set; } = new RateBoxTextSettings();
        public RateBoxSettings Settings { get; private set; } = new RateBoxSettings();

        /// <summary>Every prompt shown, oldest first; its texts are those given to Init (host/test hook).</summary>
        public readonly List<RateBoxTextSettings> Shown = new List<RateBoxTextSettings>();

        /// <summary>True between a prompt being shown and one of its buttons being pressed.</summary>
        public bool IsShowing { get; private set; }

        private bool _rated;
        private bool _rejected;
        private DateTime _postponedAt = DateTime.MinValue;

        public void Init(string appStoreUrl, RateBoxConditions conditions = null, RateBoxTextSettings textSettings = null, RateBoxSettings settings = null)
        {
            AppStoreUrl = appStoreUrl;
            Conditions = conditions ?? new RateBoxConditions();
            TextSettings = textSettings ?? new RateBoxTextSettings();
            Settings = settings ?? new RateBoxSettings();
        }

        /// <summary>
        /// Shows the prompt unless the player already rated or rejected, the postpone cooldown is
        /// running, or an internet connection is required and missing.
        /// </summary>
        public void Show()
        {
            if (_rated || _rejected || DateTime.UtcNow < _postponedAt.AddSeconds(Conditions.PostponeCooldownInSeconds))
                return;
            if (Conditions.RequireInternetConnection && Application.internetReachability == NetworkReachability.NotReachable)
                return;
            ForceShow();
        }

        public void ForceShow()
        {
            Shown.Add(TextSettings);
            IsShowing = true;
        }

        /// <summary>The player pressed the rate button: the store page opens and the prompt never shows again.</summary>
        public void RateButtonPressed()
        {
            IsShowing = false;
            _rated = true;
            GoToRateUrl();
        }

        /// <summary>The player pressed the postpone button: the cooldown starts.</summary>
        public void PostponeButtonPressed()
        {
            IsShowing = false;
            _postponedAt = DateTime.UtcNow;
        }

        /// <summary>The player pressed the reject button: the prompt never shows again.</summary>
        public void RejectButtonPressed()
        {
            IsShowing = false;
            _rejected = true;
        }

        public void GoToRateUrl()
        {
            Application.OpenURL(AppStoreUrl);
        }
    }
}
