/*
 * Wraps a PDF font dictionary in two font backends: one that encodes each character as a single
 * byte and one that encodes each as a two-byte code. Both backends build their encoding maps on
 * the first encode or decode, convert text to codes and back, and measure strings from width data
 * in the dictionary. When that data is absent, the single-byte backend falls back to built-in
 * metrics and the two-byte backend falls back to a default width. The remaining classes check a
 * font file's leading four-byte value, find one table in its directory, and read raw table bytes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Single-byte font backend: each character becomes one byte, and widths come from the dictionary's
/// width array or, without one, from standard metrics chosen by the font name.
/// </summary>
internal class SimpleFont : FontBackend
{
	/// <summary>
	/// Extra width per unit of font size that GetCharWidth adds to each character. It is computed
	/// once in the constructor and stays 0 when the descriptor data is missing.
	/// </summary>
	private float slantCorrection;

	/// <summary>
	/// Created together with encodingMap by EnsureEncoding. A null value means neither map has been
	/// built yet.
	/// </summary>
	private FallbackEncoding fallbackEncoding;

	private EncodingMap encodingMap;

	internal SimpleFont(PdfDictionary2 fontDictionary)
		: base(fontDictionary)
	{
		// Stores this backend on the dictionary's Tag, so code that holds the dictionary can reach
		// the backend.
		GetContext().Tag = this;
		slantCorrection = ComputeSlantCorrection();
	}

	/// <summary>
	/// Takes the absolute value of (value / 1000) × tan(angle / 6), with the angle converted from
	/// degrees. For example, a value of 500 and an angle of -12 give 0.5 × tan(-2°) ≈ -0.0175,
	/// which becomes 0.0175 after the absolute value.
	/// </summary>
	private float ComputeSlantCorrection()
	{
		float result = 0f;
		PdfObject fontDesc = GetContext()[ResourceStrings.DecodeString("", 58558)];
		if (fontDesc == null)
		{
			return result;
		}
		PdfDictionary2 fontDescriptor = GetContext()[ResourceStrings.DecodeString("", 58558)] as PdfDictionary2;
		PdfNumber angle = fontDescriptor[ResourceStrings.DecodeString("", 58660)] as PdfNumber;
		PdfNumber missingWidth = fontDescriptor[ResourceStrings.DecodeString("", 60071)] as PdfNumber;
		// Both numbers are required, and a non-number entry counts as missing. Otherwise the
		// result stays 0.
		if (angle != null && missingWidth != null)
		{
			result = (float)Math.Abs(missingWidth.GetValue() / 1000.0 * Math.Tan(angle.GetValue() * Math.PI / 180.0 / 6.0));
		}
		return result;
	}

	internal override string Name
	{
		get
		{
			// Returns an empty string when the entry is absent or is not a name.
			// TryGetStandardFont then finds no family match.
			PdfName baseFont = GetContext()[ResourceStrings.DecodeString("", 57913)] as PdfName;
			if (baseFont == null)
			{
				return "";
			}
			return baseFont.GetName();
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
			return false;
		}
	}

	internal override Rectangle BoundingBox
	{
		get
		{
			return GetFontBBox();
		}
	}

	internal override void RegisterText(string s)
	{
	}

	/// <summary>
	/// An empty or null input yields an empty string object rather than null. Characters with no
	/// code become byte 0.
	/// </summary>
	internal override PdfString ToGlyphs(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return new PdfString(new byte[0], hex: false);
		}
		byte[] array = new byte[s.Length];
		for (int i = 0; i < s.Length; i++)
		{
			// EncodeChar truncates its code to a byte, so a single-byte slot is always filled.
			array[i] = EncodeChar(s[i]);
		}
		return new PdfString(array, hex: false);
	}

	internal override bool HasGlyph(char ch)
	{
		// A code of 0 means that neither the primary nor the fallback encoding knows the
		// character.
		return EncodeChar(ch) != 0;
	}

	/// <summary>
	/// Tries each byte in order: the primary map as a single character, then the primary map as a
	/// multi-character string, then the fallback encoding. Bytes that match none of these are
	/// dropped from the result.
	/// </summary>
	internal override string ToText(PdfString bytes)
	{
		if (bytes == null)
		{
			return "";
		}
		EnsureEncoding();
		byte[] array = bytes.GetBytes();
		StringBuilder stringBuilder = new StringBuilder(array.Length);
		for (int i = 0; i < array.Length; i++)
		{
			char c;
			if ((c = encodingMap.GetChar(array[i])) != 0)
			{
				stringBuilder.Append(c);
				continue;
			}
			string value;
			if ((value = encodingMap.GetString(array[i])) != null)
			{
				stringBuilder.Append(value);
			}
			else if ((c = fallbackEncoding.GetChar(array[i])) != 0)
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}

	internal override void Reset()
	{
	}

	internal override float GetLineHeight(float size)
	{
		// Width values are in thousandths of the font size, so a height of 1000 at size 12 gives
		// 12.
		return BoundingBox.Height * size / 1000f;
	}

	/// <summary>
	/// Goes through GetCharWidth, so in the width-array case each character includes the
	/// slantCorrection × size term.
	/// </summary>
	internal override float MeasureString(string text, float size)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0f;
		}
		float width = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			width += GetCharWidth(text[i], size);
		}
		return width;
	}

	/// <summary>
	/// Sums raw widths indexed by byte minus the first character code and scales once at the end.
	/// For example, with a first code of 32, byte 65 reads index 33, and a width of 600 at size 10
	/// gives 6. Unlike the string overload, no slant term is added.
	/// </summary>
	internal override float MeasureString(PdfString bytes, float size)
	{
		PdfArray widths = GetContext()[ResourceStrings.DecodeString("", 57542)] as PdfArray;
		byte[] array = bytes.GetBytes();
		float total = 0f;
		if (widths != null)
		{
			PdfNumber firstCharNumber = GetContext()[ResourceStrings.DecodeString("", 57984)] as PdfNumber;
			int firstChar = 0;
			if (firstCharNumber != null)
			{
				firstChar = (int)firstCharNumber.GetValue();
			}
			for (int i = 0; i < array.Length; i++)
			{
				PdfNumber width;
				if ((width = widths[array[i] - firstChar] as PdfNumber) != null)
				{
					total += (float)width.GetValue();
				}
			}
			return total * size / 1000f;
		}
		// Without a width array, decodes the bytes to text and sums standard-metric widths. If no
		// standard family matches, the total stays 0.
		Bytescout.PDF.StandardFonts fontEnum;
		if (TryGetStandardFont(out fontEnum))
		{
			GlyphMetrics w = GetStandardMetrics(fontEnum);
			string text = ToText(bytes);
			for (int j = 0; j < text.Length; j++)
			{
				total += w.GetWidth(text[j]);
			}
		}
		return total * size / 1000f;
	}

	internal override float GetCharWidth(char ch, float size)
	{
		PdfArray widths = GetContext()[ResourceStrings.DecodeString("", 61875)] as PdfArray;
		if (widths != null)
		{
			PdfNumber firstCharNumber = GetContext()[ResourceStrings.DecodeString("", 59494)] as PdfNumber;
			int firstChar = 0;
			if (firstCharNumber != null)
			{
				firstChar = (int)firstCharNumber.GetValue();
			}
			// The character is encoded first, because the width array is indexed by code rather
			// than by character.
			int code = EncodeChar(ch);
			PdfNumber width;
			if ((width = widths[code - firstChar] as PdfNumber) != null)
			{
				return (float)(width.GetValue() * size / 1000.0 + slantCorrection * size);
			}
		}
		else
		{
			Bytescout.PDF.StandardFonts fontEnum;
			if (TryGetStandardFont(out fontEnum))
			{
				return GetStandardMetrics(fontEnum).GetWidth(ch) * size / 1000f;
			}
		}
		// Also reached when the array entry is not a number, so unknown characters measure as zero
		// width.
		return 0f;
	}

	/// <summary>
	/// Prefers the descriptor's four-number box. The third and fourth numbers go straight into
	/// Width and Height.
	/// </summary>
	private Rectangle GetFontBBox()
	{
		PdfDictionary2 fontDesc = GetContext()[ResourceStrings.DecodeString("", 63332)] as PdfDictionary2;
		if (fontDesc != null)
		{
			PdfArray bbox = fontDesc[ResourceStrings.DecodeString("", 60678)] as PdfArray;
			if (bbox != null)
			{
				Rectangle result = default(Rectangle);
				try
				{
					result.X = (int)(bbox[0] as PdfNumber).GetValue();
					result.Y = (int)(bbox[1] as PdfNumber).GetValue();
					result.Width = (int)(bbox[2] as PdfNumber).GetValue();
					result.Height = (int)(bbox[3] as PdfNumber).GetValue();
				}
				catch
				{
				}
				return result;
			}
		}
		Bytescout.PDF.StandardFonts fontEnum;
		if (TryGetStandardFont(out fontEnum))
		{
			return StandardFontBounds.GetBounds(fontEnum);
		}
		return default(Rectangle);
	}

	/// <summary>
	/// Matches lowercase substrings of Name in a fixed order. The first two checks ignore style.
	/// Bold and italic then select the variant within the first matching family. With no match, f
	/// is Helvetica but the method returns false, so callers treat the font as having no metrics.
	/// </summary>
	private bool TryGetStandardFont(out Bytescout.PDF.StandardFonts f)
	{
		string text = Name.ToLower();
		if (text.Contains(ResourceStrings.DecodeString("", 61889)))
		{
			f = Bytescout.PDF.StandardFonts.Symbol;
			return true;
		}
		if (text.Contains(ResourceStrings.DecodeString("", 63606)))
		{
			f = Bytescout.PDF.StandardFonts.ZapfDingbats;
			return true;
		}
		bool isBold = text.Contains(ResourceStrings.DecodeString("", 58779));
		bool isItalic = false;
		// Either of two substrings marks the font as italic.
		if (text.Contains(ResourceStrings.DecodeString("", 61534)) || text.Contains(ResourceStrings.DecodeString("", 59347)))
		{
			isItalic = true;
		}
		if (text.Contains(ResourceStrings.DecodeString("", 60822)))
		{
			if (isBold & isItalic)
			{
				f = Bytescout.PDF.StandardFonts.CourierBoldOblique;
				return true;
			}
			if (isBold)
			{
				f = Bytescout.PDF.StandardFonts.CourierBold;
				return true;
			}
			if (isItalic)
			{
				f = Bytescout.PDF.StandardFonts.CourierOblique;
				return true;
			}
			f = Bytescout.PDF.StandardFonts.Courier;
			return true;
		}
		if (text.Contains(ResourceStrings.DecodeString("", 62841)))
		{
			if (isBold & isItalic)
			{
				f = Bytescout.PDF.StandardFonts.HelveticaBoldOblique;
				return true;
			}
			if (isBold)
			{
				f = Bytescout.PDF.StandardFonts.HelveticaBold;
				return true;
			}
			if (isItalic)
			{
				f = Bytescout.PDF.StandardFonts.HelveticaOblique;
				return true;
			}
			f = Bytescout.PDF.StandardFonts.Helvetica;
			return true;
		}
		if (text.Contains(ResourceStrings.DecodeString("", 59716)))
		{
			if (isBold & isItalic)
			{
				f = Bytescout.PDF.StandardFonts.TimesBoldItalic;
				return true;
			}
			if (isBold)
			{
				f = Bytescout.PDF.StandardFonts.TimesBold;
				return true;
			}
			f = ((!isItalic) ? Bytescout.PDF.StandardFonts.Times : Bytescout.PDF.StandardFonts.TimesItalic);
			return true;
		}
		f = Bytescout.PDF.StandardFonts.Helvetica;
		return false;
	}

	private GlyphMetrics GetStandardMetrics(Bytescout.PDF.StandardFonts f)
	{
		switch (f)
		{
		// Any value without its own case uses Helvetica metrics.
		default:
			return StandardFontMetrics2.Helvetica;
		case Bytescout.PDF.StandardFonts.Courier:
			return StandardFontMetrics2.Courier;
		case Bytescout.PDF.StandardFonts.CourierBold:
			return StandardFontMetrics2.CourierBold;
		case Bytescout.PDF.StandardFonts.CourierBoldOblique:
			return StandardFontMetrics2.CourierBoldOblique;
		case Bytescout.PDF.StandardFonts.CourierOblique:
			return StandardFontMetrics2.CourierOblique;
		case Bytescout.PDF.StandardFonts.Helvetica:
			return StandardFontMetrics2.Helvetica;
		case Bytescout.PDF.StandardFonts.HelveticaBold:
			return StandardFontMetrics2.HelveticaBold;
		case Bytescout.PDF.StandardFonts.HelveticaBoldOblique:
			return StandardFontMetrics2.HelveticaBoldOblique;
		case Bytescout.PDF.StandardFonts.HelveticaOblique:
			return StandardFontMetrics2.HelveticaOblique;
		case Bytescout.PDF.StandardFonts.Symbol:
			return StandardFontMetrics2.Symbol;
		case Bytescout.PDF.StandardFonts.Times:
			return StandardFontMetrics2.Times;
		case Bytescout.PDF.StandardFonts.TimesBold:
			return StandardFontMetrics2.TimesBold;
		case Bytescout.PDF.StandardFonts.TimesBoldItalic:
			return StandardFontMetrics2.TimesBoldItalic;
		case Bytescout.PDF.StandardFonts.TimesItalic:
			return StandardFontMetrics2.TimesItalic;
		}
	}

	/// <summary>
	/// Both maps are created together on first use. Checking only fallbackEncoding is enough
	/// because neither map is ever reset.
	/// </summary>
	private void EnsureEncoding()
	{
		if (fallbackEncoding == null)
		{
			fallbackEncoding = new FallbackEncoding(GetContext()[ResourceStrings.DecodeString("", 59601)]);
			// The `as` cast passes null when the entry is absent or is not a stream.
			encodingMap = new EncodingMap(GetContext()[ResourceStrings.DecodeString("", 60425)] as PdfStream);
		}
	}

	private byte EncodeChar(char ch)
	{
		EnsureEncoding();
		ushort code;
		// The fallback is consulted only when the primary map returns 0.
		if ((code = encodingMap.GetCode(ch)) == 0)
		{
			code = fallbackEncoding.GetCode(ch);
		}
		return (byte)code;
	}
}
/// <summary>
/// Two-byte font backend: codes are 16-bit values written high byte first, and widths come from the
/// first descendant dictionary's width list or a default.
/// </summary>
internal class CompositeFont : FontBackend
{
	private EncodingMap encodingMap;

	private CidCharMap cidMap;

	/// <summary>
	/// Code-to-width table that GetWidths builds once and caches. It stays null if the source array
	/// is missing.
	/// </summary>
	private Dictionary<ushort, ushort> widths;

	internal override string Name
	{
		get
		{
			PdfName baseFont = GetContext()[ResourceStrings.DecodeString("", 59443)] as PdfName;
			if (baseFont == null)
			{
				return "";
			}
			return baseFont.GetName();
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
			return false;
		}
	}

	internal override Rectangle BoundingBox
	{
		get
		{
			return GetDescriptorBBox();
		}
	}

	internal CompositeFont(PdfDictionary2 fontDictionary)
		: base(fontDictionary)
	{
		GetContext().Tag = this;
	}

	internal override float GetCharWidth(char ch, float size)
	{
		ushort code = EncodeChar(ch);
		int width = GetGlyphWidth(code);
		return width * size / 1000f;
	}

	internal override float GetLineHeight(float size)
	{
		float height = BoundingBox.Height;
		// A zero-height box, including the empty box returned when lookup fails, falls back to a
		// single number taken from the descriptor.
		if (height == 0f)
		{
			height = GetDescriptorHeight();
		}
		return height * size / 1000f;
	}

	internal override float MeasureString(string text, float size)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0f;
		}
		float width = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			width += GetCharWidth(text[i], size);
		}
		return width;
	}

	internal override float MeasureString(PdfString bytes, float size)
	{
		byte[] array = bytes.GetBytes();
		float total = 0f;
		// Reads bytes in high/low pairs. A trailing odd byte is ignored, so 5 bytes give two
		// codes.
		for (int i = 0; i < array.Length - 1; i += 2)
		{
			ushort code = (ushort)(array[i] * 256 + array[i + 1]);
			total += GetGlyphWidth(code);
		}
		return total * size / 1000f;
	}

	internal override void RegisterText(string s)
	{
	}

	internal override PdfString ToGlyphs(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return new PdfString(new byte[0], hex: false);
		}
		// Each code takes two bytes. For example, code 4660 becomes 18 (4660 / 256) followed by 52
		// (4660 − 18 × 256).
		byte[] array = new byte[s.Length * 2];
		for (int i = 0; i < s.Length; i++)
		{
			ushort code = EncodeChar(s[i]);
			array[i * 2] = (byte)(code / 256);
			array[i * 2 + 1] = (byte)(code - array[i * 2] * 256);
		}
		return new PdfString(array, hex: false);
	}

	internal override bool HasGlyph(char ch)
	{
		return EncodeChar(ch) != 0;
	}

	/// <summary>
	/// Same lookup order as the single-byte backend, but over two-byte codes, with the CID map as
	/// the last resort. Codes with no match are dropped.
	/// </summary>
	internal override string ToText(PdfString bytes)
	{
		if (bytes == null)
		{
			return "";
		}
		EnsureEncoding();
		byte[] array = bytes.GetBytes();
		StringBuilder stringBuilder = new StringBuilder(array.Length / 2 + 1);
		for (int i = 0; i < array.Length - 1; i += 2)
		{
			ushort code = (ushort)(array[i] * 256 + array[i + 1]);
			char c;
			if ((c = encodingMap.GetChar(code)) != 0)
			{
				stringBuilder.Append(c);
				continue;
			}
			string value;
			if ((value = encodingMap.GetString(code)) != null)
			{
				stringBuilder.Append(value);
			}
			else if ((c = cidMap.GetChar(code)) != 0)
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}

	internal override void Reset()
	{
	}

	/// <summary>
	/// Any missing or mistyped link in the chain from the first descendant to its descriptor
	/// throws, and the exception is turned into 0.
	/// </summary>
	private float GetDescriptorHeight()
	{
		try
		{
			return (float)((((GetContext()[ResourceStrings.DecodeString("", 60404)] as PdfArray)[0] as PdfDictionary2)[ResourceStrings.DecodeString("", 62243)] as PdfDictionary2)[ResourceStrings.DecodeString("", 62939)] as PdfNumber).GetValue();
		}
		catch
		{
			return 0f;
		}
	}

	private Rectangle GetDescriptorBBox()
	{
		try
		{
			PdfArray bbox = (((GetContext()[ResourceStrings.DecodeString("", 62110)] as PdfArray)[0] as PdfDictionary2)[ResourceStrings.DecodeString("", 57600)] as PdfDictionary2)[ResourceStrings.DecodeString("", 60968)] as PdfArray;
			// A missing box array yields an empty rectangle. Non-number elements throw and are
			// caught below.
			Rectangle result = (bbox != null) ? new Rectangle((int)(bbox[0] as PdfNumber).GetValue(), (int)(bbox[1] as PdfNumber).GetValue(), (int)(bbox[2] as PdfNumber).GetValue(), (int)(bbox[3] as PdfNumber).GetValue()) : default(Rectangle);
			return result;
		}
		catch
		{
		}
		return default(Rectangle);
	}

	/// <summary>
	/// Parses two entry forms: "first [w1 w2 …]" gives consecutive codes their own widths, and
	/// "first last w" gives every code in the range one width. For example, 10 [500 600] maps
	/// 10→500 and 11→600, while 20 30 400 maps codes 20 through 30 to 400.
	/// </summary>
	private Dictionary<ushort, ushort> GetWidths()
	{
		if (widths != null)
		{
			return widths;
		}
		PdfArray descendants = GetContext()[ResourceStrings.DecodeString("", 61972)] as PdfArray;
		if (descendants == null)
		{
			return null;
		}
		PdfDictionary2 descendant = descendants[0] as PdfDictionary2;
		if (descendant == null)
		{
			return null;
		}
		PdfArray widthArray = descendant[ResourceStrings.DecodeString("", 59612)] as PdfArray;
		if (widthArray == null)
		{
			return null;
		}
		widths = new Dictionary<ushort, ushort>();
		for (int i = 0; i < widthArray.Count; i++)
		{
			PdfNumber first = widthArray[i] as PdfNumber;
			if (first == null)
			{
				continue;
			}
			PdfObject next = widthArray[i + 1];
			if (next is PdfNumber)
			{
				PdfNumber rangeWidth = widthArray[i + 2] as PdfNumber;
				if (rangeWidth != null)
				{
					ushort value = (ushort)rangeWidth.GetValue();
					for (ushort code = (ushort)first.GetValue(); code <= (ushort)(next as PdfNumber).GetValue(); code++)
					{
						widths.Add(code, value);
					}
				}
				// Skips the last code and the width, whether or not the width was a number.
				i += 2;
				continue;
			}
			// A number followed by anything other than a number or array is skipped, and scanning
			// resumes at the next element.
			if (!(next is PdfArray))
			{
				continue;
			}
			ushort start = (ushort)first.GetValue();
			PdfArray list = next as PdfArray;
			for (ushort j = 0; j < (ushort)list.Count; j++)
			{
				PdfNumber entry = list[j] as PdfNumber;
				if (entry != null)
				{
					widths.Add((ushort)(start + j), (ushort)entry.GetValue());
				}
			}
			// Skips the width list that was just consumed.
			i++;
		}
		return widths;
	}

	private int GetDefaultWidth()
	{
		PdfNumber defaultWidth = GetContext()[ResourceStrings.DecodeString("", 59082)] as PdfNumber;
		if (defaultWidth != null)
		{
			return (int)defaultWidth.GetValue();
		}
		// Used whenever the entry is absent or is not a number.
		return 1000;
	}

	private int GetGlyphWidth(ushort code)
	{
		// When the width table cannot be built, every code gets the default width, and the table
		// lookup is retried on each call.
		Dictionary<ushort, ushort> dictionary = GetWidths();
		int defaultWidth = GetDefaultWidth();
		if (dictionary != null && dictionary.ContainsKey(code))
		{
			return dictionary[code];
		}
		return defaultWidth;
	}

	private void EnsureEncoding()
	{
		if (encodingMap == null)
		{
			encodingMap = new EncodingMap(GetContext()[ResourceStrings.DecodeString("", 59359)] as PdfStream);
			PdfArray descendants = GetContext()[ResourceStrings.DecodeString("", 58467)] as PdfArray;
			if (descendants != null)
			{
				PdfDictionary2 descendant = descendants[0] as PdfDictionary2;
				if (descendant != null)
				{
					cidMap = new CidCharMap(descendant[ResourceStrings.DecodeString("", 61266)]);
				}
			}
			// Guarantees a non-null cidMap, so that ToText and EncodeChar can call it without
			// checks.
			if (cidMap == null)
			{
				cidMap = new CidCharMap(null);
			}
		}
	}

	/// <summary>
	/// The primary map wins. The CID map is asked only when the primary map returns 0, and 0 from
	/// both means no glyph.
	/// </summary>
	private ushort EncodeChar(char ch)
	{
		EnsureEncoding();
		ushort code;
		if ((code = encodingMap.GetCode(ch)) == 0)
		{
			code = cidMap.GetCode(ch);
		}
		return code;
	}
}
internal static class FontFormatDetector
{
	/// <summary>
	/// Accepts the data when its first four-byte value equals either of two constants, and rejects
	/// anything else.
	/// </summary>
	internal static bool IsTrueTypeData(byte[] tableBytes)
	{
		uint trueTag = 1953784678u;
		uint version1 = 65536u;
		ByteScanner reader = new ByteScanner(tableBytes);
		uint version = (uint)reader.ReadUInt32();
		if (version != version1)
		{
			if (version != trueTag)
			{
				return false;
			}
			return true;
		}
		return true;
	}

	internal static bool IsOpenTypeData(byte[] tableBytes)
	{
		uint openTypeTag = 1330926671u;
		ByteScanner reader = new ByteScanner(tableBytes);
		uint version = (uint)reader.ReadUInt32();
		if (version != openTypeTag)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets the cursor to 4, reads the table count, skips the next three 16-bit fields, and then
	/// reads directory entries until one has the wanted tag. If no entry matches, offset and length
	/// stay -1 when they are passed to the table reader.
	/// </summary>
	internal static CmapTable ReadFontDirectory(ByteScanner reader)
	{
		int tableCountOffset = 4;
		int offset = -1;
		int length = -1;
		reader.Cursor = tableCountOffset;
		ushort tableCount = (ushort)reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		reader.ReadUInt16();
		for (int i = 0; i < tableCount; i++)
		{
			FontTableEntry entry = new FontTableEntry();
			entry.ReadFrom(reader);
			if (entry.Tag == ResourceStrings.DecodeString("", 58727))
			{
				offset = (int)entry.Offset;
				length = (int)entry.Length;
				break;
			}
		}
		CmapTable table = new CmapTable();
		table.Read(reader, offset, length);
		return table;
	}
}
internal class FontDataTable : Section
{
	private byte[] data;

	/// <summary>
	/// Rejects a negative length, an offset of 0 or beyond the data, and any table that would run
	/// past the end. For example, with 100 bytes of data, offset 90 with length 10 is read, but
	/// length 11 throws.
	/// </summary>
	public override void Read(ByteScanner reader, int offset, int tableLength)
	{
		if (tableLength < 0 || offset <= 0 || offset >= reader.Length || tableLength > reader.Length - offset)
		{
			throw new FontFormatException();
		}
		reader.Cursor = offset;
		data = new byte[tableLength];
		reader.ReadBytes(data);
	}

	/// <summary>
	/// Ignores the indexes and returns the same stored array, not a copy.
	/// </summary>
	public override byte[] ToBytes(ushort[] indexes)
	{
		return data;
	}
}
internal class CmapSubtableHeader
{
	private ushort format;

	private ushort length;

	private ushort language;

	/// <summary>
	/// Reads three consecutive 16-bit fields in this order, which leaves the cursor positioned
	/// after the header.
	/// </summary>
	public virtual void ReadHeader(ByteScanner reader)
	{
		format = (ushort)reader.ReadUInt16();
		length = (ushort)reader.ReadUInt16();
		language = (ushort)reader.ReadUInt16();
	}

	/// <summary>
	/// The base version finds no glyph for any code and returns 0. Subclasses may override it.
	/// </summary>
	public virtual ushort LookupGlyph(ushort opCode)
	{
		return 0;
	}
}
