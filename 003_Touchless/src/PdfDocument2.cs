/*
 * Wraps a PDF as an object model that can be created empty, loaded from a path or stream, edited
 * and written back out. Loading runs a parser over the stream, retries once after dropping bytes
 * ahead of the PDF header, and splits the parsed record table into document info, catalog and
 * encryption options. Saving first draws text layers onto every page; CreateWriter then refreshes
 * destinations and actions, visits the info and catalog dictionaries into a fresh record table,
 * and hands it to a file writer along with the annotation id and security config set by the Add
 * methods. FinalizePages separately flattens form fields into page content and prunes named
 * destinations. A FileStream opened from a path is owned by the instance and is released on
 * Dispose, on reload and just before writing.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using Bytescout.PDF;

internal class PdfDocument2 : IDisposable
{
	/// <summary>
	/// Backs Title, Subject and Content, and is replaced only through the Settings setter.
	/// </summary>
	private LicenseManager settings = new LicenseManager();
	private DocumentInfo documentInfo;
	private DocumentCatalog documentCatalog;
	/// <summary>
	/// Rebuilt by every SetEncryption call. For a loaded file it holds the passwords, revision and
	/// permissions read from the parsed encryption info, and BuildInfo consumes it when the
	/// document is written.
	/// </summary>
	private PdfEncryptionOptions encryptionOptions;
	private DocumentRenderMode renderMode = DocumentRenderMode.Normal;
	/// <summary>
	/// Set only when this instance opened the file itself. A stream passed in by a caller is never
	/// stored here, so Dispose and CreateWriter never close a caller's stream.
	/// </summary>
	private FileStream fileStream;
	/// <summary>
	/// Written by the Add methods and read by FindAnnotationObjectIndex at write time. Each call
	/// overwrites it, so only the id from the most recent call is looked up.
	/// </summary>
	private string annotationId;
	/// <summary>
	/// Created by the Add methods and passed to the PdfFileWriter in CreateWriter.
	/// </summary>
	private PdfSecurityConfig securityConfig;
	private string caption;
	/// <summary>
	/// When set, CreateWriter copies it into both Info.Creator and Info.Producer.
	/// </summary>
	private string author;
	/// <summary>
	/// When set, CreateWriter copies it into Info.CreationDate and into the record table timestamp.
	/// This overrides the value the default constructor stamps.
	/// </summary>
	private DateTime? creationDate;
	/// <summary>
	/// Passed to the record table's Legacy flag in CreateWriter.
	/// </summary>
	private bool compressStreams;
	private bool autoDraw;
	/// <summary>
	/// Document-wide text elements that DrawLayers paints onto every page, before each page's own
	/// Marks.
	/// </summary>
	private ObjectCollection2 layers;
	private ResourceRegistry resourceMap;
	/// <summary>
	/// Defaults to true. The Append methods pass its negation to ImportPages, so by default that
	/// argument is false.
	/// </summary>
	private bool isMerging = true;
	/// <summary>
	/// Holds the record table produced by the last load, and stays null for a document created
	/// empty.
	/// </summary>
	private RecordTable trailer;

	internal LicenseManager Settings
	{
		get { return settings; }
		set { settings = value; }
	}

	public string Title
	{
		get { return Settings.LicenseKey; }
		set { Settings.LicenseKey = value; }
	}

	public string Subject
	{
		get { return Settings.LicenseOwner; }
		set { Settings.LicenseOwner = value; }
	}

	/// <summary>
	/// Returns the catalog entry decoded with Encoding.Default, but only when that entry is a
	/// stream. A missing catalog, a missing entry, an entry whose text matches the second table
	/// string, a non-stream entry or any failure while reading the data all give null.
	/// </summary>
	public string PlainText
	{
		get
		{
			if (documentCatalog == null)
				return null;

			PdfObject value = documentCatalog.GetDictionary()[StringTable.Get(245344)];
			if (value == null || value.ToString() == StringTable.Get(245369))
				return null;

			try
			{
				PdfStream2 stream = value as PdfStream2;
				if (stream != null)
				{
					byte[] data = stream.GetData().ToArray();
					return Encoding.Default.GetString(data);
				}
			}
			catch (Exception)
			{
				return null;
			}

			return null;
		}
	}

	public DocumentInfo Info
	{
		get { return documentInfo; }
	}

	public PdfEncryptionOptions Catalog
	{
		get { return encryptionOptions; }
	}

	public PageCollection Pages
	{
		get { return documentCatalog.OptionalContent; }
	}

	public bool AutoDraw
	{
		get { return autoDraw; }
		// The value is mirrored into the catalog's IsModified flag whenever a catalog exists.
		set
		{
			autoDraw = value;
			if (documentCatalog != null)
			{
				documentCatalog.IsModified = value;
			}
		}
	}

	public DocumentRenderMode RenderMode
	{
		get { return renderMode; }
		set { renderMode = value; }
	}

	public OptionsWrapper Outlines
	{
		get { return documentCatalog.Outlines; }
	}

	public EmbeddedFileCollection Resources
	{
		get { return documentCatalog.Names.EmbeddedFiles; }
	}

	public OutlineCollection Annotations
	{
		get { return documentCatalog.Pages; }
	}

	internal ResourceRegistry2 Structure
	{
		get { return documentCatalog.Resources; }
	}

	public ObjectCollection2 Layers
	{
		get { return layers; }
		private set { layers = value; }
	}

	public PageLabelCollection Destinations
	{
		get { return documentCatalog.Form; }
	}

	public BlendKind2 Encryption
	{
		get { return documentCatalog.Permissions; }
		set { documentCatalog.Permissions = value; }
	}

	public EncryptionSettings Security
	{
		get { return documentCatalog.Encryption; }
		set { documentCatalog.Encryption = value; }
	}

	public Action2 Header
	{
		get { return documentCatalog.OpenAction; }
		set { documentCatalog.OpenAction = value; }
	}

	public Appearance Footer
	{
		get { return documentCatalog.FifthContainer; }
		set { documentCatalog.FifthContainer = value; }
	}

	public Appearance Background
	{
		get { return documentCatalog.ThirdContainer; }
		set { documentCatalog.ThirdContainer = value; }
	}

	public Appearance Border
	{
		get { return documentCatalog.FirstContainer; }
		set { documentCatalog.FirstContainer = value; }
	}

	public Appearance Overlay
	{
		get { return documentCatalog.FourthContainer; }
		set { documentCatalog.FourthContainer = value; }
	}

	public Appearance Stamp
	{
		get { return documentCatalog.SecondContainer; }
		set { documentCatalog.SecondContainer = value; }
	}

	public ResourceSet Outline
	{
		get { return documentCatalog.Info; }
	}

	public ResourceRegistry ResourceMap
	{
		get { return resourceMap; }
		private set { resourceMap = value; }
	}

	/// <summary>
	/// Gives the full version of the executing assembly with all of its parts, while
	/// GetProducerString drops the last part.
	/// </summary>
	public string LibraryVersion
	{
		get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
	}

	/// <summary>
	/// Builds a new ReportInfo on each read, so two reads do not return the same object.
	/// </summary>
	public ReportInfo Content
	{
		get { return Settings.BuildLicenseInfo(); }
	}

	public string Caption
	{
		get { return caption; }
		set { caption = value; }
	}

	public bool IsMerging
	{
		get { return isMerging; }
		set { isMerging = value; }
	}

	internal RecordTable Trailer
	{
		get { return trailer; }
		set { trailer = value; }
	}

	/// <summary>
	/// Starts an empty document. The null arguments make SetEncryption, SetInfo and SetCatalog
	/// build fresh objects. The producer string becomes the info identifier and the current local
	/// time becomes the creation date.
	/// </summary>
	public PdfDocument2()
	{
		Initialize();
		SetEncryption(null);
		SetInfo(null);
		SetCatalog(null);
		Info.SetIdentifier(GetProducerString());
		Info.CreationDate = DateTime.Now;
	}
	/// <summary>
	/// On a CacheException that escapes both parse attempts in LoadFromStream, the file handle is
	/// closed before rethrowing, so a failed constructor does not leave the file locked. Other
	/// exception types propagate with the handle still in fileStream.
	/// </summary>
	public PdfDocument2(string filePath, string password)
	{
		Initialize();
		try
		{
			fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			LoadFromStream(fileStream, password);
		}
		catch(CacheException)
		{
			fileStream?.Dispose();
			fileStream = null;
			throw;
		}
	}
	public PdfDocument2(string filePath) : this(filePath, "")
	{
	}
	/// <summary>
	/// The caller keeps ownership of the stream, because fileStream stays null on this path.
	/// </summary>
	public PdfDocument2(Stream stream, string password)
	{
		Initialize();
		LoadFromStream(stream, password);
	}
	public PdfDocument2(Stream stream) : this(stream, "")
	{
	}
	/// <summary>
	/// Tries the stream as it is first. A CacheException triggers one retry on the stream returned
	/// by SkipLeadingGarbage, and a second CacheException propagates to the caller.
	/// </summary>
	private void LoadFromStream(Stream stream, string password)
	{
		try
		{
			PdfParser comp = new PdfParser(stream);
			LoadFromParser(comp, password);
		}
		catch (CacheException)
		{
			stream = SkipLeadingGarbage(stream);
			PdfParser comp = new PdfParser(stream);
			LoadFromParser(comp, password);
		}
	}
	/// <summary>
	/// Scans line by line until a line containing "%PDF-" and returns a copy of everything after
	/// the last line before it. If the first line already holds "%PDF-", or the stream is empty,
	/// the original stream comes back unchanged.
	/// </summary>
	private static Stream SkipLeadingGarbage(Stream stream)
	{
		long startOffset = -1;
		long endOffset = -1;

		// Scanning starts from byte 0 no matter where the stream was positioned, which is why the
		// stream must be seekable.
		stream.Position = 0;

		string s;
		// ReadAsciiLine returning null marks end of stream; the loop then stops without having
		// found "%PDF-".
		for (s = TextHelpers.ReadAsciiLine(stream); s != null && s.IndexOf("%PDF-") == -1; s = TextHelpers.ReadAsciiLine(stream))
		{
			// startOffset only records that at least one line came before the header. Its value is
			// never used as a position.
			if (startOffset == -1)
				startOffset = 0;

			// After each non-header line this is the byte just past that line, so when the loop
			// ends it points at the start of the "%PDF-" line. If no header is found, it points at
			// the end of the stream and the copy comes out empty.
			endOffset = stream.Position;
		}

		if (startOffset == -1 || endOffset == -1)
			return stream;

		stream.Position = endOffset;

		byte[] buf = new byte[8192];
		// Capacity is the number of bytes left from endOffset, so the buffer does not need to
		// grow. For example, a 10,000-byte stream with 200 bytes of leading lines gets 9,800.
		MemoryStream ms = new MemoryStream((int)(stream.Length - endOffset));

		int read;
		while ((read = stream.Read(buf, 0, buf.Length)) > 0)
		{
			ms.Write(buf, 0, read);
		}

		return ms;
	}
	/// <summary>
	/// Shared by every constructor. It makes the resource registry and an empty layer collection
	/// before any load, so ResourceMap and Layers are never null.
	/// </summary>
	private void Initialize()
	{
		ResourceMap = new ResourceRegistry(this);
		Layers = new ObjectCollection2();
	}
	/// <summary>
	/// Dispose(false) does nothing, so the finalizer releases nothing. An undisposed FileStream is
	/// left to its own finalizer.
	/// </summary>
	~PdfDocument2()
	{
		Dispose(false);
	}
	public void Dispose()
	{
		Dispose(true);
	}
	/// <summary>
	/// Releases only the FileStream this instance opened and then clears the field, so calling it
	/// again is harmless.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			GC.SuppressFinalize(this);
			fileStream?.Dispose();
			fileStream = null;
		}
	}
	public void Open(string filePath)
	{
		Open(filePath, "");
	}
	/// <summary>
	/// The previous file handle is released before the new file is opened, so one instance never
	/// holds two files. On a CacheException the new handle is closed and the exception is rethrown.
	/// </summary>
	public void Open(string filePath, string password)
	{
		try
		{
			fileStream?.Dispose();
			fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			LoadFromStream(fileStream, password);
		}
		catch (CacheException)
		{
			fileStream?.Dispose();
			fileStream = null;
			throw;
		}
	}
	[ComVisible(false)]
	public void Load(Stream stream)
	{
		Load(stream, "");
	}
	[ComVisible(false)]
	public void Load(Stream stream, string password)
	{
		this.fileStream?.Dispose();
		this.fileStream = null;
		this.LoadFromStream(stream, password);
	}
	/// <summary>
	/// Draws pending layers into the page content before writing, so calling it again on the same
	/// instance paints the layer text a second time. CreateWriter closes the read handle first,
	/// which lets filePath be the file the document was opened from.
	/// </summary>
	public void Save(string filePath)
	{
		bool finalize = false;
		DrawWatermark(finalize);
		DrawLayers();
		CreateWriter().WriteToFile(filePath);
	}
	[ComVisible(false)]
	public void SaveTo(Stream stream)
	{
		try
		{
			bool finalize = true;
			DrawWatermark(finalize);
			DrawLayers();
			CreateWriter().WriteToStream(stream);
			stream.Flush();
		}
		catch (Exception ex)
		{
			Logger.Log(ex.ToString(), new object[0]);
			if (ex.InnerException != null)
			{
				Logger.Log("Inner Exception: " + ex.InnerException.ToString(), new object[0]);
			}
			throw;
		}
	}
	/// <summary>
	/// Builds a temporary document that shares the selected page objects, saves it and disposes it.
	/// </summary>
	public void SavePagesToFile(string filePath, int pageIndex, int pageCount)
	{
		using (PdfDocument2 pdfPartial = CreatePartialDocument(pageIndex, pageCount))
		{
			pdfPartial.Save(filePath);
		}
	}
	[ComVisible(false)]
	public void ExportPages(Stream stream, int pageIndex, int pageCount)
	{
		using (PdfDocument2 pdfPartial = CreatePartialDocument(pageIndex, pageCount))
		{
			pdfPartial.SaveTo(stream);
		}
	}
	/// <summary>
	/// The whole output is buffered in memory and then copied into a new array.
	/// </summary>
	public byte[] ToBytes()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			SaveTo(stream);
			return stream.ToArray();
		}
	}
	/// <summary>
	/// The page count is read once before the loop. The page objects are added as they are, with no
	/// ImportPages step.
	/// </summary>
	public void AppendPages(PdfDocument2 pdf)
	{
		if (pdf == null)
			throw new ArgumentNullException();

		int n = pdf.Pages.Count;
		for (int i = 0; i < n; i++)
		{
			Pages.Add(pdf.Pages[i]);
		}
	}
	public void SaveText(string filePath)
	{
		using (StreamWriter writer = new StreamWriter(filePath))
		{
			WritePagesText(writer);
		}
	}
	/// <summary>
	/// The writer is only flushed, not disposed, so the caller's stream stays open. StreamWriter
	/// defaults to UTF-8 without a byte order mark.
	/// </summary>
	public void WriteText(Stream stream)
	{
		var writer = new StreamWriter(stream);
		WritePagesText(writer);
		writer.Flush();
	}
	/// <summary>
	/// Each page is written as "Page #n", a blank line, the extracted text and another blank line,
	/// with n starting at 1.
	/// </summary>
	private void WritePagesText(StreamWriter writer)
	{
		int n = Pages.Count;
		for (int i = 0; i < n; i++)
		{
			writer.WriteLine("Page #{0}", i + 1);
			writer.WriteLine();
			writer.WriteLine(Pages[i].ExtractText());
			writer.WriteLine();
		}
	}
	/// <summary>
	/// Does nothing when the catalog has no embedded stream. Otherwise each page registers the
	/// stream in its resources and gets back a name, then paints it as an XObject at the end of its
	/// content.
	/// </summary>
	internal void RenderPageText()
	{
		PdfArray sourceInfo;
		PdfStream2 pageRef = documentCatalog.FindEmbeddedStream(out sourceInfo);
		if (pageRef == null)
			return;

		for (int j = 0; j < Pages.Count; j++)
		{
			string content = Pages[j].Resources.SetValue(ContextKey.RemoveText | ContextKey.RemoveTextLines, pageRef);
			// An offset is applied only when the info array has exactly four entries, and only the
			// first two are read. For example, Bounds.X 0, a page height of 792 and entries 10 and
			// 800 give a translation of (10, 8).
			if ((sourceInfo != null) && (sourceInfo.Count == 4))
			{
				PdfNumber sx = (PdfNumber)sourceInfo[0];
				PdfNumber sy = (PdfNumber)sourceInfo[1];

				var dx = (float)(Pages[j].Bounds.X + sx.GetValue());
				var dy = (float)(sy.GetValue() - Pages[j].Bounds.Height);

				new TransformOperator(1, 0, 0, 1, dx, dy).WriteTo(Pages[j].Content.Content);
			}

			new XObjectPaintOperator(content).WriteTo(Pages[j].Content.Content);
		}
	}
	/// <summary>
	/// Flattens a text field into page content. With no AP dictionary it draws the field's own
	/// value. With an AP dictionary that has no N stream it draws nothing.
	/// </summary>
	private void DrawEditBox(EditBoxField x, Page page)
	{
		string content = x.Value;
		PdfFont2 font = x.Font;
		var dotSize = new RectangleF(x.OffsetX, x.OffsetY, x.Width2, x.Height2);

		var rotate = new RenderSettings();
		switch (x.Alignment)
		{
			case AutoSizeMode.Left:
				rotate.Alignment = VerticalAlignment.Left;
				break;
			case AutoSizeMode.Center:
				rotate.Alignment = VerticalAlignment.Center;
				break;
			case AutoSizeMode.Right:
				rotate.Alignment = VerticalAlignment.Right;
				break;
		}
		rotate.Style = HorizontalAlignment.Center;

		// AutoSizeMode picks the RenderSettings Alignment, and Style is fixed to Center. Both are
		// reset below when the appearance stream is used.
		var annotationDictionary = x.Properties["AP"] as PdfDictionary2;
		if (annotationDictionary == null)
		{
			page.Content.DrawTextInRectWithOptions(content, font, new SolidBrush2(x.TextColor), dotSize, rotate);
			return;
		}

		var template = annotationDictionary["N"] as PdfStream2;
		if (template == null)
			return;

		var templateResources = template.Dictionary["Resources"] as PdfDictionary2;
		ExportProfile resources;
		// A template without a Resources entry gets a new empty one attached, so this call changes
		// the document even if nothing is drawn.
		if (templateResources == null)
		{
			resources = new ExportProfile();
			template.Dictionary.Set("Resources", resources.Root);
		}
		else
		{
			resources = new ExportProfile(templateResources);
		}

		var contentMatrices = new List<TextRun>();
		// Text runs are pulled from the normal appearance stream, starting from the identity
		// matrix [1 0 0 1 0 0].
		ContentTextParser.ExtractTextRuns(contentMatrices, new[]
		 {
			 1f, 0f, 0f, 1f, 0f, 0f
		 }, annotationDictionary["N"], resources);

		rotate.Alignment = VerticalAlignment.Left;
		rotate.Style = contentMatrices.Count > 1 ? HorizontalAlignment.Top : HorizontalAlignment.Center;

		int j = 0;
		while (j < contentMatrices.Count)
		{
			// Each run uses its own font, but the size and scale always come from the first run.
			font = CreateFont(contentMatrices[j].Font, contentMatrices[0].Size, contentMatrices[0].Scale);

			// The run's X offset moves the box to the right, and its Y offset is taken off the
			// height. For example, a field 100 units high and a run at Y 12 give a box 88 high,
			// except when there is only one run, which keeps the full height.
			var textRectangle = new RectangleF(dotSize.X + contentMatrices[j].Location.X, dotSize.Y, dotSize.Width, dotSize.Height - contentMatrices[j].Location.Y);

			if (contentMatrices.Count == 1)
				textRectangle.Height = dotSize.Height;

			page.Content.DrawTextInRectWithOptions(contentMatrices[j].Text.ToString(), font, new SolidBrush2(x.TextColor), textRectangle, rotate);

			j++;
		}
	}
	/// <summary>
	/// Flattens a checkbox. The first branch handles a checked box whose AP is missing or has no AS
	/// entry: it looks up the stream named by the field's AS in DR/Font. The second branch uses the
	/// name from AP's AS. In both branches a missing dictionary or name makes it return without
	/// drawing.
	/// </summary>
	private void DrawCheckBox(CheckBoxAnnotation x, Page page)
	{
		var apObj = x.Properties["AP"] as PdfDictionary2;

		if (x.IsChecked && (apObj == null || apObj["AS"] == null))
		{
			var pressState = x.Properties["AS"] as PdfName;
			var apd = x.Properties["DR"] as PdfDictionary2;
			if (apd == null)
				return;

			var apdA = apd["Font"] as PdfDictionary2;
			if (apdA == null || pressState == null)
				return;

			var apdAF = apdA[pressState.GetValue()] as PdfStream2;
			if (apdAF == null)
				return;

			var templateObj = apdAF.Dictionary["Resources"] as PdfDictionary2;
			ExportProfile resources;
			if (templateObj == null)
			{
				resources = new ExportProfile();
				apdAF.Dictionary.Set("Resources", resources.Root);
			}
			else
			{
				resources = new ExportProfile(templateObj);
			}

			var contentMatrices = new List<TextRun>();
			ContentTextParser.ExtractTextRuns(contentMatrices, new [] { 1f, 0f, 0f, 1f, 0f, 0f }, apdAF, resources);

			// Non-empty joined text from the appearance is drawn in the font of the first run.
			// Otherwise a ZapfDingbats character '4' is drawn instead.
			if (contentMatrices.Count > 0)
			{
				var content = ContentTextParser.JoinText(contentMatrices);
				var dotSize = new RectangleF(x.OffsetX + contentMatrices[0].Location.X, x.OffsetY + contentMatrices[0].Location.Y, x.Width2, x.Height2);

				if (!string.IsNullOrEmpty(content))
				{
					var font = CreateFont(contentMatrices[0].Font, contentMatrices[0].Size, contentMatrices[0].Scale);
					page.Content.DrawTextInRectWithOptions(content, font, new SolidBrush2(), dotSize, new RenderSettings());
					return;
				}

				// The glyph is as tall as the field minus a 1-unit border at the top and bottom,
				// and it is pushed right by half the leftover width. For example, a field 30 wide
				// and 20 high gives wH 18 and bH 6, so the box starts at (OffsetX+6, OffsetY+1)
				// and is 24 by 19.
				var borderWidth = 1;
				var wH = (int)(x.Height2 - 2 * borderWidth);
				var bH = (int)((x.Width2 - wH) / 2f);
				dotSize = new RectangleF(x.OffsetX + bH, x.OffsetY + borderWidth, x.Width2 - bH, x.Height2 - borderWidth);

				var checkFont = new PdfFont2("ZapfDingbats", wH);
				page.Content.DrawTextInRectWithOptions("\x34", checkFont, new SolidBrush2(), dotSize, new RenderSettings());
				return;
			}

			// Same glyph sizing as above, used when the appearance stream gives no text runs at
			// all.
			var borderWidth1 = 1;
			var wH1 = (int)(x.Height2 - 2 * borderWidth1);
			var bH1 = (int)((x.Width2 - wH1) / 2f);
			var dotSize1 = new RectangleF(x.OffsetX + bH1, x.OffsetY + borderWidth1, x.Width2 - bH1, x.Height2 - borderWidth1);

			var font1 = new PdfFont2("ZapfDingbats", wH1);
			page.Content.DrawTextInRectWithOptions("\x34", font1, new SolidBrush2(), dotSize1, new RenderSettings());
			return;
		}

		// This path is reached by unchecked boxes and by boxes whose AP has an AS entry. Without
		// an AP nothing is drawn.
		if (apObj == null)
			return;

		var stateName = apObj["AS"] as PdfName;
		var drObj = x.Properties["DR"] as PdfDictionary2;
		if (stateName == null || drObj == null)
			return;

		var fontObj = drObj["Font"] as PdfDictionary2;
		if (fontObj == null)
			return;

		var normalTemplate = fontObj[stateName.GetValue()] as PdfStream2;
		if (normalTemplate == null)
			return;

		var normalTemplateResources = normalTemplate.Dictionary["Resources"] as PdfDictionary2;
		ExportProfile normalResources;
		if (normalTemplateResources == null)
		{
			normalResources = new ExportProfile();
			normalTemplate.Dictionary.Set("Resources", normalResources.Root);
		}
		else
		{
			normalResources = new ExportProfile(normalTemplateResources);
		}

		var normalMatrices = new List<TextRun>();
		ContentTextParser.ExtractTextRuns(normalMatrices, new[] { 1f, 0f, 0f, 1f, 0f, 0f }, normalTemplate, normalResources);
		// Draws nothing when the state stream has no text.
		if (normalMatrices.Count > 0)
		{
			var normalContent = ContentTextParser.JoinText(normalMatrices);
			var normalRectangle = new RectangleF(x.OffsetX + normalMatrices[0].Location.X, x.OffsetY + normalMatrices[0].Location.Y, x.Width2, x.Height2);

			var font = CreateFont(normalMatrices[0].Font, normalMatrices[0].Size, normalMatrices[0].Scale);
			page.Content.DrawTextInRectWithOptions(normalContent, font, new SolidBrush2(), normalRectangle, new RenderSettings());
		}
	}
	/// <summary>
	/// Flattens a label. It follows the edit box pattern with the text centred horizontally and
	/// placed at the top. Unlike the edit box, a single run keeps its reduced height.
	/// </summary>
	private void DrawLabel(LeadingAnnotation x, Page page)
	{
		var content = x.LabelText;
		var font = x.LabelFont;
		var dotSize = new RectangleF(x.OffsetX, x.OffsetY, x.Width2, x.Height2);

		var rotate = new RenderSettings() { Alignment = VerticalAlignment.Center, Style = HorizontalAlignment.Top };

		var annotationDictionary = x.Properties["AP"] as PdfDictionary2;
		if (annotationDictionary == null)
		{
			page.Content.DrawTextInRectWithOptions(content, font, new SolidBrush2(x.LabelColor), dotSize, rotate);
			return;
		}

		var template = annotationDictionary["N"] as PdfStream2;
		if (template == null)
			return;

		var templateResources = template.Dictionary["Resources"] as PdfDictionary2;
		ExportProfile resources;
		if (templateResources == null)
		{
			resources = new ExportProfile();
			template.Dictionary.Set("Resources", resources.Root);
		}
		else
		{
			resources = new ExportProfile(templateResources);
		}

		var contentMatrices = new List<TextRun>();
		ContentTextParser.ExtractTextRuns(contentMatrices, new[] { 1f, 0f, 0f, 1f, 0f, 0f }, annotationDictionary["N"], resources);

		rotate.Alignment = VerticalAlignment.Left;

		int j = 0;
		while (j < contentMatrices.Count)
		{
			font = CreateFont(contentMatrices[j].Font, contentMatrices[0].Size, contentMatrices[0].Scale);

			var textRectangle = new RectangleF(dotSize.X + contentMatrices[j].Location.X, dotSize.Y, dotSize.Width, dotSize.Height - contentMatrices[j].Location.Y);

			page.Content.DrawTextInRectWithOptions(contentMatrices[j].Text.ToString(), font, new SolidBrush2(x.LabelColor), textRectangle, rotate);

			j++;
		}
	}
	/// <summary>
	/// The combo box shows CurrentValue when export values are used or when no option is selected
	/// (an empty string). Otherwise it shows the selected option's text. The rest follows the edit
	/// box pattern with the text at the top.
	/// </summary>
	private void DrawComboBox(ComboBoxAnnotation x, Page page)
	{
		var content = (x.UseExportValue || x.SelectedOption == "") ? x.CurrentValue : x.SelectedOption;

		var font = x.FieldFont;
		var dotSize = new RectangleF(x.OffsetX, x.OffsetY, x.Width2, x.Height2);

		var rotate = new RenderSettings();
		switch (x.FieldAlignment)
		{
			case AutoSizeMode.Left:
				rotate.Alignment = VerticalAlignment.Left;
				break;
			case AutoSizeMode.Center:
				rotate.Alignment = VerticalAlignment.Center;
				break;
			case AutoSizeMode.Right:
				rotate.Alignment = VerticalAlignment.Right;
				break;
		}
		rotate.Style = HorizontalAlignment.Top;

		var annotationDictionary = x.Properties["AP"] as PdfDictionary2;
		if (annotationDictionary == null)
		{
			page.Content.DrawTextInRectWithOptions(content, font, new SolidBrush2(x.FieldColor), dotSize, rotate);
			return;
		}

		var template = annotationDictionary["N"] as PdfStream2;
		if (template == null)
			return;

		var templateResources = template.Dictionary["Resources"] as PdfDictionary2;
		ExportProfile resources;
		if (templateResources == null)
		{
			resources = new ExportProfile();
			template.Dictionary.Set("Resources", resources.Root);
		}
		else
		{
			resources = new ExportProfile(templateResources);
		}

		var contentMatrices = new List<TextRun>();
		ContentTextParser.ExtractTextRuns(contentMatrices, new[] { 1f, 0f, 0f, 1f, 0f, 0f }, annotationDictionary["N"], resources);

		rotate.Alignment = VerticalAlignment.Left;
		
		int j = 0;
		while (j < contentMatrices.Count)
		{
			font = CreateFont(contentMatrices[j].Font, contentMatrices[0].Size, contentMatrices[0].Scale);

			var textRectangle = new RectangleF(dotSize.X + contentMatrices[j].Location.X, dotSize.Y, dotSize.Width, dotSize.Height - contentMatrices[j].Location.Y);

			page.Content.DrawTextInRectWithOptions(contentMatrices[j].Text.ToString(), font, new SolidBrush2(x.FieldColor), textRectangle, rotate);

			j++;
		}
	}
	/// <summary>
	/// The final size is the product of the two arguments, for example 12 × 0.5 = 6. If the font
	/// object cannot be wrapped, a standard font whose enum name matches fontObject.Name, ignoring
	/// case, is used, and failing that Helvetica.
	/// </summary>
	private PdfFont2 CreateFont(FontBase fontObject, float heightMultiplier, float heightMultiplier1)
	{
		PdfFont2 font = null;
		try
		{
			font = new PdfFont2(fontObject);
			font.Size = heightMultiplier * heightMultiplier1;
		}
		catch
		{
			foreach (StandardFonts t in Enum.GetValues(typeof(StandardFonts)))
			{
				if (string.Compare(t.ToString(), fontObject.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					font = new PdfFont2(t, heightMultiplier * heightMultiplier1);
					break;
				}
			}

			if (font == null)
			{
				font = new PdfFont2(StandardFonts.Helvetica, heightMultiplier * heightMultiplier1);
			}
		}

		return font;
	}
	/// <summary>
	/// Action destinations are refreshed first, while the field annotations still exist, and then
	/// the fields are drawn into the page content.
	/// </summary>
	public void FinalizePages()
	{
		UpdatePageActions();

		for (var i = 0; i < documentCatalog.OptionalContent.Count; i++)
		{
			Page page = documentCatalog.OptionalContent[i];
			AnnotationCollection childrenToModify = page.Elements;
			if (childrenToModify == null)
				continue;

			// The elements are walked from the end so that RemoveAt does not shift any element not
			// yet visited. Only the four flattened field types are removed, and other annotations
			// stay.
			for (int j = childrenToModify.Count - 1; j >= 0; j--)
			{
				if (childrenToModify[j] is EditBoxField)
				{
					DrawEditBox(childrenToModify[j] as EditBoxField, page);
					page.Elements.RemoveAt(j);
				}
				else if (childrenToModify[j] is CheckBoxAnnotation)
				{
					DrawCheckBox(childrenToModify[j] as CheckBoxAnnotation, page);
					page.Elements.RemoveAt(j);
				}
				else if (childrenToModify[j] is LeadingAnnotation)
				{
					DrawLabel(childrenToModify[j] as LeadingAnnotation, page);
					page.Elements.RemoveAt(j);
				}
				else if (childrenToModify[j] is ComboBoxAnnotation)
				{
					DrawComboBox(childrenToModify[j] as ComboBoxAnnotation, page);
					page.Elements.RemoveAt(j);
				}
			}
		}

		if (documentCatalog.Resources != null)
		{
			PdfDictionary2 catalog = documentCatalog.Resources.GetRoot();
			PdfArray destsArray = catalog["Dests"] as PdfArray;
			if (destsArray != null)
			{
				// An entry is removed only when it is a dictionary with Type Dest, S Fit and a D
				// of Retain or XYZ. The array is walked backwards for the same index-shift reason
				// as above.
				for (int i = destsArray.Count - 1; i >= 0; i--)
				{
					PdfDictionary2 destA = destsArray[i] as PdfDictionary2;

					if (destA == null)
						continue;

					PdfName typeValue = destA["Type"] as PdfName;
					if (typeValue == null || typeValue.GetValue() != "Dest")
						continue;

					PdfName sValue = destA["S"] as PdfName;
					if (sValue == null || sValue.GetValue() != "Fit")
						continue;

					PdfName dValue = destA["D"] as PdfName;
					if (dValue == null)
						continue;

					if (dValue.GetValue() != "Retain" && dValue.GetValue() != "XYZ")
						continue;

					((PdfArray)catalog["Dests"]).RemoveAt(i);
				}
			}
		}
	}
	/// <summary>
	/// Adds a signature annotation to the first page, so the document needs at least one page. It
	/// also replaces the id and config that CreateWriter will use.
	/// </summary>
	public void AddWatermarkText(string uriSource, string lang)
	{
		securityConfig = new PdfSecurityConfig(uriSource, lang);
		annotationId = "de37b1d0-e135-011c-ac4e-03c9d39c0101";

		PdfWriter customProperty = new PdfWriter(securityConfig);
		SignatureAnnotation propertyItem = new SignatureAnnotation(annotationId, customProperty.GetDictionary());

		Pages[0].Elements.Add(propertyItem);
	}
	[ComVisible(false)]
	public void AddTextAnnotation(string uriSource, string lang, RectangleF itemRectangle, string category, string creator, string description)
	{
		AddTextAnnotation(uriSource, lang, itemRectangle, category, creator, description, DateTime.Now);
	}
	[ComVisible(false)]
	public void AddTextAnnotation(string uriSource, string lang, RectangleF itemRectangle, string category, string creator, string description, DateTime? date)
	{
		securityConfig = new PdfSecurityConfig(uriSource, lang);
		annotationId = "display-pin-control";

		PdfWriter customProperty = new PdfWriter(securityConfig, category, creator, description, date);
		SignatureAnnotation propertyItem = new SignatureAnnotation(itemRectangle.Left, itemRectangle.Top, itemRectangle.Width, itemRectangle.Height, annotationId, customProperty.GetDictionary(), category, creator, description, date);

		Pages[0].Elements.Add(propertyItem);
	}
	public void AddTextAt(string uriSource, string lang, float pinX, float pinY, float width, float height, string category, string creator, string description)
	{
		AddTextAt(uriSource, lang, pinX, pinY, width, height, category, creator, description, DateTime.Now);
	}
	/// <summary>
	/// date must not be null, because date.Value is read when the annotation is built.
	/// </summary>
	public void AddTextAt(string uriSource, string lang, float pinX, float pinY, float width, float height, string category, string creator, string description, DateTime? date)
	{
		securityConfig = new PdfSecurityConfig(uriSource, lang);
		annotationId = "7c03b1e2-4200-2224-8678-fa9de69a0000";

		PdfWriter customProperty = new PdfWriter(securityConfig, category, creator, description, date);
		SignatureAnnotation propertyItem = new SignatureAnnotation(pinX, pinY, width, height, annotationId, customProperty.GetDictionary(), category, creator, description, date.Value);

		Pages[0].Elements.Add(propertyItem);
	}
	/// <summary>
	/// Slot 0 holds the entry CreateWriter seeds before any visit, so the search starts at 1. It
	/// returns the object number of the DI dictionary of the first slot whose dictionary has Obj
	/// /Dict and an ID equal to annotationId, or -1 if there is none.
	/// </summary>
	private int FindAnnotationObjectIndex(RecordTable activeEntry)
	{
		for (int i = 1; i < activeEntry.Slots.Count; i++)
		{
			var nested = activeEntry.Slots[i].Value as PdfDictionary2;
			if (nested == null)
				continue;

			var temp = (PdfDictionary2)activeEntry.Slots[i].Value;
			var x = temp["Obj"];
			var type = x as PdfName;
			if (type == null || !(type.GetValue() == "Dict"))
				continue;

			var s = (PdfString)temp["ID"];
			if (s == null || s.GetValue() != annotationId)
				continue;

			var dictEntry = (PdfDictionary2)temp["DI"];
			if (dictEntry == null)
				continue;

			return dictEntry.ObjectNumber;
		}

		return -1;
	}
	/// <summary>
	/// The order matters. References and the form are updated before the dictionaries are visited,
	/// so the record table captures the current state. The fixed entry (0, 0xffff) goes in first so
	/// that the visited objects fill the later slots.
	/// </summary>
	private PdfFileWriter CreateWriter()
	{
		LicenseValidator.Validate();
		UpdateReferences();
		documentCatalog.UpdateForm(Pages.Count);
		RecordTable activeEntry = new RecordTable();
		if (this.author != null)
		{
			Info.Creator = this.author;
			Info.Producer = this.author;
		}
		if (this.creationDate.HasValue)
		{
			Info.CreationDate = this.creationDate.Value;
			activeEntry.Timestamp = this.creationDate.Value;
		}
		activeEntry.Legacy = this.compressStreams;
		activeEntry.Slots.Add(new CellEntry(0, 0xffff));

		documentInfo.GetDictionary().Accept(activeEntry);
		documentCatalog.GetDictionary().Accept(activeEntry);

		// The first node is the info dictionary and the second is the catalog, matching what
		// LoadFromParser reads back after a parse.
		activeEntry.SetFirstNode(documentInfo.GetDictionary());
		activeEntry.SetSecondNode(documentCatalog.GetDictionary());
		activeEntry.BuildInfo(encryptionOptions);
		
		// The read handle is closed only after every object has been visited. This lets the writer
		// target the file the document was loaded from.
		fileStream?.Dispose();
		fileStream = null;

		return new PdfFileWriter(activeEntry, this.renderMode)
		{
			AnnotationObjectIndex = this.FindAnnotationObjectIndex(activeEntry),
			SecurityConfig = this.securityConfig
		};
	}
	/// <summary>
	/// A null password is treated as empty. The parsed table supplies info, catalog and encryption,
	/// and it is kept as Trailer.
	/// </summary>
	private void LoadFromParser(PdfParser comp, string password)
	{
		if (password == null)
		{
			password = "";
		}

		comp.SetPassword(password);

		RecordTable activeEntry = comp.Parse();
		this.SetInfo(activeEntry.GetFirstNode());
		this.SetCatalog(activeEntry.GetSecondNode());
		this.SetEncryption(activeEntry.Info);

		Trailer = activeEntry;
	}
	private void SetInfo(PdfDictionary2 value)
	{
		this.documentInfo = value != null ? new DocumentInfo(value) : new DocumentInfo();
	}
	private void SetCatalog(PdfDictionary2 value)
	{
		this.documentCatalog = value != null ? new DocumentCatalog(value) : new DocumentCatalog();
	}
	/// <summary>
	/// Joins the product names of all product attributes, adds a space, and then appends the
	/// assembly version without its last dot-separated part, so a four-part version keeps its first
	/// three parts.
	/// </summary>
	private string GetProducerString()
	{
		string ret = "";
		object[] objs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
		foreach (AssemblyProductAttribute product in objs)
		{
			ret += product.Product;
		}
		ret += " ";

		string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		version = version.Substring(0, version.LastIndexOf('.'));
		return ret + version;
	}
	private void SetEncryption(EncryptionInfo value)
	{
		this.encryptionOptions = new PdfEncryptionOptions();

		if (value != null)
		{
			this.encryptionOptions.OwnerPassword = value.OwnerPassword;
			this.encryptionOptions.UserPassword = value.UserPassword;
			this.encryptionOptions.Revision = value.GetRevision();
			this.encryptionOptions.ApplyPermissions(value.Permissions);
		}
	}
	private void DrawWatermark(bool isOptimizationNeed)
	{
		string watermarkText = "";
		if (string.IsNullOrEmpty(watermarkText))
			return;

		var font = new PdfFont2(StandardFonts.Helvetica, 10);
		var color = new SolidBrush2(new RgbColor(0, 0, 255));

		for (int i = 0; i < Pages.Count; i++)
		{
			var page = Pages[i];
			page.Content.Clear();
			page.Content.SaveState();

			float watermarkAppY;
			if (page.Rotation == IconType.Rotate0 || page.Rotation == IconType.Rotate180)
			{
				watermarkAppY = page.Height - 2.5f * font.GetLineHeight();
			}
			else
			{
				watermarkAppY = page.Width - 2.5f * font.GetLineHeight();
			}

			switch (page.Rotation)
			{
				case IconType.Rotate90:
					page.Content.Rotate(-90f);
					page.Content.Translate(-page.CropBox.Height, 0);
					break;
				case IconType.Rotate180:
					page.Content.Rotate(180f);
					page.Content.Translate(-page.CropBox.Width, -page.CropBox.Height);
					break;
				case IconType.Rotate270:
					page.Content.Rotate(-270f);
					page.Content.Translate(0, -page.CropBox.Width);
					break;
			}

			page.Content.DrawText(watermarkText, font, color, 5f, watermarkAppY);
		}
	}
	/// <summary>
	/// Runs on every save. Text from Layers goes down first and each page's Marks go on top.
	/// </summary>
	private void DrawLayers()
	{
		for (int i = 0; i < Pages.Count; i++)
		{
			Page page = Pages[i];
			DrawLayer(page, Layers);
			DrawLayer(page, page.Marks);
		}
	}
	/// <summary>
	/// Only TextElement items are drawn and anything else is skipped. NONE uses the element's own
	/// position and angle. TEXT_BOX repeats the text in a grid. Every other alignment derives the
	/// size, position and angle from the page.
	/// </summary>
	private void DrawLayer(Page page, ObjectCollection2 resources)
	{
		foreach (CloneableBase x in resources)
		{
			TextElement textX = x as TextElement;
			if (textX == null)
				continue;

			TextElement y = (TextElement)x;
			PdfGraphics textGraphics = page.Content;

			int textStringRowsCount = 1;
			int textRectRowsCount = 1;
			float xOffset = 0f;
			float yOffset = 0f;

			PdfFont2 usedFont;
			float rotateAngle;
			System.Drawing.PointF location;

			if (y.Alignment == Alignment.NONE)
			{
				usedFont = y.Font;
				rotateAngle = y.Angle;
				location = new PointF(y.OffsetX, y.OffsetY);
			}
			else if (y.Alignment == Alignment.TEXT_BOX)
			{
				usedFont = y.Font;
				rotateAngle = y.Angle;
				CalculateTextTiling(page, y.Text, y.Font, y.Angle, out textStringRowsCount, out textRectRowsCount, out location, out xOffset, out yOffset);
			}
			else
			{
				float fontSize;
				CalculateTextPlacement(page, y.Text, y.Font, y.Alignment, out fontSize, out location, out rotateAngle);
				usedFont = new PdfFont2(y.Font.Name, fontSize, y.Font.Bold, y.Font.Italic, y.Font.Underline, y.Font.Strikeout);
			}

			for (var a = 0; a < textStringRowsCount; a++)
			{
				for (var b = 0; b < textRectRowsCount; b++)
				{
					textGraphics.SaveState();

					// A translation or rotation is emitted only when it is non-zero. Each tile is
					// offset by b steps of xOffset and a steps of yOffset, and the text is drawn
					// centred at the new origin.
					if (Math.Abs(location.X) > float.Epsilon || Math.Abs(location.Y) > float.Epsilon)
					{
						textGraphics.Translate(location.X + xOffset * b, location.Y + yOffset * a);
					}
					if (Math.Abs(rotateAngle) > float.Epsilon)
					{
						textGraphics.Rotate(rotateAngle);
					}

					var alignSettings = new RenderSettings()
					{
						Alignment = VerticalAlignment.Center,
						Style = HorizontalAlignment.Center
					};

					if (y.Annotation != null)
					{
						textGraphics.DrawTextFillStrokeWithOptions(y.Text, usedFont, y.Outline, y.Annotation, 0, 0, alignSettings);
					}
					else
					{
						textGraphics.DrawTextWithOptions(y.Text, usedFont, y.Outline, 0, 0, alignSettings);
					}

					textGraphics.RestoreState();
				}
			}
		}
	}
	/// <summary>
	/// Fits the text into the page minus a 10-unit margin on each side. For a 612 × 792 page that
	/// area is 592 × 772. Dividing atan2 by π/180 turns radians into degrees, so the diagonal cases
	/// use about ±52.5°.
	/// </summary>
	private void CalculateTextPlacement(Page page, string text, PdfFont2 srcFont, Alignment fittingRules, out float fontSize, out System.Drawing.PointF location, out float angle)
	{
		var rotatedAppWidth = page.Width - 2f * 10;
		var rotatedAppHeight = page.Height - 2f * 10;

		switch (fittingRules)
		{
			case Alignment.NONE:
			case Alignment.TEXT_BOX:
				throw new ArgumentException();
			case Alignment.AW_FEED_INDENT:
			case Alignment.FIT_INTO_RECTANGLE:
			case Alignment.CENTER_ON_WHOLE_PAGE:
				angle = 0;
				break;
			case Alignment.SIDE_ON_CLOCK_WISE_ROTATE:
				angle = 90f;
				break;
			case Alignment.SIDE_ON_COUNTER_CLOCK_WISE_ROTATE:
				angle = -90f;
				break;
			case Alignment.DIAGONAL_FROM_BOTTOM_LEFT_CORNER:
				angle = (float)(Math.Atan2(rotatedAppHeight, rotatedAppWidth) / 0.0174532925199433);
				break;
			case Alignment.DIAGONAL_FROM_BOTTOM_RIGHT_CORNER:
				angle = -(float)(Math.Atan2(rotatedAppHeight, rotatedAppWidth) / 0.0174532925199433);
				break;
			default:
				throw new ArgumentOutOfRangeException("fittingRules", fittingRules, null);
		}

		// Three percent of the width is taken as horizontal padding. For 592 that is 17.76, giving
		// a box at x 18.88 that is 574.24 wide and 772 high.
		var padding = rotatedAppWidth * 0.03f;
		var textWrapperRectangle = new RectangleF(10f + padding / 2f, 10f, rotatedAppWidth - padding, rotatedAppHeight);

		var measureFont = new PdfFont2(srcFont.Name, 9f, srcFont.Bold, srcFont.Italic, srcFont.Underline, srcFont.Strikeout);
		var stringSize = page.Content.MeasureText(text, measureFont);

		// The text is measured at 9 points and scaled along its longer side. For example, a width
		// of 100 at 9 points fitted to 574.24 gives 51.68. The result is clamped to at least 1 and
		// to at most the smaller side of the box.
		if (stringSize.Width > stringSize.Height)
		{
			fontSize = 9f * textWrapperRectangle.Width / stringSize.Width;
		}
		else
		{
			fontSize = 9f * textWrapperRectangle.Height / stringSize.Height;
		}

		if (fontSize < 1f)
		{
			fontSize = 1f;
		}

		fontSize = Math.Min(fontSize, Math.Min(textWrapperRectangle.Height, textWrapperRectangle.Width));

		var usedFont = new PdfFont2(srcFont.Name, fontSize, srcFont.Bold, srcFont.Italic, srcFont.Underline, srcFont.Strikeout);
		stringSize = page.Content.MeasureText(text, usedFont);

		var textRectangle = new RectangleF(textWrapperRectangle.Left + textWrapperRectangle.Width / 2f - stringSize.Width / 2f, textWrapperRectangle.Top + textWrapperRectangle.Height / 2f - stringSize.Height / 2f, stringSize.Width, stringSize.Height);

		// By default the text is centred in the box. AW_FEED_INDENT moves it to the top-left, and
		// FIT_INTO_RECTANGLE moves it to the left with its bottom on the box's bottom.
		switch (fittingRules)
		{
			case Alignment.AW_FEED_INDENT:
				textRectangle.X = textWrapperRectangle.Left;
				textRectangle.Y = textWrapperRectangle.Top;
				break;
			case Alignment.FIT_INTO_RECTANGLE:
				textRectangle.X = textWrapperRectangle.Left;
				textRectangle.Y = textWrapperRectangle.Bottom - textRectangle.Height;
				break;
		}

		var textSquarePoints = new[]
		 {
			 new PointF(textRectangle.Left, textRectangle.Top),
			 new PointF(textRectangle.Right, textRectangle.Top),
			 new PointF(textRectangle.Right, textRectangle.Bottom),
			 new PointF(textRectangle.Left, textRectangle.Bottom)
		 };
		// The corners are rotated around the centre of the box, and the rotated first corner
		// becomes the drawing origin, which DrawLayer then rotates about.
		if (Math.Abs(angle) > 0f)
		{
			var transform = new Matrix();
			transform.RotateAt(angle, new PointF(textWrapperRectangle.X + textWrapperRectangle.Width / 2f, textWrapperRectangle.Y + textWrapperRectangle.Height / 2f));

			transform.TransformPoints(textSquarePoints);
		}

		location = textSquarePoints[0];
	}
	/// <summary>
	/// Measures the text, rotates its box around its own centre and takes the bounds of the result.
	/// Path types {0,1,1,1} are one start point followed by three line points. The counts and steps
	/// are then worked out with 10-unit gaps.
	/// </summary>
	private void CalculateTextTiling(Page page, string textString, PdfFont2 textFont, float rotateAngle, out int pageRows, out int pageColumns, out System.Drawing.PointF location, out float deltaWidth, out float deltaHeight)
	{
		System.Drawing.SizeF currentTextSize = page.Content.MeasureText(textString, textFont);

		float x = 0;
		float y = 0;
		float w = currentTextSize.Width;
		float h = currentTextSize.Height;

		RectangleF rect = new RectangleF(x, y, w, h);

		PointF[] pts =
		 {
			 new PointF(rect.Left, rect.Top),
			 new PointF(rect.Right, rect.Top),
			 new PointF(rect.Right, rect.Bottom),
			 new PointF(rect.Left, rect.Bottom)
		 };
		if (Math.Abs(rotateAngle) > 0f)
		{
			var transform = new Matrix();
			transform.RotateAt(rotateAngle, new PointF(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f));
			transform.TransformPoints(pts);
			using (var path = new GraphicsPath(pts, new byte[]
			 {
				 0, 1, 1, 1
			 }))
			{
				rect = path.GetBounds();
			}
		}

		location = new PointF(10 + pts[0].X, 10 + pts[0].Y);
		location.Y += rect.Height / 2f - (Math.Abs(rotateAngle) > 0f ? currentTextSize.Height / 2f : 0f);

		// For example, a page 612 wide and bounds 100 wide give (612−10)/110 = 5.47, so 5 columns.
		// The spare space (602−550)/6 ≈ 8.67 goes before each column, making each step about
		// 118.67. Text wider than the page still gets one column, with a negative gap.
		pageColumns = Math.Max(1, (int)((page.Width - 10f) / (rect.Width + 10f)));
		pageRows = Math.Max(1, (int)((page.Height - 10f) / (rect.Height + 10f)));

		float deltaX = (page.Width - 10f - ((rect.Width + 10f) * pageColumns)) / (pageColumns + 1);
		deltaWidth = deltaX + rect.Width + 10f;

		float deltaY = (page.Height - 10f - ((rect.Height + 10f) * pageRows)) / (pageRows + 1);
		deltaHeight = deltaY + rect.Height + 10f;

		location.X += deltaX;
		location.Y += deltaY;
	}
	private void UpdateReferences()
	{
		UpdatePageActions();
		UpdateOutlines();
	}
	/// <summary>
	/// Annotation actions are refreshed only on pages whose dictionary has an Annots entry. Header
	/// and footer actions are refreshed on every page.
	/// </summary>
	private void UpdatePageActions()
	{
		for (int i = 0; i < Pages.Count; i++)
		{
			var catalog = Pages[i].GetPageDictionary()["Annots"];
			if (catalog != null)
			{
				AnnotationCollection childrenToModify = Pages[i].Elements;
				for (int j = 0; j < childrenToModify.Count; j++)
				{
					UpdateAnnotationActions(childrenToModify[j]);
				}
			}
			UpdateAction(Pages[i].Footer);
			UpdateAction(Pages[i].Header);
		}
	}
	/// <summary>
	/// Links refresh both their destination and their action. Annotation3 refreshes each of its
	/// fifteen action-valued members. Other annotation types are left alone.
	/// </summary>
	private void UpdateAnnotationActions(AnnotationBase annotation)
	{
		if (annotation is LinkAnnotation)
		{
			UpdateDestination((annotation as LinkAnnotation).Appearance);
			UpdateAction((annotation as LinkAnnotation).Action);
		}
		else if (annotation is Annotation3)
		{
			var annotationEx = annotation as Annotation3;

			UpdateAction(annotationEx.DefaultBrush);
			UpdateAction(annotationEx.RolloverAppearance);
			UpdateAction(annotationEx.DownAppearance);
			UpdateAction(annotationEx.NormalAppearance);
			UpdateAction(annotationEx.HighlightBrush);
			UpdateAction(annotationEx.TextBrush);
			UpdateAction(annotationEx.FillBrush);
			UpdateAction(annotationEx.StrokeBrush);
			UpdateAction(annotationEx.ShadowBrush);
			UpdateAction(annotationEx.AlternateAppearance);
			UpdateAction(annotationEx.HoverBrush);
			UpdateAction(annotationEx.DisabledBrush);
			UpdateAction(annotationEx.BorderBrush);
			UpdateAction(annotationEx.PressedBrush);
			UpdateAction(annotationEx.GlowBrush);
		}
	}
	/// <summary>
	/// Recurses into Children only when the dictionary has a Kids entry, so the whole tree under a
	/// field is reached.
	/// </summary>
	private void UpdateAction(Action2 pageElement)
	{
		if (pageElement == null)
			return;

		if (pageElement is FieldAnnotation)
		{
			var normalNode = pageElement as FieldAnnotation;
			UpdateDestination(normalNode.Destination);
		}

		if (pageElement.GetDictionary()["Kids"] != null)
		{
			for (int j = 0; j < pageElement.Children.Count; j++)
			{
				UpdateAction(pageElement.Children[j]);
			}
		}
	}
	/// <summary>
	/// Rewrites the first element of the destination array. A missing page becomes an empty value.
	/// A page from this document's tree is kept if it can still be found. A page from another tree
	/// is swapped for this document's page with the same Id, or for an empty value.
	/// </summary>
	private void UpdateDestination(Action3 node)
	{
		if (node == null)
			return;

		if (node.Page == null)
		{
			PdfArray emptyDest = node.GetDestination();
			emptyDest.RemoveAt(0);
			emptyDest.Insert(0, new DataEmpty());
			return;
		}

		var parentRef = node.Page.GetPageDictionary()["Pages"];
		if (ReferenceEquals(parentRef, Pages.GetDictionary()))
		{
			if (Pages.FindPage(node.Page.GetPageDictionary()) == null)
			{
				PdfArray missingDest = node.GetDestination();
				missingDest.RemoveAt(0);
				missingDest.Insert(0, new DataEmpty());
			}
			return;
		}

		PdfArray destArray = node.GetDestination();
		destArray.RemoveAt(0);
		Page page = Pages.FindPageByName(node.Page.Id);
		if (page == null)
		{
			destArray.Insert(0, new DataEmpty());
		}
		else
		{
			destArray.Insert(0, page.GetPageDictionary());
		}
	}
	/// <summary>
	/// Outlines are walked only when the catalog has a Dests entry. Each outline then recurses
	/// through its children.
	/// </summary>
	private void UpdateOutlines()
	{
		var destsArray = documentCatalog.GetDictionary()["Dests"];

		if (destsArray != null)
		{
			for (int i = 0; i < Annotations.Count; i++)
			{
				UpdateOutline(Annotations[i]);
			}
		}
	}
	private void UpdateOutline(Outline x)
	{
		var unknownNode = x.Action;
		UpdateDestination(unknownNode);

		var uriNode = x.Appearance;
		UpdateAction(uriNode);

		for (int j = 0; j < x.Children.Count; j++)
		{
			UpdateOutline(x.Children[j]);
		}
	}
	/// <summary>
	/// The valid range is pageIndex in [0, Count) with pageIndex + pageCount ≤ Count. For example,
	/// with 10 pages, index 8 and count 2 is accepted and count 3 throws. A count of 0 gives a
	/// document with no pages. The page objects are shared, not copied.
	/// </summary>
	private PdfDocument2 CreatePartialDocument(int pageIndex, int pageCount)
	{
		if (pageIndex < 0 || pageIndex >= Pages.Count)
			throw new ArgumentOutOfRangeException("startOffset");
		if (pageCount < 0 || pageIndex + pageCount > Pages.Count)
			throw new ArgumentOutOfRangeException("count");

		PdfDocument2 pdf = new PdfDocument2();

		for (int i = pageIndex; i - pageIndex < pageCount; i++)
		{
			pdf.Pages.Add(Pages[i]);
		}

		// The new document's producer identifier and creation date are cleared, and then the
		// source's info entries are merged in.
		pdf.Info.GetDictionary().Clear();

		pdf.Info.GetDictionary().Merge(Info.GetDictionary());

		return pdf;
	}
	public void ValidateFile(string fileName)
	{
		if (!File.Exists(fileName))
			throw new ArgumentException("file not found", "fileName");
	}
	public void OnLoading(string metaData)
	{
	}
	public void OnSaving(string metaData)
	{
	}
	/// <summary>
	/// ImportPages receives this document as the target, and the negation of IsMerging as its flag.
	/// </summary>
	public void AppendDocument(PdfDocument2 pdf)
	{
		Pages.ImportPages(this, pdf.Pages, !IsMerging);
	}
	public void AppendDocuments(PdfDocument2 p1, PdfDocument2 p2)
	{
		Pages.ImportPages(this, p1.Pages, !IsMerging);
		Pages.ImportPages(this, p2.Pages, !IsMerging);
	}
	public void AppendDocuments(PdfDocument2 p1, PdfDocument2 p2, PdfDocument2 p3)
	{
		Pages.ImportPages(this, p1.Pages, !IsMerging);
		Pages.ImportPages(this, p2.Pages, !IsMerging);
		Pages.ImportPages(this, p3.Pages, !IsMerging);
	}
	/// <summary>
	/// The documents are imported in array order, so their pages follow one another in the same
	/// order.
	/// </summary>
	public void AppendDocuments(params PdfDocument2[] files)
	{
		for (int i = 0; i < files.Length; i++)
		{
			Pages.ImportPages(this, files[i].Pages, !IsMerging);
		}
	}
	/// <summary>
	/// Stored only. It takes effect at the next CreateWriter, where it replaces both Creator and
	/// Producer.
	/// </summary>
	public void SetAuthor(string label)
	{
		this.author = label;
	}
	public void SetCreationDate(DateTime date)
	{
		creationDate = date;
	}
	public void SetCompressStreams(bool treatAsTiffbased)
	{
		compressStreams = treatAsTiffbased;
	}
	public void RegisterLicense(string standardSecurity, string password)
	{
		LicenseValidator.Register(standardSecurity, password);
	}
}
