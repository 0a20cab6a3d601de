using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// What AStar needs to know about the space it searches.
    /// </summary>
    public interface IAStarEvaluator
    {
        IEnumerable<Vector2Int> Neighbors(Vector2Int current);
        bool Passable(Vector2Int from, Vector2Int to);
        float Cost(Vector2Int from, Vector2Int to);
        float Heuristic(Vector2Int a, Vector2Int b);
    }
}
