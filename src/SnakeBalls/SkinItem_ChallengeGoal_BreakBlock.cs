/*
 * Goal of destroying blockCount blocks whose StartValue is at least blockValue. OnChallengeStart
 * resets the remaining count and listens to Block.onBlockKilled until OnChallengeEnd; each
 * qualifying kill lowers the count, raises progress and, on reaching zero, sets the flag that
 * CheckIfChallengeCompleted returns. Success is always true.
 */
using Game.Scripts.Controllers;
using I2.Loc;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SkinItem_ChallengeGoal_BreakBlock")]
    public class SkinItem_ChallengeGoal_BreakBlock : SkinItem_ChallengeGoalBase
    {
        public int blockValue = 50;
        public int blockCount = 1;

        int blockRemaining = 0;

        bool challengeCompleted = false;

        public override string GetProgressionText()
        {
            if (challengeCompleted)
            {
                return string.Empty;
            }

            // Both parameters are set on the shared LocalizationParamsManager before the term is
            // translated, so the translation picks up these values.
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", blockRemaining.ToString(), true);
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement2", blockValue.ToString(), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_MissionProgression_BreakBlocks");
        }

        public override bool CheckIfChallengeCompleted()
        {
            return challengeCompleted;
        }

        public override string GetMissionText()
        {
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement", blockCount.ToString(), true);
            GameController.Instance.LocalizationParamsManager.SetParameterValue("Requirement2", blockValue.ToString(), true);
            return LocalizationManager.GetTermTranslation("ChallengeMissions/Challenge_Mission_BreakBlock");
        }

        protected override void OnChallengeStart()
        {
            Block.onBlockKilled += OnBlockKilled;
            blockRemaining = blockCount;
            challengeCompleted = false;
        }

        protected override void OnChallengeEnd()
        {
            Block.onBlockKilled -= OnBlockKilled;
        }

        void OnBlockKilled(Block block)
        {
            if (challengeCompleted)
            {
                return;
            }

            // With blockCount 3 and blockValue 50, kills of blocks starting at 60, 40, 50 and 80
            // leave 2, 2, 1 and 0 remaining, completing on the last; the 40 block is ignored.
            if (block.StartValue >= blockValue)
            {
                blockRemaining--;

                if (blockRemaining <= 0)
                {
                    challengeCompleted = true;
                }

                NotifyGoalProgress();
            }
        }
    }
}
