/*
 * Reads a double at offset+2 and the eight-byte CellFormat that follows it at +10; nothing here
 * reads the two bytes at the offset.
 */
using System;

internal class SeriesRecord
{
	internal SeriesRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public double Scale
	{
		get
		{
			return BitConverter.ToDouble(this.data, (int)this.offset + 2);
		}
	}

	public CellFormat Style
	{
		get
		{
			return new CellFormat(this.data, this.offset + 10u);
		}
	}

	private byte[] data;

	private uint offset;
}
