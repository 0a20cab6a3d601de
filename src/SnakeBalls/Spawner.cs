using System.Collections.Generic;
using MovingBlocks;
using UnityEngine;

namespace SnakeBalls
{
	/// <summary>
	/// Fills the track ahead of the camera with rows on the grid's rows: full block lines, moving
	/// block rows, or loose blocks, ball items and bars (plus AI spawn points in versus mode). It
	/// keeps the grid current and recycles what falls below the view. Rows start at this object's
	/// y each time a game loads.
	/// </summary>
	[AddComponentMenu("SnakeBalls/Spawner")]
	public class Spawner : MonoBehaviour
	{
		[Header("Refs")]
		public Grid grid;
		public Camera cameraComponent;

		[Header("Grid")]
		public Vector2 cellSize = new Vector2(2.1f, 2.1f);
		public int column = 5;

		[Header("Rows")]
		[Tooltip("Rows are placed up to this far above the top of the view.")]
		public float spawnDistanceAboveTop = 5;
		[Tooltip("Grid rows from one spawned row to the next, both ends included.")]
		public int minRowGap = 3;
		public int maxRowGap = 5;
		[Tooltip("Chances of each kind of row; the rest are loose rows.")]
		public float blockLineChance = 0.25f;
		public float ellipseRowChance = 0.1f;
		public float circularRowChance = 0.05f;
		public float horizontalRowChance = 0.1f;

		[Header("Loose rows")]
		public float blockChance = 0.3f;
		public float ballItemChance = 0.3f;
		[Tooltip("Chance of a bar on the right of each column but the last.")]
		public float barChance = 0.15f;
		[Tooltip("Grid rows a bar spans, both ends included.")]
		public int minBarLength = 1;
		public int maxBarLength = 3;
		public float aiSpawnPointChance = 0.3f;

		static Spawner instance;

		float nextRowY;
		readonly List<CircularMovingBlockHolder> circularHolders = new List<CircularMovingBlockHolder>();

		#region Accessors

		public static Spawner Instance
		{
			get
			{
				return instance;
			}
		}

		public float Top
		{
			get
			{
				return cameraComponent.transform.position.y + ExtentY;
			}
		}

		public float Bottom
		{
			get
			{
				return cameraComponent.transform.position.y - ExtentY;
			}
		}

		/// <summary>
		/// Half the height of the view.
		/// </summary>
		public float ExtentY
		{
			get
			{
				return cameraComponent.orthographicSize;
			}
		}

		#endregion

		#region Events

		void Awake()
		{
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Debug.LogWarning("A singleton can only be instantiated once!");
				Destroy(gameObject);
			}

			// Subscribed for the object's whole life: the spawner is disabled while a challenge
			// ends, and the track must still be cleared when the next game loads.
			GameFramework.Game.onLoadGameEnd += OnLoadGameEnd;
			Block.onBlockRecycled += OnBlockRecycled;
			nextRowY = FirstRowY;
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}

