using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PDFCore.Font;

/// <summary>
/// A font resource as the text engine reads it: the font dictionary (and the object it was read
/// from), its kind, encoding, /ToUnicode map, widths, descriptor and matrix. It turns the codes
/// of shown strings into text and widths. Data holds the raw bytes of the embedded font program,
/// null when the font is not embedded. Widths, ascent, descent and the average width are in glyph
/// space units, which the font matrix (Transform) scales to text space (1000 to the em for every
/// font but Type 3).
/// </summary>
internal class PdfFont : StreamObject
{
	private static readonly StandardFontMetrics StandardMetrics = new StandardFontMetrics();

	private readonly PdfDocument document;

	private readonly string resourceName;

	private FontType kind;

	private string baseFontName;

	private PdfFont descendantFont;

	private PdfDictionary fontDescriptor;

	private PdfDictionary encodingDictionary;

	private StreamObject encodingStream;

	private CMapParser encodingCMap;

	/// <summary>
	/// The font's /ToUnicode CMap; null when it has none.
	/// </summary>
	internal CMapParser toUnicodeCMap;

	private PdfDictionary cidSystemInfo;

	private Matrix2 transform = new Matrix2(0.001, 0.0, 0.0, 0.001, 0.0, 0.0);

	private int firstChar;

	private double[] widths;

	private double missingWidth;

	private readonly Dictionary<int, double> cidWidths = new Dictionary<int, double>();

	private double defaultCidWidth = 1000.0;

	private double[] fontBBox;

	private int flags;

	private string[] glyphNames = new string[256];

	private readonly char[] characters = new char[256];

	private readonly Dictionary<string, int> charProcs = new Dictionary<string, int>();

	private readonly List<byte> pendingCode = new List<byte>();

	private double averageWidth = -1.0;

	private double spaceWidth = double.NaN;

	/// <summary>
	/// An empty font that stands until a font is selected; it has no widths and no encoding.
	/// </summary>
	public PdfFont(string name)
		: base(0L, 0, new PdfDictionary("<<>>"), null)
	{
		this.resourceName = name;
	}

	/// <summary>
	/// The font whose dictionary the object holds, read with the document's objects.
	/// </summary>
	public PdfFont(StreamObject source, PdfDocument document, string name)
		: base(source.ObjectNumber, source.Generation, source.Dictionary ?? new PdfDictionary("<<>>"), null)
	{
		this.document = document;
		this.resourceName = name;
		this.Comment = source.Comment;
		this.Load();
	}

	/// <summary>
	/// A standard (not embedded) Type 1 font of the given base font name.
	/// </summary>
	public static PdfFont CreateStandardFont(string baseFont, PdfDocument document, string name)
	{
		PdfDictionary dictionary = new PdfDictionary("<</Type/Font/Subtype/Type1/BaseFont/" + baseFont + ">>");
		return new PdfFont(new StreamObject(0L, 0, dictionary, null), document, name);
	}

	#region Properties

	/// <summary>
	/// The name of the resources the font was loaded for.
	/// </summary>
	public string ResourceName
	{
		get { return this.resourceName; }
	}

	/// <summary>
	/// The font's /Subtype.
	/// </summary>
	public FontType Kind
	{
		get { return this.kind; }
	}

	/// <summary>
	/// The /BaseFont value with its slash ("/ABCDEF+Arial,Bold"); null when there is none.
	/// </summary>
	public string BaseFontName
	{
		get { return this.baseFontName; }
	}

	/// <summary>
	/// The font's name as the document gives it: the /BaseFont value, or the descriptor's
	/// /FontName when there is no /BaseFont.
	/// </summary>
	public string FontName
	{
		get
		{
			if (this.baseFontName != null)
			{
				return this.baseFontName;
			}
			PdfDictionary descriptor = this.Descriptor;
			return descriptor == null ? null : descriptor["/FontName"];
		}
	}

	/// <summary>
	/// The CIDFont of a Type 0 font (the first of its /DescendantFonts); null for other fonts.
	/// </summary>
	public PdfFont DescendantFont
	{
		get { return this.descendantFont; }
	}

	public PdfDictionary FontDescriptor
	{
		get { return this.fontDescriptor; }
	}

	/// <summary>
	/// The dictionary of the /Encoding entry: a simple font's encoding dictionary, or the
	/// dictionary of a Type 0 font's embedded CMap stream. Null for an encoding given by name.
	/// </summary>
	public PdfDictionary EncodingDictionary
	{
		get { return this.encodingDictionary; }
	}

