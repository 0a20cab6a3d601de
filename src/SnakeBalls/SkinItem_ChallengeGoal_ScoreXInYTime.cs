/*
 * Goal of reaching score points before a countdown of time seconds ends. Between challenge start
 * and completion each update lowers the timer; when it runs out the goal is marked completed and
 * failed. CheckIfChallengeCompleted is true on failure or on reaching the score, and success is
 * the absence of failure.
 */
using System;
using GameFramework;
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_ScoreXInYTime")]
    public class SkinItem_ChallengeGoal_ScoreXInYTime : SkinItem_ChallengeGoalBase
    {
        public int score = 100;
        public float time = 30f;

        float timeRemaining = 0f;

        bool challengeCompleted = false;
        bool challengeInProgress = false;
        bool challengeFailed = false;

        public override string GetProgressionText()
        {
            return GameFramework.SimpleGame.ScoreManager.Instance.Score+"/"+ score + " "+GetTimeInMinutesAndSeconds(timeRemaining);
        }

        public override bool CheckIfChallengeCompleted()
        {
            return challengeFailed || GameFramework.SimpleGame.ScoreManager.Instance.Score >= score;
        }

        public override bool CheckIfChallengeSuccessfull()
        {
            return !challengeFailed;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", score.ToString(), true);
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement2", GetTimeInMinutesAndSeconds(time), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_ScoreXInYTime");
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

        /// <summary>
        /// Stops the timer once the checker has reported completion, so the remaining time stays
        /// frozen in the progression text.
        /// </summary>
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

            // Runs before the checker's completion test in the same frame, so if the timer expires
            // in the frame the score is reached, the result is a failure.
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
            // Adding 0.99 s rounds up to whole seconds, e.g. 12.1 s shows 00:13; hours are not
            // printed.
            TimeSpan t = TimeSpan.FromSeconds(timeInSeconds + 0.99f);
            return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
        }
    }
}
