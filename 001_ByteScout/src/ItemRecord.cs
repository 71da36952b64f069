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

	public ushort Type
	{
		get { return BitConverter.ToUInt16(data, offset); }
	}

	public int Size
	{
		get { return BitConverter.ToUInt16(data, offset + 2); }
	}

	/// <summary>
	/// Reads the property's color when it holds one given as RGB (xclrType 2): the data starts
	/// with xclrType (2 bytes) and nTintShade (2 bytes), then the red, green, blue and alpha bytes.
	/// Theme and indexed colors are left to the palette and give false.
	/// </summary>
	public bool TryGetRgbColor(out System.Drawing.Color color)
	{
		color = System.Drawing.Color.Empty;
		if (Size < 12 || BitConverter.ToUInt16(data, offset + 4) != 2)
		{
			return false;
		}
		color = System.Drawing.Color.FromArgb(data[offset + 8], data[offset + 9], data[offset + 10]);
		return true;
	}
}
