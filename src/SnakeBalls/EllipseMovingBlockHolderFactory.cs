/*
 * Gives out pooled EllipseMovingBlockHolder objects under holdersRoot through CreateHolder. The
 * first factory to wake takes Instance and runs base.Awake, and any later one logs a warning and
 * destroys itself.
 */
using UnityEngine;
using UniPool;
using MovingBlocks;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/EllipseMovingBlockHolderFactory")]
	public class EllipseMovingBlockHolderFactory : Pool<EllipseMovingBlockHolder>
	{
		public Transform holdersRoot;

		static EllipseMovingBlockHolderFactory instance;
		public static EllipseMovingBlockHolderFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public EllipseMovingBlockHolder CreateHolder()
		{
			var item = CreatePoolInstance();
			// Passing false keeps the holder's local values, so its placement becomes relative to
			// holdersRoot.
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
