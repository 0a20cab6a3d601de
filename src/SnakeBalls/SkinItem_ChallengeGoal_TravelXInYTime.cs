/*
 * Goal of making the player snake's DistanceTraveled reach distance before a countdown of time
 * seconds ends. Each update between challenge start and completion first checks the distance and
 * only lowers the timer while the target is unreached; expiry marks the goal completed and failed.
 * CheckIfChallengeCompleted returns the internal flag, and success is the absence of failure.
 */
using System;
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_TravelXInYTime")]
    public class SkinItem_ChallengeGoal_TravelXInYTime : SkinItem_ChallengeGoalBase
    {
        public float distance = 120f;
        public float time = 30;

        float timeRemaining = 0f;

        bool challengeCompleted = false;
        bool challengeInProgress = false;
        bool challengeFailed = false;

        float distanceTraveled = 0f;

        public override string GetProgressionText()
        {

            // E.g. 57.8 of 120 with 4.5 s left shows "57m / 120m 00:05".
            return (int)distanceTraveled+"m / "+(int)distance+"m "+GetTimeInMinutesAndSeconds(timeRemaining);
        }

        public override bool CheckIfChallengeCompleted()
        {
            return challengeCompleted;
        }

        public override bool CheckIfChallengeSuccessfull()
        {
            return !challengeFailed;
        }

        public override string GetMissionText()
        {
            // Here the distance is printed as a float string, while the progression text truncates
            // it to an integer.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", distance.ToString(), true);
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement2", GetTimeInMinutesAndSeconds(time), true);

            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_TravelXInYTime");
        }

        protected override void OnChallengeStart()
        {
            challengeFailed = false;
            challengeCompleted = false;
            challengeInProgress = true;
            timeRemaining = time;
        }

        protected override void OnChallengeEnd()
        {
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

            distanceTraveled = BallSnakeManager.Instance.PlayerSnake.DistanceTraveled;

            // Checking distance first means a frame that reaches the target does not also lower
            // the timer, so reaching it and timing out cannot both happen in one frame.
            if (distanceTraveled >= distance)
            {
                challengeCompleted = true;
            }
            else
            {
                timeRemaining -= Time.deltaTime;

                if (timeRemaining <= 0)
                {
                    timeRemaining = 0f;
                    challengeCompleted = true;
                    challengeFailed = true;
                }
            }

            NotifyGoalProgress();
        }

        string GetTimeInMinutesAndSeconds(float timeInSeconds)
        {
            // Adding 0.99 s rounds up to whole seconds, e.g. 4.5 s shows 00:05.
            TimeSpan t = TimeSpan.FromSeconds(timeInSeconds + 0.99f);
            return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }
    }
}
