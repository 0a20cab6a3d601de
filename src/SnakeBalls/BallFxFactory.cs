/*
 * Singleton pool for BallFx. The first instance to run Awake becomes Instance and performs the
 * pool setup; any later one logs a warning and destroys its GameObject. CreateBallFx takes an
 * instance from the pool and parents it under blockFxsRoot.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BallFxFactory")]
	public class BallFxFactory : Pool<BallFx>
	{
		//------------------------------------------------------------------------------
		// Variables
		//------------------------------------------------------------------------------

		#region Fields
		public BallFx ballFxModel;
		public Transform blockFxsRoot;
		#endregion

		private static BallFxFactory instance;

		//------------------------------------------------------------------------------
		// Access
		//------------------------------------------------------------------------------

		public static BallFxFactory Instance
		{
			get
			{
				return instance;
			}
		}

		//------------------------------------------------------------------------------
		// Public Methods
		//------------------------------------------------------------------------------

		public BallFx CreateBallFx()
		{
			var ballFx = CreatePoolInstance();
			// Passing false keeps the instance's local position, rotation and scale, so it ends up
			// placed relative to blockFxsRoot.
			ballFx.transform.SetParent(blockFxsRoot, false);
			return ballFx;
		}

		//------------------------------------------------------------------------------
		// Unity Messages
		//------------------------------------------------------------------------------

		protected override void Awake()
		{
			if (instance == null)
			{
				instance = this;
				// base.Awake runs only for the kept instance, so a duplicate never sets up a pool
				// of its own.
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
			// Clears the field only when this object is the registered one, so destroying a
			// rejected duplicate leaves the live singleton in place.
			if (instance == this)
				instance = null;
		}
	}
}
