using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// The blocks on the track. Their creator registers them; they leave the list when they go back to their pool.
	/// </summary>
	[AddComponentMenu("SnakeBalls/BlockManager")]
	public class BlockManager : MonoBehaviour
	{
		readonly List<Block> blocks = new List<Block>();

		static BlockManager instance;
		public static BlockManager Instance
		{
			get
			{
				return instance;
			}
		}

		public List<Block> Blocks
		{
			get
			{
				return blocks;
			}
		}

		public void Register(Block block)
		{
			blocks.Add(block);
		}

		public void Unregister(Block block)
		{
			blocks.Remove(block);
		}

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
				Block.onBlockRecycled += Unregister;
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
				Block.onBlockRecycled -= Unregister;
			}
		}
	}
}
