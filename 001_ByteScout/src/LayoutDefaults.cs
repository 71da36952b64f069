/*
 * Holds an index, a width and a height that are not tied to any stored bytes; until set, the index
 * is -1 and both sizes are -3.
 */
using System;

internal class LayoutDefaults
{
	public int Index
	{
		get
		{
			return this.index;
		}
		set
		{
			this.index = value;
		}
	}

	public short Width
	{
		get
		{
			return this.width;
		}
		set
		{
			this.width = value;
		}
	}

	public short Height
	{
		get
		{
			return this.height;
		}
		set
		{
			this.height = value;
		}
	}

	private int index = -1;

	private short width = -3;

	private short height = -3;
}
