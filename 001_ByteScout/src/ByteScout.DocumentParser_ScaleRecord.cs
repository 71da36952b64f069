/*
 * Reads a 16-bit scale from payload offset 0 and builds the matching record: a four-byte header of
 * type and length 2, followed by that value.
 */
using System;

internal class ScaleRecord : BiffRecord
{
	public ushort Scale => ReadUInt16(0);

	internal ScaleRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ScaleRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildScale(ushort scale)
	{
		int length = 2;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4129).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		BitConverter.GetBytes(scale).CopyTo(record, 4);
		return record;
	}
}
