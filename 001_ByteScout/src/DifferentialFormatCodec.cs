using System.Drawing;
using System.Globalization;
using System.Xml;

/// <summary>
/// Reads and writes the differential formats (dxf elements) of a styles part, the formats that
/// conditional formatting lays over a cell. A dxf holds only the parts it changes; the others keep
/// the values of a new CellFormat2.
/// </summary>
internal static class DifferentialFormatCodec
{
	public static CellFormat2 ReadFormat(XmlReader reader, OrderedNamedColorList themeColors, Color[] indexedColors)
	{
		// Every part starts from a new CellFormat2, so a part the dxf leaves out keeps that
		// default.
		CellFormat2 format = new CellFormat2();
		// The locals follow the constructor's argument order, not the element names: the border
		// element fills brush, and protection fills border.
		AlignmentSettings layout = format.Layout;
		ChartSettings brush = format.Brush;
		BorderSettings fill = format.Fill;
		Font2 font = format.Font;
		ushort numberFormatId = format.NumberFormatId;
		ToggleSettings border = format.Border;

		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement())
					continue;

				switch (reader.LocalName)
				{
					case "font":
						font = new FontReader(themeColors, indexedColors).ReadFont(reader);
						break;
					case "numFmt":
						string id = reader.GetAttribute("numFmtId");
						if (id != null)
							numberFormatId = ushort.Parse(id, CultureInfo.InvariantCulture);
						break;
					case "fill":
						if (!reader.IsEmptyElement)
						{
							int fillDepth = reader.Depth;
							while (reader.Read() && reader.Depth > fillDepth)
							{
								// A later pattern or gradient fill in the same fill element
								// replaces an earlier one.
								if (reader.IsStartElement() && (reader.LocalName == "patternFill" || reader.LocalName == "gradientFill"))
									fill = new BorderSettings(themeColors, reader, indexedColors);
							}
						}
						break;
					case "alignment":
						layout = new AlignmentSettings(reader);
						break;
					case "border":
						brush = new ChartSettings(themeColors, reader, indexedColors);
						break;
					case "protection":
						border = new ToggleSettings(reader);
						break;
				}
			}
		}

		return new CellFormat2(layout, brush, fill, font, numberFormatId, border, false);
	}

	public static void WriteFormat(XmlWriter writer, CellFormat2 format)
	{
		// Children must stay in the dxf schema sequence of font, numFmt, fill, alignment, border,
		// protection.
		writer.WriteStartElement("dxf");
		if (format.Font != null)
			StylesPart.WriteFont(format.Font, writer);
		if (format.NumberFormatId != 0)
		{
			writer.WriteStartElement("numFmt");
			writer.WriteAttributeString("numFmtId", format.NumberFormatId.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		if (format.Fill != null)
			format.Fill.WriteXml(writer);
		if (format.Layout != null)
			format.Layout.WriteXml(writer);
		if (format.Brush != null)
			format.Brush.WriteXml(writer);
		if (format.Border != null)
			format.Border.WriteXml(writer);
		writer.WriteEndElement();
	}
}
