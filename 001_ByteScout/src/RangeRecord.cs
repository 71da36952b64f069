/*
 * Reads an eight-byte block in place: an unsigned 16-bit Index, a signed 16-bit Delta at +2 and an
 * unsigned 32-bit Count at +4.
 */
using System;

internal class RangeRecord
{
	internal RangeRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public ushort Index
	{
		get
		{
			return BitConverter.ToUInt16(this.data, (int)this.offset);
		}
	}

	public short Delta
	{
		get
		{
			return BitConverter.ToInt16(this.data, (int)(this.offset + 2u));
		}
	}

	public uint Count
	{
		get
		{
			return BitConverter.ToUInt32(this.data, (int)(this.offset + 4u));
		}
	}

	private byte[] data;

	private uint offset;
}
