/*
 * Exposes Position as a column range: reading passes Position as the last two CellRange2 arguments
 * after two zeros, and setting keeps only FirstColumn.
 */
using System;
internal class ColumnAnchor : Anchor3
{
	internal ColumnAnchor(uint BeginRow, uint EndRow, uint iFmt) : base(BeginRow, EndRow, iFmt)
	{
	}

	internal ColumnAnchor(uint Row1, uint Row2, uint iFmt, short Type, bool Vert) : base(Row1, Row2, iFmt, Type, Vert)
	{
	}

	public CellRange2 ColumnRange
	{
		get
		{
			return new CellRange2(0, 0, (int)Position, (int)Position);
		}
		set
		{
			Position = (uint)value.FirstColumn;
		}
	}
}
