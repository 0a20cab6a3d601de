/*
 * Goal of having the player snake's DistanceTraveled reach distance. OnUpdateChallenge copies that
 * distance every frame between challenge start and completion, and once it reaches the target sets
 * distanceRemaining to 0, which is what CheckIfChallengeCompleted tests; success is always true.
 */
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_GoTheDistance")]
    public class SkinItem_ChallengeGoal_GoTheDistance : SkinItem_ChallengeGoalBase
    {
        public float distance = 120;

        /// <summary>
        /// Serves as the completion flag: set to distance on start and only ever changed to 0.
        /// Since it is 0 before the first start, OnChallengeStart must run before completion is
        /// first checked.
        /// </summary>
        float distanceRemaining = 0f;

        bool challengeCompleted = false;
        bool challengeInProgress = false;

        float distanceTraveled = 0f;

        public override string GetProgressionText()
        {
            // Casts truncate, e.g. 57.8 of 120 shows "57m / 120m".
            return (int)distanceTraveled + "m / " + (int)distance + "m";
        }

        public override bool CheckIfChallengeCompleted()
        {
            return distanceRemaining <= 0;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", ((int)distance).ToString(), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_GoTheDistance");
        }

        protected override void OnChallengeStart()
        {
            challengeCompleted = false;
            challengeInProgress = true;
            distanceRemaining = distance;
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

            distanceTraveled = BallSnakeManager.Instance.PlayerSnake.DistanceTraveled;

            if (distanceTraveled >= distance)
            {
                distanceRemaining = 0f;
                challengeCompleted = true;
            }

            NotifyGoalProgress();
        }
    }
}
