/*
 * Hands out pooled Bar objects: CreateBar gets one from the inherited pool and reparents it under
 * barsRoot, keeping its local transform values. A duplicate factory destroys itself without
 * calling base.Awake.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/BarFactory")]
	public class BarFactory : Pool<Bar>
	{
		public Transform barsRoot;

		static BarFactory instance;
		public static BarFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public Bar CreateBar()
		{
			var item = CreatePoolInstance();
			item.transform.SetParent(barsRoot, false);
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
