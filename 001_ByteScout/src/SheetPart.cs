/*
 * Reads and writes one worksheet part of an Open XML spreadsheet package and the parts it links to
 * through relationships. On load, the constructor that takes an XmlReader picks up the sheet's
 * key, id and visibility from the workbook's sheet entry. Load then parses the part, handing each
 * recognised element to a serializer helper, and resolves the related parts afterwards. On save,
 * Save copies name, id and visibility from the Worksheet and builds a fresh RelationshipsPart. Its
 * Prepare steps register the drawing, remark and image relationships, and WriteWorksheet then
 * reads the fields those steps set, so they must run before it. LoadSheet runs the same
 * preparation without writing anything.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class SheetPart
{
	public const string MainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

	public const string WorksheetRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";

	/// <summary>
	/// Package that supplies part streams, the shared image counter and the progress context.
	/// </summary>
	private OpenXmlPackage package;

	/// <summary>
	/// Relationships of this sheet part. Load reads them from the package; LoadSheet and Save
	/// replace them with an empty set for writing.
	/// </summary>
	private RelationshipsPart relations;

	/// <summary>
	/// Sheet name. Load uses it to find the matching Worksheet in the Workbook.
	/// </summary>
	private string sheetKey;

	/// <summary>
	/// Encoded background image bytes. When non-null, Save writes them as their own entry and
	/// WriteWorksheet emits the element that references them.
	/// </summary>
	private byte[] backgroundImageData;

	private string backgroundImagePath;

	/// <summary>
	/// Composite format template; string.Format fills its first placeholder with the one-based
	/// sheet number to give the part path.
	/// </summary>
	private string partPath = ResourceStrings.DecodeString("", 59146);

	/// <summary>
	/// Visibility state in the package's enum form, converted to and from the Worksheet's
	/// Justification value.
	/// </summary>
	private Bytescout.Spreadsheet.OpenXML.Types.SheetState sheetState;

	private SharedFormulaTable sharedFormulas;

	private DrawingPart drawing;

	/// <summary>
	/// Drawing target taken from the relationship on load or from sheet.Caption on save.
	/// WriteWorksheet uses it only when no DrawingPart was created.
	/// </summary>
	private string drawingPath;

	/// <summary>
	/// Remark target from sheet.Remark. When non-empty, WriteWorksheet adds the extra namespace
	/// declarations and a relationship element for it.
	/// </summary>
	private string remarkPath;

	private uint sheetId;

	/// <summary>
	/// Row count taken from the sheet's range element during Load. It is the denominator of the
	/// progress fraction in ReadRows, and it is 0 if that element was not seen and -1 if it could
	/// not be parsed.
	/// </summary>
	private int rowCount;

	/// <summary>
	/// Zero-based position of the sheet, used to offset the progress reported for this sheet.
	/// </summary>
	private int sheetIndex;

	/// <summary>
	/// Relationship id returned when the printer settings part is saved. It is passed on to the
	/// page setup writer.
	/// </summary>
	private string printerSettingsId;

	/// <summary>
	/// Builds an empty part for a new sheet; index 0 turns the path template into the path for
	/// sheet number 1.
	/// </summary>
	public SheetPart(OpenXmlPackage package, int index)
	{
		this.package = package;
		this.sharedFormulas = new SharedFormulaTable();
		this.partPath = string.Format(this.partPath, index + 1);
		this.sheetIndex = index;
	}

	/// <summary>
	/// Builds a part from the workbook's sheet entry, where the reader is positioned. Its
	/// attributes give the key, the numeric id and the visibility; the sheet body is read later by
	/// Load.
	/// </summary>
	public SheetPart(OpenXmlPackage package, XmlReader reader, string path, int index)
	{
		this.partPath = ResourceStrings.DecodeString("", 59583);
		this.package = package;
		this.sharedFormulas = new SharedFormulaTable();
		this.sheetIndex = index;
		// Drops a leading slash so the path matches the form used for package entries.
		if (path[0] == '/')
		{
			this.partPath = path.Substring(1);
		}
		else
		{
			this.partPath = path;
		}
		this.sheetKey = reader.GetAttribute(ResourceStrings.DecodeString("", 57580));
		// uint.Parse throws if the id attribute is missing or not an unsigned integer, so a
		// malformed entry stops construction.
		this.sheetId = uint.Parse(reader.GetAttribute(ResourceStrings.DecodeString("", 57673)), NumberStyles.Integer, CultureInfo.InvariantCulture);
		this.ReadState(reader);
	}

	/// <summary>
	/// Runs the same preparation as Save for the sheet at index, registering relationships and
	/// filling the path, without writing the part.
	/// </summary>
	public void LoadSheet(int index, CacheEvents events, bool flag)
	{
		Worksheet sheet = events.Worksheets.Sheets[index];
		this.UpdateStateFromSheet(sheet);
		this.partPath = string.Format(this.partPath, index + 1);
		this.sheetKey = sheet.Name;
		this.sheetId = sheet.SheetId;
		this.relations = new RelationshipsPart(this.partPath);
		this.PrepareDrawing(sheet);
		this.PrepareRemark(sheet);
		this.PrepareBackgroundImage(sheet);
		this.RegisterViewSettings(sheet);
		if (sheet.Tag != null && sheet.Tag.Length > 0)
		{
			this.relations.Add(ResourceStrings.DecodeString("", 63349), ResourceStrings.DecodeString("", 59424) + sheet.Tag);
		}
	}

	public string SheetKey
	{
		get
		{
			return this.sheetKey;
		}
	}

	public uint SheetId
	{
		get
		{
			return this.sheetId;
		}
	}

	internal RelationshipsPart Relations
	{
		get
		{
			return this.relations;
		}
	}

	internal DrawingPart Drawing
	{
		get
		{
			return this.drawing;
		}
		set
		{
			this.drawing = value;
		}
	}

	public string PartPath
	{
		get
		{
			return this.partPath;
		}
	}

	public Bytescout.Spreadsheet.OpenXML.Types.SheetState Visibility
	{
		get
		{
			return this.sheetState;
		}
		set
		{
			this.sheetState = value;
		}
	}

	public SharedFormulaTable SharedFormulas
	{
		get
		{
			return this.sharedFormulas;
		}
	}

	/// <summary>
	/// Creates a DrawingPart when the sheet has Formatting entries, or has none but has
	/// DataValidation entries, and registers its relationship. Only when neither collection has
	/// entries does it fall back to sheet.Caption as a plain drawing target.
	/// </summary>
	private void PrepareDrawing(Worksheet sheet)
	{
		if (sheet.Formatting.Count == 0)
		{
			if (sheet.DataValidation.Count > 0)
			{
				this.drawing = new DrawingPart(this.package, sheet);
				this.relations.Add(ResourceStrings.DecodeString("", 62031), this.drawing.PartName);
				return;
			}
		}
		else
		{
			this.drawing = new DrawingPart(this.package, sheet);
			this.relations.Add(ResourceStrings.DecodeString("", 62031), this.drawing.PartName);
			return;
		}
		this.drawingPath = null;
		if (sheet.Caption != null && sheet.Caption.Length > 0)
		{
			this.drawingPath = sheet.Caption;
		}
	}

	/// <summary>
	/// Resolves the element's relationship id to a target and rewrites it into a package path. It
	/// then parses that drawing part with DTDs prohibited. The parsed DrawingPart is not stored;
	/// only drawingPath remains, and Load copies it into sheet.Caption.
	/// </summary>
	private void ReadDrawing(XmlReader reader)
	{
		this.drawingPath = null;
		string relationId = reader.GetAttribute(ResourceStrings.DecodeString("", 62426));
		if (relationId != null)
		{
			this.drawingPath = this.relations[relationId].Target.Replace(ResourceStrings.DecodeString("", 63395), ResourceStrings.DecodeString("", 60018));
			XmlTextReader drawingReader = new XmlTextReader(this.package.GetPartStream(this.drawingPath));
			drawingReader.DtdProcessing = DtdProcessing.Prohibit;
			new DrawingPart(this.package, drawingReader, this.drawingPath);
		}
	}

	/// <summary>
	/// Records sheet.Remark as the remark target; null and empty are both treated as having no
	/// remark.
	/// </summary>
	private void PrepareRemark(Worksheet sheet)
	{
		this.remarkPath = null;
		if (sheet.Remark != null && sheet.Remark.Length > 0)
		{
			this.remarkPath = sheet.Remark;
		}
	}

	/// <summary>
	/// Gives each view setting's Formula the relationship id returned by relations.Add, using its
	/// Type and its prefixed Target. Save later writes each Format part at a path derived from the
	/// same Target.
	/// </summary>
	private void RegisterViewSettings(Worksheet sheet)
	{
		if (sheet.ViewSettings == null)
		{
			return;
		}
		if (sheet.ViewSettings.Count == 0)
		{
			return;
		}
		for (int i = 0; i < sheet.ViewSettings.Count; i++)
		{
			sheet.ViewSettings[i].Formula.Id = this.relations.Add(sheet.ViewSettings[i].Formula.Type, ResourceStrings.DecodeString("", 57644) + sheet.ViewSettings[i].Formula.Target);
		}
	}

	/// <summary>
	/// Appends one entry to sheet.ViewSettings for each matching element nested under the current
	/// one. SheetSerializer.ReadSheet needs the relationships, which Load fills before parsing
	/// starts.
	/// </summary>
	private void ReadViewSettings(OpenXmlPackage xmlPackage, XmlReader reader, Worksheet sheet)
	{
		if (sheet.ViewSettings == null)
		{
			sheet.ViewSettings = new WorksheetOptionsCollection();
		}
		// An empty element has no end tag. Without this check the depth loop would read past it
		// into sibling elements.
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 61920))
				{
					sheet.ViewSettings.Add(SheetSerializer.ReadSheet(xmlPackage, this.relations, reader));
				}
			}
		}
	}

	/// <summary>
	/// Encodes the sheet's image into bytes and a path fragment. It then formats the final path
	/// with the package-wide counter and registers the relationship that WriteWorksheet later looks
	/// up by that path.
	/// </summary>
	private void PrepareBackgroundImage(Worksheet sheet)
	{
		if (sheet.BackgroundImage != null)
		{
			ColorUtility.EncodeImage(sheet.BackgroundImage, out this.backgroundImagePath, out this.backgroundImageData);
			// Pre-increment gives each sheet in the package a distinct image number; with the
			// counter at 0, the first image uses 1.
			this.backgroundImagePath = string.Format(ResourceStrings.DecodeString("", 62436), ++this.package.BackgroundImageCount, this.backgroundImagePath);
			this.relations.Add(ResourceStrings.DecodeString("", 57460), this.backgroundImagePath);
		}
	}

	/// <summary>
	/// Maps the Worksheet's Justification value to the package state. Any value other than the
	/// three handled ones throws, so Save and LoadSheet stop on it.
	/// </summary>
	private void UpdateStateFromSheet(Worksheet sheet)
	{
		switch (sheet.Visibility)
		{
		case Justification.Hidden:
			this.sheetState = Bytescout.Spreadsheet.OpenXML.Types.SheetState.hidden;
			return;
		case Justification.Visible:
			this.sheetState = Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible;
			return;
		case Justification.VeryHidden:
			this.sheetState = Bytescout.Spreadsheet.OpenXML.Types.SheetState.veryHidden;
			return;
		default:
			throw new System.Exception(ResourceStrings.DecodeString("", 60530));
		}
	}

	/// <summary>
	/// Defaults to visible and then tries a case-sensitive parse of the state attribute. A missing
	/// or unrecognised value leaves the default in place.
	/// </summary>
	private void ReadState(XmlReader reader)
	{
		this.sheetState = Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible;
		string state = reader.GetAttribute(ResourceStrings.DecodeString("", 59053));
		if (state != null)
		{
			try
			{
				this.sheetState = (Bytescout.Spreadsheet.OpenXML.Types.SheetState)Enum.Parse(typeof(Bytescout.Spreadsheet.OpenXML.Types.SheetState), state, false);
			}
			catch (ArgumentNullException)
			{
			}
			catch (ArgumentException)
			{
			}
		}
	}

	/// <summary>
	/// Applies the parsed state to the sheet; any value outside the three handled cases leaves
	/// sheet.Visibility unchanged.
	/// </summary>
	private void ApplyStateToSheet(Worksheet sheet)
	{
		switch (this.sheetState)
		{
		case Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible:
			sheet.Visibility = Justification.Visible;
			return;
		case Bytescout.Spreadsheet.OpenXML.Types.SheetState.veryHidden:
			sheet.Visibility = Justification.VeryHidden;
			return;
		case Bytescout.Spreadsheet.OpenXML.Types.SheetState.hidden:
			sheet.Visibility = Justification.Hidden;
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Parses the whole sheet part into the Worksheet registered under sheetKey. Relationships are
	/// loaded before the stream is opened, because several element readers resolve relationship ids
	/// while parsing. A missing part stream throws OpenXMLParserException, with the sheet key in
	/// the message.
	/// </summary>
	public void Load(Workbook workbook)
	{
		Worksheet sheet = workbook.Sheets[this.sheetKey];
		this.ApplyStateToSheet(sheet);
		sheet.SheetId = this.sheetId;
		this.relations = new RelationshipsPart(this.package, this.partPath);
		Stream stream = this.package.GetPartStream(this.partPath);
		if (stream == null)
		{
			throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(ResourceStrings.DecodeString("", 60832), this.sheetKey));
		}
		XmlTextReader xmlTextReader = new XmlTextReader(stream);
		xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
		try
		{
			while (xmlTextReader.Read())
			{
				// Skips everything until the root element of the expected name, then handles its
				// subtree.
				if (!xmlTextReader.IsStartElement() || xmlTextReader.LocalName != ResourceStrings.DecodeString("", 59613))
				{
					continue;
				}
				int depth = xmlTextReader.Depth;
				// Depth greater than the root's matches every descendant, not just direct
				// children. Handlers that read their element's whole subtree keep nested elements
				// from being dispatched again. Handlers that read only attributes leave the
				// children to this loop, where names matching no branch are ignored.
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					string name = xmlTextReader.LocalName;
					if (name == ResourceStrings.DecodeString("", 62155))
					{
						SheetContentXml.ReadSheetContent(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 62608))
					{
						// This value feeds the progress fraction in ReadRows, so it only affects
						// progress when its element comes before the rows in the file.
						this.rowCount = SheetPart.GetRowCount(xmlTextReader);
					}
					else if (name == ResourceStrings.DecodeString("", 59179))
					{
						StyleXml.ReadStyle(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 58009))
					{
						SheetFormatXml.ReadSheetFormat(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 61140))
					{
						ColsXml.ReadCols(this.package, xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 63722))
					{
						this.ReadRows(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 59090))
					{
						ValueSerializer.ReadValue(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 61289))
					{
						AttributeSerializer.ReadAttributes(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 60031))
					{
						EntryListSerializer2.ReadEntries(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 61852))
					{
						DataValidationXml.ReadDataValidation(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 62599))
					{
						// The sequence collection is created on first use, so a sheet with no such
						// elements keeps Sequences as null.
						if (sheet.Sequences == null)
						{
							sheet.Sequences = new SequenceCollection();
						}
						sheet.Sequences.Add(RowSerializer.ReadRow(xmlTextReader));
					}
					else if (name == ResourceStrings.DecodeString("", 57456))
					{
						this.ReadDrawing(xmlTextReader);
					}
					else if (name == ResourceStrings.DecodeString("", 59891))
					{
						SheetPart.ReadRemark(this.relations, xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 57836))
					{
						this.ReadBackgroundImage(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 61346))
					{
						BooleanOptionsXml.ReadExtendedOptions(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 60121))
					{
						PageMarginsXml.ReadMargins(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 57356))
					{
						PrinterSettingsSerializer.ReadPageSetupAttributes(this.package, this.relations, xmlTextReader, sheet.PrintOptions);
					}
					else if (name == ResourceStrings.DecodeString("", 58474))
					{
						HeaderFooterSerializer.ReadHeaderFooter(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 63221))
					{
						HyperlinkListSerializer.ReadHyperlinks(this.relations, xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 58629))
					{
						ChildElementSerializer.ReadChildElements(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 58884))
					{
						EntryListSerializer.ReadEntries(xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 63484))
					{
						sheet.ProtectedRanges = RecordListSerializer.ReadRecordList(xmlTextReader);
					}
					else if (name == ResourceStrings.DecodeString("", 59147))
					{
						this.ReadViewSettings(this.package, xmlTextReader, sheet);
					}
					else if (name == ResourceStrings.DecodeString("", 59110))
					{
						SheetPart.ReadHiddenRows(this.relations, xmlTextReader, sheet);
					}
				}
			}
		}
		finally
		{
			// Closing in finally releases the part stream even when a handler throws.
			xmlTextReader.Close();
		}
		if (this.relations != null)
		{
			// Related parts are resolved after parsing, from relationship types rather than
			// elements: a list part fills sheet.Addresses, and a tag relationship's target becomes
			// sheet.Tag.
			Relationship listRelation = this.relations.FindByType(ResourceStrings.DecodeString("", 61699));
			if (listRelation != null)
			{
				string listPath = listRelation.Target.Replace(ResourceStrings.DecodeString("", 59470), ResourceStrings.DecodeString("", 58187));
				SheetListReader listReader = new SheetListReader(this.package, listPath);
				sheet.Addresses = listReader.Entries;
			}
			Relationship tagRelation = this.relations.FindByType(ResourceStrings.DecodeString("", 58040));
			if (tagRelation != null)
			{
				sheet.Tag = tagRelation.Target;
			}
		}
		if (this.drawingPath != null && this.drawingPath.Length > 0)
		{
			sheet.Caption = this.drawingPath;
		}
	}

	/// <summary>
	/// Parses the range attribute and returns LastRow - FirstRow + 1; for example, rows 0 to 9 give
	/// 10. Any exception, including one from a missing attribute, returns -1.
	/// </summary>
	private static int GetRowCount(XmlReader reader)
	{
		int result;
		try
		{
			CellRange3 range = CellRange3.ParseRange(reader.GetAttribute(ResourceStrings.DecodeString("", 59546)));
			result = range.LastRow - range.FirstRow + 1;
		}
		catch (Exception)
		{
			result = -1;
		}
		return result;
	}

	/// <summary>
	/// Reads each row element under the current element through SectionSerializer, which receives
	/// this part and the package.
	/// </summary>
	private void ReadRows(XmlReader reader, Worksheet sheet)
	{
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			int count = 0;
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement() || reader.LocalName != ResourceStrings.DecodeString("", 61256))
				{
					continue;
				}
				SectionSerializer.ReadElement(this.package, this, reader, sheet);
				// The row counter advances only while a progress callback is attached, and a
				// report is sent each time the counter is a multiple of Owner.percent.
				if (this.package.Context.Owner.Progress != null)
				{
					if (count % this.package.Context.Owner.percent == 0 && this.rowCount != 0)
					{
						// Loading uses the first half of the 0 to 100 scale: ((count / rowCount) +
						// sheetIndex) / SheetCount / 2 * 100. For example, sheet index 1 of 2 with
						// 50 of 100 rows read gives (0.5 + 1) / 2 / 2 * 100 = 37.5.
						this.package.Context.Owner.Progress.Invoke((count / (double)this.rowCount + this.sheetIndex) / this.package.Context.SheetCount / 2.0 * 100.0);
					}
					count++;
				}
			}
		}
		// With a row count of 0, the sheet reports once as finished, at (1 + sheetIndex) /
		// SheetCount / 2 * 100; for example, index 0 of 2 gives 25.
		if (this.package.Context.Owner.Progress != null && this.rowCount == 0)
		{
			this.package.Context.Owner.Progress.Invoke((1.0 + this.sheetIndex) / this.package.Context.SheetCount / 2.0 * 100.0);
		}
	}

	/// <summary>
	/// Stores the remark relationship's target in sheet.Remark, which PrepareRemark reads back on
	/// save.
	/// </summary>
	private static void ReadRemark(RelationshipsPart relations, XmlReader reader, Worksheet sheet)
	{
		string relationId = reader.GetAttribute(ResourceStrings.DecodeString("", 60699));
		if (relationId != null)
		{
			sheet.Remark = relations[relationId].Target;
		}
	}

	/// <summary>
	/// Each matching child stores the index of the first CellFormatRecords entry whose Title equals
	/// the relationship target from the third character on. A target that matches no Title adds
	/// nothing, and a string shorter than two characters makes Substring throw.
	/// </summary>
	private static void ReadHiddenRows(RelationshipsPart relations, XmlReader reader, Worksheet sheet)
	{
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement() || reader.LocalName != ResourceStrings.DecodeString("", 57744))
			{
				continue;
			}
			if (sheet.HiddenRows == null)
			{
				sheet.HiddenRows = new List<int>();
			}
			string relationId = reader.GetAttribute(ResourceStrings.DecodeString("", 57982));
			if (relationId != null)
			{
				string target = relations[relationId].Target;
				for (int i = 0; i < sheet.Workbook.CellFormatRecords.Count; i++)
				{
					if (target.Substring(2) == sheet.Workbook.CellFormatRecords[i].Title.Substring(2))
					{
						sheet.HiddenRows.Add(i);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Resolves the image relationship relative to this part's path, reads the part stream into a
	/// buffer sized to its length, and builds the Bitmap from an in-memory copy.
	/// </summary>
	private void ReadBackgroundImage(XmlReader reader, Worksheet sheet)
	{
		string relationId = reader.GetAttribute(ResourceStrings.DecodeString("", 62970));
		if (relationId != null)
		{
			Relationship relation = this.relations[relationId];
			string imagePath = ColorUtility.ResolveRelativePath(this.PartPath, relation.Target);
			Stream stream = this.package.GetPartStream(imagePath);
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, data.Length);
			sheet.BackgroundImage = new Bitmap(new MemoryStream(data));
		}
	}

	/// <summary>
	/// Writes this sheet and its dependent parts. The printer settings part is saved first, so its
	/// relationship id is available to the page setup writer inside WriteWorksheet.
	/// </summary>
	public void Save(ContentTypesPart contentTypes, PackageXmlWriter writer, Worksheet sheet, int index)
	{
		this.UpdateStateFromSheet(sheet);
		this.partPath = string.Format(this.partPath, index + 1);
		this.sheetKey = sheet.Name;
		this.sheetId = sheet.SheetId;
		this.relations = new RelationshipsPart(this.partPath);
		this.PrepareDrawing(sheet);
		this.PrepareRemark(sheet);
		this.PrepareBackgroundImage(sheet);
		this.RegisterViewSettings(sheet);
		if (sheet.Tag != null && sheet.Tag.Length > 0)
		{
			this.relations.Add(ResourceStrings.DecodeString("", 63577), ResourceStrings.DecodeString("", 57769) + sheet.Tag);
		}
		this.printerSettingsId = PrinterSettingsSerializer.SavePrinterSettingsPart(this.package, writer, sheet.PrintOptions);
		writer.BeginEntry(this.PartPath);
		// The worksheet is written before its relationships because WriteWorksheet itself adds
		// relationships for the drawing target, the remark and the hidden rows. Those must already
		// be in the set that is written next.
		this.WriteWorksheet(writer.Writer, sheet);
		contentTypes.AddOverride(this.PartPath, ResourceStrings.DecodeString("", 63504));
		if (this.Relations != null)
		{
			writer.BeginEntry(this.Relations.Uri);
			this.Relations.WriteTo(this.PartPath, writer.Writer);
		}
		if (this.Drawing != null)
		{
			this.Drawing.WriteContent(contentTypes, writer);
		}
		// Both default content types are registered whenever an image is written; registering them
		// again for later sheets relies on ContentTypesPart.
		if (this.backgroundImageData != null)
		{
			writer.BeginEntry(this.backgroundImagePath);
			writer.WriteBytes(this.backgroundImageData);
			contentTypes.AddDefault(ResourceStrings.DecodeString("", 62858), ResourceStrings.DecodeString("", 57858));
			contentTypes.AddDefault(ResourceStrings.DecodeString("", 59293), ResourceStrings.DecodeString("", 60494));
		}
		// Only view settings with a non-null Format get their own part; its path comes from the
		// same Target used when the relationship was registered.
		if (sheet.ViewSettings != null)
		{
			for (int i = 0; i < sheet.ViewSettings.Count; i++)
			{
				if (sheet.ViewSettings[i].Format != null)
				{
					string entryPath = sheet.ViewSettings[i].Formula.Target.Replace(ResourceStrings.DecodeString("", 60225), ResourceStrings.DecodeString("", 59952));
					writer.BeginEntry(entryPath);
					sheet.ViewSettings[i].Format.WriteXml(writer.Writer);
					contentTypes.AddOverride(entryPath, ResourceStrings.DecodeString("", 58269));
				}
			}
		}
	}

	/// <summary>
	/// Writes the worksheet document as a standalone file. The worksheet schema defines the root's
	/// children as an ordered sequence, so the calls below must keep their order or consumers may
	/// reject the part.
	/// </summary>
	private void WriteWorksheet(XmlWriter writer, Worksheet sheet)
	{
		writer.WriteStartDocument(true);
		writer.WriteStartElement(ResourceStrings.DecodeString("", 57603), ResourceStrings.DecodeString("", 57459));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 58866), null, ResourceStrings.DecodeString("", 58452));
		// The extra namespace declarations are written only when a remark or view settings will be
		// emitted later in the document.
		if ((this.remarkPath != null && this.remarkPath.Length > 0) || (sheet.ViewSettings != null && sheet.ViewSettings.Count > 0))
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 58592), null, ResourceStrings.DecodeString("", 59643));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 62617), null, ResourceStrings.DecodeString("", 60431));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 60745), null, ResourceStrings.DecodeString("", 58727));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60745), ResourceStrings.DecodeString("", 63267), null, ResourceStrings.DecodeString("", 58666));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 58666), null, ResourceStrings.DecodeString("", 63066));
		}
		SheetContentXml.WriteSheetContent(writer, sheet.PrintOptions);
		StyleXml.WriteStyle(writer, sheet);
		SheetFormatXml.WriteSheetFormat(writer, sheet);
		ColsXml.WriteCols(this.package, writer, sheet);
		SheetPart.WriteRows(this.package, writer, sheet);
		if (sheet.Comments != null)
		{
			ValueSerializer.WriteValue(writer, sheet.Comments);
		}
		AttributeSerializer.WriteAttributes(writer, sheet);
		RecordListSerializer.WriteRecordList(writer, sheet.ProtectedRanges);
		EntryListSerializer2.WriteEntries(writer, sheet);
		if (sheet.Sequences != null)
		{
			for (int i = 0; i < sheet.Sequences.Count; i++)
			{
				RowSerializer.WriteRow(writer, sheet.Sequences[i]);
			}
		}
		DataValidationXml.WriteDataValidations(this.package.WorkbookFile, writer, sheet.Groups);
		HyperlinkListSerializer.WriteHyperlinks(this.relations, writer, sheet);
		BooleanOptionsXml.WriteExtendedOptions(writer, sheet.PrintOptions);
		PageMarginsXml.WriteMargins(writer, sheet.PrintOptions);
		PrinterSettingsSerializer.WritePageSetupAttributes(this.relations, writer, sheet.PrintOptions, this.printerSettingsId);
		HeaderFooterSerializer.WriteHeaderFooter(writer, sheet.PrintOptions);
		ChildElementSerializer.WriteChildElements(writer, sheet.Window);
		EntryListSerializer.WriteEntries(writer, sheet.PageBreaks);
		// An existing DrawingPart is referenced through the relationship registered in
		// PrepareDrawing, found by its part name. Otherwise a relationship to the recorded drawing
		// target is added at this point.
		if (this.drawing != null)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63742));
			Relationship drawingRelation = this.relations.FindByTarget(this.drawing.PartName);
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 58158), null, drawingRelation.Id);
			writer.WriteEndElement();
		}
		else if (this.drawingPath != null && this.drawingPath.Length > 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63742));
			string drawingId = this.relations.Add(ResourceStrings.DecodeString("", 57629), this.drawingPath);
			string drawingPrefix = ResourceStrings.DecodeString("", 58866);
			writer.WriteAttributeString(drawingPrefix, ResourceStrings.DecodeString("", 58158), null, drawingId);
			writer.WriteEndElement();
		}
		if (this.remarkPath != null && this.remarkPath.Length > 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 62534));
			string remarkId = this.relations.Add(ResourceStrings.DecodeString("", 57412), ResourceStrings.DecodeString("", 63212) + this.remarkPath);
			string remarkPrefix = ResourceStrings.DecodeString("", 58866);
			writer.WriteAttributeString(remarkPrefix, ResourceStrings.DecodeString("", 58158), null, remarkId);
			writer.WriteEndElement();
		}
		if (this.backgroundImageData != null)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 58733));
			// Finds the relationship registered in PrepareBackgroundImage by the same formatted
			// path.
			Relationship imageRelation = this.relations.FindByTarget(this.backgroundImagePath);
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58866), ResourceStrings.DecodeString("", 58158), null, imageRelation.Id);
			writer.WriteEndElement();
		}
		if (sheet.ViewSettings != null)
		{
			if (sheet.ViewSettings.Count > 0)
			{
				// Opens three wrapper elements around the view settings, writes each setting
				// inside its own element pair, and closes the three wrappers afterwards.
				writer.WriteStartElement(ResourceStrings.DecodeString("", 63049));
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 59134), ResourceStrings.DecodeString("", 58727));
				writer.WriteStartElement(ResourceStrings.DecodeString("", 62412));
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 63251), ResourceStrings.DecodeString("", 62617));
				writer.WriteStartElement(ResourceStrings.DecodeString("", 59288));
				for (int j = 0; j < sheet.ViewSettings.Count; j++)
				{
					writer.WriteStartElement(ResourceStrings.DecodeString("", 63049));
					writer.WriteAttributeString(ResourceStrings.DecodeString("", 59134), ResourceStrings.DecodeString("", 58727));
					writer.WriteStartElement(ResourceStrings.DecodeString("", 62412));
					writer.WriteAttributeString(ResourceStrings.DecodeString("", 63251), ResourceStrings.DecodeString("", 62617));
					SheetSerializer.WriteSheet(writer, sheet.ViewSettings[j]);
					writer.WriteEndElement();
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
		// Writes a count attribute, then one element per hidden-row index, each with a new
		// relationship whose target is the Title of the referenced cell format record.
		if (sheet.HiddenRows != null && sheet.HiddenRows.Count > 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 61672));
			string countName = ResourceStrings.DecodeString("", 60449);
			int count = sheet.HiddenRows.Count;
			writer.WriteAttributeString(countName, count.ToString());
			for (int k = 0; k < sheet.HiddenRows.Count; k++)
			{
				writer.WriteStartElement(ResourceStrings.DecodeString("", 62898));
				string entryId = this.relations.Add(ResourceStrings.DecodeString("", 59104), sheet.Workbook.CellFormatRecords[sheet.HiddenRows[k]].Title);
				string entryPrefix = ResourceStrings.DecodeString("", 58866);
				writer.WriteAttributeString(entryPrefix, ResourceStrings.DecodeString("", 58158), null, entryId);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	/// <summary>
	/// The rows container is always written, even when empty. A StoredFirstRow of -1 means no rows
	/// are stored; otherwise every row from StoredFirstRow to StoredLastRow inclusive is passed on,
	/// so rows 3 to 5 make three calls.
	/// </summary>
	private static void WriteRows(OpenXmlPackage package, XmlWriter writer, Worksheet sheet)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 63572));
		if (sheet.StoredFirstRow != -1)
		{
			for (int row = sheet.StoredFirstRow; row <= sheet.StoredLastRow; row++)
			{
				SectionSerializer.WriteSections(package, writer, sheet, row);
			}
		}
		writer.WriteEndElement();
	}
}
