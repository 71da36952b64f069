/*
 * Reads and writes the workbook part of an Open XML spreadsheet package, together with the parts
 * that part points to. The first constructor prepares a save: it turns chart models, worksheets,
 * an optional storage stream and a string map into part objects and registers each target in a
 * RelationshipsPart. It keeps each returned id in a list that runs parallel to its parts. Save
 * then writes the dependent parts, the workbook XML and, last, the relationships part. The second
 * constructor only stores the package, and the first read of WorkbookData runs Load, which parses
 * the workbook XML and then loads every sheet part it found.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;

/// <summary>
/// Holds both the save-side and the load-side state for one workbook part, so which fields are
/// filled depends on the constructor that was used and on whether Save or Load has run.
/// </summary>
internal class WorkbookFile
{
	public const string MainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string OfficeDocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
	/// <summary>
	/// Passed to the Workbook constructor in Load. It is set only through the Options property, so
	/// it must be assigned before WorkbookData is first read.
	/// </summary>
	private CacheEvents options;
	private Workbook workbook;
	private OpenXmlPackage package;
	private RelationshipsPart relationships;
	/// <summary>
	/// Parallel to sheetRelationshipIds: entry i of one matches entry i of the other, and
	/// WriteSheets pairs them by index.
	/// </summary>
	private NamedTextList sheets;
	private StringList sheetRelationshipIds;
	/// <summary>
	/// Parallel to chartsheetRelationshipIds in the same way; both hold untyped objects that are
	/// cast back on use.
	/// </summary>
	private System.Collections.ArrayList chartsheets;
	private System.Collections.ArrayList chartsheetRelationshipIds;
	/// <summary>
	/// These three are created only by Save, and only when the workbook has a non-empty
	/// FunctionNames list; until then they stay null.
	/// </summary>
	private ExternalLinkPartCollection definedNames;
	private StringList externalLinkIds;
	private StringList externalLinkNames;
	private string storagePartName;
	/// <summary>
	/// Copied verbatim into the package by Save under storagePartName.
	/// </summary>
	private System.IO.Stream storageStream;
	private FileEncryptor encryptor;
	/// <summary>
	/// On the save path this maps each key to the relationship id returned by relationships.Add. On
	/// the load path ReadPivotCache maps each key to the relationship target instead, and that
	/// target map is handed to workbook.StringMap.
	/// </summary>
	private UintStringMap pivotCaches;
	private System.Collections.Generic.List<string> tablePartNames;
	/// <summary>
	/// Counts package parts whose content type contains one decoded substring; Load increments it
	/// once per matching part.
	/// </summary>
	internal int drawingCount;
	private string partPath = ResourceStrings.DecodeString("", 63328);

	// initialization for internal SpreadsheetDocument (.xlsx)
	public WorkbookFile(OpenXmlPackage package, CacheEvents options)
	{
		// Set before the RelationshipsPart is built, because that object is constructed from this
		// path.
		this.partPath = ResourceStrings.DecodeString("", 63628);
		this.package = package;
		this.relationships = new RelationshipsPart(this.partPath);
		this.sheets = new NamedTextList();
		this.sheetRelationshipIds = new StringList();
		this.chartsheets = new System.Collections.ArrayList();
		this.chartsheetRelationshipIds = new System.Collections.ArrayList();

		// Chart models are registered before any worksheet, so their ids and parts come first in
		// every list that Save and WriteSheets walk.
		foreach (ChartModel chart in options.Worksheets.Evaluator)
		{
			ChartsheetPart chartsheetFile = new ChartsheetPart(this.package, chart);
			this.chartsheets.Add(chartsheetFile as object);
			string id = this.relationships.Add(ResourceStrings.DecodeString("", 60661), chartsheetFile.PartName);
			this.chartsheetRelationshipIds.Add(id as object);
		}

		WorksheetCollection worksheets = options.Worksheets.Sheets;
		int sheetCount = options.GetSheetCount();
		for (int i = 0; i < sheetCount; i++)
		{
			// Only worksheets whose SourceFormat is 0 get a SheetPart. The SheetPart still
			// receives the original position i, so after a skip the list position and i differ.
			if (worksheets[i].SourceFormat == 0)
			{
				SheetPart sheetFile = new SheetPart(this.package, i);
				this.sheets.Add(sheetFile);
				string id = this.relationships.Add(ResourceStrings.DecodeString("", 61405), sheetFile.PartPath);
				this.sheetRelationshipIds.Add(id);
			}
		}

		this.relationships.Add(ResourceStrings.DecodeString("", 58532), this.package.Styles.PartName);
		// The part name and stream are only remembered here; the bytes are copied into the package
		// later, in Save.
		if (options.Worksheets.Storage != null)
		{
			this.storagePartName = ResourceStrings.DecodeString("", 62593);
			this.storageStream = options.Worksheets.Storage;
			this.relationships.Add(ResourceStrings.DecodeString("", 57423), ResourceStrings.DecodeString("", 57638));
		}
		// Each map value becomes a relationship target, and its key is stored with the id that
		// comes back. For example, key 5 with target T gives an id R, and WritePivotCaches later
		// writes 5 and R.
		if (options.Worksheets.StringMap != null)
		{
			this.pivotCaches = new UintStringMap();
			for (int i = 0; i < options.Worksheets.StringMap.Count; i++)
			{
				string id = this.relationships.Add(ResourceStrings.DecodeString("", 63340), options.Worksheets.StringMap.GetValueAt(i));
				this.pivotCaches.Add(options.Worksheets.StringMap.GetKeyAt(i), id);
			}
		}
	}

	/// <summary>
	/// Leaves every other field at its default, including sheets and chartsheets, until Load fills
	/// the load-side fields.
	/// </summary>
	public WorkbookFile(OpenXmlPackage package)
	{
		this.package = package;
	}

	public CacheEvents Options
	{
		get
		{
			return this.options;
		}
		set
		{
			this.options = value;
		}
	}

	public Workbook WorkbookData
	{
		get
		{
			// Lazy load. If Load returns early because the workbook part stream is missing,
			// workbook stays null, and each later read calls Load again.
			if (this.workbook == null)
				this.Load();

			return this.workbook;
		}
		set
		{
			// Replaces the workbook without triggering Load.
			this.workbook = value;
		}
	}

	internal NamedTextList Sheets
	{
		get
		{
			return this.sheets;
		}
	}

	internal ExternalLinkPartCollection DefinedNames
	{
		get
		{
			return this.definedNames;
		}
	}

	internal RelationshipsPart Relationships
	{
		get
		{
			return this.relationships;
		}
	}

	public string PartPath
	{
		get
		{
			return this.partPath;
		}
	}

	public void Save(ContentTypesPart contentTypes, Workbook workbook, PackageXmlWriter writer)
	{
		// Save runs the first constructor's lists, so it needs that constructor. The order
		// matters: external link ids must exist before the workbook XML refers to them, and every
		// relationships.Add must happen before the relationships part is written.
		if (this.storageStream != null)
		{
			writer.BeginEntry(this.storagePartName);
			writer.CopyFromStream(this.storageStream);
			contentTypes.AddOverride(this.storagePartName, ResourceStrings.DecodeString("", 60393));
		}

		if (workbook.FunctionNames != null && workbook.FunctionNames.Count > 0)
		{
			this.definedNames = new ExternalLinkPartCollection();
			this.externalLinkIds = new StringList();
			this.externalLinkNames = new StringList();

			for (int index = 0; index < workbook.FunctionNames.Count; ++index)
			{
				// Only entries whose Kind is 1 or 8 become parts. The index passed along is the
				// position in FunctionNames, so skipped entries leave gaps in the numbering.
				if (workbook.FunctionNames[index].Kind == (CellKind2)1 || workbook.FunctionNames[index].Kind == (CellKind2)8)
				{
					string partName = ExternalLinkPart.WriteSheetDrawing(contentTypes, writer, index, workbook.FunctionNames[index]);
					string id = this.relationships.Add(ResourceStrings.DecodeString("", 61616), partName);
					this.externalLinkIds.Add(id);
					this.externalLinkNames.Add(workbook.FunctionNames[index].RawText);
				}
			}
		}

		if (workbook.CellFormatRecords != null && workbook.CellFormatRecords.Count > 0)
		{
			// Tables are numbered from 1, so list entry 0 is written as table 1.
			for (int index = 0; index < workbook.CellFormatRecords.Count; ++index)
				TableXml.WriteTable(contentTypes, writer, index + 1, workbook.CellFormatRecords[index]);
		}

		for (int index = 0; index < this.chartsheets.Count; ++index)
			(this.chartsheets[index] as ChartsheetPart).WriteSheet(contentTypes, writer);

		// Each SheetPart is saved with the workbook sheet at the same list position.
		for (int index = 0; index < this.Sheets.Count; ++index)
			this.Sheets[index].Save(contentTypes, writer, workbook.Sheets[index], index);

		writer.BeginEntry(this.PartPath);
		this.WriteWorkbook(workbook, writer.Writer);

		// Checked only after all sheet parts are written. It is registered after the workbook XML,
		// which therefore does not depend on it, but before the relationships part is serialized.
		if (this.package.SharedStrings.Count != 0)
			this.relationships.Add(ResourceStrings.DecodeString("", 63309), this.package.SharedStrings.PartName);

		writer.BeginEntry(this.relationships.Uri);
		this.relationships.WriteTo(this.PartPath, writer.Writer);

		// The workbook part's content type is chosen by whether a storage stream was present.
		if (this.storageStream != null)
			contentTypes.AddOverride(this.PartPath, ResourceStrings.DecodeString("", 60211));
		else
			contentTypes.AddOverride(this.PartPath, ResourceStrings.DecodeString("", 61481));
	}

	/// <summary>
	/// Writes the workbook root element. The order of calls here fixes the order of its child
	/// elements in the output.
	/// </summary>
	private void WriteWorkbook(Workbook workbook, XmlWriter writer)
	{
		// Passing true makes XmlWriter emit standalone="yes" in the XML declaration.
		writer.WriteStartDocument(true);
		writer.WriteStartElement(ResourceStrings.DecodeString("", 62943), ResourceStrings.DecodeString("", 60302));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 57452), ResourceStrings.DecodeString("", 58725), null, ResourceStrings.DecodeString("", 62245));
		this.WriteFileVersion(writer);
		FileSharingXml.WriteElement(writer, workbook);
		ElementAttributeXml.WriteAttributes(writer, workbook);
		SheetInfoXml.WriteSheetInfo(writer, workbook);
		this.WriteSheets(writer);
		this.WriteExternalReferences(writer);
		this.WriteDefinedNames(workbook, writer);
		FlagXml.WriteOptionalElement(writer, workbook);
		this.WritePivotCaches(writer);
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	/// <summary>
	/// Writes a single element of four attributes. Three have fixed decoded values, and the last
	/// carries the assembly version from LicenseInfo2.
	/// </summary>
	private void WriteFileVersion(XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 60226));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 57369), ResourceStrings.DecodeString("", 61311));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 59112), ResourceStrings.DecodeString("", 63523));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61613), ResourceStrings.DecodeString("", 63523));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 63141), LicenseInfo2.GetAssemblyVersion());
		writer.WriteEndElement();
	}

	private void WriteSheets(XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 63698));

		// Chart sheets get consecutive numbers starting at 1 in list order. Worksheets below use
		// their own SheetId instead.
		int sheetNumber = 0;
		for (int index = 0; index < this.chartsheets.Count; ++index)
		{
			ChartsheetPart chartsheetFile = this.chartsheets[index] as ChartsheetPart;
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60017));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58347), chartsheetFile.WorkbookTitle);
			sheetNumber = sheetNumber + 1;
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61884), sheetNumber.ToString());
			string id = this.chartsheetRelationshipIds[index] as string;
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 57350), ResourceStrings.DecodeString("", 62454), ResourceStrings.DecodeString("", 62990), id);

			// The state attribute is written only for non-visible sheets, as the enum member name
			// with its first letter lowered.
			if (chartsheetFile.State != Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible)
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 60913), ColorUtility.LowerFirstLetter(chartsheetFile.State.ToString()));

			writer.WriteEndElement();
		}

		for (int index = 0; index < this.sheets.Count; ++index)
		{
			SheetPart sheetFile = this.sheets[index];
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60017));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58347), sheetFile.SheetKey);
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61884), sheetFile.SheetId.ToString());
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 57350), ResourceStrings.DecodeString("", 62454), ResourceStrings.DecodeString("", 62990), this.sheetRelationshipIds[index]);

			if (sheetFile.Visibility != Bytescout.Spreadsheet.OpenXML.Types.SheetState.visible)
				writer.WriteAttributeString(ResourceStrings.DecodeString("", 60913), ColorUtility.LowerFirstLetter(sheetFile.Visibility.ToString()));

			writer.WriteEndElement();
		}

		writer.WriteEndElement();
	}

	private void WriteExternalReferences(XmlWriter writer)
	{
		// Emits nothing unless Save registered at least one external link part.
		if (this.externalLinkIds == null || this.externalLinkIds.Count <= 0)
			return;

		writer.WriteStartElement(ResourceStrings.DecodeString("", 63596));

		for (int index = 0; index < this.externalLinkIds.Count; ++index)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 63545));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 57842), ResourceStrings.DecodeString("", 61160), ResourceStrings.DecodeString("", 63592), this.externalLinkIds[index]);
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
	}

	private void WriteDefinedNames(Workbook workbook, XmlWriter writer)
	{
		// Entries with null or empty token lists are skipped, but the container element is still
		// written when at least one entry exists.
		if (workbook.Formulas == null || workbook.Formulas.Count <= 0)
			return;

		writer.WriteStartElement(ResourceStrings.DecodeString("", 62911));

		for (int index = 0; index < workbook.Formulas.Count; ++index)
		{
			if (workbook.Formulas[index].FormulaTokens != null && workbook.Formulas[index].FormulaTokens.Size > 0)
				DefinedNameXml.WriteDefinedName(writer, workbook.Formulas[index], workbook.Sheets[0], this);
		}

		writer.WriteEndElement();
	}

	private void WritePivotCaches(XmlWriter writer)
	{
		// Writes one child per map entry, holding the numeric key and the relationship id stored
		// by the first constructor.
		if (this.pivotCaches == null || this.pivotCaches.Count <= 0)
			return;

		writer.WriteStartElement(ResourceStrings.DecodeString("", 61640));

		for (int index = 0; index < this.pivotCaches.Count; ++index)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 60571));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63658), this.pivotCaches.GetKeyAt(index).ToString());
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61294), ResourceStrings.DecodeString("", 62264), ResourceStrings.DecodeString("", 59307), this.pivotCaches.GetValueAt(index));
			writer.WriteEndElement();
		}

		writer.WriteEndElement();
	}

	private void ReadSheets(XmlReader reader, int index)
	{
		// An empty container has no children to read, and reading on would consume the following
		// sibling.
		if (reader.IsEmptyElement)
			return;

		int depth = reader.Depth;

		// Reads until the reader leaves the container's subtree. Each matching child resolves its
		// relationship id to a target relative to the workbook part's directory. For example, a
		// part path of a/b.xml and a target of c/d.xml combine to a/c/d.xml once the separators
		// are turned into '/'.
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58633))
			{
				string path = System.IO.Path.GetDirectoryName(this.partPath);
				string partName = this.relationships[reader.GetAttribute(ResourceStrings.DecodeString("", 58455))].Target;
				partName = System.IO.Path.Combine(path, partName);
				partName = partName.Replace(System.IO.Path.DirectorySeparatorChar, '/');
				SheetPart sheetFile = new SheetPart(this.package, reader, partName, index);
				this.sheets.Add(sheetFile);
				// Every sheet found in one container gets the same index, the container count
				// passed in by Load.
				this.workbook.Sheets.Add(sheetFile.SheetKey);
			}
		}
	}

	private void ReadPivotCache(System.Xml.XmlReader reader)
	{
		if (this.pivotCaches == null)
			this.pivotCaches = new UintStringMap();

		// uint.Parse throws if the attribute is missing or is not an integer, and so does the
		// relationship lookup for an unknown id.
		uint cacheId = uint.Parse(reader.GetAttribute(ResourceStrings.DecodeString("", 61098)), System.Globalization.NumberStyles.Integer);
		string targetUri = this.relationships[reader.GetAttribute(ResourceStrings.DecodeString("", 58115))].Target;
		this.pivotCaches.Add(cacheId, targetUri);
	}

	// Extract
	private void Load()
	{
		// Starts a fresh sheet list, so sheets from any earlier load are dropped.
		this.sheets = new NamedTextList();
		// Tries one content-type override first and falls back to a second when the first is
		// absent.
		this.partPath = this.package.ContentTypes.GetOverride(ResourceStrings.DecodeString("", 59845));

		if (this.partPath == null)
			this.partPath = this.package.ContentTypes.GetOverride(ResourceStrings.DecodeString("", 58078));

		this.relationships = new RelationshipsPart(this.package, this.partPath);
		Stream stream = this.package.GetPartStream(this.partPath);

		if (stream == null)
			return;

		System.Collections.Generic.List<System.Drawing.Image> list = null;
		this.encryptor = new FileEncryptor();

		// Scans every package part. Parts whose content type contains any of six substrings go to
		// the encryptor, and those matching one of those substrings are also decoded as images.
		// Parts that fail to decode are skipped without error.
		for (int count = 0; count < this.package.Parts.Count; ++count)
		{
			string contentType = this.package.Parts[count].ContentType;

			if (contentType.IndexOf(ResourceStrings.DecodeString("", 59623)) > -1 || contentType.IndexOf(ResourceStrings.DecodeString("", 59417)) > -1 || contentType.IndexOf(ResourceStrings.DecodeString("", 61548)) > -1 || contentType.IndexOf(ResourceStrings.DecodeString("", 61771)) > -1 || contentType.IndexOf(ResourceStrings.DecodeString("", 63471)) > -1 || contentType.IndexOf(ResourceStrings.DecodeString("", 60048)) > -1)
				this.encryptor.Add(this.package.Parts[count]);

			if (contentType.IndexOf(ResourceStrings.DecodeString("", 62027)) > -1)
				++this.drawingCount;

			if (contentType.IndexOf(ResourceStrings.DecodeString("", 61771)) > -1)
			{
				if (list == null)
					list = new System.Collections.Generic.List<System.Drawing.Image>();

				try
				{
					// Rewinds the part stream so that image decoding starts at its first byte.
					this.package.Parts[count].Stream.Position = 0L;
					var image = System.Drawing.Image.FromStream(this.package.Parts[count].Stream);
					list.Add(image);
				}
				catch (System.Exception)
				{
				}
			}
		}

		this.storagePartName = this.package.ContentTypes.GetOverride(ResourceStrings.DecodeString("", 61539));
		this.tablePartNames = this.package.ContentTypes.GetOverrideList(ResourceStrings.DecodeString("", 60930));
		System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream);
		// DTDs are ignored and no resolver is set, so external resources named in the XML are not
		// fetched.
		reader.DtdProcessing = DtdProcessing.Ignore;
		reader.XmlResolver = null;
		this.workbook = new Workbook(this.options);

		if (list != null)
			this.workbook.Images = list;

		if (this.encryptor.Count > 0)
			this.workbook.Encryptor = this.encryptor;

		var cultureInfo1 = this.workbook.Locale;
		// Both locales are switched to one fixed culture while parsing and restored at the end of
		// the try block. If parsing throws, the restore is skipped.
		this.workbook.Locale = new System.Globalization.CultureInfo(ResourceStrings.DecodeString("", 58606));
		var cultureInfo2 = this.workbook.AddInFunctionLocale;
		this.workbook.AddInFunctionLocale = new System.Globalization.CultureInfo(ResourceStrings.DecodeString("", 58606));
		// Requires the styles part to contain at least one font.
		this.workbook.DefaultFont = this.package.Styles.Fonts[0];

		if (this.package.Styles.CustomProperties != null && this.package.Styles.CustomProperties.Count > 0)
			this.workbook.Names.HighStrings = this.package.Styles.CustomProperties;

		if (this.package.Styles.IndexedColors != null)
		{
			// Copies IndexedColors[8] through IndexedColors[Length-3] into Palette[0] onward. With
			// 64 entries, count runs from 0 to 53, so Palette[53] receives entry 61. With 10 or
			// fewer entries, nothing is copied.
			for (int count = 0; count < this.package.Styles.IndexedColors.Length - 10; ++count)
				this.workbook.Palette[count] = this.package.Styles.IndexedColors[count + 8];
		}

		if (this.package.Styles.DifferentialFormats != null)
			this.workbook.ExternalLinks = this.package.Styles.DifferentialFormats;

		// Table parts are read before the workbook XML, so the workbook already holds its tables
		// when sheets load.
		if (this.tablePartNames != null)
		{
			this.workbook.CellFormatRecords = new System.Collections.Generic.List<CellFormatRecord>();

			for (int index = 0; index < this.tablePartNames.Count; ++index)
				TableXml.ReadTables(this.package, this.tablePartNames[index], this.workbook);
		}

		// Stays true unless the flag element is present and FlagXml reads false.
		bool autoRecalculate = true;
		int sheetIndex = 0;

		try
		{
			// The outer loop skips everything up to the root element. The inner loop then checks
			// every start element in the root's subtree, not only its direct children.
			while (reader.Read())
			{
				if (!reader.IsStartElement() || reader.LocalName != ResourceStrings.DecodeString("", 61250))
					continue;

				int depth = reader.Depth;

				while (reader.Read() && reader.Depth > depth)
				{
					if (!reader.IsStartElement())
						continue;

					string localName = reader.LocalName;

					if (localName == ResourceStrings.DecodeString("", 57903))
					{
						FileSharingXml.ReadAttributes(reader, this.workbook);
					}
					else if (localName == ResourceStrings.DecodeString("", 59719))
					{
						ElementAttributeXml.ReadAttributes(reader, this.workbook);
					}
					else if (localName == ResourceStrings.DecodeString("", 61255))
					{
						SheetInfoXml.ReadSheetInfo(reader, this.workbook.View);
					}
					else if (localName == ResourceStrings.DecodeString("", 59401))
					{
						this.ReadSheets(reader, sheetIndex);
						// Counts sheet containers, so the sheets from the n-th container all
						// receive index n.
						sheetIndex++;
					}
					else if (localName == ResourceStrings.DecodeString("", 58367))
					{
						autoRecalculate = FlagXml.ReadFlagAttributes(reader);
					}
					else if (localName == ResourceStrings.DecodeString("", 58546))
					{
						// `continue` stays in the inner loop. It skips only the nested read, which
						// would otherwise step past an empty element.
						if (reader.IsEmptyElement)
							continue;

						int namesDepth = reader.Depth;

						while (reader.Read() && reader.Depth > namesDepth)
						{
							if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58971))
								this.workbook.Formulas.Add(DefinedNameXml.ReadDefinedName(reader, this.workbook));
						}
					}
					else if (localName == ResourceStrings.DecodeString("", 60102))
					{
						if (reader.IsEmptyElement)
							continue;

						int linksDepth = reader.Depth;

						while (reader.Read() && reader.Depth > linksDepth)
						{
							if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 61573))
							{
								string path = System.IO.Path.GetDirectoryName(this.partPath);
								string targetUri = this.relationships[reader.GetAttribute(ResourceStrings.DecodeString("", 62418))].Target;
								targetUri = System.IO.Path.Combine(path, targetUri);
								targetUri = targetUri.Replace(System.IO.Path.DirectorySeparatorChar, '/');
								ExternalLinkPart.ReadExternalLink(this.package, targetUri, this.workbook);
							}
						}
					}
					else if (localName == ResourceStrings.DecodeString("", 61610))
					{
						if (reader.IsEmptyElement)
							continue;

						int cachesDepth = reader.Depth;

						while (reader.Read() && reader.Depth > cachesDepth)
						{
							if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 63410))
								this.ReadPivotCache(reader);
						}
					}
				}
			}

			// Sheet parts load only after the whole workbook XML is parsed, in the order they were
			// found, so defined names, links and view data are already on the workbook.
			IEnumerator enumerator = this.sheets.Enumerate();
			using (enumerator as IDisposable)
			{
				while (enumerator.MoveNext())
					((SheetPart)enumerator.Current).Load(this.workbook);
			}

			if (this.storagePartName != null)
				this.workbook.Storage = this.package.GetPartStream(this.storagePartName);

			if (this.pivotCaches != null)
				this.workbook.StringMap = this.pivotCaches;

			// ActiveTab must index an existing sheet. SelectedTabCount is then rebuilt from the
			// sheets' Highlighted flags; with two of three sheets flagged, it becomes 2.
			this.workbook.Sheets[(int)this.workbook.View.ActiveTab].Layout.Bordered = true;
			this.workbook.View.SelectedTabCount = 0;

			for (int index = 0; index < this.workbook.Sheets.Count; ++index)
			{
				if (this.workbook.Sheets[index].Layout.Highlighted)
					this.workbook.View.SelectedTabCount++;
			}

			this.workbook.Locale = cultureInfo1;
			this.workbook.AddInFunctionLocale = cultureInfo2;
			this.workbook.AutoRecalculate = autoRecalculate;
		}
		finally
		{
			// Runs whether parsing succeeded or threw.
			reader.Close();
		}
	}

	/// <summary>
	/// Returns the first position of the name in the list built by Save, or -1 if the name is
	/// absent. The list is null until Save has processed at least one FunctionNames entry.
	/// </summary>
	internal int GetDefinedNameSheetId(string name)
	{
		return this.externalLinkNames.IndexOf(name);
	}
}
