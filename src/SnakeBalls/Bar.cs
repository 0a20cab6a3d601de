using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// A wall between two grid columns. Its size is its scale: the Spawner stretches a unit bar to
	/// the rows it spans.
	/// </summary>
	[SelectionBase]
	[AddComponentMenu("SnakeBalls/Bar")]
	public class Bar : SpawnItem
	{
		public float Width
		{
			get
			{
				return transform.localScale.x;
			}
		}

		public float Height
		{
			get
			{
				return transform.localScale.y;
			}
		}

		protected override float Extent
		{
			get
			{
				return Height * 0.5f;
			}
		}

		public override void OnDestroy_Pool()
		{
			Spawner.Instance.grid.RemoveBar(this);
		}

		void OnEnable()
		{
			BarManager.Instance.Register(this);
		}

		void OnDisable()
		{
			if (BarManager.Instance != null)
				BarManager.Instance.Unregister(this);
		}
	}
}
