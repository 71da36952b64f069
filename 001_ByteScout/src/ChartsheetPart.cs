/*
 * Writes a chartsheet part for one ChartModel, together with its relationships and the drawing it
 * points to. The constructor numbers the part from the package's chartsheet counter, creates a
 * DrawingPart for the same chart and records a relationship to it. WriteSheet then writes the
 * sheet XML and registers its content type. After that it writes the relationships entry and
 * finally the drawing, each after opening its own package entry.
 */
using System;
using System.Xml;

internal class ChartsheetPart
{
	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string ChartsheetRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet";

	#region fields

	private ChartModel chart_;
	private RelationshipsPart relationships_;
	private DrawingPart drawing_;
	private ElementWriter elementWriter_;

	#region Part fields

	private string partName = ResourceStrings.DecodeString("", 61740);
	#endregion

	#endregion

	#region constructors
	public ChartsheetPart(OpenXmlPackage aPackage, ChartModel aChart)
	{
		this.partName = string.Format(this.partName, ++aPackage.ChartsheetCount);
		relationships_ = new RelationshipsPart(this.partName);
		chart_ = aChart;
		elementWriter_ = new ElementWriter(aChart);
		drawing_ = new DrawingPart(aPackage, chart_);
		// The relationship must be added here, because WriteChartsheet later looks it up by the
		// drawing's part name to get the id it writes.
		relationships_.Add(ResourceStrings.DecodeString("", 63168), drawing_.PartName);
	}
	#endregion

	#region interface
	public string WorkbookTitle
	{
		get
		{
			return chart_.Title;
		}
	}

	internal RelationshipsPart Relationships
	{
		get
		{
			return relationships_;
		}
	}

	internal DrawingPart Drawing
	{
		get
		{
			return drawing_;
		}
		set
		{
			drawing_ = value;
		}
	}

	public string PartName
	{
		get
		{
			return partName;
		}
	}

	public Bytescout.Spreadsheet.OpenXML.Types.SheetState State
	{
		get
		{
			// Chartsheets are always reported as visible; no other state is kept.
			return Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible;
		}
	}
	#endregion

	#region writing methods
	public void WriteSheet(ContentTypesPart aContentTypes, PackageXmlWriter aWriter)
	{
		aWriter.BeginEntry(PartName);
		WriteChartsheet(aWriter.Writer);
		aContentTypes.AddOverride(PartName, ResourceStrings.DecodeString("", 58053));

		if (Relationships != null)
		{
			aWriter.BeginEntry(Relationships.Uri);
			Relationships.WriteTo(PartName, aWriter.Writer);
		}

		// The drawing writes its own entries and content types after the sheet and its
		// relationships.
		if (Drawing != null)
			Drawing.WriteContent(aContentTypes, aWriter);
	}

	private void WriteChartsheet(XmlWriter anXmlWriter)
	{
		anXmlWriter.WriteStartDocument(true);
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 61188), ResourceStrings.DecodeString("", 61293));
		anXmlWriter.WriteAttributeString(ResourceStrings.DecodeString("", 61476), ResourceStrings.DecodeString("", 58711), null, ResourceStrings.DecodeString("", 62529));

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 59554));
		elementWriter_.WriteElements(anXmlWriter);
		anXmlWriter.WriteEndElement();

		// The drawing reference is written only while a drawing is set; the Drawing setter can
		// replace it or clear it.
		if (drawing_ != null)
		{
			anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 62151));
			Relationship relationship = relationships_.FindByTarget(drawing_.PartName);
			anXmlWriter.WriteAttributeString(ResourceStrings.DecodeString("", 58711), ResourceStrings.DecodeString("", 63100), null, relationship.Id);
			anXmlWriter.WriteEndElement();
		}

		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteEndDocument();
	}
	#endregion
}
