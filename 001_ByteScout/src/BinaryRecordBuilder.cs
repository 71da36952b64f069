/*
 * Builds a fixed-layout byte record: each method appends 16- and 32-bit values through ByteBuffer2
 * in BitConverter's platform byte order, then puts the body's byte length and the value 93 in
 * front, giving type, length, body. BuildRecordWithFlags also sets two option bits from a
 * ChartImage and appends eight more 16-bit fields.
 */
using System;

internal class BinaryRecordBuilder
{
	internal static byte[] BuildRecord(ushort objectId)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)21));
		buffer.AddRange(BitConverter.GetBytes((ushort)18));
		buffer.AddRange(BitConverter.GetBytes((ushort)5));
		buffer.AddRange(BitConverter.GetBytes(objectId));
		buffer.AddRange(BitConverter.GetBytes((ushort)24593));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		// The length is taken before either prefix goes in, so it counts only the body, 26 bytes
		// here, for a 30-byte result. Inserting 93 second puts it ahead of the length.
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)93));
		return buffer.ToArray();
	}

	internal static byte[] BuildRecordWithFlags(ushort objectId, ChartImage chartImage)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)21));
		buffer.AddRange(BitConverter.GetBytes((ushort)18));
		buffer.AddRange(BitConverter.GetBytes((ushort)8));
		buffer.AddRange(BitConverter.GetBytes(objectId));
		// 24593 is 0x6011, which already has bits 0 and 4 set; the next two lines keep or clear
		// them, so an unlocked, unprinted image gives 0x6000.
		ushort options = 24593;
		options = (ushort)((!chartImage.IsLocked) ? (options & 0xFFFEu) : (options | 1u));
		options = (ushort)((!chartImage.PrintObject) ? (options & 0xFFEFu) : (options | 0x10u));
		buffer.AddRange(BitConverter.GetBytes(options));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes(0u));
		buffer.AddRange(BitConverter.GetBytes((ushort)7));
		buffer.AddRange(BitConverter.GetBytes((ushort)2));
		buffer.AddRange(BitConverter.GetBytes((ushort)65535));
		buffer.AddRange(BitConverter.GetBytes((ushort)8));
		buffer.AddRange(BitConverter.GetBytes((ushort)2));
		buffer.AddRange(BitConverter.GetBytes((ushort)1));
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)buffer.Length));
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)93));
		return buffer.ToArray();
	}
}
