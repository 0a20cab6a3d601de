using Models.Enums;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Sets off a special block when the player's snake breaks it: fury, bomb, slow, ghost, or the
    /// end of the play (game-over block; winner block, which in versus mode first puts the player
    /// in first place). Blocks cleared without being paid (challenge success, a bomb) and blocks
    /// broken by AI snakes set off nothing.
    /// </summary>
    [AddComponentMenu("SnakeBalls/SpecialBlockManager")]
    public class SpecialBlockManager : MonoBehaviour
    {
        /// <summary>
        /// The player's head as of its last length change. A block kills the balls that pay for
        /// it before it breaks, so at the kill this is the head that hit it.
        /// </summary>
        Ball playerHead;

        void OnEnable()
        {
            Block.onBlockKilled += OnBlockKilled;
            BallSnake.onSnakeLengthChange += OnPlayerSnakeLengthChange;
        }

        void OnDisable()
        {
            Block.onBlockKilled -= OnBlockKilled;
            BallSnake.onSnakeLengthChange -= OnPlayerSnakeLengthChange;
        }

        void OnPlayerSnakeLengthChange()
        {
            playerHead = BallSnakeManager.Instance.PlayerSnake.MainBall;
        }

        void OnBlockKilled(Block block)
        {
            if (block.BlockType == BlockTypes.Unknown || !BrokenByPlayer(block))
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

        /// <summary>
        /// Paid in full (or smashed by the player's fury) while the player's head touches it,
        /// within one cell.
        /// </summary>
        bool BrokenByPlayer(Block block)
        {
            var snake = BallSnakeManager.Instance.PlayerSnake;
            if (block.Value > 0 && !snake.Invincible)
                return false;

            var head = playerHead != null && (playerHead.Killed || playerHead == snake.MainBall) ? playerHead : snake.MainBall;
            if (head == null)
                return false;

            Vector2 offset = (Vector2)head.transform.position - block.Position;
            Vector2 cellSize = Spawner.Instance.cellSize;
            return Mathf.Abs(offset.x) < cellSize.x && Mathf.Abs(offset.y) < cellSize.y;
        }
    }
}
