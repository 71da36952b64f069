/*
 * Reads a ushort id at the offset and caches the flag word at +2 in the constructor, so IsHidden
 * (bit 0) and IsCollapsed (bit 1) reflect the bytes as they were when the object was built.
 */
using System;

internal class ColumnInfoRecord
{
	internal ColumnInfoRecord(byte[] data, int offset)
	{
		this.data = data;
		this.offset = offset;
		this.flags = BitConverter.ToUInt16(this.data, this.offset + 2);
	}

	internal ushort Id
	{
		get
		{
			return BitConverter.ToUInt16(this.data, this.offset);
		}
	}

	internal bool IsHidden
	{
		get
		{
			return (this.flags & 1) == 1;
		}
	}

	internal bool IsCollapsed
	{
		get
		{
			return (this.flags & 2) == 2;
		}
	}

	protected byte[] data;

	protected int offset;

	private ushort flags;
}
