using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// A cell font as a workbook stores it: face, size, style, colour, underline kind, super- or
/// subscript, character set and family. Instances are not changed after they are made: a change
/// of one attribute makes a new Font2 from the old one, and the workbook's FontCollection keeps
/// one shared instance per distinct font (hence Equals and GetHashCode over every attribute).
/// </summary>
internal class Font2
{
	private const ushort AutomaticColorIndex = 0x7FFF;

	private string name;
	private float size;
	private FontStyle style;
	private Color color;
	private ushort colorIndex = AutomaticColorIndex;
	private FontUnderlineStyle underlineStyle;
	private FontCharSet superSubScript;
	private byte charSet;
	private byte family;
	private bool shadow;
	private Font font;

	/// <summary>
	/// How many cells, rows and columns use this font; FontCollection counts it when it drops
	/// unused fonts.
	/// </summary>
	internal int UsageCount;

	/// <summary>
	/// The workbook's default font: the face CellFormat2 resets to, 10 points.
	/// </summary>
	public Font2() : this(ResourceStrings.DecodeString("", 57946), 10f)
	{
	}

	public Font2(string name, float size)
		: this(name, size, FontStyle.Regular, SystemColors.WindowText, FontCharSet.Normal, FontUnderlineStyle.None, 0)
	{
	}

	public Font2(string name, float size, FontStyle style, Color color, FontCharSet superSubScript, FontUnderlineStyle underlineStyle, byte charSet)
	{
		this.name = name;
		this.size = size;
		this.style = style;
		this.color = color;
		this.superSubScript = superSubScript;
		this.underlineStyle = underlineStyle;
		this.charSet = charSet;
		if (underlineStyle != FontUnderlineStyle.None)
			this.style |= FontStyle.Underline;
	}

	public Font2(string name, float size, Color color, bool bold, bool italic, FontUnderlineStyle underlineStyle, bool strikeout)
		: this(name, size, ToStyle(bold, italic, strikeout), color, FontCharSet.Normal, underlineStyle, 0)
	{
	}

	public Font2(Font2 source)
	{
		CopyFrom(source);
	}

	/// <summary>
	/// Takes face, size and style from a system font and the other attributes from <paramref name="source"/>.
	/// </summary>
	public Font2(Font value, Font2 source)
	{
		CopyFrom(source);
		this.name = value.Name;
		this.size = value.SizeInPoints;
		this.style = value.Style;
		if (!value.Underline)
			this.underlineStyle = FontUnderlineStyle.None;
		else if (this.underlineStyle == FontUnderlineStyle.None)
			this.underlineStyle = FontUnderlineStyle.Single;
	}

	public Font2(Font2 source, FontStyle style)
	{
		CopyFrom(source);
		this.style = style;
		if ((style & FontStyle.Underline) == 0)
			this.underlineStyle = FontUnderlineStyle.None;
		else if (this.underlineStyle == FontUnderlineStyle.None)
			this.underlineStyle = FontUnderlineStyle.Single;
	}

	public Font2(Font2 source, FontStyle style, FontCharSet superSubScript, FontUnderlineStyle underlineStyle)
	{
		CopyFrom(source);
		this.style = style;
		this.superSubScript = superSubScript;
		this.underlineStyle = underlineStyle;
	}

	public Font2(Font2 source, FontUnderlineStyle underlineStyle)
	{
		CopyFrom(source);
		this.underlineStyle = underlineStyle;
		if (underlineStyle == FontUnderlineStyle.None)
			this.style &= ~FontStyle.Underline;
		else
			this.style |= FontStyle.Underline;
	}

	public Font2(Font2 source, FontCharSet superSubScript)
	{
		CopyFrom(source);
		this.superSubScript = superSubScript;
	}

	public Font2(Font2 source, string name)
	{
		CopyFrom(source);
		this.name = name;
	}

	public Font2(Font2 source, Color color)
	{
		CopyFrom(source);
		this.color = color;
		this.colorIndex = AutomaticColorIndex;
	}

	public Font2(Font2 source, float size)
	{
		CopyFrom(source);
		this.size = size;
	}

	public Font2(Font2 source, byte charSet)
	{
		CopyFrom(source);
		this.charSet = charSet;
	}

	public Font2(Font2 source, bool shadow)
	{
		CopyFrom(source);
		this.shadow = shadow;
	}

	/// <summary>
	/// Reads a BIFF FONT record (with its 4-byte header). <paramref name="unicode"/> tells a BIFF8
	/// name (flagged string) from a BIFF5 one (ANSI). The colour is resolved against the default
	/// palette until SetColor gives the workbook's own.
	/// </summary>
	public Font2(byte[] record, bool unicode)
	{
		const int start = 4;
		this.size = BitConverter.ToUInt16(record, start) / 20f;
		ushort flags = BitConverter.ToUInt16(record, start + 2);
		this.colorIndex = BitConverter.ToUInt16(record, start + 4);
		ushort weight = BitConverter.ToUInt16(record, start + 6);
		this.superSubScript = (FontCharSet)BitConverter.ToUInt16(record, start + 8);
		this.underlineStyle = (FontUnderlineStyle)record[start + 10];
		this.family = record[start + 11];
		this.charSet = record[start + 12];
		ushort count = record[start + 14];
		this.name = unicode ? StringCodec.ReadFlaggedString(record, start + 15, count) : StringCodec.ReadAnsiString(record, start + 15, count);
		this.style = ToStyle(weight >= 700, (flags & 0x02) != 0, (flags & 0x08) != 0);
		this.shadow = (flags & 0x20) != 0;
		if (this.underlineStyle != FontUnderlineStyle.None)
			this.style |= FontStyle.Underline;
		this.color = PaletteColors.LookupColor(this.colorIndex, true);
	}

