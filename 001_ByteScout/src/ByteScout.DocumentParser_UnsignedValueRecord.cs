/*
 * Reads a single 16-bit value from payload offset 0 and builds the matching record: a four-byte
 * header of type and length 2, followed by the value.
 */
using System;

internal class UnsignedValueRecord : BiffRecord
{
	public ushort Value => ReadUInt16(0);

	internal UnsignedValueRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal UnsignedValueRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildValue(ushort value)
	{
		int length = 2;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4166).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		BitConverter.GetBytes(value).CopyTo(record, 4);
		return record;
	}
}
