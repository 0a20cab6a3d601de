using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// AStar over the spawner's Grid for one snake. Coordinates are (row, column); a snake never
    /// goes back down, walls between columns stop it, and a block costs its value in balls, so
    /// a block the snake cannot afford is not passable.
    /// </summary>
    public class GridAStarEvaluator : IAStarEvaluator
    {
        readonly Grid grid;
        readonly BallSnake snake;

        public GridAStarEvaluator(Grid grid, BallSnake snake)
        {
            this.grid = grid;
            this.snake = snake;
        }

        public IEnumerable<Vector2Int> Neighbors(Vector2Int current)
        {
            foreach (var next in grid.Neighbors(current))
                if (next.x >= current.x)
                    yield return next;
        }

        public bool Passable(Vector2Int from, Vector2Int to)
        {
            if (grid.IsThereAWallBetween(from, to))
                return false;

            var block = grid.GetItem(to) as Block;
            return block == null || block.Value < snake.BallCount;
        }

        public float Cost(Vector2Int from, Vector2Int to)
        {
            var block = grid.GetItem(to) as Block;
            return block == null ? 1 : 1 + block.Value;
        }

        public float Heuristic(Vector2Int a, Vector2Int b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }
    }
}
