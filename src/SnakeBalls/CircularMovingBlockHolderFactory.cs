/*
 * Gives out pooled CircularMovingBlockHolder objects, each reparented under holdersRoot with its
 * local transform values kept. Only the first factory becomes Instance and runs base.Awake; a
 * duplicate destroys its own GameObject.
 */
using UnityEngine;
using UniPool;
using MovingBlocks;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/CircularMovingBlockHolderFactory")]
	public class CircularMovingBlockHolderFactory : Pool<CircularMovingBlockHolder>
	{
		public Transform holdersRoot;

		static CircularMovingBlockHolderFactory instance;
		public static CircularMovingBlockHolderFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public CircularMovingBlockHolder CreateHolder()
		{
			var item = CreatePoolInstance();
			// With holdersRoot unset, SetParent makes the holder a scene root object.
			item.transform.SetParent(holdersRoot, false);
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
