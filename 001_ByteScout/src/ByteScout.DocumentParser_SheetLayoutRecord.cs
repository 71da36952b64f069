/*
 * Reads nine consecutive 16-bit words from an 18-byte record payload, and builds one with fixed
 * contents.
 */
using System;

internal class SheetLayoutRecord : BiffRecord
{
	public ushort Type => ReadUInt16(0);

	public ushort Size => ReadUInt16(2);

	public ushort Reserved => ReadUInt16(4);

	public ushort Count => ReadUInt16(6);

	public ushort Index => ReadUInt16(8);

	public ushort Offset => ReadUInt16(10);

	public ushort Width => ReadUInt16(12);

	public ushort Height => ReadUInt16(14);

	public ushort Flags => ReadUInt16(16);

	internal SheetLayoutRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal SheetLayoutRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildHeader()
	{
		int length = 18;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4194).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		// One shared zero buffer fills payload offsets 0 and 2. Read back, Type and Size are 0,
		// Reserved and Index are 1, Count, Offset, Width and Height are 0, and Flags is 239.
		byte[] zeroBytes = BitConverter.GetBytes((ushort)0);
		zeroBytes.CopyTo(record, 4);
		zeroBytes.CopyTo(record, 6);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)1).CopyTo(record, 12);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 14);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 16);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 18);
		BitConverter.GetBytes((ushort)239).CopyTo(record, 20);
		return record;
	}
}
