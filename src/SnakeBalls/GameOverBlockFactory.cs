/*
 * Gives out pooled Block instances through a single shared instance, and each block it returns is
 * parented under blocksRoot.
 */
using UnityEngine;
using UniPool;
using SnakeBalls;

namespace SnakeBalls
{
	[AddComponentMenu( "SnakeBalls/GameOverBlockFactory" )]
	public class GameOverBlockFactory : Pool<Block>
	{
		public Transform blocksRoot;	

		static GameOverBlockFactory instance;
		public static GameOverBlockFactory Instance
		{
			get
			{
				return instance;
			}
		}

		public Block CreateBlock()
		{
			var block = CreatePoolInstance();

			// With false, the local transform values stay as they are and the world placement is
			// not kept.
			block.transform.SetParent( blocksRoot, false );

			return block;
		}

		protected override void Awake()
		{
			if ( instance == null )
			{
				instance = this;
				base.Awake();
			}
			else
			{
				Debug.LogWarning( "A singleton can only be instantiated once!" );
				Destroy( gameObject );
			}
		}

		void OnDestroy()
		{
			// Only the registered instance clears the slot, so destroying a rejected duplicate
			// leaves the live factory reachable.
			if ( instance == this )
			{
				instance = null;
			}
		}
	}
}
