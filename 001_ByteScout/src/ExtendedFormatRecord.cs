/*
 * Exposes the eight-byte CellFormat block at the offset and the signed 16-bit code stored right
 * after it at +8.
 */
using System;

internal class ExtendedFormatRecord
{
	internal ExtendedFormatRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public CellFormat Format
	{
		get
		{
			return new CellFormat(this.data, this.offset);
		}
	}

	public short Code
	{
		get
		{
			return BitConverter.ToInt16(this.data, (int)(this.offset + 8u));
		}
	}

	private byte[] data;

	private uint offset;
}
