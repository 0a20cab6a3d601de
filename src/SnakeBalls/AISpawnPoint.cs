/*
 * Spawn point that may create one AI as its world y drops below a line near the view's top, and
 * one below the view's bottom. Each spawn is checked against AIManager and PlacementManager
 * limits, and the point then returns itself to the pool. OnEnable and OnDisable register it with
 * AIManager.
 */
using UnityEngine;

namespace SnakeBalls
{
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/AISpawnPoint")]
	public class AISpawnPoint : SpawnItem
	{
		public bool spawnTop = false;
		public bool spawnBottom = false;

		bool topSpawned = false;

		#region Main

		void FixedUpdate()
		{
			if (topSpawned == false)
			{
				// topSpawned makes the top check run once per activation. When no bottom spawn is
				// wanted, the point is released at once instead of waiting for the bottom line.
				if (transform.position.y < Spawner.Instance.Top + AIManager.Instance.aiSpawnPointTriggerOffsetFromTopY)
				{
					if (spawnTop == true)
			        	SpawnAI(false);

					topSpawned = true;

					if (spawnBottom == false)
					{
						DestroyPoolInstance();
						return;
					}
				}
			}
			
			if (transform.position.y < Spawner.Instance.Bottom - AIManager.Instance.aiSpawnPointTriggerOffsetFromBottomY)
			{
				if (spawnBottom == true)
		        	SpawnAI(true);

				DestroyPoolInstance();
			}
		}

		#endregion

		#region Events

		void OnEnable()
		{
			topSpawned = false;

			if (AIManager.Instance != null)
				AIManager.Instance.Register(this);
		}

		void OnDisable()
		{
			if (AIManager.Instance != null)
				AIManager.Instance.Unregister(this);
		}

		#endregion

        #region Private

		void SpawnAI(bool bottom)
		{
			if (AIManager.Instance.CanSpawnAI == false)
				return;

			// A top spawn (bottom false) counts as "better" and a bottom spawn as "worst"; each
			// needs its own PlacementManager allowance. NotifySpawnAI receives true for a top
			// spawn.
			if (PlacementManager.Instance.CanSpawnBetter == false && !bottom)
				return;

			if (PlacementManager.Instance.CanSpawnWorst == false && bottom)
				return;

			AI ai = AIFactory.Instance.CreateAI();
			ai.transform.position = transform.position;
			// Clamp bounds are inclusive, so up to aiMaxBallCount; e.g. player 10 balls at
			// scale 0.5 gives 5.
			ai.snake.StartBallCount = Mathf.Clamp(Mathf.RoundToInt(BallSnakeManager.Instance.PlayerSnake.BallCount * AIManager.Instance.aiBallCountScale), AIManager.Instance.aiMinBallCount, AIManager.Instance.aiMaxBallCount);
			ai.snake.SnakeScore = AIManager.Instance.ComputeSnakeScore(BallSnakeManager.Instance.PlayerSnake.SnakeScore, bottom);

			PlacementManager.Instance.NotifySpawnAI(!bottom);
		}

		#endregion
	}
}
