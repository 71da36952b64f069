/*
 * Decodes an eight-byte format block: byte 0 holds a flag in bit 0 and alignment in the upper
 * seven bits, byte 1 is underline, +2 a signed rotation, +4 an ARGB color.
 */
using System;

internal class CellFormat
{
	internal CellFormat(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = offset;
	}

	public bool IsBold
	{
		get
		{
			return (this.data[(int)this.offset] & 1) == 1;
		}
	}

	public byte Alignment
	{
		get
		{
			// For example, byte 0x05 gives IsBold true and Alignment 2.
			return (byte)(this.data[(int)this.offset] >> 1);
		}
	}

	public byte Underline
	{
		get
		{
			return this.data[(int)(this.offset + 1u)];
		}
	}

	public short Rotation
	{
		get
		{
			return BitConverter.ToInt16(this.data, (int)(this.offset + 2u));
		}
	}

	public System.Drawing.Color Color
	{
		get
		{
			return ArgbColorCodec.ReadArgb(this.data, (int)(this.offset + 4u));
		}
	}

	private byte[] data;

	private uint offset;
}
