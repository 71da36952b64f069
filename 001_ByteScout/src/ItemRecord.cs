using System;

/// <summary>
/// One extension property of a BIFF XFEXT record: a 2-byte type, a 2-byte size that counts the
/// whole property (these four bytes included), then the property data.
/// </summary>
internal class ItemRecord
{
	private byte[] data;
	private int offset;

	internal ItemRecord(byte[] data, uint offset)
	{
		this.data = data;
		this.offset = (int)offset;
	}

	public int Size
	{
		get { return BitConverter.ToUInt16(data, offset + 2); }
	}
}
