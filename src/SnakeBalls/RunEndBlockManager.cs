using Models.Enums;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The blocks that end a run when the player's snake breaks them: a game-over block ends the
    /// play, a winner block ends it with the player in first place in versus mode.
    /// </summary>
    [AddComponentMenu("SnakeBalls/RunEndBlockManager")]
    public class RunEndBlockManager : MonoBehaviour
    {
        void OnEnable()
        {
            Block.onBlockKilled += OnBlockKilled;
        }

        void OnDisable()
        {
            Block.onBlockKilled -= OnBlockKilled;
        }

        void OnBlockKilled(Block block)
        {
            if (block.BlockType != BlockTypes.WinnerBlock && block.BlockType != BlockTypes.GameOverBlock)
                return;

            if (!SpecialBlocks.BrokenByPlayer(block))
                return;

            if (block.BlockType == BlockTypes.WinnerBlock && VersusModeManager.ModeEnabled)
                PlacementManager.Instance.NotifyWinner();

            GameFramework.Game.Instance.GameOver();
        }
    }
}
