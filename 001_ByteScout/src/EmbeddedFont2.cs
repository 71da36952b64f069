/*
 * Wraps a font program, parsed by Type1FontParser, as a font backend that maps characters to
 * one-byte codes and describes itself through its context dictionary. The constructor fills that
 * dictionary with encoding, first and last codes, widths and a descriptor, builds the
 * character-to-code map, then stores the raw font bytes in a stream. Width measurement and glyph
 * conversion read the widths array and first-code entry back from the context, so they rely on the
 * constructor having run. ToText builds a FallbackEncoding from a context entry on first use and
 * keeps it in a field.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

internal class EmbeddedFont2 : FontBackend
{
	/// <summary>
	/// Character-to-code map filled once by BuildGlyphMap; when two names map to the same
	/// character, the first code seen is kept.
	/// </summary>
	private readonly Dictionary<char, byte> glyphCodes;

	/// <summary>
	/// Null until the first ToText call, then reused for every later call.
	/// </summary>
	private FallbackEncoding encoding;

	internal override string Name
	{
		get
		{
			return ((PdfName)GetContext()[ResourceStrings.DecodeString("", 61132)]).GetName();
		}
	}

	internal override bool IsEmbeddable
	{
		get
		{
			return false;
		}
	}

	internal override bool IsSubsettable
	{
		get
		{
			// True when a numeric entry of a nested dictionary is nonzero; the casts throw if
			// either entry is missing or of another type.
			return ((PdfNumber)((PdfDictionary2)GetContext()[ResourceStrings.DecodeString("", 62349)])[ResourceStrings.DecodeString("", 59477)]).GetValue() != 0.0;
		}
	}

	internal override Rectangle BoundingBox
	{
		get
		{
			// The four array entries are read as x, y, width and height and truncated to int.
			PdfArray box = (PdfArray)((PdfDictionary2)GetContext()[ResourceStrings.DecodeString("", 60702)])[ResourceStrings.DecodeString("", 61590)];
			int x = (int)((PdfNumber)box[0]).GetValue();
			int y = (int)((PdfNumber)box[1]).GetValue();
			int width = (int)((PdfNumber)box[2]).GetValue();
			int height = (int)((PdfNumber)box[3]).GetValue();
			return new Rectangle(x, y, width, height);
		}
	}

	internal EmbeddedFont2(byte[] data)
	{
		this.glyphCodes = new Dictionary<char, byte>();
		// The same parser feeds both build steps, and each calls GetCodeNames itself, so both see
		// the same code list.
		Type1FontParser parser = new Type1FontParser(new ByteScanner(data));
		this.BuildFontDictionary(parser);
		this.BuildGlyphMap(parser);
		PdfStream fontStream = new PdfStream();
		// The length entry is the full input size; the other two numeric entries are set to zero.
		fontStream.Dictionary.Set(ResourceStrings.DecodeString("", 62848), new PdfNumber(data.Length));
		fontStream.Dictionary.Set(ResourceStrings.DecodeString("", 57467), new PdfNumber(0.0));
		fontStream.Dictionary.Set(ResourceStrings.DecodeString("", 60398), new PdfNumber(0.0));
		MemoryStream memoryStream = fontStream.GetContentStream();
		// Writing starts at position 0 so the font bytes fill the stream from its start.
		memoryStream.Position = 0L;
		memoryStream.Write(data, 0, data.Length);
		((PdfDictionary2)this.GetContext()[ResourceStrings.DecodeString("", 59233)]).Set(ResourceStrings.DecodeString("", 59509), fontStream);
		// Back-reference so code holding only the context dictionary can reach this backend.
		this.GetContext().Tag = this;
	}

	internal override void RegisterText(string text)
	{
	}

	internal override bool HasGlyph(char c)
	{
		return this.glyphCodes.ContainsKey(c);
	}

	internal override float GetCharWidth(char c, float size)
	{
		byte code;
		if (this.glyphCodes.TryGetValue(c, out code))
		{
			int num = (int)((PdfNumber)this.GetContext()[ResourceStrings.DecodeString("", 58409)]).GetValue();
			// The widths array starts at the first code, so code 65 with a first code of 32 reads
			// element 33.
			PdfNumber width = ((PdfArray)this.GetContext()[ResourceStrings.DecodeString("", 58437)])[code - num] as PdfNumber;
			if (width != null)
			{
				// Widths are per 1000 units of font size: width 500 at size 12 gives 6. Unmapped
				// characters and non-number entries give 0.
				return (float)(width.GetValue() * (double)size / 1000.0);
			}
		}
		return 0f;
	}

	internal override float GetLineHeight(float size)
	{
		// Bounding box height, scaled by size/1000 like the widths.
		return BoundingBox.Height * size / 1000f;
	}

	internal override float MeasureString(string text, float size)
	{
		float num = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			num += this.GetCharWidth(text[i], size);
		}
		return num;
	}

	internal override float MeasureString(PdfString text, float size)
	{
		// Reads the encoded bytes directly rather than going through the character map; the offset
		// stays 0 when the first-code entry is missing or not a number.
		PdfArray widths = this.GetContext()[ResourceStrings.DecodeString("", 63440)] as PdfArray;
		PdfNumber firstChar = this.GetContext()[ResourceStrings.DecodeString("", 58344)] as PdfNumber;
		int offset = 0;
		if (firstChar != null)
		{
			offset = (int)firstChar.GetValue();
		}
		byte[] array = text.GetBytes();
		float num = 0f;
		for (int i = 0; i < array.Length; i++)
		{
			PdfNumber width = widths[array[i] - offset] as PdfNumber;
			if (width != null)
			{
				num += (float)(width.GetValue() * (double)size / 1000.0);
			}
		}
		return num;
	}

	internal override PdfString ToGlyphs(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			// Null or empty text gives a zero-length string.
			return new PdfString(new byte[0], false);
		}
		byte[] array = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			byte b;
			if (this.glyphCodes.TryGetValue(text[i], out b))
			{
				array[i] = b;
			}
			else
			{
				// Characters with no code are written as byte 0.
				array[i] = 0;
			}
		}
		return new PdfString(array, false);
	}

	internal override string ToText(PdfString text)
	{
		if (text == null)
		{
			return "";
		}
		if (this.encoding == null)
		{
			// Built once from a context entry and cached for later calls.
			this.encoding = new FallbackEncoding(this.GetContext()[ResourceStrings.DecodeString("", 61092)]);
		}
		StringBuilder stringBuilder = new StringBuilder();
		byte[] array = text.GetBytes();
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(this.encoding.GetChar(array[i]));
		}
		return stringBuilder.ToString();
	}

	internal override void Reset()
	{
	}

	private void BuildFontDictionary(Type1FontParser parser)
	{
		PdfDictionary2 dictionary = this.GetContext();
		dictionary.Set(ResourceStrings.DecodeString("", 58317), new PdfName(ResourceStrings.DecodeString("", 60360)));
		dictionary.Set(ResourceStrings.DecodeString("", 63261), new PdfName(ResourceStrings.DecodeString("", 57967)));
		dictionary.Set(ResourceStrings.DecodeString("", 59527), new PdfName(parser.Title));
		this.BuildEncoding(parser);
		this.BuildWidths(parser);
		this.BuildFontDescriptor(parser);
	}

	private void BuildFontDescriptor(Type1FontParser parser)
	{
		PdfDictionary2 descriptor = new PdfDictionary2();
		descriptor.Set(ResourceStrings.DecodeString("", 58422), new PdfNumber(parser.Bounds.Height));
		descriptor.Set(ResourceStrings.DecodeString("", 60781), new PdfNumber(parser.Bounds.Y));
		descriptor.Set(ResourceStrings.DecodeString("", 59293), new PdfNumber(0.0));
		descriptor.Set(ResourceStrings.DecodeString("", 59169), new PdfNumber(32.0));
		descriptor.Set(ResourceStrings.DecodeString("", 62983), new PdfName(parser.Title));
		descriptor.Set(ResourceStrings.DecodeString("", 57403), new PdfNumber(parser.FontSize));
		descriptor.Set(ResourceStrings.DecodeString("", 63221), new PdfNumber(0.0));
		descriptor.Set(ResourceStrings.DecodeString("", 62332), new PdfName(ResourceStrings.DecodeString("", 57677)));
		PdfArray box = new PdfArray();
		Rectangle bounds = parser.Bounds;
		box.Add(new PdfNumber(bounds.X));
		box.Add(new PdfNumber(bounds.Y));
		box.Add(new PdfNumber(bounds.Width));
		box.Add(new PdfNumber(bounds.Height));
		descriptor.Set(ResourceStrings.DecodeString("", 61120), box);
		this.GetContext().Set(ResourceStrings.DecodeString("", 57677), descriptor);
	}

	private void BuildWidths(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> list = parser.GetCodeNames();
		Dictionary<string, int> dictionary = parser.GetNameIndex();
		PdfArray widths = new PdfArray();
		if (list != null)
		{
			// When the list begins with code 0, that entry is skipped, matching BuildEncoding,
			// which then takes the second code as the first code.
			int num = 0;
			if (list[0].Key == 0)
			{
				num++;
			}
			for (int i = num; i < list.Count; i++)
			{
				int value;
				// Values from the parser's name index are used as widths; names not found there
				// get width 0.
				if (!dictionary.TryGetValue(list[i].Value, out value))
				{
					widths.Add(new PdfNumber(0.0));
				}
				else
				{
					widths.Add(new PdfNumber(value));
				}
			}
		}
		else
		{
			// Without a code list, codes 32 through 254 are covered, 223 entries, starting at the
			// first code of 32 set by BuildEncoding.
			for (int j = 32; j < 255; j++)
			{
				int value2;
				if (!dictionary.TryGetValue(CharacterNames.NameOfChar(AsciiHelper.ToChar((byte)j)), out value2))
				{
					widths.Add(new PdfNumber(0.0));
				}
				else
				{
					widths.Add(new PdfNumber(value2));
				}
			}
		}
		this.GetContext().Set(ResourceStrings.DecodeString("", 60130), widths);
	}

	private void BuildEncoding(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> list = parser.GetCodeNames();
		if (list != null)
		{
			PdfDictionary2 encodingDictionary = new PdfDictionary2();
			encodingDictionary.Set(ResourceStrings.DecodeString("", 57988), new PdfName(ResourceStrings.DecodeString("", 58910)));
			PdfArray differences = new PdfArray();
			// The differences array alternates each code with its glyph name, in list order.
			for (int i = 0; i < list.Count; i++)
			{
				differences.Add(new PdfNumber(list[i].Key));
				differences.Add(new PdfName(list[i].Value));
			}
			encodingDictionary.Set(ResourceStrings.DecodeString("", 63190), differences);
			this.GetContext().Set(ResourceStrings.DecodeString("", 58910), encodingDictionary);
		}
		else
		{
			// Without a code list, the encoding is a name taken from the parser instead of a
			// dictionary.
			this.GetContext().Set(ResourceStrings.DecodeString("", 58910), new PdfName(parser.FallbackName));
		}
		if (list == null)
		{
			this.GetContext().Set(ResourceStrings.DecodeString("", 59675), new PdfNumber(32.0));
			this.GetContext().Set(ResourceStrings.DecodeString("", 60405), new PdfNumber(255.0));
			return;
		}
		// The first code comes from the first entry, or from the second when the first is 0; the
		// last code always comes from the final entry.
		int num = list[0].Key;
		if (num == 0)
		{
			num = list[1].Key;
		}
		this.GetContext().Set(ResourceStrings.DecodeString("", 59675), new PdfNumber(num));
		this.GetContext().Set(ResourceStrings.DecodeString("", 60405), new PdfNumber(list[list.Count - 1].Key));
	}

	private void BuildGlyphMap(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> list = parser.GetCodeNames();
		if (list != null)
		{
			for (int i = 0; i < list.Count; i++)
			{
				// Keys come from glyph names; codes are cast to byte, so only their low 8 bits are
				// kept.
				char key = CharacterNames.CharFromName(list[i].Value);
				if (!this.glyphCodes.ContainsKey(key))
				{
					this.glyphCodes.Add(key, (byte)list[i].Key);
				}
			}
		}
		else
		{
			// Without a code list, each byte from 32 to 254 maps to its own character.
			for (int j = 32; j < 255; j++)
			{
				char key2 = AsciiHelper.ToChar((byte)j);
				if (!this.glyphCodes.ContainsKey(key2))
				{
					this.glyphCodes.Add(key2, (byte)j);
				}
			}
		}
	}
}
