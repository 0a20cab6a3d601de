/*
 * Goal of reaching a fixed score: completion compares the current score against score, the
 * progression text shows them as "current/target" (e.g. "7/10"), and progress is raised on every
 * score change between challenge start and end.
 */
using GameFramework;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_Score")]
    public class SkinItem_ChallengeGoal_Score : SkinItem_ChallengeGoalBase
    {
        public int score = 10;

        public override string GetProgressionText()
        {
            return GameFramework.SimpleGame.ScoreManager.Instance.Score + "/" + score;
        }

        public override bool CheckIfChallengeCompleted()
        {
            return GameFramework.SimpleGame.ScoreManager.Instance.Score >= score;
        }

        public override string GetMissionText()
        {
            // The Requirement parameter is set before the term is translated so the text carries
            // the target score.
            Game.Scripts.Controllers.GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", score.ToString(), true);
            return I2.Loc.LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_Score");
        }

        protected override void OnChallengeStart()
        {
            GameFramework.SimpleGame.ScoreManager.onScoreChange += OnScoreChange;
        }

        protected override void OnChallengeEnd()
        {
            GameFramework.SimpleGame.ScoreManager.onScoreChange -= OnScoreChange;
        }

        void OnScoreChange()
        {
            NotifyGoalProgress();
        }
    }
}