	/// <summary>
	/// The embedded CMap stream of a Type 0 font's /Encoding; null for a predefined CMap.
	/// </summary>
	public StreamObject EncodingStream
	{
		get { return this.encodingStream; }
	}

	/// <summary>
	/// The embedded CMap of a Type 0 font, mapping its codes to CIDs; null for a predefined one.
	/// </summary>
	public CMapParser EncodingCMap
	{
		get { return this.encodingCMap; }
	}

	/// <summary>
	/// The /CIDSystemInfo of the font dictionary or of its embedded CMap; null when neither has one.
	/// </summary>
	public PdfDictionary CidSystemInfo
	{
		get { return this.cidSystemInfo; }
	}

	public bool HasCidSystemInfo
	{
		get { return this.Dictionary["/CIDSystemInfo"] != null; }
	}

	/// <summary>
	/// The font matrix: /FontMatrix for a Type 3 font, 0.001 on the diagonal for the others.
	/// </summary>
	public Matrix2 Transform
	{
		get { return this.transform; }
	}

	/// <summary>
	/// The width of a glyph the widths leave out: a CIDFont's /DW (1000 when missing), a Type 0
	/// font's descendant's, a simple font's /MissingWidth (0 when missing).
	/// </summary>
	public double DefaultWidth
	{
		get
		{
			if (this.descendantFont != null)
			{
				return this.descendantFont.DefaultWidth;
			}
			return this.IsCidFont ? this.defaultCidWidth : this.missingWidth;
		}
	}

	/// <summary>
	/// The average glyph width: the descriptor's /AvgWidth, else the mean of the widths that are
	/// not zero, else the mean width of a standard font's printable ASCII glyphs, else the default
	/// width.
	/// </summary>
	public double AverageWidth
	{
		get
		{
			if (this.averageWidth < 0.0)
			{
				this.averageWidth = this.ComputeAverageWidth();
			}
			return this.averageWidth;
		}
	}

	/// <summary>
	/// The width of the space glyph (see ComputeSpaceWidth).
	/// </summary>
	public double SpaceWidth
	{
		get
		{
			if (double.IsNaN(this.spaceWidth))
			{
				this.spaceWidth = this.ComputeSpaceWidth();
			}
			return this.spaceWidth;
		}
	}

	/// <summary>
	/// The height from descent to ascent; one em when the font gives neither.
	/// </summary>
	public double Height
	{
		get
		{
			double height = this.GetFontAscent() - this.GetFontDescent();
			if (height > 0.0)
			{
				return height;
			}
			return this.transform[1, 1] == 0.0 ? 1000.0 : Math.Abs(1.0 / this.transform[1, 1]);
		}
	}

	/// <summary>
	/// The glyph names (with their slash) of the 256 codes of a simple font, from its encoding;
	/// null where the encoding gives none.
	/// </summary>
	public string[] GlyphNames
	{
		get { return this.glyphNames; }
	}

	/// <summary>
	/// A Type 3 font's glyph procedures: the object number of each glyph's content stream, by
	/// glyph name (with its slash).
	/// </summary>
	public Dictionary<string, int> CharProcs
	{
		get { return this.charProcs; }
	}

	/// <summary>
	/// Set by the text layout when it works with the raw glyph widths.
	/// </summary>
	public bool UseRawWidths { get; set; }

