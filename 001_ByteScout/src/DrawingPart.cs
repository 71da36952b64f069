using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class DrawingPart
{
	/// <summary>XML namespace for spreadsheet drawing parts</summary>
	public const string XmlNamespaceStrict = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
	/// <summary>Relationship type for spreadsheet drawing parts</summary>
	public const string DrawingRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";

	/// <summary>First offset to use when generating the image ID</summary>
	private const int clOffsetImage = 1025;
	/// <summary>First offset to use when generating the chart ID</summary>
	private const int clOffsetChart = 1;

	private OpenXmlPackage fSpreadsheet;
	private RelationshipsPart fXMLReference;
	private string fPPath = "drawings/drawing{0}.xml";
	private DrawingAnchorCollection fAnchorList;
	private List<string> fFontList;

	/// <summary>
	/// Creates a new DrawingPart object
	/// </summary>
	public DrawingPart(OpenXmlPackage Spreadsheet, Worksheet Source)
	{
		fSpreadsheet = Spreadsheet;
		//generate a unique path
		fPPath = string.Format(fPPath, ++fSpreadsheet.DrawingCount);

		//generate an OpenXML Reference for drawing
		fXMLReference = new RelationshipsPart(fPPath);

		//store the worksheet list as an internal format
		fAnchorList = new DrawingAnchorCollection();
		foreach(ChartImage Image in Source.Formatting)
		{
			StoreImage(Image);
		}
		foreach(ChartModel Chart in Source.DataValidation)
		{
			StoreChart(Chart);
		}
	}
	/// <summary>
	/// Creates a new DrawingPart object
	/// </summary>
	public DrawingPart(OpenXmlPackage Spreadsheet, ChartModel Source)
	{
		fSpreadsheet = Spreadsheet;
		//generate a unique path
		fPPath = string.Format(fPPath, ++fSpreadsheet.DrawingCount);

		//generate an OpenXML Reference for drawing
		fXMLReference = new RelationshipsPart(fPPath);

		//store the chart as internal format
		fAnchorList = new DrawingAnchorCollection();
		StoreChart(Source);
	}
	/// <summary>
	/// Creates a new DrawingPart object
	/// </summary>
	/// <param name="Spreadsheet">package instance</param>
	public DrawingPart(OpenXmlPackage Spreadsheet)
	{
		fSpreadsheet = Spreadsheet;
	}
	/// <summary>
	/// Creates a new DrawingPart object
	/// </summary>
	public DrawingPart(OpenXmlPackage Spreadsheet,
		XmlReader XMLReader, string PartsPath)
	{
		fSpreadsheet = Spreadsheet;
		fXMLReference = new RelationshipsPart(Spreadsheet, PartsPath);
		while(XMLReader.Read())
		{
			if(!XMLReader.IsStartElement())
				continue;
			if(XMLReader.LocalName != ResourceStrings.DecodeString("", 62947))
				continue;
			ReadAnchorData(XMLReader);
		}
	}

	/// <summary>
	/// Reads a pictures object from an XML stream
	/// </summary>
	private void ReadAnchorData(XmlReader XMLReader)
	{
		bool IsEmpty = XMLReader.IsEmptyElement;
		int Depth = XMLReader.Depth;
		if(IsEmpty != true)
		{
			//parse children while they are available
			while(XMLReader.Read())
			{
				//if depth is less, then this XML section has been parsed
				if(XMLReader.Depth <= Depth)
					break;

				if(XMLReader.IsStartElement() != true)
					continue;
				if(XMLReader.LocalName != ResourceStrings.DecodeString("", 61523))
					continue;
				if(XMLReader.IsEmptyElement)
					continue;
				int ChildDepth = XMLReader.Depth;
				while(XMLReader.Read() && XMLReader.Depth > ChildDepth)
				{
					if(XMLReader.IsStartElement() && XMLReader.LocalName == ResourceStrings.DecodeString("", 58034))
					{
						Path.GetDirectoryName(fPPath);
						string APath = 
							fXMLReference[XMLReader.GetAttribute(ResourceStrings.DecodeString("", 59974))]
							.Target.Replace("../drawings", "drawings");
						if(fFontList == null)
							fFontList = new List<string>();
						fFontList.Add(APath);
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads the drawing from a package part
	/// </summary>
	/// <param name="Path">name of the part</param>
	public void LoadFromPart(string Path)
	{
		DrawingPart SP = fSpreadsheet.CurrentDrawing;
		fSpreadsheet.CurrentDrawing = this;
		fPPath = Path;
		fXMLReference = new RelationshipsPart(fSpreadsheet, fPPath);
		
		XmlTextReader XMLR = new XmlTextReader(fSpreadsheet.GetPartStream(Path));
		XMLR.XmlResolver = null;
		try
		{
			ReadDrawing(XMLR);
		}
		finally
		{
			XMLR.Close();
		}
	
		//restore the link
		fSpreadsheet.CurrentDrawing = SP;
	}
	/// <summary>
	/// Writes the drawing part and its referenced parts to the package
	/// </summary>
	/// <param name="Types">content types of the package</param>
	/// <param name="PXMLR">package xml writer</param>
	public void WriteContent(ContentTypesPart Types, PackageXmlWriter PXMLR)
	{
		PXMLR.BeginEntry(PartName);
		XmlWriter XMLW = PXMLR.Writer;
		WriteDrawing(XMLW);
		Types.AddOverride(PartName, ResourceStrings.DecodeString("", 59014));

		if(Relationships != null)
		{
			PXMLR.BeginEntry(Relationships.Uri);
			Relationships.WriteTo(PartName, PXMLR.Writer);
		}

		foreach(DrawingAnchor AInfo in fAnchorList)
		{
			ChartPart Chart = AInfo.Source2 as ChartPart;
			ImagePart2 Image = AInfo.Source2 as ImagePart2;
			if(Chart != null)
			{
				Types.AddOverride(Chart.PartName, ResourceStrings.DecodeString("", 58647));
				Chart.WritePart(PXMLR);
			}
			else
			{
				//write the image stream
				Image.WriteTo(PXMLR);
				Types.AddDefault(ResourceStrings.DecodeString("", 59760), ResourceStrings.DecodeString("", 60258));
				Types.AddDefault(ResourceStrings.DecodeString("", 62091), ResourceStrings.DecodeString("", 61726));
			}
		}
	}
	
	/// <summary>
	/// Writes an Anchor list to a drawing
	/// </summary>
	private void WriteDrawing(XmlWriter XMLW)
	{
		XMLW.WriteStartDocument(true);
		XMLW.WriteStartElement(ResourceStrings.DecodeString("", 57750));
		//enter the defined namespaces
		XMLW.WriteAttributeString(ResourceStrings.DecodeString("", 58285),
			ResourceStrings.DecodeString("", 61071), null, ResourceStrings.DecodeString("", 59440));
		XMLW.WriteAttributeString(ResourceStrings.DecodeString("", 58285),
			ResourceStrings.DecodeString("", 59663), null, ResourceStrings.DecodeString("", 62868));
		//enter the relationship references
		for(int scan = 0;scan < fAnchorList.Count;scan++)
		{
			DrawingAnchor Anchor = fAnchorList[scan];
			ChartPart Chart = Anchor.Source2 as ChartPart;
			ImagePart2 Image = Anchor.Source2 as ImagePart2;
			if(Chart != null)
			{
				Anchor.WriteTo(XMLW, fXMLReference.FindByTarget(Chart.PartName).Id);
			}
			else
			{
				Anchor.WriteTo(XMLW, fXMLReference.FindByTarget(Image.PartName).Id);
			}
		}
		XMLW.WriteEndElement();
		XMLW.WriteEndDocument();
	}
	/// <summary>
	/// Relationships of this drawing part
	/// </summary>
	internal RelationshipsPart Relationships
	{
		get
		{return fXMLReference;}
	}
	/// <summary>
	/// References the path to this xml part
	/// </summary>
	public string PartName
	{
		get
		{
			return fPPath;
		}
	}
	/// <summary>
	/// Applies the stored anchors to a worksheet
	/// </summary>
	/// <param name="Sheet">The worksheet being modified</param>
	public void ApplyAnchors(Worksheet Sheet)
	{
		foreach(DrawingAnchor Anchor in fAnchorList)
		{
			ApplyAnchor(Anchor, Sheet);
		}
	}
	/// <summary>
	/// Reads the anchors of a drawing part
	/// </summary>
	private void ReadDrawing(XmlReader XMLReader)
	{
		fAnchorList = new DrawingAnchorCollection();
		if(XMLReader.IsEmptyElement)
			return;
		while(XMLReader.Read())
		{
			if(!XMLReader.IsStartElement())
				continue;
			if(XMLReader.LocalName != ResourceStrings.DecodeString("", 60919))
				continue;
			if(XMLReader.IsEmptyElement)
				continue;
			int Depth = XMLReader.Depth;
			while(XMLReader.Read() && XMLReader.Depth > Depth)
			{
				if(!XMLReader.IsStartElement())
					continue;
				while(XMLReader.LocalName == ResourceStrings.DecodeString("", 62223)
					|| XMLReader.LocalName == ResourceStrings.DecodeString("", 58114)
					|| XMLReader.LocalName == ResourceStrings.DecodeString("", 60409))
				{
					fAnchorList.Add(new DrawingAnchor(fSpreadsheet, XMLReader));
				}
			}
		}
	}
	/// <summary>
	/// Places an anchored picture on a worksheet
	/// </summary>
	/// <param name="Anchor">Anchor to apply</param>
	/// <param name="Sheet">The worksheet being modified</param>
	private void ApplyAnchor(DrawingAnchor Anchor, Worksheet Sheet)
	{
		PageSetupSection Picture = Anchor.Picture2;
		if(Picture == null)
			return;
		if(Anchor.Picture2.PrintOptions.Options.Image == null)
			return;
		ChartImage image = null;
		switch(Anchor.AnchorMode2)
		{
			case Edge2.Absolute:
				break;
			case Edge2.OneCell:
				image = Sheet.Formatting.Add(Anchor.FromMarker2.Column, Anchor.FromMarker2.Row,
					Anchor.Picture2.PrintOptions.Options.Image);
				if(image != null)
				{
					image.TopEmu = (uint)Anchor.FromMarker2.RowOffset;
					image.LeftEmu = (uint)Anchor.FromMarker2.ColumnOffset;
				}
				break;
			case Edge2.TwoCell:
				image = Sheet.Formatting.Add(Anchor.Picture2.PrintOptions.Options.Image);
				if(image != null)
				{
					image.RowIndex = Anchor.FromMarker2.Row;
					image.ColumnIndex = Anchor.FromMarker2.Column;
					image.EndRowIndex = Anchor.ToMarker2.Row;
					image.EndColumnIndex = Anchor.ToMarker2.Column;
					image.TopEmu = (uint)Anchor.FromMarker2.RowOffset;
					image.LeftEmu = (uint)Anchor.FromMarker2.ColumnOffset;
					image.BottomEmu = (uint)Anchor.ToMarker2.RowOffset;
					image.RightEmu = (uint)Anchor.ToMarker2.ColumnOffset;
				}
				break;
		}
		if(image == null)
			return;

		CompositeSection Info = Anchor.Picture2.HeaderFooter;
		image.scaledFromOriginal = Info.Toggle.Enabled;
		image.Description = Info.Properties.Description;
		switch(Anchor.EditType2)
		{
			case AnchorEditType.absolute:
				image.Placement = Scale2.FreeFloating;
				break;
			case AnchorEditType.oneCell:
				image.Placement = Scale2.Move;
				break;
			case AnchorEditType.twoCell:
				image.Placement = Scale2.MoveAndSize;
				break;
		}
		image.IsLocked = Anchor.Locks2.LocksWithSheet;
		image.PrintObject = Anchor.Locks2.PrintsWithSheet;
		image.TopMargin = Anchor.Picture2.PrintOptions.PrintArea.Left;
		image.LeftMargin = Anchor.Picture2.PrintOptions.PrintArea.Top;
		image.BottomMargin = Anchor.Picture2.PrintOptions.PrintArea.Right;
		image.RightMargin = Anchor.Picture2.PrintOptions.PrintArea.Bottom;
		image.IsMovable = Info.Toggle.Options.ThirdFlag;
		image.Border = Anchor.Image2;
	}
	/// <summary>
	/// Stores an Image into a drawing anchor
	/// </summary>
	private void StoreImage(ChartImage Value)
	{
		//wrap an image around the source
		ImagePart2 Image = new ImagePart2(fSpreadsheet, Value);
		DrawingAnchor Anchor = new DrawingAnchor(Value, Image, clOffsetImage + fSpreadsheet.ImageCount - 1);
		fAnchorList.Add(Anchor);
		fXMLReference.Add(ResourceStrings.DecodeString("", 62538), Image.PartName);
	}
	/// <summary>
	/// Stores a Chart into a drawing anchor
	/// </summary>
	private void StoreChart(ChartModel Value)
	{
		ChartPart Chart = new ChartPart(fSpreadsheet, Value);
		DrawingAnchor Anchor = new DrawingAnchor(Value, Chart, clOffsetChart + fSpreadsheet.ChartCount);
		fAnchorList.Add(Anchor);
		fXMLReference.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart", Chart.PartName);
	}
}