			GameFramework.Game.onLoadGameEnd -= OnLoadGameEnd;
			Block.onBlockRecycled -= OnBlockRecycled;
		}

		void Update()
		{
			while (nextRowY < Top + spawnDistanceAboveTop)
			{
				SpawnRow(nextRowY);
				nextRowY += Random.Range(minRowGap, maxRowGap + 1) * cellSize.y;
			}

			RecycleBelow(Bottom);
			// A circle reaches further than a cell: its holder waits half a view more.
			RecycleCircularHoldersBelow(Bottom - ExtentY);
		}

		void OnLoadGameEnd()
		{
			RecycleBelow(float.MaxValue);
			RecycleCircularHoldersBelow(float.MaxValue);
			nextRowY = FirstRowY;
		}

		/// <summary>
		/// A pooled block must not keep the horizontal mover it was given.
		/// </summary>
		void OnBlockRecycled(Block block)
		{
			var mover = block.GetComponent<HorizontalMovingBlock>();
			if (mover != null)
				Destroy(mover);
		}

		#endregion

		#region Private

		/// <summary>
		/// This object's y, on a grid row.
		/// </summary>
		float FirstRowY
		{
			get
			{
				return Mathf.Round(transform.position.y / cellSize.y) * cellSize.y;
			}
		}

		/// <summary>
		/// Backwards, since recycling removes the item from its manager's list.
		/// </summary>
		void RecycleBelow(float y)
		{
			var blocks = BlockManager.Instance.Blocks;
			for (int i = blocks.Count - 1; i >= 0; i--)
				if (blocks[i].TopY < y)
					blocks[i].DestroyPoolInstance();

			var bars = BarManager.Instance.Bars;
			for (int i = bars.Count - 1; i >= 0; i--)
				if (bars[i].TopY < y)
					bars[i].DestroyPoolInstance();

			var ballItems = BallItemManager.Instance.BallItems;
			for (int i = ballItems.Count - 1; i >= 0; i--)
				if (ballItems[i].TopY < y)
					ballItems[i].DestroyPoolInstance();
		}

		/// <summary>
		/// Circular holders keep their blocks as children; those still alive go with the holder.
		/// </summary>
		void RecycleCircularHoldersBelow(float y)
		{
			for (int i = circularHolders.Count - 1; i >= 0; i--)
			{
				var holder = circularHolders[i];
				if (holder.transform.position.y >= y)
					continue;

				foreach (var block in holder.GetComponentsInChildren<Block>())
					block.DestroyPoolInstance();

				holder.DestroyPoolInstance();
				circularHolders.RemoveAt(i);
			}
		}

		void SpawnRow(float y)
		{
			var center = new Vector3(0, y, 0);
			float roll = Random.value;

			if ((roll -= blockLineChance) < 0)
			{
				SpawnBlockLine(y);
			}
			else if ((roll -= ellipseRowChance) < 0)
			{
				EllipseMovingBlockHolderFactory.Instance.CreateHolder().SetWorldPosition(center);
			}
			else if ((roll -= circularRowChance) < 0)
			{
				var holder = CircularMovingBlockHolderFactory.Instance.CreateHolder();
				holder.SetWorldPosition(center);
				foreach (var block in holder.GetComponentsInChildren<Block>())
					BlockManager.Instance.Register(block);
				circularHolders.Add(holder);
			}
			else if ((roll -= horizontalRowChance) < 0)
			{
				// Sweeps across the track; it is left out of the grid, which only holds still items.
				var block = CreateBlock(RandomBlockValue());
				block.transform.position = center;
				var mover = block.gameObject.AddComponent<HorizontalMovingBlock>();
				mover.block = block;
				mover.SetCenterPosition(center);
				mover.MoveToDestination();
			}
			else
			{
				SpawnLooseRow(y);
			}
		}

		/// <summary>
		/// A block in every column, one of them always at the lowest value.
		/// </summary>
		void SpawnBlockLine(float y)
		{
			int lowColumn = Random.Range(0, column);
			for (int j = 0; j < column; j++)
			{
				int value = j == lowColumn ? SpawnManager.Instance.minBlockValue : RandomBlockValue();
				var block = CreateBlock(value);
				block.transform.position = CellPosition(y, j);
				grid.Add(block);
			}
		}

		void SpawnLooseRow(float y)
		{
			for (int j = 0; j < column; j++)
			{
				float roll = Random.value;
				if (roll < blockChance)
				{
					var block = CreateBlock(RandomBlockValue());
					block.transform.position = CellPosition(y, j);
					grid.Add(block);
				}
				else if (roll < blockChance + ballItemChance)
				{
					var ballItem = BallItemFactory.Instance.CreateBallItem();
					ballItem.transform.position = CellPosition(y, j);
				}
			}

			// A bar stands on the boundary right of column j, from the bottom edge of this row up.
			for (int j = 0; j < column - 1; j++)
			{
				if (Random.value >= barChance)
					continue;

				var bar = BarFactory.Instance.CreateBar();
				float height = Random.Range(minBarLength, maxBarLength + 1) * cellSize.y;
				bar.transform.localScale = new Vector3(bar.transform.localScale.x, height, 1);
				bar.transform.position = new Vector3(CellPosition(y, j).x + cellSize.x * 0.5f, y - cellSize.y * 0.5f + height * 0.5f, 0);
				grid.AddBar(bar);
			}

			if (VersusModeManager.ModeEnabled && Random.value < aiSpawnPointChance)
			{
				var point = AISpawnPointFactory.Instance.CreateAISpawnPoint();
				point.transform.position = CellPosition(y, Random.Range(0, column));
			}
		}

		Block CreateBlock(int value)
		{
			var block = BlockFactory.Instance.CreateBlock();
			block.StartValue = value;
			BlockManager.Instance.Register(block);
			return block;
		}

		int RandomBlockValue()
		{
			return Random.Range(SpawnManager.Instance.minBlockValue, SpawnManager.Instance.maxBlockValue + 1);
		}

		Vector3 CellPosition(float y, int j)
		{
			return grid.CoordinatesToWorldPosition(new Vector2Int(Mathf.RoundToInt(y / cellSize.y), j));
		}

		#endregion
	}
}
