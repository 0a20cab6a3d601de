using UnityEngine;
using UniPool;

namespace SnakeBalls
{
	/// <summary>
	/// Anything the Spawner places on the track (blocks, bars, ball items, AI spawn points). It
	/// leaves the Spawner's grid when it goes back to its pool.
	/// </summary>
	public class SpawnItem : PoolInstance
	{
		public Vector2 Position
		{
			get
			{
				return transform.position;
			}
		}

		/// <summary>
		/// Top edge in world y; the Spawner recycles the item once this is below the view.
		/// </summary>
		public float TopY
		{
			get
			{
				return Position.y + Extent;
			}
		}

		/// <summary>
		/// Height of the item above its position: half a grid cell unless a subclass says otherwise.
		/// </summary>
		protected virtual float Extent
		{
			get
			{
				return Spawner.Instance.cellSize.y * 0.5f;
			}
		}

		public override void OnDestroy_Pool()
		{
			Spawner.Instance.grid.Remove(this);
		}
	}
}
