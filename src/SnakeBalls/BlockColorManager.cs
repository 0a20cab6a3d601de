/*
 * Maps a block value to a colour between begin and end using the value range of
 * SpawnManager.Instance, which must exist when GetBlockColor is called.
 */
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Block colours run from begin (SpawnManager.minBlockValue) to end (maxBlockValue); the skin
	/// sets both.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BlockColorManager")]
	public class BlockColorManager : MonoBehaviour
	{
		public Color begin = Color.yellow;
		public Color end = Color.red;

		static BlockColorManager instance;
		public static BlockColorManager Instance
		{
			get
			{
				return instance;
			}
		}

		public Color GetBlockColor(int value)
		{
			// InverseLerp clamps to 0..1. With a range of 1 to 51, value 26 gives 0.5, values
			// outside the range give begin or end, and an empty range gives begin.
			return Color.Lerp(begin, end, Mathf.InverseLerp(SpawnManager.Instance.minBlockValue, SpawnManager.Instance.maxBlockValue, value));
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
