/*
 * Reads a 22-byte entry in place: a ushort Row, a uint index at +2, and doubles at +6 and +14.
 * This matches the 22-byte stride CellTableReader uses to step through entries.
 */
using System;

internal class ValueRecord
{
	internal ValueRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public ushort Row
	{
		get
		{
			return BitConverter.ToUInt16(this.data, (int)this.offset);
		}
	}

	public uint ValueIndex
	{
		get
		{
			return BitConverter.ToUInt32(this.data, (int)(this.offset + 2u));
		}
	}

	public double Minimum
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 6u));
		}
	}

	public double Maximum
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)(this.offset + 14u));
		}
	}

	private byte[] data;

	private uint offset;
}
