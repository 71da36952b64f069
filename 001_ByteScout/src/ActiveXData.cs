/*
 * Reads ActiveX control parts out of an OpenXML package and writes chart parts into one.
 * ActiveXControl loads a control's XML part and takes its name and class id from the root
 * attributes. It also follows the embed relationship to load the control's binary part into
 * memory. ChartPart writes the chart XML through nested helper methods, each opening and closing
 * its own elements on one shared XmlWriter. The writing constructors number new parts by
 * incrementing a counter held on the package, so each such instance gets the next number.
 * WriteChartSpace creates the series writer that WritePlotAreaContent uses later, so the plot area
 * is written only through WritePart.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

internal class ActiveXControl{

    public const string ActiveXNamespace = "http://schemas.microsoft.com/office/2006/activeX";
    public const string ActiveXBinaryRelationshipType = "http://schemas.microsoft.com/office/2006/relationships/activeXControlBinary";

    #region fields

    private OpenXmlPackage package_;
    /// <summary>
    /// Relationships of this part: the writing constructor creates an empty set for the new part
    /// name, while ReadControl loads them from the package.
    /// </summary>
    private RelationshipsPart relationships_;
    /// <summary>
    /// Stays null unless ReadControl finds an embed attribute whose target part has a stream.
    /// </summary>
    private byte[] binaryData;
    private string name;
    private string classId;

    #region Part fields

    /// <summary>
    /// Template for the part name; the writing constructor formats the package's control number
    /// into it, and ReadControl replaces it with the name being read.
    /// </summary>
    private string partUri = ResourceStrings.DecodeString("", 58427);
    #endregion

    #endregion


    #region constructors
    /// <summary>
    /// Prepares a new control for writing; the counter is incremented before use, so with a counter
    /// starting at 0 the first control gets number 1.
    /// </summary>
    public ActiveXControl(OpenXmlPackage aPackage, WorksheetOptions aOptions){
        
        package_ = aPackage;
        this.partUri = string.Format( this.partUri, ++aPackage.ActiveXControlCount);
        this.relationships_ = new RelationshipsPart(this.partUri);

    }

    /// <summary>
    /// Prepares a control for reading; the package counter is left unchanged and relationships stay
    /// unset until ReadControl loads them.
    /// </summary>
    public ActiveXControl(OpenXmlPackage aPackage)
    {
        partUri = ResourceStrings.DecodeString("", 62965);
        package_ = aPackage;
    }

    #endregion


    #region interface

    public byte[] BinaryData{

        get {

            return this.binaryData;
        }

        set {
            this.binaryData = value;
        }
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public string ClassId
    {
        get
        {
            return this.classId;
        }
        set
        {
            this.classId = value;
        }
    }


    public string PartUri
    {
        get{
            return this.partUri;
        }
    }

	#endregion

	/// <summary>
	/// Loads the control's XML part and its relationships, then fills Name, ClassId and BinaryData
	/// from the root element's attributes. It throws OpenXMLParserException when the part has no
	/// stream, and a root with any other name leaves all three fields as they were.
	/// </summary>
	public void ReadControl(string aPartName)
	{
		this.partUri = aPartName;
		// Relationships must be loaded before the attribute loop, because the embed attribute
		// holds a relationship id that is looked up in them.
		this.relationships_ = new RelationshipsPart(package_, this.partUri);
		Stream fileStream = null;
		fileStream = package_.GetPartStream(this.partUri);
		XmlDocument xDoc = new XmlDocument();
		// A null resolver keeps the load from fetching any external DTD or entity.
		xDoc.XmlResolver = null;
		if (fileStream != null)
			xDoc.Load(fileStream);
		else
			throw new 
				Bytescout.Spreadsheet.OpenXMLParserException("Couldn't open embedded file: " + this.partUri);

		XmlNode root = xDoc.DocumentElement;
		// Names are compared with their prefixes, so a match needs the document to use the ax and
		// r prefixes exactly as written here.
		if (root != null && root.Name == "ax:ocx"){
			foreach (XmlAttribute attr in	root.Attributes) {
				string attrName = attr.Name;
				if (attrName == ResourceStrings.DecodeString("", 57544)) {
					this.name = attr.Value;
				}
				else if (attrName == "ax:classid") {
					this.classId = attr.Value;
				}
				else if (attrName == "r:embed") {
					// Relationship targets are relative to the part's folder: the part name is cut
					// after its last slash and the target is appended, so part /a/b.xml with
					// target c.bin reads /a/c.bin.
					string fileName = this.partUri.Substring(0,this.partUri.LastIndexOf('/')+1) + this.relationships_[attr.Value].Target;
					Stream fileStreamEmbed = package_.GetPartStream(fileName);
					// A missing binary part is skipped, leaving BinaryData unchanged.
					if (fileStreamEmbed != null) {
						// The buffer is sized from the stream's Length, so the stream must report
						// a length; the length is cast to int for Read.
						this.binaryData = new byte[fileStreamEmbed.Length];
						fileStreamEmbed.Read(this.binaryData, 0, (int)fileStreamEmbed.Length);
					}
				}
			}

		}

	}

}

/// <summary>
/// Writes one chart XML part for a ChartModel into the package output.
/// </summary>
internal class ChartPart{

	public const string ChartNamespace = "http://schemas.openxmlformats.org/drawingml/2006/chart";
	public const string ChartRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";

	#region fields

	private ChartModel chart_;
	private ChartXmlWriter chartWriter_;

	#region Part fields

	/// <summary>
	/// Template for the part name; the constructor formats the package's incremented chart count
	/// into it.
	/// </summary>
	private string partName = ResourceStrings.DecodeString("", 59721);
	#endregion

	#endregion

	#region constructors
	/// <summary>
	/// Each new ChartPart takes the next chart number from the package, so building one changes the
	/// package's count even if the part is never written.
	/// </summary>
	public ChartPart(OpenXmlPackage aPackage, ChartModel aChart) {

		this.partName = string.Format(this.partName, ++aPackage.ChartCount);
		chart_ = aChart;
	}
	#endregion

	#region interface
	public string PartName
	{
		get
		{
			return this.partName;
		}
	}

	#endregion

	#region writing methods
	/// <summary>
	/// BeginEntry must come first, so that the XML written afterwards lands in this part's entry.
	/// </summary>
	public void WritePart(PackageXmlWriter aWriter)
	{
		aWriter.BeginEntry(PartName);
		WriteChartSpace(aWriter.Writer);
	}

	private void WriteChartSpace(XmlWriter anXmlWriter)
	{
		// Created anew on each write, because WritePlotAreaContent depends on it; before this
		// point it is null.
		chartWriter_ = new ChartXmlWriter(chart_, anXmlWriter);

		// Passing true writes standalone="yes" in the XML declaration.
		anXmlWriter.WriteStartDocument(true);
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 58065));
		anXmlWriter.WriteAttributeString("xmlns", ResourceStrings.DecodeString("", 63528), null, ResourceStrings.DecodeString("", 63671));
		anXmlWriter.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
		anXmlWriter.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
		{
			anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 61097));
			anXmlWriter.WriteAttributeString("val", ColorUtility.FormatXmlBool(chart_.HasTitle));
			anXmlWriter.WriteEndElement();
			// This element stays open while the legend and the chart content are written, and it
			// is closed only after WriteChartContent returns.
			anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 62537));
			XmlElementWriter.WriteElement(anXmlWriter, chart_.Legend);
			WriteChartContent(anXmlWriter);
			anXmlWriter.WriteEndElement();
		}

		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteEndDocument();
	}

	private void WriteChartContent(XmlWriter anXmlWriter)
	{
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60116));
		// The value written is the negation of HasLegend, so a chart with a legend writes false
		// here.
		anXmlWriter.WriteAttributeString("val", ColorUtility.FormatXmlBool(!chart_.HasLegend));
		anXmlWriter.WriteEndElement();

		// Axis elements are written only for chart types that ChartModel.IsValidType accepts;
		// other types go straight to the plot area.
		if (ChartModel.IsValidType(chart_.ChartType))
			WriteAxes(anXmlWriter);

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60796));
		WritePlotAreaContent(anXmlWriter);
		anXmlWriter.WriteEndElement();

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 63359));
		WriteOptions(anXmlWriter);
		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60495));
		anXmlWriter.WriteAttributeString("val", ColorUtility.FormatXmlBool(chart_.ShowAxes));
		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 62799));
		anXmlWriter.WriteAttributeString("val", chart_.BlankCellDisplay.ToString().ToLower());
		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 59409));
		anXmlWriter.WriteAttributeString("val", ColorUtility.FormatXmlBool(chart_.HasDataTable));
		anXmlWriter.WriteEndElement();
	}


	public void WriteAxes(XmlWriter anXmlWriter)
	{
		WriteAxisCommon(anXmlWriter);
		WriteLayoutElement(ResourceStrings.DecodeString("", 62330), chart_.ValueTitle, anXmlWriter);
		WriteLayoutElement(ResourceStrings.DecodeString("", 62707), chart_.SeriesTitle, anXmlWriter);
		WriteLayoutElement(ResourceStrings.DecodeString("", 59107), chart_.CategoryTitle, anXmlWriter);
	}

	protected void WriteAxisCommon(XmlWriter anXmlWriter)
	{
		// autoScale is true only when HeightPercent is 0 and RightAngleAxes is false. For example,
		// HeightPercent 100 makes it false whatever RightAngleAxes is, and then the zoom and
		// perspective elements are written as well.
		bool autoScale = chart_.HeightPercent != 0 ? false : !chart_.RightAngleAxes;

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 62177));

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 57730));
		// Numbers use the invariant culture so the output never picks up a locale's decimal or
		// group separators.
		anXmlWriter.WriteAttributeString("val", chart_.Elevation.ToString(CultureInfo.InvariantCulture));
		anXmlWriter.WriteEndElement();

		if (!autoScale)
		{
			anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 61915));
			anXmlWriter.WriteAttributeString("val", chart_.Zoom.ToString(CultureInfo.InvariantCulture));
			anXmlWriter.WriteEndElement();
		}

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 59043));
		anXmlWriter.WriteAttributeString("val", chart_.Rotation.ToString(CultureInfo.InvariantCulture));
		anXmlWriter.WriteEndElement();

		if (!autoScale)
		{
			anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 59388));
			anXmlWriter.WriteAttributeString("val", chart_.Perspective.ToString(CultureInfo.InvariantCulture));
			anXmlWriter.WriteEndElement();
		}

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 58133));
		anXmlWriter.WriteAttributeString("val", ColorUtility.FormatXmlBool(chart_.RightAngleAxes));
		anXmlWriter.WriteEndElement();

		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60945));
		anXmlWriter.WriteAttributeString("val", chart_.HeightPercent.ToString(CultureInfo.InvariantCulture));
		anXmlWriter.WriteEndElement();

		anXmlWriter.WriteEndElement();
	}

	/// <summary>
	/// Writes an element whose name is a decoded prefix joined to aParentName, holding one child
	/// whose attribute carries the series index.
	/// </summary>
	protected void WriteLayoutElement(string aParentName, SeriesIndex anIndex, XmlWriter anXmlWriter)
	{
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 58812) + aParentName);
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60476));
		anXmlWriter.WriteAttributeString(ResourceStrings.DecodeString("", 60596), anIndex.Index.ToString(CultureInfo.InvariantCulture));
		anXmlWriter.WriteEndElement();
		anXmlWriter.WriteEndElement();
	}

	private void WritePlotAreaContent(XmlWriter anXmlWriter)
	{
		anXmlWriter.WriteStartElement(ResourceStrings.DecodeString("", 60500));
		anXmlWriter.WriteEndElement();
		// The ChartXmlWriter writes the series data on the same XmlWriter, after the empty leading
		// element.
		chartWriter_.WriteSeriesData();
	}

	private void WriteOptions(XmlWriter anXmlWriter)
	{
		XmlWriter writer = anXmlWriter;

		writer.WriteStartElement(ResourceStrings.DecodeString("", 62839));
		// Position is turned into its attribute text by ColorUtility.FormatListKind.
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 62350), ColorUtility.FormatListKind(chart_.Options.Position));
		writer.WriteEndElement();

		writer.WriteStartElement(ResourceStrings.DecodeString("", 58382));
		writer.WriteEndElement();

		writer.WriteStartElement(ResourceStrings.DecodeString("", 57642));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 62350), ColorUtility.FormatXmlBool(chart_.Options.IsEnabled));
		writer.WriteEndElement();
	}

	#endregion
}
