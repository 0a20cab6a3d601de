/*
 * Goal of losing all of the player snake's balls before a countdown of time seconds runs out.
 * During the challenge it sets BallMovementManager's disableGameOverAtDeath and clears it at the
 * end. Each update lowers the timer until the goal is completed; running out marks it failed,
 * while an empty snake completes it with success.
 */
using System;
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_DieQuick")]
    public class SkinItem_ChallengeGoal_DieQuick : SkinItem_ChallengeGoalBase
    {
        public float time = 30;

        float timeRemaining = 0f;

        bool challengeCompleted = false;
        bool challengeInProgress = false;
        bool challengeFailed = false;

        public override string GetProgressionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", GetTimeInMinutesAndSeconds(timeRemaining), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_MissionProgression_DieQuick");
        }

        public override bool CheckIfChallengeCompleted()
        {
            // Completion comes from the failed timer or from a ball count of zero or less; because
            // OnUpdateChallenge runs before this check in a frame, a timer expiring in the same
            // frame the snake empties makes the result a failure.
            return challengeFailed || !(BallSnakeManager.Instance.PlayerSnake.BallCount > 0);
        }

        public override bool CheckIfChallengeSuccessfull()
        {
            return !challengeFailed;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", GetTimeInMinutesAndSeconds(time), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_DieQuick");
        }

        protected override void OnChallengeStart()
        {
            challengeFailed = false;
            challengeCompleted = false;
            challengeInProgress = true;
            timeRemaining = time;

            BallMovementManager.Instance.disableGameOverAtDeath = true;
        }

        protected override void OnChallengeEnd()
        {
            BallMovementManager.Instance.disableGameOverAtDeath = false;
            challengeInProgress = false;
        }

        protected override void OnChallengeCompleted(bool success)
        {
            challengeCompleted = true;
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
                challengeFailed = true;
            }

            NotifyGoalProgress();
        }

        string GetTimeInMinutesAndSeconds(float timeInSeconds)
        {
            // Adding 0.99 s rounds the display up to whole seconds, e.g. 29.2 s shows 00:30 and 0
            // shows 00:00; only the minutes and seconds components are printed, so 3700 s shows
            // 01:40.
            TimeSpan t = TimeSpan.FromSeconds(timeInSeconds + 0.99f);
            return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }
    }
}
