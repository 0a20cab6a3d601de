/*
 * Singleton pool of BallItem. The first Awake registers the instance and sets up the pool, and
 * later duplicates log a warning and destroy themselves. CreateBallItem parents a pooled item
 * under ballItemsRoot and keeps its local transform values.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallItemFactory")]
	public class BallItemFactory : Pool<BallItem>
	{

		#region Fields
		public Transform ballItemsRoot;
		#endregion

		private static BallItemFactory instance;


		public static BallItemFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public BallItem CreateBallItem()
		{
			var ballItem = CreatePoolInstance();
			ballItem.transform.SetParent(ballItemsRoot, false);
			return ballItem;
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

		private void OnDestroy()
		{
			// Only the registered instance clears the field.
			if (instance == this)
				instance = null;
		}
	}
}
