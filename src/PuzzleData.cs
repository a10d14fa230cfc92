/*
 * Path is an ordered chain of cells beginning at a cell that carries a flow hole. Trim and
 * GetCutIndex decide where a path is cut, and clear the hole from each cell that is dropped.
 * RelativePathCutOff and InvalidateRelativePath follow the other holes recorded on this path's
 * cells into their own paths, to cut or redraw them. InvalidatePath, InvalidateBackground and
 * Refresh push colours and links to the cells for display. The static pathIndexMap is scratch
 * space shared by every Path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PuzzleData
{
	[Serializable]
	public class Path : List<Cell>
	{
		/// <summary>
		/// Keyed by Path instance; during one InvalidateRelativePath call it keeps the smallest cut
		/// index for each path it touches.
		/// </summary>
		private static Dictionary<Path, int> pathIndexMap = new Dictionary<Path, int>();

		/// <summary>
		/// Null on an empty path, as is endCell.
		/// </summary>
		public Cell startCell
		{
			get
			{
				if (Count <= 0)
				{
					return null;
				}
				return this[0];
			}
		}

		public Cell endCell
		{
			get
			{
				if (Count <= 0)
				{
					return null;
				}
				return this[Count - 1];
			}
		}

		public List<Point> ToListPoint()
		{
			List<Point> points = new List<Point>();
			foreach (Cell cell in this)
			{
				points.Add(cell.point);
			}
			return points;
		}

		/// <summary>
		/// Finds the cell with IndexOf and returns false when it is not on the path.
		/// </summary>
		public bool Trim(Cell cell, FlowHole startHole)
		{
			if (Count <= 0)
			{
				return false;
			}

			int index = IndexOf(cell);
			if (index < 0)
			{
				return false;
			}

			return Trim(index, startHole);
		}

		/// <summary>
		/// Removes the entry at index and everything after it. For example, with 5 cells and index
		/// 2, cells 0 and 1 stay; index 0 empties the path. Returns false for an empty path, an
		/// index out of range, or a startHole that the cut cell does not list.
		/// </summary>
		public bool Trim(int index, FlowHole startHole = null)
		{
			if (Count <= 0)
			{
				return false;
			}

			if (index < 0 || index >= Count)
			{
				return false;
			}

			if (null != startHole)
			{
				Cell cell = this[index];
				if (cell.listStartHole.IndexOf(startHole) < 0)
				{
					return false;
				}
				InitItem(index, startHole);
			}

			if (index == 0)
			{
				Clear();
			}
			else
			{
				RemoveRange(index, Count - index);
			}
			return true;
		}

		/// <summary>
		/// Removes startHole from every cell from index to the end, the same range that Trim then
		/// drops.
		/// </summary>
		public void InitItem(int index, FlowHole startHole)
		{
			for (int i = index; i < Count; i++)
			{
				Cell cell = this[i];
				cell.listStartHole.Remove(startHole);
			}
		}

		/// <summary>
		/// Replaces List.IndexOf. Each step jumps ahead by the grid distance between the sought
		/// cell and the current entry. For example, seeking (3,1) from an entry at (0,0) jumps 4
		/// places at once.
		/// </summary>
		public new int IndexOf(Cell cell)
		{
			int i = 0;
			while (i < Count)
			{
				if (this[i] == cell)
				{
					return i;
				}
				i += Mathf.Abs(cell.point.x - this[i].point.x) + Mathf.Abs(cell.point.y - this[i].point.y);
			}
			return -1;
		}

		/// <summary>
		/// Returns -1 in these cases: the path has no hole at its start, that hole belongs to
		/// another path, the cell is multi-hole, or the cell is not on the path. For a special cell
		/// reached from prevCell, prevCell must carry this hole. The index moves one past the
		/// shared cell unless prevCell and the entry before it are the same special cell. For
		/// example, index 3 with a NORMAL prevCell gives 4.
		/// </summary>
		public int GetCutIndex(Cell cell, Cell prevCell)
		{
			if (null == startCell || null == startCell.flowHole)
			{
				return -1;
			}

			FlowHole hole = startCell.flowHole;
			if (null == hole || hole.path != this)
			{
				return -1;
			}

			if (cell.isMultiHole)
			{
				return -1;
			}

			int index = IndexOf(cell);
			if (index < 0)
			{
				return index;
			}

			if (cell.type != Cell.eType.NORMAL && null != prevCell)
			{
				if (prevCell.listStartHole.IndexOf(hole) < 0)
				{
					return -1;
				}

				bool keepIndex = prevCell.type != Cell.eType.NORMAL
					&& (index <= 0 || this[index - 1].type != Cell.eType.NORMAL)
					&& (index <= 0 || prevCell == this[index - 1]);

				if (!keepIndex)
				{
					index++;
				}
			}

			return index;
		}

		/// <summary>
		/// Walks this path from its end and cuts every other path whose hole is recorded on these
		/// cells. isBroken only ever turns true, when such a hole was connected to its pair before
		/// the cut.
		/// </summary>
		public void RelativePathCutOff(ref bool isBroken)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				Cell cell = this[i];
				Cell prevCell = i <= 0 ? null : this[i - 1];
				FlowHole hole = cell.startHole;
				if (null == hole)
				{
					continue;
				}

				int cutIndex = hole.path.GetCutIndex(cell, prevCell);
				if (cutIndex < 0)
				{
					continue;
				}

				bool connected = hole.IsConnected(hole.pairHole);
				isBroken |= connected;
				hole.PathCutOff(cutIndex);
			}
		}

		/// <summary>
		/// Does nothing in flow-link puzzles. Cells from index that carry a hole are tinted with
		/// the hole colour at alpha 0.25, or cleared when show is false.
		/// </summary>
		public void InvalidateBackground(bool show, int index = 0)
		{
			if (PuzzleInfo.IsFlowLink)
			{
				return;
			}

			if (null == startCell || null == startCell.flowHole)
			{
				return;
			}

			FlowHole hole = startCell.flowHole;
			if (null == hole)
			{
				return;
			}

			if (DataContainer<Data.Root>.Data.options.record.blink && hole.pairHole != null)
			{
				hole.pairHole.cell.StopHighlight();
			}

			for (int i = index; i < Count; i++)
			{
				Cell cell = this[i];
				if (cell.listStartHole.Count <= 0)
				{
					continue;
				}

				cell.bg.color = new Color(hole.color.r, hole.color.g, hole.color.b, 0.25f);
				if (!show)
				{
					cell.bg.color = Color.clear;
				}
			}
		}

		public void InvalidatePath(bool show = true, int index = 0)
		{
			if (null == startCell || null == startCell.flowHole)
			{
				return;
			}

			FlowHole hole = startCell.flowHole;
			if (null == hole)
			{
				return;
			}

			Color pathColor = hole.color;
			// In flow-link puzzles a path that is not its start hole's own path, or that has no
			// hole at its end, is drawn at half brightness.
			if (PuzzleInfo.IsFlowLink)
			{
				if (this != startCell.flowHole.path || null == endCell.flowHole)
				{
					pathColor.r *= 0.5f;
					pathColor.g *= 0.5f;
					pathColor.b *= 0.5f;
				}
			}

			// Each link is updated from both ends, so the previous cell and this one both know
			// about their shared edge.
			for (int i = index; i < Count; i++)
			{
				Cell cell = this[i];
				Cell prevCell = i <= 0 ? null : this[i - 1];
				if (null != prevCell)
				{
					prevCell.InvalidateCell(cell, this, pathColor, show);
				}
				cell.InvalidateCell(prevCell, this, pathColor, show);
			}
		}

		/// <summary>
		/// Collects the earliest cut index for every crossing path, then redraws each one from
		/// there. For example, if path A is hit at cuts 5 and 3, A is redrawn from 3.
		/// </summary>
		public void InvalidateRelativePath(bool show = true, int index = 0)
		{
			pathIndexMap.Clear();

			for (int i = index; i < Count; i++)
			{
				Cell cell = this[i];
				Cell prevCell = i <= 0 ? null : this[i - 1];
				if (cell.isMultiHole)
				{
					continue;
				}

				foreach (FlowHole hole in cell.listStartHole)
				{
					int cutIndex = hole.path.GetCutIndex(cell, prevCell);
					if (cutIndex < 0)
					{
						continue;
					}

					if (pathIndexMap.ContainsKey(hole.path))
					{
						if (pathIndexMap[hole.path] > cutIndex)
						{
							pathIndexMap[hole.path] = cutIndex;
						}
					}
					else
					{
						pathIndexMap.Add(hole.path, cutIndex);
					}
				}
			}

			foreach (KeyValuePair<Path, int> pair in pathIndexMap)
			{
				pair.Key.InvalidatePath(show, pair.Value);
			}
		}

		/// <summary>
		/// An index of -1 refreshes the whole path; otherwise it stops before index. Each cell's
		/// render state is reset before its links to its neighbours are set.
		/// </summary>
		public void Refresh(FlowHole startHole, bool isShowPath, bool isShowBG, int index = -1)
		{
			Cell prevCell = null;
			for (int i = 0; i < Count; i++)
			{
				if (index >= 0 && i >= index)
				{
					break;
				}

				Cell cell = this[i];
				cell.SetRenderInit();
				cell.SetRenderInfo(prevCell, startHole, isShowPath, isShowBG);
				if (null != prevCell)
				{
					prevCell.SetRenderInfo(cell, startHole, isShowPath, isShowBG);
				}
				prevCell = cell;
			}
		}

		/// <summary>
		/// BLOCK cells are never allowed. When the path ends on a special cell, a CROSS end allows
		/// any move. A straight line through the end needs a BRIDGE end, and a turn needs a BEND
		/// end. For example, (1,2) → (2,2) → (3,2) is straight, so only a BRIDGE at (2,2) passes.
		/// </summary>
		public bool IsMoveableNextCell(Cell cell)
		{
			if (cell.type == Cell.eType.BLOCK)
			{
				return false;
			}

			if (Count >= 2 && endCell.type != Cell.eType.NORMAL)
			{
				Cell beforeEnd = this[Count - 2];
				if (endCell.type == Cell.eType.CROSS)
				{
					return true;
				}

				if ((beforeEnd.x == endCell.x && endCell.x == cell.x) || (beforeEnd.y == endCell.y && endCell.y == cell.y))
				{
					if (endCell.type != Cell.eType.BRIDGE)
					{
						return false;
					}
				}
				else if (endCell.type != Cell.eType.BEND)
				{
					return false;
				}
			}

			return true;
		}
	}
}
