/*
 * Keeps a row-by-row map of spawned items and wall segments. Rows are numbered from world height
 * and columns from world x. The lines list starts at row beginLineIndex. GetOrCreateLine grows it
 * on demand. Remove and RemoveBar drop leading lines that hold no items and advance
 * beginLineIndex, so row numbers stay the same. Bars are stored as wall flags between columns, not
 * as items. Queries outside the stored rows answer null or false. Each game load end clears the
 * grid and raises GridRefresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
	[AddComponentMenu("SnakeBalls/Grid")]
	public class Grid : MonoBehaviour
	{
		public Spawner spawner;

		[SerializeField]
		List<Line> lines = new List<Line>(50);
		public Vector2 CellSize
		{
			get
			{
				return spawner.cellSize;
			}
		}

		/// <summary>
		/// Row number of the last stored line; for example, beginLineIndex 10 with 3 lines gives
		/// 12.
		/// </summary>
		public int CurrentEndLineIndex { get => lines.Count + beginLineIndex - 1; }
		public int Width
		{
			get
			{
				return spawner.column;
			}
		}

		public float WidthWorldSize
		{
			get
			{
				return Width * spawner.cellSize.x;
			}
		}

		//Are a and b in a grid pos separated by an existing wall

		public bool IsThereAWallBetween(Vector2Int a, Vector2Int b)
		{
			// Walls only separate columns within one row, so cells in different rows never count
			// as walled apart.
			if (a.x != b.x) {
				return false;
			}

			int i = a.x;
			if (i < beginLineIndex || i - beginLineIndex >= lines.Count) {
				return false;
			}
			if (a.y == b.y) {
				return false;
			}
			int lowerY, higherY;
			if (a.y < b.y) {
				lowerY = a.y;
				higherY = b.y;
			}
			else {
				lowerY = b.y;
				higherY = a.y;
			}
			if (higherY >= Width) {
				return false;
			}

			int indexInLines = i - beginLineIndex;
			if (indexInLines < 0 || indexInLines >= lines.Count) {
				return false;
			}
			var walls = lines[indexInLines].walls;
			if (lowerY < 0) {
				lowerY = 0;
			}
			if (higherY > walls.Length) {
				higherY = walls.Length;
			}
			// Checks each wall gap from lowerY up to higherY-1, where walls[j] is the gap between
			// columns j and j+1. For a=(5,1) and b=(5,4) that is walls[1], walls[2] and walls[3].
			for (int j = lowerY; j <= higherY - 1; j++) {
				if (walls[j]) {
					return true;
				}
			}
			return false;
		}

		public bool IsInGrid(Vector2Int coordinates)
		{
			return coordinates.x >= 0 && coordinates.x - beginLineIndex < lines.Count && coordinates.y >= 0 && coordinates.y < Width;
		}

		//Get the item in grid pos

		public SpawnItem GetItem(Vector2Int coordinates)
		{
			return GetItem(coordinates.x, coordinates.y);
		}

		/// <summary>
		/// Returns null for rows outside the stored range and for columns outside the line, so
		/// neighbor probes at the edges need no checks of their own.
		/// </summary>
		public SpawnItem GetItem(int i, int j)
		{
			if (i < beginLineIndex) {
				return null;
			}
			if (i - beginLineIndex >= lines.Count) {
				return null;
			}
			Line line = lines[i - beginLineIndex];
			if (j < 0 || j >= line.items.Length) {
				return null;
			}
			return line.items[j];
		}

		void OnEnable()
		{
			// Listening only while enabled keeps a disabled grid from being cleared at load end.
			GameFramework.Game.onLoadGameEnd += OnLoadGameEnd;
		}

		void OnDisable()
		{
			if (GameFramework.Game.onLoadGameEnd != null)
				GameFramework.Game.onLoadGameEnd -= OnLoadGameEnd;
		}

		void OnLoadGameEnd()
		{
			// Clearing comes before GridRefresh, so subscribers see the emptied grid.
			Initialize();

			if (GridRefresh != null)
				GridRefresh();
		}

		public void Initialize()
		{
			lines.Clear();
			// -1 means no row yet; the first GetOrCreateLine call replaces it with the requested
			// row.
			beginLineIndex = -1;
		}

		public void AddBar(Bar bar)
		{
			// Bar height in whole cells, rounded down; for example, height 2.9 with cell height 1
			// covers 2 rows.
			int heightInCell = Mathf.FloorToInt(bar.Height / CellSize.y);

			var barBottomRightCornerPosition = bar.Position - Vector2.up * bar.Height * 0.5f + bar.Width * 0.5f * Vector2.right;
			// The corner is raised half a cell so RoundToInt lands on the bar's lowest row. Its x
			// is the bar's right edge, so column c.y starts there and gap c.y-1 is the wall at
			// that edge.
			var c = WorldPositionToCoordinates(barBottomRightCornerPosition + (Vector2.up * CellSize.y * 0.5f));

			for (int y = 0; y < heightInCell; y++) {
				// Marks the same gap on each covered row going upward, creating rows as needed.
				Line l = GetOrCreateLine(c.x + y);
				if (l != null)
					l.walls[c.y - 1] = true;
			}
		}

		public void RemoveBar(Bar bar)
		{
			int heightInCell = Mathf.FloorToInt(bar.Height / CellSize.y);

			var barBottomRightCornerPosition = bar.Position - Vector2.up * bar.Height * 0.5f + bar.Width * 0.5f * Vector2.right;
			var c = WorldPositionToCoordinates(barBottomRightCornerPosition + (Vector2.up * CellSize.y * 0.5f));

			for (int y = 0; y < heightInCell; y++) {
				Line l = GetOrCreateLine(c.x + y);
				if (l != null)
					l.walls[c.y - 1] = false;
			}

			// After clearing, leading lines without items are dropped. IsEmpty ignores walls, so
			// such a line is removed even if other walls remain on it.
			Line line = lines[0];
			while (line.IsEmpty) {
				lines.RemoveAt(0);
				beginLineIndex++;
				if (lines.Count <= 0)
					break;

				line = lines[0];
			}
		}

		/// <summary>
		/// Add an item to the grid.
		/// </summary>
		/// <param name="item">item to be add to the grid.</param>
		public void Add(SpawnItem item)
		{
			var c = WorldPositionToCoordinates(item.Position);
			Line l = GetOrCreateLine(c.x);

			if (l != null) {
				try {
					// A column outside 0..Width-1 throws here; the error is only logged and the
					// item stays unplaced.
					l.items[c.y] = item;
				}

				catch {
					Debug.LogError("pos: " + item.Position + " i: " + c.x + " j: " + c.y);
				}
			}
		}

		public void UpdateItem(SpawnItem item)
		{
			var c = WorldPositionToCoordinates(item.Position);
			Line l = GetOrCreateLine(c.x);

			if (l == null) {
				return;
			}
			// Searches the line of the item's new row. An item that changed rows is not found
			// there and keeps its old slot.
			var index = Array.FindIndex(l.items, (SpawnItem spawnItem) => spawnItem == item);
			if (index == -1) {
				return;
			}

			// The old slot is cleared before the write, so an update within the same column still
			// leaves the item in place.
			l.items[index] = null;
			l.items[c.y] = item;
		}

		/// <summary>
		/// Remove an item from the grid if present
		/// </summary>
		/// <param name="item">item to be removed from the grid.</param>
		public void Remove(SpawnItem item)
		{
			// Bars exist in the grid only as walls, which RemoveBar clears.
			if (item is Bar) {
				return;
			}
			var c = WorldPositionToCoordinates(item.Position);

			if (lines.Count <= 0) {
				return;
			}
			if (c.x < beginLineIndex) {
				return;
			}
			if (c.x - beginLineIndex >= lines.Count) {
				return;
			}
			int index = c.x - beginLineIndex;
			if (index < 0) {
				return;
			}

			if (index >= lines.Count) {
				return;
			}

			Line l = lines[index];
			if (l.items == null) {
				return;
			}

			if (c.y < 0 || c.y >= l.items.Length) {
				return;
			}

			// Only clears the slot if it still holds this item, so a different item now in that
			// cell stays.
			if (l.items[c.y] == item)
				l.items[c.y] = null;

			// Each dropped leading line advances beginLineIndex by one, so the remaining lines
			// keep their row numbers.
			Line line = lines[0];
			while (line.IsEmpty) {
				lines.RemoveAt(0);
				beginLineIndex++;
				if (lines.Count <= 0)
					break;

				line = lines[0];
			}
		}

		/// <summary>
		/// Convert world position to grid position (Coordinates).
		/// </summary>
		/// <param name="worldPosition">Position to convert into coordinates.</param>
		/// <returns>grids pos converted from position</returns>

		public Vector2Int WorldPositionToCoordinates(Vector2 worldPosition)
		{
			// Row is world y rounded to the nearest cell. Column is world x shifted by half the
			// width, so the grid is centered on x=0. For example, with Width 6 and 1x1 cells,
			// (0.4, 2.6) gives row 3, column 3.
			return new Vector2Int()
			{
				x = Mathf.RoundToInt(worldPosition.y / CellSize.y),
				y = Mathf.FloorToInt(worldPosition.x / CellSize.x + Width * 0.5f)
			};
		}

		/// <summary>
		/// Convert grids pos in world space.
		/// </summary>
		/// <param name="coordinates">Coordinates to convert.</param>
		/// <returns>Converted position. Center of cell.</returns>
		public Vector2 CoordinatesToWorldPosition(Vector2Int coordinates)
		{
			// Inverse of WorldPositionToCoordinates: row 3, column 3 with Width 6 and 1x1 cells
			// gives (0.5, 3), centered in the column and at the row's height.
			return new Vector2()
			{
				y = coordinates.x * CellSize.y,
				x = (coordinates.y - Width * 0.5f) * CellSize.x + CellSize.x * 0.5f
			};
		}

		Line GetOrCreateLine(int i)
		{
			// An empty list starts at the requested row. Rows before the first stored one, or any
			// request while the first stored row is below -1, return null.
			if (lines.Count <= 0) {
				beginLineIndex = i;
				lines.Add(new Line(Width));
			}
			if (i < beginLineIndex)
				return null;
			if (beginLineIndex < -1)
				return null;

			// Appends blank lines up to row i. For example, with beginLineIndex 10, 2 lines and i
			// 14, it adds 3 lines and returns lines[4].
			while (i - beginLineIndex >= lines.Count) {
				lines.Add(new Line(Width));
			}

			return lines[i - beginLineIndex];
		}

		public IEnumerable<Vector2Int> Neighbors(Vector2Int coordinates)
		{
			foreach (var direction in NeighborsDirections) {
				var neighborsCoordinates = new Vector2Int(coordinates.x + direction.x, coordinates.y + direction.y);
				if (IsInGrid(neighborsCoordinates))
					yield return neighborsCoordinates;
			}
		}

		/// <summary>
		/// Row number held by lines[0]; a row's list index is its row minus this value.
		/// </summary>
		int beginLineIndex;
		/// <summary>
		/// One column either way, then one row either way, as (row, column) offsets.
		/// </summary>
		public static readonly Vector2Int[] NeighborsDirections = new Vector2Int[] { new Vector2Int(0, 1),
			new Vector2Int(0, -1),
			new Vector2Int(1, 0),
			new Vector2Int(-1, 0) };
		/// <summary>
		/// Static, so subscribers hear the refresh from any Grid instance.
		/// </summary>
		public static event Action GridRefresh;
	}
}
