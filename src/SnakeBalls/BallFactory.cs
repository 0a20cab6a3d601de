/*
 * A pooled source of Ball objects. CreateBall takes one through the inherited CreatePoolInstance
 * and parents it under ballsRoot. Only the first factory becomes Instance and runs base.Awake.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallFactory")]
	public class BallFactory : Pool<Ball>
	{
		public Transform ballsRoot;

		static BallFactory instance;
		public static BallFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public Ball CreateBall()
		{
			var item = CreatePoolInstance();
			// Passing false keeps the ball's local position, rotation and scale, which now count
			// relative to ballsRoot.
			item.transform.SetParent(ballsRoot, false);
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
