/*
 * Exposes Position as a row range: reading passes Position as the first two CellRange2 arguments
 * before two zeros, and setting keeps only FirstRow.
 */
using System;
internal class RowAnchor : Anchor3
{
	internal RowAnchor(uint Begin, uint End, uint iFmt) : base(Begin, End, iFmt)
	{
	}

	internal RowAnchor(uint Begin, uint End, uint iFmt, short Type, bool Vert) : base(Begin, End, iFmt, Type, Vert)
	{
	}

	public CellRange2 RowRange
	{
		get
		{
			return new CellRange2((int)Position, (int)Position, 0, 0);
		}
		set
		{
			Position = (uint)value.FirstRow;
		}
	}
}
