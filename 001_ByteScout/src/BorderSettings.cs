using System;
using System.Drawing;
using System.Xml;

/// <summary>
/// The fill of an OpenXML cell style (a fill element with its patternFill): the pattern and its
/// background and foreground colours. Two fills are equal when all three match, so the styles
/// part keeps each distinct fill once.
/// </summary>
internal class BorderSettings : ICloneable
{
	private FillPattern pattern;
	private Color backColor;
	private Color foreColor;

	/// <summary>
	/// With no pattern, these system colours are never written out, but they still take part in
	/// equality.
	/// </summary>
	public BorderSettings() : this(FillPattern.None, SystemColors.Window, SystemColors.WindowText)
	{
	}

	public BorderSettings(FillPattern pattern, Color backColor, Color foreColor)
	{
		this.pattern = pattern;
		this.backColor = backColor;
		this.foreColor = foreColor;
	}

	public BorderSettings(Cell cell) : this(cell.Borders)
	{
	}

	public BorderSettings(SheetColumn column) : this(column.borderFormat)
	{
	}

	public BorderSettings(StyledRange range) : this(range.borderFormat)
	{
	}

	public BorderSettings(BorderFormat2 format) : this(format.FillPattern, format.BackgroundColor, format.ForegroundColor)
	{
	}

	/// <summary>
	/// Reads a fill element of the styles part.
	/// </summary>
	public BorderSettings(OrderedNamedColorList themeColors, XmlReader reader, Color[] indexedColors) : this()
	{
		// An empty fill element has no children and no end tag, so returning keeps the reader on
		// it and leaves the defaults.
		if (reader.IsEmptyElement)
			return;
		int depth = reader.Depth;
		// The loop ends on the first node back at the fill's depth, its end tag, so the caller
		// continues after this fill.
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
				continue;
			switch (reader.LocalName)
			{
				case "patternFill":
					string type = reader.GetAttribute("patternType");
					// A patternFill without patternType means no pattern. An unknown name also
					// gives None through ParsePattern.
					pattern = type == null ? FillPattern.None : ParsePattern(type);
					break;
				case "fgColor":
					foreColor = ColorUtility.ReadColorElement(reader, themeColors, indexedColors);
					break;
				case "bgColor":
					backColor = ColorUtility.ReadColorElement(reader, themeColors, indexedColors);
					break;
			}
		}
	}

	public FillPattern Pattern
	{
		get { return pattern; }
		set { pattern = value; }
	}

	public Color BackColor
	{
		get { return backColor; }
		set { backColor = value; }
	}

	public Color ForeColor
	{
		get { return foreColor; }
		set { foreColor = value; }
	}

	public object Clone()
	{
		// Color is a struct, so the clone shares nothing with this instance.
		return new BorderSettings(pattern, backColor, foreColor);
	}

	public override int GetHashCode()
	{
		// Hashes the same three fields that == compares, so equal fills hash alike in hashed
		// collections.
		return pattern.GetHashCode() ^ backColor.GetHashCode() ^ foreColor.GetHashCode();
	}

	public static bool operator ==(BorderSettings left, BorderSettings right)
	{
		// The cast to object makes this a reference comparison, which also covers both sides being
		// null; without it the operator would call itself.
		if (left == (object)right)
			return true;
		// Casting to object keeps these null checks off this operator.
		if ((object)left == null || (object)right == null)
			return false;
		return left.pattern == right.pattern && left.backColor == right.backColor && left.foreColor == right.foreColor;
	}

	public static bool operator !=(BorderSettings left, BorderSettings right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		BorderSettings other = obj as BorderSettings;
		if ((object)other == null)
			return false;
		return this == other;
	}

	/// <summary>
	/// Writes the fill element.
	/// </summary>
	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("fill");
		writer.WriteStartElement("patternFill");
		writer.WriteAttributeString("patternType", FormatPattern(pattern));
		// A fill with no pattern is written without fgColor and bgColor children.
		if (pattern != FillPattern.None)
		{
			writer.WriteStartElement("fgColor");
			ColorUtility.WriteColorAttribute(foreColor, writer);
			writer.WriteEndElement();
			writer.WriteStartElement("bgColor");
			ColorUtility.WriteColorAttribute(backColor, writer);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	// The OpenXML pattern types in the order of the ECMA-376 ST_PatternType list, with the fill
	// patterns they stand for.
	private static readonly string[] PatternNames =
	{
		"none", "solid", "mediumGray", "darkGray", "lightGray", "darkHorizontal", "darkVertical", "darkDown",
		"darkUp", "darkGrid", "darkTrellis", "lightHorizontal", "lightVertical", "lightDown", "lightUp",
		"lightGrid", "lightTrellis", "gray125", "gray0625"
	};

	/// <summary>
	/// Must stay index-aligned with PatternNames, 19 entries each. For example, "mediumGray" at
	/// index 2 maps to Gray50. Add to both arrays at the same position.
	/// </summary>
	private static readonly FillPattern[] Patterns =
	{
		FillPattern.None, FillPattern.Solid, FillPattern.Gray50, FillPattern.Gray75, FillPattern.Gray25,
		FillPattern.Horizontal, FillPattern.Vertical, FillPattern.Down, FillPattern.Up, FillPattern.Checker,
		FillPattern.SemiGray75, FillPattern.LightHorizontal, FillPattern.LightVertical, FillPattern.LightDown,
		FillPattern.LightUp, FillPattern.Grid, FillPattern.CrissCross, FillPattern.Gray16, FillPattern.Gray8
	};

	private static FillPattern ParsePattern(string name)
	{
		int index = Array.IndexOf(PatternNames, name);
		// Unknown names give None rather than throwing.
		return index < 0 ? FillPattern.None : Patterns[index];
	}

	private static string FormatPattern(FillPattern value)
	{
		int index = Array.IndexOf(Patterns, value);
		// A pattern missing from the table is written as "none".
		return index < 0 ? PatternNames[0] : PatternNames[index];
	}
}
