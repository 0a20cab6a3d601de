/*
 * Goal of growing the player snake to snakeLength balls: completion and the "count/target"
 * progression text (e.g. "32/50") read BallCount live, and progress is raised on every
 * BallSnake.onSnakeLengthChange between challenge start and end.
 */
using UnityEngine;
using Game.Scripts.Controllers;
using I2.Loc;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_SnakeLength")]
    public class SkinItem_ChallengeGoal_SnakeLength : SkinItem_ChallengeGoalBase
    {
        public int snakeLength = 50;

        public override string GetProgressionText()
        {
            return BallSnakeManager.Instance.PlayerSnake.BallCount + "/" + snakeLength;
        }

        public override bool CheckIfChallengeCompleted()
        {
            return BallSnakeManager.Instance.PlayerSnake.BallCount >= snakeLength;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", snakeLength.ToString(), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_SnakeLength");
        }

        protected override void OnChallengeStart()
        {
            // The event is static, so the handler must be removed in OnChallengeEnd or it stays
            // attached for every later length change.
            BallSnake.onSnakeLengthChange += OnSnakeLengthChange;
        }

        protected override void OnChallengeEnd()
        {
            BallSnake.onSnakeLengthChange -= OnSnakeLengthChange;
        }

        void OnSnakeLengthChange()
        {
            NotifyGoalProgress();
        }
    }
}
