using System.Text;

/// <summary>
/// The encoding of a simple font as its /Encoding entry gives it: a base encoding by name, or a
/// dictionary of a /BaseEncoding (StandardEncoding when missing) changed by /Differences. It maps
/// the font's one-byte codes to characters and back through the glyph names.
/// </summary>
internal class FallbackEncoding
{
	private readonly string[] glyphNames = new string[256];

	private readonly char[] characters = new char[256];

	public FallbackEncoding(PdfObject encoding)
	{
		string baseEncoding = null;
		PdfArray differences = null;
		PdfName name = encoding as PdfName;
		PdfDictionary2 dictionary = encoding as PdfDictionary2;
		if (name != null)
		{
			baseEncoding = name.GetName();
		}
		else if (dictionary != null)
		{
			PdfName baseName = dictionary["BaseEncoding"] as PdfName;
			if (baseName != null)
			{
				baseEncoding = baseName.GetName();
			}
			differences = dictionary["Differences"] as PdfArray;
		}
		GlyphList.GetEncoding(baseEncoding).CopyTo(this.glyphNames, 0);
		if (differences != null)
		{
			// A number gives the code of the first name after it; each further name takes the
			// next code.
			int code = 0;
			for (int i = 0; i < differences.Count; i++)
			{
				PdfNumber number = differences[i] as PdfNumber;
				PdfName glyph = differences[i] as PdfName;
				if (number != null)
				{
					code = (int)number.GetValue();
				}
				else if (glyph != null)
				{
					if (code >= 0 && code < 256)
					{
						this.glyphNames[code] = glyph.GetName();
					}
					code++;
				}
			}
		}
		for (int code = 0; code < 256; code++)
		{
			this.characters[code] = GlyphList.ToChar(this.glyphNames[code]);
		}
	}

	/// <summary>
	/// The character of the code; '\0' when the encoding gives the code no known glyph.
	/// </summary>
	public char GetChar(byte code)
	{
		return this.characters[code];
	}

	/// <summary>
	/// The first code that gives the character; 0 when none does.
	/// </summary>
	public ushort GetCode(char character)
	{
		if (character == '\0')
		{
			return 0;
		}
		for (int code = 0; code < 256; code++)
		{
			if (this.characters[code] == character)
			{
				return (ushort)code;
			}
		}
		return 0;
	}
}
