/*
 * Goal of staying alive until a countdown of time seconds reaches zero. Between challenge start
 * and completion each update lowers the timer by the frame time and raises progress; at zero it
 * clamps and stops. Success is always true, since the base check is kept, and the progression text
 * is just the remaining time.
 */
using System;
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_SurviveDuringXTime")]
    public class SkinItem_ChallengeGoal_SurviveDuringXTime : SkinItem_ChallengeGoalBase
    {
        public float time = 120;

        float timeRemaining = 0f;

        bool challengeCompleted = false;
        bool challengeInProgress = false;

        public override string GetProgressionText()
        {
            return GetTimeInMinutesAndSeconds(timeRemaining);
        }

        public override bool CheckIfChallengeCompleted()
        {
            // timeRemaining is 0 before any challenge, which already reads as completed, so
            // OnChallengeStart must set it before the first check.
            return timeRemaining <= 0;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", GetTimeInMinutesAndSeconds(time), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_SurviveDuringXTime");
        }

        protected override void OnChallengeStart()
        {
            challengeCompleted = false;
            challengeInProgress = true;
            timeRemaining = time;
        }

        protected override void OnChallengeEnd()
        {
            challengeInProgress = false;
        }

        protected override void OnUpdateChallenge()
        {
            if (challengeInProgress == false)
            {
                return;
            }

            if (challengeCompleted)
            {
                return;
            }

            timeRemaining -= Time.deltaTime;

            if (timeRemaining <= 0)
            {
                timeRemaining = 0f;
                challengeCompleted = true;
            }

            NotifyGoalProgress();
        }

        string GetTimeInMinutesAndSeconds(float timeInSeconds)
        {
            // Adding 0.99 s rounds up to whole seconds, e.g. 119.5 s shows 02:00.
            TimeSpan t = TimeSpan.FromSeconds(timeInSeconds + 0.99f);
            return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }
    }
}
