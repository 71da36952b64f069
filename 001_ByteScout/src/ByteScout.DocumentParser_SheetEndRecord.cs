/*
 * Builds a marker record that is only the four-byte header of type and length, with a length of
 * zero and no payload.
 */
using System;

internal class SheetEndRecord : BiffRecord
{
	internal SheetEndRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal SheetEndRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildEnd()
	{
		int length = 0;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4147).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
		return record;
	}
}
