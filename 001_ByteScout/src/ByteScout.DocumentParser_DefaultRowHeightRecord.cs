/*
 * Reads a 16-bit height from payload offset 0. BuildHeight writes a record whose declared payload
 * is 18 bytes; only the first two hold the height and the rest stay zero.
 */
using System;

internal class DefaultRowHeightRecord : BiffRecord
{
	public ushort Height => ReadUInt16(0);

	internal DefaultRowHeightRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal DefaultRowHeightRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildHeight(ushort height)
	{
		int length = 18;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4125).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		BitConverter.GetBytes(height).CopyTo(record, 4);
		return record;
	}
}