	public bool IsBold
	{
		get
		{
			PdfDictionary descriptor = this.Descriptor;
			if ((this.DescriptorFlags & 0x40000) != 0)
			{
				return true;
			}
			if (descriptor != null && descriptor["/FontWeight"] != null && PdfUtil.ParseDouble(descriptor["/FontWeight"]) >= 600.0)
			{
				return true;
			}
			string name = this.FontName;
			return name != null && (name.IndexOf("Bold", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Black", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Heavy", StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}

	public bool IsItalic
	{
		get
		{
			PdfDictionary descriptor = this.Descriptor;
			if ((this.DescriptorFlags & 0x40) != 0)
			{
				return true;
			}
			if (descriptor != null && descriptor["/ItalicAngle"] != null && PdfUtil.ParseDouble(descriptor["/ItalicAngle"]) != 0.0)
			{
				return true;
			}
			string name = this.FontName;
			return name != null && (name.IndexOf("Italic", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Oblique", StringComparison.OrdinalIgnoreCase) >= 0);
		}
	}

	/// <summary>
	/// True when the descriptor flags the font symbolic, or it is the standard Symbol or
	/// ZapfDingbats font.
	/// </summary>
	public bool IsSymbolic
	{
		get
		{
			if ((this.DescriptorFlags & 4) != 0)
			{
				return true;
			}
			string name = this.StandardName;
			return name == "Symbol" || name == "ZapfDingbats";
		}
	}

	/// <summary>
	/// True for a simple font whose name is one of the standard fonts (or a name they stand for,
	/// such as Arial for Helvetica).
	/// </summary>
	public bool IsStandard
	{
		get
		{
			if (this.kind == FontType.Type0 || this.kind == FontType.Type3 || this.IsCidFont)
			{
				return false;
			}
			string name = this.PlainName;
			return name != null && StandardMetrics.IsKnownFont(name);
		}
	}

	/// <summary>
	/// True when the document holds no font program for the font (a Type 3 font's glyphs are its
	/// own procedures, so it counts as embedded).
	/// </summary>
	public bool IsUnembedded
	{
		get
		{
			if (this.kind == FontType.Type3 || this.Data != null)
			{
				return false;
			}
			return this.descendantFont == null || this.descendantFont.Data == null;
		}
	}

	public bool IsStandardUnembedded
	{
		get { return this.IsStandard && this.IsUnembedded; }
	}

	#endregion

	#region Codes and text

	/// <summary>
	/// The text of one code byte of a shown string, as bytes: one byte for an ASCII character,
	/// else UTF-16BE. With a /ToUnicode map the bytes are gathered until they make a code of the
	/// map. A CID-keyed font without one gathers the bytes of a code (two, or as many as its
	/// embedded CMap's code space gives) and returns them as they are. Null while a code is not
	/// complete.
	/// </summary>
	public ByteBuffer EncodeChar(byte code)
	{
		if (this.toUnicodeCMap != null)
		{
			return this.toUnicodeCMap.NextCode(code);
		}
		if (this.IsCidKeyed)
		{
			this.pendingCode.Add(code);
			int length = this.encodingCMap != null && this.encodingCMap.CodeSpaceWidth > 0 ? this.encodingCMap.CodeSpaceWidth : 2;
			if (this.pendingCode.Count < length)
			{
				return null;
			}
			byte[] bytes = this.pendingCode.ToArray();
			this.pendingCode.Clear();
			return new ByteBuffer(bytes, 1);
		}
		return new ByteBuffer(CharacterBytes(this.GetCharacter(code)), 1);
	}

	/// <summary>
	/// The text the /ToUnicode map gives the code bytes, as UTF-16BE; null when it has none.
	/// </summary>
	public ByteBuffer EncodeWithToUnicode(byte[] code)
	{
		if (this.toUnicodeCMap == null)
		{
			return null;
		}
		byte[] text = this.toUnicodeCMap.LookupBytes(code);
		if (text == null)
		{
			return null;
		}
		return new ByteBuffer(text, text.Length / 2);
	}

	/// <summary>
	/// The CID the embedded CMap gives the code bytes, as big-endian bytes; null when it has none.
	/// </summary>
	public ByteBuffer EncodeWithCMap(byte[] code)
	{
		if (this.encodingCMap == null)
		{
			return null;
		}
		byte[] cid = this.encodingCMap.LookupBytes(code);
		if (cid == null)
		{
			return null;
		}
		return new ByteBuffer(cid, 1);
	}

	/// <summary>
	/// The codes that show the text in this font: two bytes a character for a Type 0 font (found
	/// through the /ToUnicode map), one byte for a simple font. Position is the number of
	/// characters. Null when a character has no code.
	/// </summary>
	public ByteBuffer EncodeText(string text)
	{
		List<byte> codes = new List<byte>();
		foreach (char character in text)
		{
			byte[] code = null;
			if (this.toUnicodeCMap != null)
			{
				code = this.toUnicodeCMap.ReverseLookup(new byte[] { (byte)(character >> 8), (byte)character });
			}
			if (code == null && !this.IsCidKeyed)
			{
				for (int i = 0; i < 256; i++)
				{
					if (this.GetCharacter((byte)i) == character)
					{
						code = new byte[] { (byte)i };
						break;
					}
				}
			}
			if (code == null)
			{
				return null;
			}
			codes.AddRange(code);
		}
		return new ByteBuffer(codes.ToArray(), text.Length);
	}

	/// <summary>
	/// The character a symbolic font shows for a decoded character: codes the font put in the
	/// private area at U+F0xx are taken back to their byte, and the standard Symbol font's codes
	/// become the characters of its glyphs.
	/// </summary>
	public string MapChar(char character)
	{
		if (character >= '\uF000' && character <= '\uF0FF')
		{
			character = (char)(character - 0xF000);
		}
		if (this.StandardName == "Symbol")
		{
			return this.MapToUnicode(character).ToString();
		}
		return character.ToString();
	}

	/// <summary>
	/// The character the glyph of the code has in the built-in encoding of a standard font
	/// (StandardEncoding for the Latin fonts); the character itself when that gives none.
	/// </summary>
	public char MapToUnicode(char character)
	{
		if (character > 255)
		{
			return character;
		}
		string name = this.StandardName;
		string[] names = GlyphList.GetEncoding(name == "Symbol" ? "Symbol" : "StandardEncoding");
		char mapped = GlyphList.ToChar(names[character]);
		return mapped == '\0' ? character : mapped;
	}

	#endregion

	#region Widths and metrics

	/// <summary>
	/// The width of the glyph of the code bytes (read as one big-endian number): from /Widths (or
	/// /MissingWidth outside them) for a simple font, from the CIDFont's /W (or /DW) for a
	/// CID-keyed font, from the standard metrics for a standard font without /Widths. -1 when the
	/// font gives no width at all.
	/// </summary>
	public double GetCharWidth(byte[] code)
	{
		int value = PdfUtil.BytesToInt(code);
		if (this.descendantFont != null)
		{
			return this.descendantFont.GetCharWidth(code);
		}
		if (this.IsCidFont)
		{
			double cidWidth;
			if (this.cidWidths.TryGetValue(value, out cidWidth))
			{
				return cidWidth;
			}
			return this.defaultCidWidth;
		}
		if (this.widths != null)
		{
			int index = value - this.firstChar;
			if (index >= 0 && index < this.widths.Length)
			{
				return this.widths[index];
			}
			return this.missingWidth;
		}
		if (this.IsStandard && value < 256)
		{
			GlyphMetrics metrics = StandardMetrics.GetMetrics(this.PlainName);
			if (metrics != null)
			{
				string glyph = this.glyphNames[value];
				int width = glyph == null ? -1 : metrics.GetWidth(glyph);
				if (width < 0)
				{
					width = metrics.GetWidth((char)value);
				}
				return width;
			}
		}
		return -1.0;
	}

	/// <summary>
	/// The sum of the widths of the codes; a code without a width counts 0.
	/// </summary>
	public double MeasureString(char[] codes)
	{
		double total = 0.0;
		foreach (char code in codes)
		{
			double width = this.GetCharWidth(code > 255 ? new byte[] { (byte)(code >> 8), (byte)code } : new byte[] { (byte)code });
			if (width > 0.0)
			{
				total += width;
			}
		}
		return total;
	}

	/// <summary>
	/// The width of the space: the width of the code that shows a space (by the /ToUnicode map or
	/// the encoding); half the average width when the font has no space or gives it no width.
	/// </summary>
	public double ComputeSpaceWidth()
	{
		byte[] code = null;
		if (this.toUnicodeCMap != null)
		{
			code = this.toUnicodeCMap.ReverseLookup(new byte[] { 0, 32 });
			if (code == null)
			{
				code = this.toUnicodeCMap.ReverseLookup(new byte[] { 32 });
			}
		}
		if (code == null && !this.IsCidKeyed)
		{
			for (int i = 0; i < 256; i++)
			{
				if (this.GetCharacter((byte)i) == ' ')
				{
					code = new byte[] { (byte)i };
					break;
				}
			}
		}
		double width = code == null ? 0.0 : this.GetCharWidth(code);
		if (width > 0.0)
		{
			return width;
		}
		return this.AverageWidth / 2.0;
	}

	/// <summary>
	/// How far the glyphs reach above the baseline: the descriptor's /Ascent, else the top of the
	/// font's bounding box, else a standard font's; 0 when none is known.
	/// </summary>
	public double GetFontAscent()
	{
		PdfDictionary descriptor = this.Descriptor;
		if (descriptor != null && descriptor["/Ascent"] != null)
		{
			return PdfUtil.ParseDouble(this.Resolve(descriptor["/Ascent"]));
		}
		double[] box = this.BoundingBox;
		if (box != null && box.Length == 4)
		{
			return box[3];
		}
		string name = this.PlainName;
		if (name != null && StandardMetrics.IsKnownFont(name))
		{
			return StandardMetrics.GetFontBBoxTop(name);
		}
		return 0.0;
	}

	/// <summary>
	/// How far the glyphs reach below the baseline, as a negative number: the descriptor's
	/// /Descent, else the bottom of the font's bounding box, else a standard font's; 0 when none
	/// is known.
	/// </summary>
	public double GetFontDescent()
	{
		PdfDictionary descriptor = this.Descriptor;
		if (descriptor != null && descriptor["/Descent"] != null)
		{
			return PdfUtil.ParseDouble(this.Resolve(descriptor["/Descent"]));
		}
		double[] box = this.BoundingBox;
		if (box != null && box.Length == 4)
		{
			return box[1];
		}
		string name = this.PlainName;
		if (name != null && StandardMetrics.IsKnownFont(name))
		{
			return -StandardMetrics.GetFontBBoxBottom(name);
		}
		return 0.0;
	}

	/// <summary>
	/// The family the font belongs to: the descriptor's /FontFamily, else the name without its
	/// subset prefix and its style ("ABCDEF+Arial,Bold" and "Arial-BoldMT" give "Arial").
	/// </summary>
	public string GetFontFamilyName()
	{
		PdfDictionary descriptor = this.Descriptor;
		if (descriptor != null && descriptor["/FontFamily"] != null)
		{
			string family = this.Resolve(descriptor["/FontFamily"]).Trim();
			if (family.StartsWith("(", StringComparison.Ordinal) && family.EndsWith(")", StringComparison.Ordinal))
			{
				family = family.Substring(1, family.Length - 2);
			}
			if (family.Length > 0)
			{
				return family;
			}
		}
		string name = this.PlainName;
		if (name == null)
		{
			return null;
		}
		name = name.Replace("#20", " ");
		int styleStart = name.IndexOfAny(new char[] { ',', '-' });
		if (styleStart > 0)
		{
			name = name.Substring(0, styleStart);
		}
		return name;
	}

	/// <summary>
	/// "font-style:italic;" for an italic font, else "".
	/// </summary>
	public string GetCssFontStyle()
	{
		return this.IsItalic ? "font-style:italic;" : "";
	}

	/// <summary>
	/// "font-weight:bold;" for a bold font, else "".
	/// </summary>
	public string GetCssFontWeight()
	{
		return this.IsBold ? "font-weight:bold;" : "";
	}

	#endregion

	#region Loading

	private bool IsCidFont
	{
		get { return this.kind == FontType.CIDFontType0 || this.kind == FontType.CIDFontType2; }
	}

	private bool IsCidKeyed
	{
		get { return this.kind == FontType.Type0 || this.IsCidFont; }
	}

	/// <summary>
	/// The font's descriptor, or its descendant's for a Type 0 font.
	/// </summary>
	private PdfDictionary Descriptor
	{
		get
		{
			if (this.fontDescriptor == null && this.descendantFont != null)
			{
				return this.descendantFont.fontDescriptor;
			}
			return this.fontDescriptor;
		}
	}

	private int DescriptorFlags
	{
		get
		{
			if (this.fontDescriptor == null && this.descendantFont != null)
			{
				return this.descendantFont.flags;
			}
			return this.flags;
		}
	}

	/// <summary>
	/// The /FontBBox of the font dictionary (Type 3) or of its descriptor.
	/// </summary>
	private double[] BoundingBox
	{
		get
		{
			if (this.fontBBox == null && this.descendantFont != null)
			{
				return this.descendantFont.fontBBox;
			}
			return this.fontBBox;
		}
	}

	/// <summary>
	/// The base font name without its slash and subset prefix.
	/// </summary>
	private string PlainName
	{
		get
		{
			string name = this.FontName;
			if (name == null)
			{
				return null;
			}
			name = name.Trim().TrimStart('/');
			int plus = name.IndexOf('+');
			if (plus == 6)
			{
				name = name.Substring(plus + 1);
			}
			return name;
		}
	}

	/// <summary>
	/// The standard font the name stands for ("Helvetica-Bold", "Symbol"...); null for another
	/// font.
	/// </summary>
	private string StandardName
	{
		get
		{
			string name = this.PlainName;
			if (name == null || !StandardMetrics.IsKnownFont(name))
			{
				return null;
			}
			return StandardMetrics.GetStandardFontName(name);
		}
	}

	private void Load()
	{
		PdfDictionary dictionary = this.Dictionary;
		this.kind = KindOf(dictionary["/Subtype"]);
		this.baseFontName = dictionary["/BaseFont"] == null ? null : this.Resolve(dictionary["/BaseFont"]).Trim();
		if (this.kind == FontType.Type0)
		{
			this.LoadDescendant(dictionary["/DescendantFonts"]);
		}
		this.fontDescriptor = this.ResolveDictionary(dictionary["/FontDescriptor"]);
		if (this.fontDescriptor != null)
		{
			if (this.fontDescriptor["/Flags"] != null)
			{
				PdfUtil.TryParseInt(this.Resolve(this.fontDescriptor["/Flags"]), ref this.flags);
			}
			if (this.fontDescriptor["/MissingWidth"] != null)
			{
				this.missingWidth = PdfUtil.ParseDouble(this.Resolve(this.fontDescriptor["/MissingWidth"]));
			}
			if (this.fontDescriptor["/FontBBox"] != null)
			{
				this.fontBBox = PdfUtil.ParseDoubleArray(this.Resolve(this.fontDescriptor["/FontBBox"]));
			}
			this.Data = this.ReadFontProgram();
		}
		if (dictionary["/FontMatrix"] != null)
		{
			double[] matrix = PdfUtil.ParseDoubleArray(this.Resolve(dictionary["/FontMatrix"]));
			if (matrix != null && matrix.Length == 6)
			{
				this.transform = new Matrix2(matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]);
			}
		}
		if (this.kind == FontType.Type3 && dictionary["/FontBBox"] != null)
		{
			this.fontBBox = PdfUtil.ParseDoubleArray(this.Resolve(dictionary["/FontBBox"]));
		}
		this.LoadEncoding(dictionary["/Encoding"]);
		this.toUnicodeCMap = this.ReadCMap(dictionary["/ToUnicode"]);
		PdfDictionary systemInfo = this.ResolveDictionary(dictionary["/CIDSystemInfo"]);
		if (systemInfo == null && this.encodingDictionary != null && this.IsCidKeyed)
		{
			systemInfo = this.ResolveDictionary(this.encodingDictionary["/CIDSystemInfo"]);
		}
		this.cidSystemInfo = systemInfo;
		if (this.IsCidFont)
		{
			this.LoadCidWidths(dictionary["/DW"], dictionary["/W"]);
		}
		else if (dictionary["/Widths"] != null)
		{
			if (dictionary["/FirstChar"] != null)
			{
				PdfUtil.TryParseInt(this.Resolve(dictionary["/FirstChar"]), ref this.firstChar);
			}
			this.widths = PdfUtil.ParseDoubleArray(this.Resolve(dictionary["/Widths"]));
		}
		if (this.kind == FontType.Type3)
		{
			this.LoadCharProcs(dictionary["/CharProcs"]);
		}
	}

	private static FontType KindOf(string subtype)
	{
		switch (subtype == null ? "" : subtype.Trim())
		{
			case "/Type0":
				return FontType.Type0;
			case "/Type1":
			case "/MMType1":
				return FontType.Type1;
			case "/Type3":
				return FontType.Type3;
			case "/TrueType":
				return FontType.TrueType;
			case "/CIDFontType0":
				return FontType.CIDFontType0;
			case "/CIDFontType2":
				return FontType.CIDFontType2;
		}
		return FontType.Unknown;
	}

	/// <summary>
	/// Reads the first font of /DescendantFonts, an inline dictionary or a reference.
	/// </summary>
	private void LoadDescendant(string value)
	{
		if (value == null)
		{
			return;
		}
		string text = PdfUtil.StripArrayBrackets(this.Resolve(value)).Trim();
		if (text.StartsWith("<<", StringComparison.Ordinal))
		{
			this.descendantFont = new PdfFont(new StreamObject(0L, 0, new PdfDictionary(text), null), this.document, this.resourceName);
			return;
		}
		int objectNumber;
		if (PdfUtil.TryParseReference(text, out objectNumber))
		{
			StreamObject descendant = this.document.GetStreamByNumber(objectNumber);
			if (descendant != null && descendant.Dictionary != null)
			{
				this.descendantFont = new PdfFont(descendant, this.document, this.resourceName);
			}
		}
	}

	/// <summary>
	/// The raw bytes of the font program that the descriptor's /FontFile, /FontFile2 or /FontFile3
	/// refers to; null when there is none.
	/// </summary>
	private byte[] ReadFontProgram()
	{
		foreach (string key in new string[] { "/FontFile", "/FontFile2", "/FontFile3" })
		{
			int objectNumber;
			if (PdfUtil.TryParseReference(this.fontDescriptor[key], out objectNumber))
			{
				StreamObject program = this.document.GetStreamByNumber(objectNumber);
				if (program != null && program.Data != null)
				{
					return program.Data;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Reads /Encoding: for a Type 0 font, a predefined CMap by name or an embedded CMap stream;
	/// for a simple font, a base encoding by name or an encoding dictionary with /BaseEncoding and
	/// /Differences. Without one, a simple font uses a standard font's built-in encoding, or
	/// StandardEncoding.
	/// </summary>
	private void LoadEncoding(string value)
	{
		if (this.IsCidKeyed)
		{
			int objectNumber;
			if (value != null && PdfUtil.TryParseReference(value, out objectNumber))
			{
				this.encodingStream = this.document.GetStreamByNumber(objectNumber);
				if (this.encodingStream != null)
				{
					this.encodingDictionary = this.encodingStream.Dictionary;
					this.encodingCMap = this.ReadCMap(this.encodingStream);
				}
			}
			return;
		}
		string baseEncoding = null;
		string differences = null;
		if (value != null)
		{
			string resolved = this.Resolve(value).Trim();
			if (resolved.StartsWith("/", StringComparison.Ordinal))
			{
				baseEncoding = resolved;
			}
			else
			{
				this.encodingDictionary = this.ResolveDictionary(value);
				if (this.encodingDictionary != null)
				{
					baseEncoding = this.encodingDictionary["/BaseEncoding"];
					differences = this.encodingDictionary["/Differences"];
				}
			}
		}
		if (baseEncoding == null)
		{
			// A symbolic font keeps the encoding of its own program, which is not read here:
			// its codes stand for themselves, as do ZapfDingbats'.
			string standard = this.StandardName;
			if (standard == "Symbol")
			{
				baseEncoding = "Symbol";
			}
			else if (standard != "ZapfDingbats" && (standard != null || (this.flags & 4) == 0))
			{
				baseEncoding = "StandardEncoding";
			}
		}
		string[] names = new string[256];
		if (baseEncoding != null)
		{
			string[] baseNames = GlyphList.GetEncoding(baseEncoding.Trim());
			for (int i = 0; i < 256; i++)
			{
				names[i] = baseNames[i] == null ? null : "/" + baseNames[i];
			}
		}
		if (differences != null)
		{
			// A number gives the code of the first name after it; each further name takes the
			// next code.
			int code = 0;
			foreach (string token in PdfUtil.SplitArrayTokens(this.Resolve(differences)))
			{
				if (token == "[" || token == "]")
				{
					continue;
				}
				if (token.StartsWith("/", StringComparison.Ordinal))
				{
					if (code >= 0 && code < 256)
					{
						names[code] = token;
					}
					code++;
				}
				else if (PdfUtil.IsInteger(token))
				{
					code = PdfUtil.ParseInt(token);
				}
			}
		}
		this.glyphNames = names;
		for (int i = 0; i < 256; i++)
		{
			this.characters[i] = GlyphList.ToChar(names[i]);
		}
	}

	/// <summary>
	/// Reads a CIDFont's default width /DW and its widths /W: "c [w1 w2 ...]" gives the widths of
	/// the CIDs from c on, "cfirst clast w" one width for the range.
	/// </summary>
	private void LoadCidWidths(string defaultWidth, string widthArray)
	{
		if (defaultWidth != null)
		{
			this.defaultCidWidth = PdfUtil.ParseDouble(this.Resolve(defaultWidth));
		}
		if (widthArray == null)
		{
			return;
		}
		string[] tokens = PdfUtil.SplitArrayTokens(this.Resolve(widthArray));
		int index = tokens.Length > 0 && tokens[0] == "[" ? 1 : 0;
		List<double> numbers = new List<double>();
		while (index < tokens.Length)
		{
			if (tokens[index] == "]")
			{
				break;
			}
			if (index + 1 < tokens.Length && tokens[index + 1] == "[")
			{
				int cid = (int)PdfUtil.ParseDouble(tokens[index]);
				index += 2;
				while (index < tokens.Length && tokens[index] != "]")
				{
					this.cidWidths[cid++] = PdfUtil.ParseDouble(tokens[index]);
					index++;
				}
				index++;
				continue;
			}
			if (index + 2 < tokens.Length)
			{
				int first = (int)PdfUtil.ParseDouble(tokens[index]);
				int last = (int)PdfUtil.ParseDouble(tokens[index + 1]);
				double width = PdfUtil.ParseDouble(tokens[index + 2]);
				for (int cid = first; cid <= last; cid++)
				{
					this.cidWidths[cid] = width;
				}
			}
			index += 3;
		}
	}

	private void LoadCharProcs(string value)
	{
		PdfDictionary procs = this.ResolveDictionary(value);
		if (procs == null)
		{
			return;
		}
		foreach (DictionaryEntry entry in procs)
		{
			int objectNumber;
			if (PdfUtil.TryParseReference((string)entry.Value, out objectNumber))
			{
				this.charProcs[(string)entry.Key] = objectNumber;
			}
		}
	}

	private CMapParser ReadCMap(string value)
	{
		int objectNumber;
		if (value == null || !PdfUtil.TryParseReference(value, out objectNumber))
		{
			return null;
		}
		return this.ReadCMap(this.document.GetStreamByNumber(objectNumber));
	}

	/// <summary>
	/// The CMap of a stream; null when the stream has no data or does not read as a CMap.
	/// </summary>
	private CMapParser ReadCMap(StreamObject stream)
	{
		if (stream == null || stream.Data == null)
		{
			return null;
		}
		try
		{
			byte[] data = PdfFilterDecoder.DecodeStreamData(stream, this.document);
			if (data == null)
			{
				return null;
			}
			return new CMapParser(Encoding.GetEncoding(28591).GetString(data));
		}
		catch (Exception)
		{
			return null;
		}
	}

	private double ComputeAverageWidth()
	{
		PdfDictionary descriptor = this.Descriptor;
		if (descriptor != null && descriptor["/AvgWidth"] != null)
		{
			double average = PdfUtil.ParseDouble(this.Resolve(descriptor["/AvgWidth"]));
			if (average > 0.0)
			{
				return average;
			}
		}
		if (this.descendantFont != null)
		{
			return this.descendantFont.AverageWidth;
		}
		IEnumerable<double> values = this.IsCidFont ? cidWidths.Values : this.widths;
		double sum = 0.0;
		int count = 0;
		if (values != null)
		{
			foreach (double width in values)
			{
				if (width != 0.0)
				{
					sum += Math.Abs(width);
					count++;
				}
			}
		}
		if (count == 0 && this.IsStandard)
		{
			GlyphMetrics metrics = StandardMetrics.GetMetrics(this.PlainName);
			for (int code = 32; metrics != null && code < 127; code++)
			{
				int width = metrics.GetWidth((char)code);
				if (width > 0)
				{
					sum += width;
					count++;
				}
			}
		}
		if (count > 0)
		{
			return sum / count;
		}
		return this.DefaultWidth;
	}

	/// <summary>
	/// The character the code shows in a simple font: the character of its glyph name, or the
	/// code itself when the encoding gives no known glyph.
	/// </summary>
	private char GetCharacter(byte code)
	{
		char character = this.characters[code];
		return character == '\0' ? (char)code : character;
	}

	private static byte[] CharacterBytes(char character)
	{
		if (character < 128)
		{
			return new byte[] { (byte)character };
		}
		return new byte[] { (byte)(character >> 8), (byte)character };
	}

	/// <summary>
	/// The value, or the text of the object it refers to.
	/// </summary>
	private string Resolve(string value)
	{
		if (this.document == null || value == null)
		{
			return value;
		}
		return this.document.ResolveIndirect(value);
	}

	private PdfDictionary ResolveDictionary(string value)
	{
		if (this.document == null || value == null)
		{
			return null;
		}
		PdfDictionary dictionary = this.document.ResolveDictionary(value);
		if (dictionary == null || dictionary.Count == 0)
		{
			return null;
		}
		return dictionary;
	}

	#endregion
}
