using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.Types;

/// <summary>
/// Reads the font elements of a styles part into fonts, resolving their colours against the
/// theme and the part's indexed colours.
/// </summary>
internal class FontReader
{
	private readonly OrderedNamedColorList themeColors;
	private readonly Color[] indexedColors;

	public FontReader(OrderedNamedColorList themeColors, Color[] indexedColors)
	{
		this.themeColors = themeColors;
		this.indexedColors = indexedColors;
	}

	/// <summary>
	/// Reads the font element at the reader. What the element leaves out keeps the value of a new
	/// Font2 (the default face and size, the window text colour).
	/// </summary>
	public Font2 ReadFont(XmlReader reader)
	{
		Font2 defaults = new Font2();
		string name = defaults.Name;
		float size = defaults.Size;
		Color color = defaults.Color;
		bool bold = false, italic = false, strikeout = false;
		FontUnderlineStyle underline = FontUnderlineStyle.None;
		FontCharSet superSubScript = FontCharSet.Normal;
		byte charSet = 0;

		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement())
					continue;

				string val = reader.GetAttribute("val");
				switch (reader.LocalName)
				{
					case "b":
						bold = val == null || ColorUtility.ParseYesNo(val);
						break;
					case "i":
						italic = val == null || ColorUtility.ParseYesNo(val);
						break;
					case "strike":
						strikeout = val == null || ColorUtility.ParseYesNo(val);
						break;
					case "u":
						underline = val == null ? FontUnderlineStyle.Single : ColorUtility.ParseUnderlineStyle(val);
						break;
					case "vertAlign":
						if (val != null)
						{
							VerticalAlignRun run = ColorUtility.ParseVerticalAlignRun(val);
							if (run == VerticalAlignRun.superscript)
								superSubScript = FontCharSet.Superscript;
							else if (run == VerticalAlignRun.subscript)
								superSubScript = FontCharSet.Subscript;
						}
						break;
					case "sz":
						if (val != null)
							size = float.Parse(val, CultureInfo.InvariantCulture);
						break;
					case "name":
						if (val != null)
							name = val;
						break;
					case "charset":
						if (val != null)
							charSet = byte.Parse(val, CultureInfo.InvariantCulture);
						break;
					case "color":
						color = ColorUtility.ReadColorElement(reader, themeColors, indexedColors);
						break;
				}
			}
		}

		FontStyle style = FontStyle.Regular;
		if (bold)
			style |= FontStyle.Bold;
		if (italic)
			style |= FontStyle.Italic;
		if (strikeout)
			style |= FontStyle.Strikeout;
		return new Font2(name, size, style, color, superSubScript, underline, charSet);
	}
}
