using System;
using System.Collections.Generic;

namespace Data
{
	/// <summary>
	/// The level format. A flow is stored as the cells (index x + y * width) where its line
	/// starts, turns and ends, so neighbouring stored points share a row or a column.
	/// </summary>
	public static class LevelExtentions
	{
		/// <summary>
		/// The cells of data (a flow or a special cell list, which may be null) as points.
		/// </summary>
		public static List<Point> ToListPoint(this Level level, byte[] data)
		{
			List<Point> list = new List<Point>();
			if (null == data)
			{
				return list;
			}

			foreach (byte index in data)
			{
				list.Add(new Point(index % level.width, index / level.width));
			}
			return list;
		}

		/// <summary>
		/// Every cell along the flow, from its first hole to its last. Steps go along x first, as
		/// PuzzleCtrl replays a path.
		/// </summary>
		public static List<Point> DeCompress(this Level level, byte[] flow)
		{
			List<Point> corners = ToListPoint(level, flow);
			List<Point> list = new List<Point>();
			for (int i = 0; i < corners.Count; i++)
			{
				if (i == 0)
				{
					list.Add(corners[0]);
					continue;
				}

				Point point = list[list.Count - 1];
				while (point != corners[i])
				{
					if (point.x != corners[i].x)
					{
						point.x += Math.Sign(corners[i].x - point.x);
					}
					else
					{
						point.y += Math.Sign(corners[i].y - point.y);
					}
					list.Add(point);
				}
			}
			return list;
		}

		/// <summary>
		/// A line given cell by cell, back in stored form: its ends and the cells where it turns.
		/// </summary>
		public static List<Point> Compress(this Level level, List<Point> cells)
		{
			List<Point> list = new List<Point>();
			for (int i = 0; i < cells.Count; i++)
			{
				if (i == 0 || i == cells.Count - 1)
				{
					list.Add(cells[i]);
					continue;
				}

				Point prev = cells[i - 1];
				Point next = cells[i + 1];
				if (cells[i].x - prev.x != next.x - cells[i].x || cells[i].y - prev.y != next.y - cells[i].y)
				{
					list.Add(cells[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// The two holes of a flow.
		/// </summary>
		public static void GetPairPoints(this Level level, byte[] flow, out Point point0, out Point point1)
		{
			List<Point> list = ToListPoint(level, flow);
			point0 = list[0];
			point1 = list[list.Count - 1];
		}

		/// <summary>
		/// The flow whose holes are point0 and point1, either way round, or null.
		/// </summary>
		public static byte[] GetFlow(this Level level, Point point0, Point point1)
		{
			foreach (byte[] flow in level.flows)
			{
				Point first;
				Point last;
				GetPairPoints(level, flow, out first, out last);
				if ((first == point0 && last == point1) || (first == point1 && last == point0))
				{
					return flow;
				}
			}
			return null;
		}

		/// <summary>
		/// The number of line cells on the solved board, which the fill percentage divides by: a
		/// cell counts once for each line in it, so bridge and cross cells count twice and a cell
		/// shared by the holes of several flows once per flow.
		/// </summary>
		public static int GetFillCount(this Level level)
		{
			int count = 0;
			foreach (byte[] flow in level.flows)
			{
				count += DeCompress(level, flow).Count;
			}
			return count;
		}

		/// <summary>
		/// Whether this is a numbered link level: each flow starts where the one before it ends.
		/// </summary>
		public static bool IsFlowLink(this Level level)
		{
			if (level.flows.Length < 2)
			{
				return false;
			}

			for (int i = 1; i < level.flows.Length; i++)
			{
				byte[] prev = level.flows[i - 1];
				if (prev[prev.Length - 1] != level.flows[i][0])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Stars for a clear in moveCount moves: 3 within one move per flow, 2 within two, else 1.
		/// </summary>
		public static int CountStar(this Level level, int moveCount)
		{
			int flowCount = level.flows.Length;
			if (moveCount <= flowCount)
			{
				return Const.MAX_STAR_COUNT;
			}
			if (moveCount <= flowCount * 2)
			{
				return 2;
			}
			return 1;
		}
	}
}
