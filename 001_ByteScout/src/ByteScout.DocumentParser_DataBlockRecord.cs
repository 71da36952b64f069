/*
 * Reads and builds a record holding a kind byte, a pattern byte, a visibility bit, a count and a
 * length-prefixed data block. BuildBlob writes zeros for the visibility word and the count. It
 * copies the caller's bytes to payload offset 6, where Data3 looks for its length prefix.
 */
using System;

internal class DataBlockRecord : BiffRecord
{
	public byte Kind => ReadByte(0);

	public byte Pattern => ReadByte(1);

	public bool IsVisible => (ReadUInt16(2) & 1) == 1;

	public ushort Count => ReadUInt16(4);

	public byte[] Data3
	{
		get
		{
			ushort length = ReadUInt16(6);
			// The prefix must cover exactly the rest of the payload, or the getter throws. For
			// example, a 20-byte payload needs prefix 12, and the 14 bytes returned include the
			// prefix itself.
			if (length != PayloadLength - 8)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetException();
			}
			return ReadBytes(6, length + 2);
		}
	}

	internal DataBlockRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal DataBlockRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}

	public static byte[] BuildBlob(byte kind, byte pattern, byte[] payload)
	{
		// The header length is cast to ushort, so a payload longer than 65529 bytes does not fit.
		int length = 6 + payload.Length;
		byte[] record = new byte[length + 4];
		BitConverter.GetBytes((ushort)4177).CopyTo(record, 0);
		byte[] lengthBytes = BitConverter.GetBytes((ushort)length);
		lengthBytes.CopyTo(record, 2);
		record[4] = kind;
		record[5] = pattern;
		BitConverter.GetBytes((ushort)0).CopyTo(record, 6);
		BitConverter.GetBytes((ushort)0).CopyTo(record, 8);
		System.Array.Copy(payload, 0, record, 10, payload.Length);
		return record;
	}
}