	private void CopyFrom(Font2 source)
	{
		this.name = source.name;
		this.size = source.size;
		this.style = source.style;
		this.color = source.color;
		this.colorIndex = source.colorIndex;
		this.underlineStyle = source.underlineStyle;
		this.superSubScript = source.superSubScript;
		this.charSet = source.charSet;
		this.family = source.family;
		this.shadow = source.shadow;
	}

	private static FontStyle ToStyle(bool bold, bool italic, bool strikeout)
	{
		FontStyle result = FontStyle.Regular;
		if (bold)
			result |= FontStyle.Bold;
		if (italic)
			result |= FontStyle.Italic;
		if (strikeout)
			result |= FontStyle.Strikeout;
		return result;
	}

	/// <summary>
	/// The font as a system font, for measuring and drawing text.
	/// </summary>
	public Font Font
	{
		get
		{
			if (font == null)
				font = new Font(name, size > 0f ? size : 10f, style);
			return font;
		}
	}

	public string Name
	{
		get { return name; }
	}

	/// <summary>
	/// Size in points.
	/// </summary>
	public float Size
	{
		get { return size; }
	}

	public FontStyle Style
	{
		get { return style; }
	}

	public bool Bold
	{
		get { return (style & FontStyle.Bold) != 0; }
	}

	public bool Italic
	{
		get { return (style & FontStyle.Italic) != 0; }
	}

	public bool Strikeout
	{
		get { return (style & FontStyle.Strikeout) != 0; }
	}

	public Color Color
	{
		get { return color; }
	}

	/// <summary>
	/// The palette index the FONT record gave (0x7FFF: automatic).
	/// </summary>
	public ushort ColorIndex
	{
		get { return colorIndex; }
	}

	public FontUnderlineStyle UnderlineStyle
	{
		get { return underlineStyle; }
	}

	public FontCharSet SuperSubScript
	{
		get { return superSubScript; }
	}

	/// <summary>
	/// The GDI character set of the face.
	/// </summary>
	public byte CharSet
	{
		get { return charSet; }
	}

	/// <summary>
	/// The font family kind (0: not given, 1: roman, 2: swiss, 3: modern, 4: script, 5: decorative).
	/// </summary>
	/// <summary>
	/// The text is drawn with a shadow (bit 0x20 of the FONT record).
	/// </summary>
	public bool Shadow
	{
		get { return shadow; }
	}

	public byte Family
	{
		get { return family; }
	}

	/// <summary>
	/// Sets the colour once the workbook's palette is known (the FONT records come before the
	/// PALETTE record). Only the reader calls it, before the font is shared.
	/// </summary>
	internal void SetColor(Color value)
	{
		color = value;
	}

	/// <summary>
	/// The BIFF8 FONT record of this font, colour matched against the workbook's palette.
	/// </summary>
	public byte[] ToBytes(ColorPalette2 palette)
	{
		byte[] nameBytes = StringCodec.EncodeFlaggedString(name);
		int length = 15 + nameBytes.Length;
		byte[] record = new byte[4 + length];
		BitConverter.GetBytes((ushort)0x31).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)length).CopyTo(record, 2);
		BitConverter.GetBytes((ushort)Math.Round(size * 20f)).CopyTo(record, 4);
		ushort flags = 0;
		if (Italic)
			flags |= 0x02;
		if (Strikeout)
			flags |= 0x08;
		if (shadow)
			flags |= 0x20;
		BitConverter.GetBytes(flags).CopyTo(record, 6);
		ushort index = color == SystemColors.WindowText ? AutomaticColorIndex : PaletteColors.NearestIndexInMatcher(color, palette);
		BitConverter.GetBytes(index).CopyTo(record, 8);
		BitConverter.GetBytes((ushort)(Bold ? 700 : 400)).CopyTo(record, 10);
		BitConverter.GetBytes((ushort)superSubScript).CopyTo(record, 12);
		record[14] = (byte)underlineStyle;
		record[15] = family;
		record[16] = charSet;
		record[17] = 0;
		record[18] = (byte)name.Length;
		nameBytes.CopyTo(record, 19);
		return record;
	}

	public override bool Equals(object obj)
	{
		Font2 other = obj as Font2;
		if (other == null)
			return false;
		return name == other.name && size == other.size && style == other.style && color == other.color
			&& underlineStyle == other.underlineStyle && superSubScript == other.superSubScript
			&& charSet == other.charSet && family == other.family && shadow == other.shadow;
	}

	public override int GetHashCode()
	{
		int hash = name == null ? 0 : name.GetHashCode();
		hash = hash * 31 + size.GetHashCode();
		hash = hash * 31 + (int)style;
		hash = hash * 31 + color.GetHashCode();
		hash = hash * 31 + (int)underlineStyle;
		hash = hash * 31 + (int)superSubScript;
		hash = hash * 31 + charSet;
		return hash * 31 + family;
	}
}
