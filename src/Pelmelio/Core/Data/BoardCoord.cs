using System;
using UnityEngine;

namespace Pelmelio.Core.Data
{
	/// <summary>
	/// A cell of the board as (row, col); row 0 is the top row. A mutable struct: callers copy a
	/// coordinate and offset the copy. (-1, -1) means no cell.
	/// </summary>
	[Serializable]
	public struct BoardCoord
	{
		public int row;
		public int col;

		public BoardCoord(int row, int col)
		{
			this.row = row;
			this.col = col;
		}

		public void OffsetBy(BoardCoord offset)
		{
			row += offset.row;
			col += offset.col;
		}

		public void OffsetByAndClamp(BoardCoord offset, int maxRow, int maxCol)
		{
			OffsetBy(offset);
			row = Mathf.Clamp(row, 0, maxRow);
			col = Mathf.Clamp(col, 0, maxCol);
		}

		public static BoardCoord operator -(BoardCoord a, BoardCoord b)
		{
			return new BoardCoord(a.row - b.row, a.col - b.col);
		}

		/// <summary>True for names of the form "[row,col] Name".</summary>
		public static bool IsFormattedName(string name)
		{
			int end = name != null ? name.IndexOf(']') : -1;
			if (end < 0 || !name.StartsWith("["))
				return false;
			string[] parts = name.Substring(1, end - 1).Split(',');
			return parts.Length == 2 && int.TryParse(parts[0], out _) && int.TryParse(parts[1], out _);
		}

		/// <summary>Reads the coordinate from a name "[row,col] Name"; (-1, -1) when the name has none.</summary>
		public static BoardCoord ParseCoordFromString(string name)
		{
			if (!IsFormattedName(name))
				return new BoardCoord(-1, -1);
			string[] parts = name.Substring(1, name.IndexOf(']') - 1).Split(',');
			return new BoardCoord(int.Parse(parts[0]), int.Parse(parts[1]));
		}

		public override string ToString()
		{
			return string.Format("[{0},{1}]", row, col);
		}
	}
}
