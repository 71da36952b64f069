/*
 * Holds five values for an anchor, three unsigned numbers, a short and a flag, each exposed as a
 * read-write property with no checks. Row and column anchors derive from it.
 */
using System;
internal class Anchor3
{
	private uint position;
	private uint offset;
	private uint extent;
	private short scale;
	private bool isHidden;

	/// <summary>
	/// Fills the short with 1 and the flag with false.
	/// </summary>
	internal Anchor3(uint BeginRow, uint EndRow, uint iFmt) : this(BeginRow, EndRow, iFmt, 1, false)
	{
	}

	internal Anchor3(uint Begin, uint End, uint iFmt, short Type, bool Vert)
	{
		position = Begin;
		offset = End;
		extent = iFmt;
		scale = Type;
		isHidden = Vert;
	}

	internal uint Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}

	internal uint Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	internal uint Extent
	{
		get
		{
			return extent;
		}
		set
		{
			extent = value;
		}
	}

	internal short Scale
	{
		get
		{
			return scale;
		}
		set
		{
			scale = value;
		}
	}

	public bool IsHidden
	{
		get
		{
			return isHidden;
		}
		set
		{
			isHidden = value;
		}
	}
}
