/*
 * Grid path search over Vector2Int cells, where an IAStarEvaluator supplies neighbours,
 * passability, step cost and heuristic. The four-argument Search runs A* with a priority queue.
 * The other overloads and CanTravelTo build on it, either picking the cheapest goal from a list or
 * only checking that a path exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
	public static class AStar
	{
		/// <summary>
		/// Runs a full search for each goal and keeps the cheapest path. An unreached goal gives an
		/// empty list with infinite cost, which never beats minCost, so null comes back when no
		/// goal is reachable.
		/// </summary>
		public static List<Vector2Int> Search(IAStarEvaluator evaluator, Vector2Int start, List<Vector2Int> goals)
		{
			List<Vector2Int> path = null;
			float minCost = Mathf.Infinity;

			foreach (Vector2Int goal in goals)
			{
				var result = Search(evaluator, start, goal, out float cost);

				if (result != null && cost < minCost)
				{
					minCost = cost;
					path = result;
				}
			}

			return path;
		}

		public static List<Vector2Int> Search(IAStarEvaluator evaluator, Vector2Int start, Vector2Int goal) => Search(evaluator, start, goal, out float cost);

		public static bool CanTravelTo(IAStarEvaluator evaluator, Vector2Int start, List<Vector2Int> goals)
		{
			foreach (Vector2Int goal in goals)
				if (CanTravelTo(evaluator, start, goal))
					return true;

			return false;
		}

		public static bool CanTravelTo(IAStarEvaluator evaluator, Vector2Int start, Vector2Int goal)
		{
			var path = Search(evaluator, start, goal, out float cost);

			// An empty or null list means the goal was not reached. A start equal to the goal
			// gives a one-cell path, so it counts as reachable.
			return path != null ? path.Count > 0 : false;
		}

		public static List<Vector2Int> Search(IAStarEvaluator evaluator, Vector2Int start, Vector2Int goal, out float cost)
		{
			cost = Mathf.Infinity;

			Dictionary<Vector2Int, Vector2Int> cameFrom = new Dictionary<Vector2Int, Vector2Int>();
			PriorityQueue<Vector2Int> frontier = new PriorityQueue<Vector2Int>();

			frontier.Enqueue(start, 0);

			cameFrom.Add(start, start);

			Dictionary<Vector2Int, float> costSoFar = new Dictionary<Vector2Int, float>();
			costSoFar.Add(start, 0);

			int steps = 0;
			while (frontier.Count > 0)
			{
				steps++;
				// The loop stops after 1000 dequeues; hitting that cap returns null with cost
				// still infinite.
				if (steps > 1000)
				{
					return null;
				}

				Vector2Int current = frontier.Dequeue();

				if (current.Equals(goal))
				{
					cost = costSoFar[current];
					break;
				}

				foreach (Vector2Int next in evaluator.Neighbors(current))
				{
					if (evaluator.Passable(current, next))
					{
						float newCost = costSoFar[current] + evaluator.Cost(current, next);

						// A cell is recorded, or re-recorded when reached more cheaply, and queued
						// again. Older queue entries for the cell stay in the frontier.
						if (costSoFar.ContainsKey(next) == false || newCost < costSoFar[next])
						{
							if (costSoFar.ContainsKey(next))
							{
								costSoFar.Remove(next);
								cameFrom.Remove(next);
							}

							costSoFar.Add(next, newCost);
							cameFrom.Add(next, current);

							frontier.Enqueue(next, newCost + evaluator.Heuristic(next, goal));
						}
					}
				}
			}

			List<Vector2Int> path = new List<Vector2Int>();
			// Walks cameFrom back from the goal; the start maps to itself, so reaching it ends the
			// walk. If the goal was never reached, no steps run and an empty list is returned.
			for (Vector2Int pos = goal; cameFrom.ContainsKey(pos); pos = cameFrom[pos])
			{
				path.Add(pos);

				if (pos.Equals(start))
				{
					path.Reverse();
					return path;
				}
			}

			return new List<Vector2Int>();
		}
	}
}
