/*
 * Stores one positioned, styled piece of text: its box, font, style flags, colour, glyph
 * placements and two ordering numbers. Every field is fixed at construction except the tag. The
 * Element3 members re-expose these values under other names, and the colour is also offered as OLE
 * and HTML values through ColorTranslator. Element3.Order is implemented explicitly, so Order
 * gives a different value through an Element3 reference than through a TextRun2 reference.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class TextRun2 : Element3
{
	private readonly int index;
	private readonly double x, y, width, height, fontSize;
	private readonly string fontName;
	private readonly bool bold, italic, underline;
	private readonly string text;
	private readonly int angle;
	private readonly Color textColor;
	/// <summary>
	/// The list reference is stored as passed, not copied, so later changes to the caller's list
	/// show through Glyphs.
	/// </summary>
	private readonly List<CellPlacement> glyphs;
	/// <summary>
	/// This is the only mutable field: the internal Tag setter changes it, and Label reads it back.
	/// </summary>
	private string tag;
	private readonly double offset;
	private readonly int order;
	public int Index
	{
		get
		{
			return index;
		}
	}
	
	public double X
	{
		get
		{
			return x;
		}
	}
	
	public double Y
	{
		get
		{
			return y;
		}
	}
	
	public double Width
	{
		get
		{
			return width;
		}
	}
	
	public double Height
	{
		get
		{
			return height;
		}
	}
	
	public double FontSize
	{
		get
		{
			return fontSize;
		}
	}
	
	public string FontName
	{
		get
		{
			return fontName;
		}
	}
	
	public bool Bold
	{
		get
		{
			return bold;
		}
	}
	
	public bool Italic
	{
		get
		{
			return italic;
		}
	}
	
	public bool Underline
	{
		get
		{
			return underline;
		}
	}
	
	public string Text
	{
		get
		{
			return text;
		}
	}
	
	public int Angle
	{
		get
		{
			return angle;
		}
	}
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public Color TextColor
	{
		get
		{
			return textColor;
		}
	}
	
	public int OleColor
	{
		get
		{
			// ToOle packs the colour as blue-green-red and drops alpha, so pure red (255, 0, 0)
			// becomes 255.
			return System.Drawing.ColorTranslator.ToOle(TextColor);
		}
	}
	
	public string HtmlColor
	{
		get
		{
			// ToHtml gives a name for known colours (Color.Red gives "Red") and "#RRGGBB"
			// otherwise, with alpha dropped.
			return System.Drawing.ColorTranslator.ToHtml(TextColor);
		}
	}
	
	[System.Runtime.InteropServices.ComVisible(false)]
	[MarkerAttribute]
	public RectangleF Bounds
	{
		get
		{
			// Same float narrowing as the other Bounds; the doubles stay exact in X, Y, Width and
			// Height.
			return new RectangleF((float)X, (float)Y, (float)Width, (float) Height);
		}
	}
	
	internal List<CellPlacement> Glyphs
	{
		get
		{
			return glyphs;
		}
	}
	
	internal string Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}
	
	internal double Offset
	{
		get
		{
			return offset;
		}
	}
	
	internal int Order
	{
		get
		{
			return order;
		}
	}
	
	/// <summary>
	/// The parameter order differs from the field order: text follows fontSize, underline comes
	/// before bold, and colour comes before glyphs. Positional callers must follow this signature,
	/// not the field list.
	/// </summary>
	internal TextRun2(int index, double x, double y, double width, double height, double fontSize, string text, bool underline, bool bold,
	          bool italic, string fontName, int angle, Color color, List<CellPlacement> glyphs, string tag, double offset, int order)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
		this.fontSize = fontSize;
		this.fontName = fontName;
		this.bold = bold;
		this.italic = italic;
		this.underline = underline;
		this.text = text;
		this.angle = angle;
		this.textColor = color;
		this.index = index;
		this.glyphs = glyphs;
		this.tag = tag;
		this.offset = offset;
		this.order = order;
	}

	// Element3: the one caller (PdfTextExtractor.CreateGridSearch) passes a text span's content,
	// word-start flag, bold, italic, font name, span order, colour, marks, language, spacing and
	// group id, in that order; so Angle holds the span order and Order the group id.
	public int Code
	{
		get
		{
			return Index;
		}
	}

	public double Left
	{
		get
		{
			return X;
		}
	}

	public double Top
	{
		get
		{
			return Y;
		}
	}

	public double Advance
	{
		get
		{
			return Width;
		}
	}

	public bool IsBold
	{
		get
		{
			return Bold;
		}
	}

	public bool IsItalic
	{
		get
		{
			return Italic;
		}
	}

	public bool IsVisible
	{
		get
		{
			// Only alpha is checked: an alpha of 0 means hidden, and any other alpha, even 1,
			// counts as visible. White text on a white page also counts as visible.
			return TextColor.A != 0;
		}
	}

	public string Value
	{
		get
		{
			return Text;
		}
	}

	public int Level
	{
		get
		{
			// Level exposes the last constructor argument, the same value as TextRun2.Order.
			return Order;
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public Color Color
	{
		get
		{
			return TextColor;
		}
	}

	/// <summary>
	/// With angle 3 and order 7, ((Element3)run).Order returns 3 but run.Order returns 7.
	/// </summary>
	int Element3.Order
	{
		get
		{
			return Angle;
		}
	}

	public string Label
	{
		get
		{
			// Label reads Tag each time it is called, so it reflects the latest value set.
			return Tag;
		}
	}
}
