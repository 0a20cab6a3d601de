/*
 * Pool of AI objects with one static instance. The first copy to wake becomes Instance and sets up
 * the pool; later copies destroy their GameObject. CreateAI takes an AI from the pool and parents
 * it under aisRoot.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/AIFactory")]
	public class AIFactory : Pool<AI>
	{
		public Transform aisRoot;

		static AIFactory instance = null;

		#region Accessors

		public static AIFactory Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion

		#region Public

		public AI CreateAI()
		{
			AI ai = CreatePoolInstance();
			// Passing false keeps the AI's local position, rotation and scale under the new
			// parent.
			ai.transform.SetParent(aisRoot, false);

			return ai;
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
