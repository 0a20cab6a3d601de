using System.Collections.Generic;
using UniPool;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// A computer snake. Each time its head enters a new grid cell it plans with AStar towards the
    /// ball items a few rows ahead (or, failing that, any free cell ahead), going around blocks it
    /// cannot afford and walls, and steers through its AI_Input.
    /// </summary>
    [AddComponentMenu("SnakeBalls/AI")]
    public class AI : PoolInstance
    {
        public BallSnake snake;
        public AI_Input input;

        [Tooltip("Rows ahead of the head that the AI plans for.")]
        public int lookAheadRows = 8;
        [Tooltip("The AI is recycled once its head falls this far below the spawner's bottom.")]
        public float recycleOffsetFromBottomY = 20;

        GridAStarEvaluator evaluator;
        Vector2Int lastCell;
        bool planned;
        bool alive;

        void OnEnable()
        {
            planned = false;
            alive = false;
            GameFramework.Game.onLoadGameEnd += DestroyPoolInstance;
        }

        void OnDisable()
        {
            GameFramework.Game.onLoadGameEnd -= DestroyPoolInstance;
            input.Release();
        }

        void Update()
        {
            // The snake lays out its balls after the spawn point set StartBallCount, so it only
            // counts as dead once it has been seen with balls.
            if (snake.BallCount > 0)
            {
                alive = true;
            }
            else
            {
                if (alive)
                    DestroyPoolInstance();
                return;
            }

            Vector2 head = snake.MainBall.transform.position;
            if (head.y < Spawner.Instance.Bottom - recycleOffsetFromBottomY)
            {
                DestroyPoolInstance();
                return;
            }

            var grid = Spawner.Instance.grid;
            var cell = grid.WorldPositionToCoordinates(head);
            if (planned && cell == lastCell)
                return;

            planned = true;
            lastCell = cell;

            if (evaluator == null)
                evaluator = new GridAStarEvaluator(grid, snake);

            Steer(grid, cell);
        }

        void Steer(Grid grid, Vector2Int cell)
        {
            int lastRow = Mathf.Min(cell.x + lookAheadRows, grid.CurrentEndLineIndex);

            var goals = new List<Vector2Int>();
            foreach (var ballItem in BallItemManager.Instance.BallItems)
            {
                var itemCell = grid.WorldPositionToCoordinates(ballItem.Position);
                if (itemCell.x > cell.x && itemCell.x <= lastRow)
                    goals.Add(itemCell);
            }

            if (!AStar.CanTravelTo(evaluator, cell, goals))
            {
                goals.Clear();
                for (int j = 0; j < grid.Width; j++)
                    goals.Add(new Vector2Int(lastRow, j));
            }

            var path = AStar.Search(evaluator, cell, goals);
            if (path == null || path.Count < 2)
            {
                input.Release();
                return;
            }

            input.SetTarget(grid.CoordinatesToWorldPosition(path[1]));
            if (!input.Pressed)
                input.Press();
        }
    }
}
