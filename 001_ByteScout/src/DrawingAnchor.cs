/*
 * Models one drawing anchor that places a picture or chart on a sheet, and both reads it from
 * drawing XML and writes it back. Reading captures the element's outer XML and lets ImageData try
 * to pull embedded image bytes from it. It then parses the same text again to fill in the mode,
 * markers, locks, shape properties and picture content. Other constructors build an anchor from a
 * ChartImage with its image part, or from a ChartModel with its chart part. WriteTo writes the raw
 * image XML when image data exists; otherwise it builds a two-cell or absolute element from the
 * fields.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class DrawingAnchor
{
	/// <summary>
	/// Decides which Write method WriteTo uses. editType is the separate attribute value written on
	/// two-cell anchors.
	/// </summary>
	private Edge2 anchorMode;

	private AnchorEditType editType;

	private LockOptions locks;

	private CellMarker fromMarker;

	private CellMarker toMarker;

	/// <summary>
	/// Content written inside the anchor when set. When it is null, partWriter must be set or the
	/// write methods throw.
	/// </summary>
	private PageSetupSection picture;

	private SheetPartWriter partWriter;

	private Sheet shapeProps;

	private ImageData image;

	private object source;

	/// <summary>
	/// Position and size in EMUs. Only the ChartModel constructor sets them, for free-floating
	/// charts, and only WriteAbsoluteAnchor writes them.
	/// </summary>
	private int left;

	private int top;

	private int width;

	private int height;

	public object Source2 => source;

	public Edge2 AnchorMode2
	{
		get
		{
			return anchorMode;
		}
		set
		{
			anchorMode = value;
		}
	}

	public AnchorEditType EditType2
	{
		get
		{
			return editType;
		}
		set
		{
			editType = value;
		}
	}

	public LockOptions Locks2
	{
		get
		{
			return locks;
		}
		set
		{
			locks = value;
		}
	}

	public Sheet ShapeProps2
	{
		get
		{
			return shapeProps;
		}
		set
		{
			shapeProps = value;
		}
	}

	public CellMarker FromMarker2
	{
		get
		{
			return fromMarker;
		}
		set
		{
			fromMarker = value;
		}
	}

	public CellMarker ToMarker2
	{
		get
		{
			return toMarker;
		}
		set
		{
			toMarker = value;
		}
	}

	public PageSetupSection Picture2
	{
		get
		{
			return picture;
		}
		set
		{
			picture = value;
		}
	}

	public ImageData Image2 => image;

	public DrawingAnchor(Edge2 mode)
	{
		anchorMode = mode;
		// A new anchor defaults to two-cell editing. Markers, locks and content keep their default
		// values until the caller sets them.
		editType = AnchorEditType.twoCell;
	}

	public DrawingAnchor(OpenXmlPackage package, XmlReader reader)
	{
		// ReadOuterXml consumes the whole element and moves the caller's reader past it. The text
		// is therefore parsed twice: once by ImageData and once by the loop below.
		string text = reader.ReadOuterXml();
		image = new ImageData(package, text);
		// An ImageData with no bytes means no image link was found. Dropping it makes WriteTo
		// rebuild the anchor from the fields instead of writing the raw XML back.
		if (image.Data == null)
		{
			image = null;
		}
		XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(text));
		while (xmlTextReader.Read())
		{
			if (!xmlTextReader.IsStartElement())
			{
				continue;
			}
			string localName = xmlTextReader.LocalName;
			if (localName == ResourceStrings.DecodeString("", 62237))
			{
				ReadAbsoluteAnchor(package, xmlTextReader);
			}
			else if (localName == ResourceStrings.DecodeString("", 60020))
			{
				ReadOneCellAnchor(package, xmlTextReader);
			}
			else if (localName == ResourceStrings.DecodeString("", 61211) || localName == ResourceStrings.DecodeString("", 57444))
			{
				ReadTwoCellAnchor(package, xmlTextReader);
			}
			else
			{
				// Any other root element is rejected. Each Read method consumes its own
				// descendants, so this loop only meets the root.
				throw new OpenXMLParserException(ResourceStrings.DecodeString("", 60234));
			}
		}
		xmlTextReader.Close();
	}

	public DrawingAnchor(ChartImage chartImage, ImagePart2 part, int index)
	{
		anchorMode = Edge2.TwoCell;
		source = part;
		// Placement maps FreeFloating to absolute, Move to oneCell and MoveAndSize to twoCell; any
		// other value leaves editType at its default. anchorMode stays TwoCell in every case, so
		// without raw image data WriteTo writes a two-cell element.
		switch (chartImage.Placement)
		{
		case Scale2.FreeFloating:
			editType = AnchorEditType.absolute;
			break;
		case Scale2.Move:
			editType = AnchorEditType.oneCell;
			break;
		case Scale2.MoveAndSize:
			editType = AnchorEditType.twoCell;
			break;
		}
		locks = new LockOptions(chartImage);
		fromMarker = new CellMarker(chartImage, singlecell: true);
		toMarker = new CellMarker(chartImage, singlecell: false);
		picture = new PageSetupSection(chartImage, index);
		partWriter = null;
		shapeProps = null;
		// A non-null Border makes WriteTo write raw image XML instead of the anchor element.
		image = chartImage.Border;
	}

	public DrawingAnchor(ChartModel chart, ChartPart part, int index)
	{
		source = part;
		// Only the free-floating case fills left, top, width and height, converting the scale's
		// point values to EMUs. The cell-based cases depend on the markers instead.
		switch (chart.SeriesSource)
		{
		case Scale2.FreeFloating:
			editType = AnchorEditType.absolute;
			anchorMode = Edge2.Absolute;
			left = ColorUtility.PointsToEmus(chart.Scale.XPosition);
			top = ColorUtility.PointsToEmus(chart.Scale.YPosition);
			width = ColorUtility.PointsToEmus(chart.Scale.XSize);
			height = ColorUtility.PointsToEmus(chart.Scale.YSize);
			break;
		case Scale2.Move:
			editType = AnchorEditType.oneCell;
			anchorMode = Edge2.OneCell;
			break;
		case Scale2.MoveAndSize:
			editType = AnchorEditType.twoCell;
			anchorMode = Edge2.TwoCell;
			break;
		}
		locks = new LockOptions(chart);
		fromMarker = new CellMarker(chart, singlecell: true);
		toMarker = new CellMarker(chart, singlecell: false);
		picture = null;
		// Chart anchors have no picture, so their content comes from partWriter.
		partWriter = new SheetPartWriter(chart, index);
		shapeProps = null;
		image = null;
	}

	public void WriteTo(XmlWriter writer, string name)
	{
		// Raw image XML takes precedence over the mode. Of the modes, only TwoCell and Absolute
		// write anything, so a OneCell anchor without image data writes no element.
		if (image != null)
		{
			WriteRawImage(writer, name);
			return;
		}
		switch (anchorMode)
		{
		case Edge2.TwoCell:
			WriteTwoCellAnchor(writer, name);
			break;
		case Edge2.Absolute:
			WriteAbsoluteAnchor(writer, name);
			break;
		}
	}

	private void WriteRawImage(XmlWriter writer, string name)
	{
		image.Description = name;
		// picture and its HeaderFooter.Properties chain must be non-null here. The order number
		// becomes the title, formatted with the invariant culture.
		image.Title = picture.HeaderFooter.Properties.Order.ToString(CultureInfo.InvariantCulture);
		writer.WriteRaw(image.RawXml);
	}

	private void WriteAbsoluteAnchor(XmlWriter writer, string name)
	{
		// The element holds position, then size, then content, then locks, before the outer
		// element closes. The markers are not used in this form.
		writer.WriteStartElement(ResourceStrings.DecodeString("", 63595));
		writer.WriteStartElement(ResourceStrings.DecodeString("", 57457));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 63613), left.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58669), top.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58860));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 59619), width.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58250), height.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		if (picture != null)
		{
			picture.WriteXml(writer, name);
		}
		else
		{
			if (partWriter == null)
			{
				throw new InvalidOperationException();
			}
			partWriter.WriteContent(writer, name);
		}
		locks.WriteLocks(writer);
		writer.WriteEndElement();
	}

	private void WriteTwoCellAnchor(XmlWriter writer, string name)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 59684));
		// The enum name is written as it stands, so AnchorEditType member names must match the
		// attribute's allowed values.
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 59587), editType.ToString());
		fromMarker.WriteMarker(writer, ResourceStrings.DecodeString("", 62638), ResourceStrings.DecodeString("", 57591));
		toMarker.WriteMarker(writer, ResourceStrings.DecodeString("", 61805), ResourceStrings.DecodeString("", 57591));
		// Either picture or partWriter must be present. With neither, InvalidOperationException is
		// thrown after the start element and both markers have already been written.
		if (picture != null)
		{
			picture.WriteXml(writer, name);
		}
		else
		{
			if (partWriter == null)
			{
				throw new InvalidOperationException();
			}
			partWriter.WriteContent(writer, name);
		}
		locks.WriteLocks(writer);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes only the two markers inside a wrapper element whose two attributes get the same fixed
	/// value. The markers use a different name prefix from the one WriteTwoCellAnchor uses.
	/// </summary>
	public void WriteFromTo(XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58904));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 57677), ResourceStrings.DecodeString("", 59909));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58839), ResourceStrings.DecodeString("", 59909));
		fromMarker.WriteMarker(writer, ResourceStrings.DecodeString("", 63101), ResourceStrings.DecodeString("", 61495));
		toMarker.WriteMarker(writer, ResourceStrings.DecodeString("", 58731), ResourceStrings.DecodeString("", 61495));
		writer.WriteEndElement();
	}

	private void ReadAbsoluteAnchor(OpenXmlPackage package, XmlReader reader)
	{
		anchorMode = Edge2.Absolute;
		// The mode is set before the empty check, so an empty element still yields an absolute
		// anchor.
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		// Walks only the anchor's descendants. Unmatched elements are skipped, and a repeated
		// element replaces the earlier value.
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			if (reader.LocalName == ResourceStrings.DecodeString("", 58406))
			{
				Locks2 = new LockOptions(reader);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 61373))
			{
				ShapeProps2 = new Sheet(reader, package);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 62363))
			{
				Picture2 = new PageSetupSection(reader, package);
			}
		}
	}

	private void ReadOneCellAnchor(OpenXmlPackage package, XmlReader reader)
	{
		anchorMode = Edge2.OneCell;
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			if (reader.LocalName == ResourceStrings.DecodeString("", 63701))
			{
				Locks2 = new LockOptions(reader);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 60920))
			{
				ShapeProps2 = new Sheet(reader, package);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 59881))
			{
				// Only the start marker is read for this mode; toMarker keeps its zero defaults.
				FromMarker2 = new CellMarker(reader);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 62712))
			{
				Picture2 = new PageSetupSection(reader, package);
			}
		}
	}

	private void ReadTwoCellAnchor(OpenXmlPackage package, XmlReader reader)
	{
		anchorMode = Edge2.TwoCell;
		// The attribute is read while the reader is still on the start tag, before the loop moves
		// it into the children.
		EditType2 = ReadEditType(reader);
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			if (reader.LocalName == ResourceStrings.DecodeString("", 59011))
			{
				Locks2 = new LockOptions(reader);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 61536))
			{
				ShapeProps2 = new Sheet(reader, package);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 59047))
			{
				FromMarker2 = new CellMarker(reader);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 58901))
			{
				Picture2 = new PageSetupSection(reader, package);
			}
			else if (reader.LocalName == ResourceStrings.DecodeString("", 62691))
			{
				ToMarker2 = new CellMarker(reader);
			}
		}
	}

	private AnchorEditType ReadEditType(XmlReader reader)
	{
		// A missing attribute falls back to twoCell; a present value is parsed by ColorUtility.
		string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 60124));
		if (attribute != null)
		{
			return ColorUtility.ParseAnchorEditType(attribute);
		}
		return AnchorEditType.twoCell;
	}
}
