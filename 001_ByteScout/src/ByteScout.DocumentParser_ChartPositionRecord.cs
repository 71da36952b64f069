/*
 * Reads and builds an eight-byte chart offset record. BuildOffset writes the header, then left,
 * top and right as signed shorts at payload offsets 0, 2 and 4, and a fixed 1 at offset 6. Left,
 * Top and Right read back the first three.
 */
using System;

internal class ChartPositionRecord : BiffRecord
{
	public short Left => ReadInt16(0);

	public short Top => ReadInt16(2);

	public short Right => ReadInt16(4);

	public ushort Extra => ReadUInt16(4);

	internal ChartPositionRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ChartPositionRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildOffset(short left, short top, short right)
	{
		int length = 8;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4128).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		byte[] leftBytes = BitConverter.GetBytes(left);
		leftBytes.CopyTo(record, 4);
		BitConverter.GetBytes(top).CopyTo(record, 6);
		BitConverter.GetBytes(right).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 10);
		return record;
	}
}
