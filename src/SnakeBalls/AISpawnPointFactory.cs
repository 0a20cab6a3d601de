/*
 * Single-instance pool of AISpawnPoint objects. The first copy to wake becomes Instance and sets
 * up the pool through base.Awake; later copies log a warning and destroy their GameObject.
 * OnDestroy clears Instance only when it points to this copy.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/AISpawnPointFactory")]
	public class AISpawnPointFactory : Pool<AISpawnPoint>
	{
		public Transform aiSpawnPointsRoot;

		static AISpawnPointFactory instance = null;

		#region Accessors

		public static AISpawnPointFactory Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion

		#region Public

		public AISpawnPoint CreateAISpawnPoint()
		{
			AISpawnPoint point = CreatePoolInstance();
			// Passing false keeps the point's local transform relative to aiSpawnPointsRoot.
			point.transform.SetParent(aiSpawnPointsRoot, false);

			return point;
		}

		#endregion

		#region Private

        protected override void Awake()
        {
			if (instance == null)
			{
				instance = this;
				base.Awake();
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}
        }

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		#endregion
	}
}
