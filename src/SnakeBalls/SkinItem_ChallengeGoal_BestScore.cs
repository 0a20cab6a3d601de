/*
 * Goal that only tracks score: it keeps the base completion check, so it never completes on its
 * own, and it raises progress on each score change between challenge start and end.
 */
using GameFramework;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_BestScore")]
    public class SkinItem_ChallengeGoal_BestScore : SkinItem_ChallengeGoalBase
    {
        public bool hideZeroScore = true;

        public override string GetProgressionText()
        {
            int score = GameFramework.SimpleGame.ScoreManager.Instance.Score;

            string str;
            // With hideZeroScore, a score of 0 or less shows an empty string; otherwise, e.g., 12
            // shows "12".
            if (score <= 0 && hideZeroScore)
            {
                str = string.Empty;
            }
            else
            {
                str = score.ToString();
            }

            return str;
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
