/*
 * Holds one anchor corner as a cell position plus an offset inside that cell, and moves it between
 * chart objects and drawing XML. It is filled from a ChartImage, from a ChartModel's scale
 * indices, or by reading a marker element. WriteMarker emits the same four values as child
 * elements, each element name built from a prefix the caller supplies.
 */
using System.Globalization;
using System.Xml;

internal struct CellMarker
{
	public int Column;

	public int ColumnOffset;

	public int Row;

	public int RowOffset;

	/// <summary>
	/// When singlecell is true the marker takes the image's start indices with its top and left EMU
	/// offsets; when false it takes the end indices with the bottom and right offsets. The casts
	/// truncate the EMU values to int.
	/// </summary>
	public CellMarker(ChartImage image, bool singlecell)
	{
		if (singlecell)
		{
			Column = image.RowIndex;
			ColumnOffset = (int)image.TopEmu;
			Row = image.ColumnIndex;
			RowOffset = (int)image.LeftEmu;
		}
		else
		{
			Column = image.EndRowIndex;
			ColumnOffset = (int)image.BottomEmu;
			Row = image.EndColumnIndex;
			RowOffset = (int)image.RightEmu;
		}
	}

	/// <summary>
	/// Offsets are always zero here, so the marker sits on a cell edge. singlecell picks the X
	/// indices when true and the Y indices when false.
	/// </summary>
	public CellMarker(ChartModel chart, bool singlecell)
	{
		if (singlecell)
		{
			Column = chart.Scale.XEndIndex;
			ColumnOffset = 0;
			Row = chart.Scale.XStartIndex;
			RowOffset = 0;
		}
		else
		{
			Column = chart.Scale.YEndIndex;
			ColumnOffset = 0;
			Row = chart.Scale.YStartIndex;
			RowOffset = 0;
		}
	}

	public CellMarker(XmlReader reader)
	{
		// A struct constructor must assign every field before it can call an instance method like
		// ReadMarker. Any value the XML does not supply stays zero.
		Column = (ColumnOffset = (Row = (RowOffset = 0)));
		ReadMarker(reader);
	}

	public void WriteMarker(XmlWriter writer, string elementName, string prefix)
	{
		writer.WriteStartElement(elementName);
		writer.WriteStartElement(prefix + ResourceStrings.DecodeString("", 62819));
		writer.WriteString(Column.ToString());
		writer.WriteEndElement();
		writer.WriteStartElement(prefix + ResourceStrings.DecodeString("", 61225));
		writer.WriteString(ColumnOffset.ToString());
		writer.WriteEndElement();
		writer.WriteStartElement(prefix + ResourceStrings.DecodeString("", 61431));
		writer.WriteString(Row.ToString());
		writer.WriteEndElement();
		writer.WriteStartElement(prefix + ResourceStrings.DecodeString("", 58257));
		writer.WriteString(RowOffset.ToString());
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	private void ReadMarker(XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		// The loop stops when the reader comes back to the marker's own depth, at its end tag, so
		// the caller's loop continues from there.
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			string localName = reader.LocalName;
			if (localName == ResourceStrings.DecodeString("", 57669))
			{
				// int.Parse throws FormatException if the element text is not an integer. Child
				// elements with other names are ignored.
				Column = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
			}
			else if (localName == ResourceStrings.DecodeString("", 58698))
			{
				ColumnOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
			}
			else if (localName == ResourceStrings.DecodeString("", 59885))
			{
				Row = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
			}
			else if (localName == ResourceStrings.DecodeString("", 58595))
			{
				RowOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
			}
		}
	}
}
