/*
 * Supplies pooled Block objects under blocksRoot through CreateBlock. Only the first factory sets
 * Instance and calls base.Awake; a later one logs a warning and destroys its GameObject.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BlockFactory")]
	public class BlockFactory : Pool<Block>
	{
		public Transform blocksRoot;

		static BlockFactory instance;
		public static BlockFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public Block CreateBlock()
		{
			var item = CreatePoolInstance();
			item.transform.SetParent(blocksRoot, false);
			return item;
		}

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
	}
}
