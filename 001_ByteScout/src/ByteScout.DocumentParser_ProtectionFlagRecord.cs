/*
 * Reads and builds a single on/off word. IsEnabled is true only for the exact value 1. BuildFlag
 * writes 1 or 0 inside a declared 18-byte payload whose remaining bytes stay zero.
 */
using System;

internal class ProtectionFlagRecord : BiffRecord
{
	public bool IsEnabled => ReadUInt16(0) == 1;

	internal ProtectionFlagRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal ProtectionFlagRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildFlag(bool enabled)
	{
		int length = 18;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4161).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		BitConverter.GetBytes((ushort)(enabled ? 1 : 0)).CopyTo(record, 4);
		return record;
	}
}
