/*
 * Menu button that leaves challenges through ChallengeManager on click. It then raises the static
 * ResetOptionButtons event, but only when someone has subscribed.
 */
using System;
using UnityEngine;
using UniUI;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/LeaveChallengesButton")]
    public class LeaveChallengesButton : MenuButton
    {
        public static event Action ResetOptionButtons;
        public override void OnClick()
        {
            ChallengeManager.Instance.LeaveChallenges();

            if (ResetOptionButtons != null)
            {
                ResetOptionButtons();
            }
        }
    }
}
