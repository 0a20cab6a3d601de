using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Block.onBlockKilled does not say who broke a block, so a special block counts as broken by
    /// the player's snake when the player's head is touching it at the kill (within one cell).
    /// Blocks cleared without a hit (challenge success, a bomb) or broken by an AI snake elsewhere
    /// set off nothing.
    /// </summary>
    public static class SpecialBlocks
    {
        public static bool BrokenByPlayer(Block block)
        {
            var head = BallSnakeManager.Instance.PlayerSnake.MainBall;
            if (head == null)
                return false;

            Vector2 offset = (Vector2)head.transform.position - block.Position;
            Vector2 cellSize = Spawner.Instance.cellSize;
            return Mathf.Abs(offset.x) < cellSize.x && Mathf.Abs(offset.y) < cellSize.y;
        }
    }
}
