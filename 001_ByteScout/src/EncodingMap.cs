using System.Text;

/// <summary>
/// The /ToUnicode CMap of a font: the text each character code stands for. Codes are looked up
/// with as many bytes as the CMap's code space gives them (two for codes above 255). Without a
/// stream, or with one that does not read as a CMap, the map is empty.
/// </summary>
internal class EncodingMap
{
	private readonly CMapParser cmap;

	public EncodingMap(PdfStream toUnicode)
	{
		if (toUnicode == null)
		{
			return;
		}
		try
		{
			toUnicode.ApplyFilters();
			this.cmap = new CMapParser(Encoding.GetEncoding(28591).GetString(toUnicode.GetContentStream().ToArray()));
		}
		catch (System.Exception)
		{
			this.cmap = null;
		}
	}

	/// <summary>
	/// The character of the code when it stands for exactly one; '\0' otherwise.
	/// </summary>
	public char GetChar(ushort code)
	{
		byte[] value = this.Lookup(code);
		if (value == null)
		{
			return '\0';
		}
		if (value.Length == 1)
		{
			return (char)value[0];
		}
		if (value.Length == 2)
		{
			return (char)((value[0] << 8) | value[1]);
		}
		return '\0';
	}

	/// <summary>
	/// The text of the code when it stands for more than one character (a ligature, or a
	/// character outside the basic plane); null otherwise.
	/// </summary>
	public string GetString(ushort code)
	{
		byte[] value = this.Lookup(code);
		if (value == null || value.Length <= 2)
		{
			return null;
		}
		return Encoding.BigEndianUnicode.GetString(value);
	}

	/// <summary>
	/// The code that stands for the character; 0 when none does.
	/// </summary>
	public ushort GetCode(char character)
	{
		if (this.cmap == null)
		{
			return 0;
		}
		byte[] code = this.cmap.ReverseLookup(new byte[] { (byte)(character >> 8), (byte)character });
		if (code == null && character < 256)
		{
			code = this.cmap.ReverseLookup(new byte[] { (byte)character });
		}
		if (code == null)
		{
			return 0;
		}
		return (ushort)PdfUtil.BytesToInt(code);
	}

	private byte[] Lookup(ushort code)
	{
		if (this.cmap == null)
		{
			return null;
		}
		int width = this.cmap.CodeSpaceWidth;
		if (width < 1)
		{
			width = 1;
		}
		if (code > 255 && width < 2)
		{
			width = 2;
		}
		byte[] key = new byte[width];
		key[width - 1] = (byte)code;
		if (width > 1)
		{
			key[width - 2] = (byte)(code >> 8);
		}
		return this.cmap.LookupBytes(key);
	}
}
