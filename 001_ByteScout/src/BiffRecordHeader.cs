/*
 * Reads in place from a header block: bit 0 of the first byte as a flag, a ushort size at +4, and
 * a display string from +8.
 */
using System;

internal class BiffRecordHeader
{
	internal BiffRecordHeader(byte[] data, int offset)
	{
		this.data = data;
		this.offset = offset;
	}

	internal bool IsFlagged
	{
		get
		{
			return (this.data[this.offset] & 1) == 1;
		}
	}

	internal uint Size
	{
		get
		{
			return BitConverter.ToUInt16(this.data, this.offset + 4);
		}
	}

	internal string Label
	{
		get
		{
			return StringCodec.ReadDisplayString(this.data, this.offset + 8);
		}
	}

	protected byte[] data;

	protected int offset;
}
