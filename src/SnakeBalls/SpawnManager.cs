using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Value ranges (both ends included) of the blocks and ball items the Spawner places.
	/// </summary>
	[AddComponentMenu("SnakeBalls/SpawnManager")]
	public class SpawnManager : MonoBehaviour
	{
		public int minBlockValue = 1;
		public int maxBlockValue = 10;
		public int minBallValue = 1;
		public int maxBallValue = 5;

		static SpawnManager instance;
		public static SpawnManager Instance
		{
			get
			{
				return instance;
			}
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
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
	}
}
