/*
 * Reads two 16-bit values at offset and offset+2; each is read as signed and then cast, so values
 * above 32767 come back unchanged.
 */
using System;

internal class ColumnRange
{
	internal ColumnRange(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public ushort FirstRow
	{
		get
		{
			return (ushort)BitConverter.ToInt16(this.data, (int)this.offset);
		}
	}

	public ushort LastRow
	{
		get
		{
			return (ushort)BitConverter.ToInt16(this.data, (int)(this.offset + 2u));
		}
	}

	private byte[] data;

	private uint offset;
}
