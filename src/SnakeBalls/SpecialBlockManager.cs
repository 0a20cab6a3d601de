using Models.Enums;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Sets off a special block when the player's snake breaks it: fury, bomb, slow, ghost, or the
    /// end of the play (game-over block; winner block, which in versus mode first puts the player
    /// in first place). Blocks cleared without a hit (challenge success, a bomb) and blocks broken
    /// by AI snakes set off nothing.
    /// </summary>
    [AddComponentMenu("SnakeBalls/SpecialBlockManager")]
    public class SpecialBlockManager : MonoBehaviour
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
            if (block.Killer == null || !block.Killer.Snake.player)
                return;

            switch (block.BlockType)
            {
                case BlockTypes.FuryBlock:
                    BallSnakeManager.Instance.PlayerSnake.furyController.StartFury();
                    break;
                case BlockTypes.BombBlock:
                    BombManager.Instance.bombController.Bomb();
                    break;
                case BlockTypes.SlowBlock:
                    SlowManager.Instance.slowController.StartSlowSequence();
                    break;
                case BlockTypes.GhostBlock:
                    GhostManager.Instance.StartGhost();
                    break;
                case BlockTypes.WinnerBlock:
                    if (VersusModeManager.ModeEnabled)
                        PlacementManager.Instance.NotifyWinner();
                    GameFramework.Game.Instance.GameOver();
                    break;
                case BlockTypes.GameOverBlock:
                    GameFramework.Game.Instance.GameOver();
                    break;
            }
        }
    }
}
