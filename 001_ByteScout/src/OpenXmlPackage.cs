using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// An OpenXML spreadsheet package (.xlsx): the zip archive of parts and the parts the workbook is
/// read from or written with. Reading takes the archive's parts with their content types, the
/// root relationships, the document properties (Theme), the styles and the shared strings; the
/// workbook part itself is read on the first use of Workbook, once Context.Owner is set. Writing
/// makes fresh content types, styles and shared strings, writes the workbook and its sheets
/// (which fill the styles and shared strings), then those parts, the root relationships and the
/// content types.
/// </summary>
internal class OpenXmlPackage : IDisposable
{
	private PackageArchive archive;
	private readonly List<PackagePart> parts = new List<PackagePart>();
	private readonly PackageContext context = new PackageContext();
	private ContentTypesPart contentTypes;
	private RelationshipsPart rootRelationships;
	private ThemeLoader theme;
	private StylesPart styles;
	private SharedStringTable sharedStrings;
	private WorkbookFile workbookFile;
	private Workbook workbook;

	// Running numbers of the parts of one kind, for the part names made while writing.
	internal int ImageCount;
	internal int ChartCount;
	internal int DrawingCount;
	internal int ChartsheetCount;
	internal int ActiveXControlCount;
	internal int BackgroundImageCount;

	/// <summary>
	/// The drawing part being read or written, whose relationships resolve the pictures in it.
	/// </summary>
	internal DrawingPart CurrentDrawing;

	public OpenXmlPackage()
	{
	}

	/// <summary>
	/// A package whose workbook belongs to <paramref name="owner"/>.
	/// </summary>
	public OpenXmlPackage(CacheEvents owner)
	{
		context.Owner = owner;
	}

	/// <summary>
	/// The document that owns the workbook (the reader gives it to the new Workbook) and the
	/// number of sheets being read or written.
	/// </summary>
	internal PackageContext Context
	{
		get { return context; }
	}

	/// <summary>
	/// The parts of the archive with their content types, in archive order.
	/// </summary>
	internal List<PackagePart> Parts
	{
		get { return parts; }
	}

	internal ContentTypesPart ContentTypes
	{
		get { return contentTypes; }
	}

	/// <summary>
	/// The package's own relationships (_rels/.rels): the workbook part and the document
	/// properties.
	/// </summary>
	internal RelationshipsPart RootRelationships
	{
		get { return rootRelationships; }
	}

	internal ThemeLoader Theme
	{
		get { return theme; }
	}

	internal StylesPart Styles
	{
		get { return styles; }
	}

	internal SharedStringTable SharedStrings
	{
		get { return sharedStrings; }
	}

	internal WorkbookFile WorkbookFile
	{
		get { return workbookFile; }
	}

	/// <summary>
	/// The workbook read from the package; it is read on first use.
	/// </summary>
	public Workbook Workbook
	{
		get
		{
			if (workbook == null && archive != null)
			{
				workbookFile = new WorkbookFile(this);
				workbookFile.Options = context.Owner;
				workbook = workbookFile.WorkbookData;
			}
			return workbook;
		}
	}

	public void Load(Stream stream, bool closeSource)
	{
		LoadArchive(new PackageArchive(stream, closeSource));
	}

	public void LoadStream(Stream stream, bool closeSource)
	{
		Load(stream, closeSource);
	}

	public void LoadArchive(PackageArchive source)
	{
		archive = source;
		workbook = null;
		parts.Clear();
		contentTypes = new ContentTypesPart(this);
		for (int i = 0; i < archive.Count; i++)
		{
			PackageEntry entry = archive[i];
			parts.Add(new PackagePart(entry.Name, contentTypes.GetContentType(entry.Name), entry.Data));
		}
		rootRelationships = new RelationshipsPart(this, "");
		theme = new ThemeLoader(this);
		styles = new StylesPart(this);
		sharedStrings = new SharedStringTable(this);
	}

	/// <summary>
	/// The content of the part at <paramref name="path"/> (with or without a leading '/'), read
	/// from its start, or null when the package has no such part.
	/// </summary>
	public Stream GetPartStream(string path)
	{
		if (path == null || archive == null)
			return null;
		string name = path.TrimStart('/');
		for (int i = 0; i < archive.Count; i++)
		{
			PackageEntry entry = archive[i];
			if (string.Equals(entry.Name.TrimStart('/'), name, StringComparison.OrdinalIgnoreCase))
				return new MemoryStream(entry.Data.ToArray(), false);
		}
		return null;
	}

	public void WriteToFile(CacheEvents owner, string fileName)
	{
		using (PackageXmlWriter writer = new PackageXmlWriter(fileName))
		{
			Write(owner, writer);
		}
	}

	public void WriteToStream(CacheEvents owner, Stream stream)
	{
		using (PackageXmlWriter writer = new PackageXmlWriter(stream))
		{
			Write(owner, writer);
		}
	}

	private void Write(CacheEvents owner, PackageXmlWriter writer)
	{
		context.Owner = owner;
		context.SheetCount = owner.GetSheetCount();
		contentTypes = new ContentTypesPart();
		styles = new StylesPart();
		sharedStrings = new SharedStringTable();
		workbookFile = new WorkbookFile(this, owner);
		workbookFile.Save(contentTypes, owner.Worksheets, writer);
		sharedStrings.Save(contentTypes, writer);
		styles.Save(contentTypes, owner.Worksheets, writer);
		rootRelationships = new RelationshipsPart("");
		rootRelationships.Add(WorkbookFile.OfficeDocumentRelationshipType, workbookFile.PartPath);
		writer.BeginEntry(rootRelationships.Uri);
		rootRelationships.WriteTo("", writer.Writer);
		writer.BeginEntry(ContentTypesPart.ContentTypesPartName);
		contentTypes.WriteTo(writer.Writer);
	}

	public void Dispose()
	{
		if (archive != null)
		{
			archive.Dispose();
			archive = null;
		}
	}
}
