/*
 * Loads a PDF from a file, stream or converted object into a PdfDocument, then answers page
 * counts, rotations, page sizes and text hit tests over its pages. Select opens and owns a file
 * stream and hands it through Load to ProcessInput, and Start releases the document and that
 * stream and clears the extraction area. An encrypted document is reopened with PdfDocument2 using
 * Password, saved without encryption to memory and loaded again. Progress and password callbacks
 * from the document are forwarded to the public events. ExtractPage applies ExtractionArea and
 * AreaUsageMode through ApplyAreaToPage, which caches the last page, area and mode it applied, and
 * BuildParameters and ExportParameters write non-default settings as JSON.
 */
using Bytescout.PDFExtractor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

internal abstract partial class PdfExtractorBase : ExtractorBase, IDisposable, IExtractionSource, IExtractionResult
{
	internal bool IsLocked;

	public delegate void ProgressHandler(object sender, ProgressStage stage, double progressPercentage, ref bool cancel);

	public delegate void PasswordRequestHandler(object sender, string password, ref bool cancel);

	/// <summary>
	/// Backs Config, and PrimaryText and SecondaryText store the licensee name and company here.
	/// </summary>
	private readonly LicenseManager2 licenseManager = new LicenseManager2();

	private PdfExtractorBase.ProgressHandler progressChanged;

	private PdfExtractorBase.PasswordRequestHandler passwordRequested;

	internal PdfDocument document;

	/// <summary>
	/// Stream opened by Select, which this instance disposes in Start; DocumentStream falls back to
	/// it when no document is loaded.
	/// </summary>
	private Stream ownedStream;

	private string password = string.Empty;

	/// <summary>
	/// Left, top, width and height in page units; Empty means no area, which HasExtractionArea and
	/// BuildParameters test for.
	/// </summary>
	protected internal RectangleF ExtractionArea = System.Drawing.RectangleF.Empty;

	/// <summary>
	/// appliedArea, appliedPageNumber and appliedUsageMode record what ApplyAreaToPage last pushed
	/// to a page, so a repeat call with the same values does no work; the page number starts at -1
	/// so that no page matches before the first call.
	/// </summary>
	private RectangleF appliedArea = System.Drawing.RectangleF.Empty;

	private int appliedPageNumber = -1;

	private ExtractionAreaUsageMode appliedUsageMode;

	/// <summary>
	/// The ExtractionMode setter copies this into Pages2.OwnsItems.
	/// </summary>
	private ContentKind extractionMode = ContentKind.Shared;

	private string sourceName;

	private EventHandler retrying;

	private PdfObjectFactory documentInfoValue;

	/// <summary>
	/// While true, ProcessInput rejects encrypted documents that are not unsigned.
	/// </summary>
	private bool strictMode = true;

	private ExtractionAreaUsageMode areaUsageMode;

	internal LicenseManager2 Config
	{
		get
		{
			return this.licenseManager;
		}
	}

	public event PdfExtractorBase.ProgressHandler ProgressChanged
	{
		add
		{
			// Lock-free subscribe: combine against a snapshot and swap it in only if the field
			// still holds that snapshot, otherwise retry with the newer value, so concurrent add
			// or remove calls lose no handler. PasswordRequested and Retrying use the same loop.
			PdfExtractorBase.ProgressHandler current = this.progressChanged;
			PdfExtractorBase.ProgressHandler original;
			do
			{
				original = current;
				PdfExtractorBase.ProgressHandler combined = (PdfExtractorBase.ProgressHandler)Delegate.Combine(original, value);
				current = Interlocked.CompareExchange<PdfExtractorBase.ProgressHandler>(ref this.progressChanged, combined, original);
			}
			while (current != original);
		}
		remove
		{
			PdfExtractorBase.ProgressHandler current = this.progressChanged;
			PdfExtractorBase.ProgressHandler original;
			do
			{
				original = current;
				PdfExtractorBase.ProgressHandler combined = (PdfExtractorBase.ProgressHandler)Delegate.Remove(original, value);
				current = Interlocked.CompareExchange<PdfExtractorBase.ProgressHandler>(ref this.progressChanged, combined, original);
			}
			while (current != original);
		}
	}

	public event PdfExtractorBase.PasswordRequestHandler PasswordRequested
	{
		add
		{
			PdfExtractorBase.PasswordRequestHandler current = this.passwordRequested;
			PdfExtractorBase.PasswordRequestHandler original;
			do
			{
				original = current;
				PdfExtractorBase.PasswordRequestHandler combined = (PdfExtractorBase.PasswordRequestHandler)Delegate.Combine(original, value);
				current = Interlocked.CompareExchange<PdfExtractorBase.PasswordRequestHandler>(ref this.passwordRequested, combined, original);
			}
			while (current != original);
		}
		remove
		{
			PdfExtractorBase.PasswordRequestHandler current = this.passwordRequested;
			PdfExtractorBase.PasswordRequestHandler original;
			do
			{
				original = current;
				PdfExtractorBase.PasswordRequestHandler combined = (PdfExtractorBase.PasswordRequestHandler)Delegate.Remove(original, value);
				current = Interlocked.CompareExchange<PdfExtractorBase.PasswordRequestHandler>(ref this.passwordRequested, combined, original);
			}
			while (current != original);
		}
	}

	/// <summary>
	/// The loaded document's input stream, or the owned stream before loading; either may be null.
	/// </summary>
	internal Stream DocumentStream
	{
		get
		{
			if (this.document != null)
			{
				return this.document.InputStream;
			}
			return this.ownedStream;
		}
	}

	public event EventHandler Retrying
	{
		add
		{
			EventHandler current = this.retrying;
			EventHandler original;
			do
			{
				original = current;
				EventHandler combined = (EventHandler)Delegate.Combine(original, value);
				current = Interlocked.CompareExchange<EventHandler>(ref this.retrying, combined, original);
			}
			while (current != original);
		}
		remove
		{
			EventHandler current = this.retrying;
			EventHandler original;
			do
			{
				original = current;
				EventHandler combined = (EventHandler)Delegate.Remove(original, value);
				current = Interlocked.CompareExchange<EventHandler>(ref this.retrying, combined, original);
			}
			while (current != original);
		}
	}

	[Browsable(false)]
	public string PrimaryText
	{
		get
		{
			return this.Config.LicenseeName;
		}
		set
		{
			this.Config.LicenseeName = value;
		}
	}

	[Browsable(false)]
	public string SecondaryText
	{
		get
		{
			return this.Config.LicenseeCompany;
		}
		set
		{
			this.Config.LicenseeCompany = value;
		}
	}

	[Description("PDF document password.")]
	public string Password
	{
		get
		{
			return this.password;
		}
		set
		{
			this.password = value;
			// Null becomes empty, so BuildParameters and PdfDocument2 always receive a string.
			if (this.password == null)
			{
				this.password = string.Empty;
			}
		}
	}

	[Browsable(false)]
	public string LibraryVersion
	{
		get
		{
			// Version of the assembly this code runs in.
			return Assembly.GetExecutingAssembly().GetName().Version.ToString();
		}
	}

	[Browsable(false)]
	public LicenseReport Information
	{
		get
		{
			return this.Config.BuildLicenseReport();
		}
	}

	[Browsable(false)]
	public bool IsReady
	{
		get
		{
			// Goes through Validate, so it throws with no document loaded and otherwise reports
			// whether the document is encrypted.
			return this.Validate();
		}
	}

	[Browsable(false)]
	public ContentKind ExtractionMode
	{
		get
		{
			return this.extractionMode;
		}
		set
		{
			this.extractionMode = value;
			// Pages2 can be null before a document is loaded; items are owned only in
			// ContentKind.Owned mode.
			if (this.Pages2 != null)
			{
				this.Pages2.OwnsItems = (this.extractionMode == ContentKind.Owned);
			}
		}
	}

	[Browsable(false)]
	public string SourceName
	{
		get
		{
			return this.sourceName;
		}
		set
		{
			this.sourceName = value;
		}
	}

	[Browsable(false)]
	public bool HasStream
	{
		get
		{
			return this.document != null && this.document.InputStream != null;
		}
	}

	[Browsable(false)]
	public PdfObjectFactory DocumentInfoValue
	{
		get
		{
			return this.documentInfoValue;
		}
		private set
		{
			this.documentInfoValue = value;
		}
	}

	[Browsable(false)]
	public DocumentKind DocumentType
	{
		get
		{
			// Needs a loaded document: whole-document scan gives Scanned, some scanned pages give
			// Mixed, none gives Text.
			bool isScanned = this.document.IsScanned;
			if (isScanned)
			{
				return DocumentKind.Scanned;
			}
			if (this.document.ScannedPages.Count > 0)
			{
				return DocumentKind.Mixed;
			}
			return DocumentKind.Text;
		}
	}

	[Obsolete, Browsable(false)]
	public int LegacyPageCount
	{
		get
		{
			// Returns 0 whatever is loaded.
			return 0;
		}
	}

	[Browsable(false)]
	public bool StrictMode
	{
		get
		{
			return this.strictMode;
		}
		set
		{
			this.strictMode = value;
		}
	}

	[DefaultValue(ExtractionAreaUsageMode.UseAllIntersectingObjects), Description("Sets how to use the extraction area: whether to extract any object intersecting with the area or only objects completely located inside the area.")]
	public ExtractionAreaUsageMode AreaUsageMode
	{
		get
		{
			return this.areaUsageMode;
		}
		set
		{
			this.areaUsageMode = value;
		}
	}

	[Browsable(false)]
	public double[] ExtractionAreaValues
	{
		get
		{
			// Order is left, top, width, height, e.g. area (10, 20, 100, 50) gives [10, 20, 100,
			// 50]; the setter reads the first four elements in the same order.
			return new double[]
			{
				(double)this.ExtractionArea.Left,
				(double)this.ExtractionArea.Top,
				(double)this.ExtractionArea.Width,
				(double)this.ExtractionArea.Height
			};
		}
		set
		{
			this.SetExtractionArea(value[0], value[1], value[2], value[3]);
		}
	}

	[Browsable(false), ComVisible(false)]
	public RectangleF ExtractionRectangle
	{
		get
		{
			return this.ExtractionArea;
		}
		set
		{
			this.SetExtractionArea(value);
		}
	}

	protected PdfExtractorBase() : base()
	{
	}

	protected PdfExtractorBase(string licenseeName, string licenseeCompany) : this()
	{
		this.PrimaryText = licenseeName;
		this.SecondaryText = licenseeCompany;
	}

	/// <summary>
	/// Performs the same release as Start.
	/// </summary>
	public void Dispose()
	{
		this.Start();
	}

	public virtual void Start()
	{
		// Handlers are detached before disposing so late document callbacks no longer reach this
		// instance's events.
		if (this.document != null)
		{
			this.document.OnProgress = null;
			this.document.OnError = null;
			this.document.Dispose();
			this.document = null;
		}
		if (this.ownedStream != null)
		{
			this.ownedStream.Dispose();
			this.ownedStream = null;
		}
		// Clearing both the area and its applied copy makes the next ApplyAreaToPage start from a
		// blank state.
		this.ExtractionArea = System.Drawing.RectangleF.Empty;
		this.appliedArea = System.Drawing.RectangleF.Empty;
	}

	public virtual void Select(string filePath)
	{
		// Previous document and owned stream are released before the new file is opened.
		this.Start();
		try
		{
			FileStream inputStream;
			// The stream is stored as ownedStream before Load, so ProcessInput sees inputStream
			// equal to ownedStream and does not call Start, which would dispose the stream just
			// opened.
			this.ownedStream = (inputStream = File.OpenRead(filePath));
			this.Load(inputStream);
			this.document.FileName = filePath;
		}
		catch (ExtractionException)
		{
			// Extraction errors pass through unchanged; any other failure, such as a missing file,
			// is wrapped with its message appended.
			throw;
		}
		catch (Exception ex)
		{
			throw new ExtractionException("Cannot open the specified document file. " + ex.Message, ex);
		}
	}

	public virtual void Load(Stream inputStream)
	{
		Stream stream = inputStream;
		// Seeking is required because the encrypted path rewinds Position to 0 to read the stream
		// again; an empty stream is rejected outright.
		if (stream == null || !inputStream.CanRead || !inputStream.CanSeek || inputStream.Length == 0L)
		{
			throw new ArgumentException("The input source does not contain a valid PDF document.");
		}
		this.ProcessInput(inputStream, false);
	}

	internal virtual void ProcessInput(Stream inputStream, bool lenient)
	{
		// A caller's stream replaces a file this instance opened, so that file is released first;
		// Select's own stream is kept.
		if (this.ownedStream != null && inputStream != this.ownedStream)
		{
			this.Start();
		}
		try
		{
			bool flag = false;
			// Reports 1% before parsing; a handler that sets cancel aborts with
			// ExtractionFailedException.
			this.RaiseProgress(ProgressStage.Loading, 1.0, ref flag);
			if (flag)
			{
				throw new ExtractionFailedException();
			}
			this.document = new PdfDocument();
			// Callbacks are wired before Load so progress and password requests raised while
			// parsing reach the events.
			this.document.OnProgress = new PdfDocument.ProgressHandler(this.OnDocumentProgress);
			this.document.OnError = new PdfDocument.ErrorHandler(this.OnDocumentPassword);
			this.document.Load(inputStream, lenient);
			if (this.document.IsEncrypted)
			{
				// In lenient mode the document is marked invalid with a message, but decryption
				// still proceeds.
				if (lenient)
				{
					this.document.IsValid = false;
					this.document.AddMessage(ErrorMessages.EncryptedDocument);
				}
				if (this.StrictMode && !this.document.IsUnsigned)
				{
					throw new PdfPermissionsException("Cannot open a document with digital signature in heuristic mode. Please switch ByteScout.PDFExtractor.dll to non-heuristic mode.");
				}
				PdfDocument2 pdfDocument = null;
				try
				{
					// Rewind, since the first Load has read the stream.
					inputStream.Position = 0L;
					pdfDocument = new PdfDocument2(inputStream, this.Password);
				}
				catch (EncryptionException)
				{
					string text = "Couldn't open the specified PDF document. Possibly the file is damaged.";
					// With Retrying subscribers, they are raised once and a second attempt
					// follows, reading Password again so a handler can change it; a second failure
					// or no subscribers gives InternalPasswordException.
					if (this.retrying != null)
					{
						this.retrying(this, EventArgs.Empty);
						inputStream.Position = 0L;
						if (pdfDocument != null)
						{
							pdfDocument.Dispose();
						}
						try
						{
							pdfDocument = new PdfDocument2(inputStream, this.Password);
						}
						catch (EncryptionException)
						{
							throw new InternalPasswordException(text);
						}
					}
					else
					{
						throw new InternalPasswordException(text);
					}
				}
				// Removes encryption and saves the decrypted copy to memory, which becomes the new
				// document source.
				pdfDocument.Encryption.EncryptionType = EncryptionLevel.None;
				Stream stream = new MemoryStream();
				pdfDocument.Save(stream);
				pdfDocument.Dispose();
				// The path is kept because Start below disposes the current document; Start also
				// disposes ownedStream and clears ExtractionArea, so after a Select the reloaded
				// document reads only from memory.
				string sourcePath = this.document.FilePath;
				this.Start();
				this.document = new PdfDocument();
				this.document.OnProgress = new PdfDocument.ProgressHandler(this.OnDocumentProgress);
				this.document.Load(stream, lenient);
				this.document.FilePath = sourcePath;
			}
			// Final 100% report after any decryption reload.
			this.RaiseProgress(ProgressStage.Loading, 100.0, ref flag);
		}
		catch (CancelledException)
		{
			// Cancellation during parsing releases everything and is reported as
			// ExtractionFailedException.
			this.Start();
			throw new ExtractionFailedException();
		}
		catch (ParseException ex)
		{
			// Parser and stream errors are both surfaced as DamagedDocumentException with the
			// cause attached.
			throw new DamagedDocumentException("PDFKit.NET error: " + ex.Message, ex);
		}
		catch (StreamException ex2)
		{
			throw new DamagedDocumentException("PDF parsing error: " + ex2.Message, ex2);
		}
	}

	public void Configure(object document)
	{
		// The object becomes a memory stream that is not owned, so a file previously opened by
		// Select is released by ProcessInput.
		this.Load(new MemoryStream(Utilities.ToByteArray(document)));
	}

	public int Count()
	{
		if (this.document == null)
		{
			throw new ExtractionException("No PDF document is opened. Have you called LoadDocumentFromFile or LoadDocumentFromBuffer?");
		}
		return this.document.Pages.Count;
	}

	public int Skip(int pageIndex)
	{
		if (this.document == null)
		{
			throw new ExtractionException("No PDF document is opened. Have you called LoadDocumentFromFile or LoadDocumentFromBuffer?");
		}
		// Returns the rotation of the page at pageIndex; the index is checked only by the Pages2
		// indexer.
		return this.Pages2[pageIndex].Rotation2;
	}

	[ComVisible(false)]
	public RectangleF GetPageRectangle(int pageNumber)
	{
		return this.GetPageRectangle(pageNumber, false);
	}

	[ComVisible(false)]
	public RectangleF GetPageRectangle(int pageNumber, bool actualSize)
	{
		if (this.document == null)
		{
			throw new ExtractionException("No PDF document is opened. Have you called LoadDocumentFromFile or LoadDocumentFromBuffer?");
		}
		// Indexes are validated against document.Pages before Pages2 is read.
		if (!Utilities.IsValidIndex(this.document.Pages, pageNumber))
		{
			throw new ArgumentOutOfRangeException("pageNumber", "The page number is not valid.");
		}
		RectangleF rectangleF = this.Pages2[pageNumber].GetPageRectangle(actualSize);
		// Origin is always 0,0 and the size is rounded to two decimals, e.g. 612.004 by 791.996
		// becomes 612 by 792.
		return new RectangleF(0f, 0f, (float)Math.Round((double)rectangleF.Width, 2), (float)Math.Round((double)rectangleF.Height, 2));
	}

	public float GetLeft(int pageNumber)
	{
		// Both edges are 0 because GetPageRectangle always puts the origin there.
		return 0f;
	}

	public float GetTop(int pageNumber)
	{
		return 0f;
	}

	public float GetRight(int pageNumber)
	{
		return this.GetPageRectangle(pageNumber).Width;
	}

	public float GetBottom(int pageNumber)
	{
		return this.GetPageRectangle(pageNumber).Height;
	}

	public virtual bool Validate()
	{
		if (this.document == null)
		{
			throw new ExtractionException("No PDF document is opened. Have you called LoadDocumentFromFile or LoadDocumentFromBuffer?");
		}
		// Throws with no document loaded; the result is the document's encryption flag.
		return this.document.IsEncrypted;
	}

	[ComVisible(false)]
	public virtual void SetExtractionArea(RectangleF rectangle)
	{
		this.ExtractionArea = rectangle;
	}

	public virtual void SetExtractionArea(float x, float y, float width, float height)
	{
		this.ExtractionArea = new RectangleF(x, y, width, height);
	}

	public virtual void SetExtractionArea(double x, double y, double width, double height)
	{
		this.ExtractionArea = new RectangleF((float)x, (float)y, (float)width, (float)height);
	}

	public virtual void Clear()
	{
		this.ExtractionArea = System.Drawing.RectangleF.Empty;
	}

	internal virtual void OnPagePrepared(BlockLayout pageInfo)
	{
	}

	internal bool HasExtractionArea()
	{
		// Rectangle.Empty converts to an all-zero RectangleF, so only that exact rectangle counts
		// as no area.
		return this.ExtractionArea != System.Drawing.Rectangle.Empty;
	}

	internal bool ApplyAreaToPage(BlockLayout page, RectangleF extractAreaRect)
	{
		// Work is done only when the page, area or mode differ from the last call; e.g. extracting
		// page 3 twice with the same area returns true then false.
		if (this.appliedPageNumber != page.PageNumber || this.appliedArea != extractAreaRect || this.appliedUsageMode != this.AreaUsageMode)
		{
			// A non-empty area clips the page; Empty removes any earlier clip.
			if (extractAreaRect != System.Drawing.Rectangle.Empty)
			{
				page.SetClipRegion(extractAreaRect.Left, extractAreaRect.Top, extractAreaRect.Width, extractAreaRect.Height);
			}
			else
			{
				page.ResetClip();
			}
			// ExtractPage passes ExtractionArea itself, so the cache matches the value that was
			// applied.
			this.appliedArea = this.ExtractionArea;
			// Intersecting keeps any object touching the area and Contained only objects fully
			// inside; any other mode leaves IntersectMode as it was.
			if (this.AreaUsageMode == ExtractionAreaUsageMode.UseAllIntersectingObjects)
			{
				page.IntersectMode = ScaleQuality.Intersecting;
			}
			else
			{
				if (this.AreaUsageMode == ExtractionAreaUsageMode.UseObjectsCompetelyInsideAreaOnly)
				{
					page.IntersectMode = ScaleQuality.Contained;
				}
			}
			this.appliedUsageMode = this.AreaUsageMode;
			this.appliedPageNumber = page.PageNumber;
			return true;
		}
		return false;
	}

	public void SetLanguage(string glyphTableDirectoryPath)
	{
		// Only checks that the path names an existing file; nothing is stored.
		if (!File.Exists(glyphTableDirectoryPath))
		{
			throw new ArgumentException("The file path is not valid.", "glyphTableDirectoryPath");
		}
	}

	public void SetMode(string badSymbolTableDirectoryPath)
	{
	}

	public void SetCache(string license)
	{
	}

	/// <summary>
	/// Only non-default settings are written, e.g. password "x", StrictMode false and area (10, 20,
	/// 100, 50) give {"Password":"x","Heuristic":false,"ExtractionArea":[10,20,100,50]}; a
	/// non-default usage mode is written as its enum name.
	/// </summary>
	internal virtual Newtonsoft.Json.Linq.JObject BuildParameters()
	{
		Newtonsoft.Json.Linq.JObject parameters = new Newtonsoft.Json.Linq.JObject();
		if (!string.IsNullOrEmpty(this.Password))
		{
			parameters.Add("Password", (Newtonsoft.Json.Linq.JToken)this.Password);
		}
		if (!this.StrictMode)
		{
			parameters.Add("Heuristic", (Newtonsoft.Json.Linq.JToken)this.StrictMode);
		}
		if (this.AreaUsageMode != ExtractionAreaUsageMode.UseAllIntersectingObjects)
		{
			parameters.Add("ExtractionAreaUsageMode", (Newtonsoft.Json.Linq.JToken)this.AreaUsageMode.ToString());
		}
		if (this.ExtractionRectangle != System.Drawing.Rectangle.Empty)
		{
			parameters.Add("ExtractionArea", new Newtonsoft.Json.Linq.JArray(this.ExtractionAreaValues));
		}
		return parameters;
	}

	public void ExportParameters(string operationName, string filePath, bool indent = false, bool useSingleQuote = false, bool omitOperations = false)
	{
		File.WriteAllText(filePath, this.ExportParameters(operationName, indent, useSingleQuote, omitOperations));
	}

	public string ExportParameters(string operationName, bool indent = false, bool useSingleQuote = false, bool omitOperations = false)
	{
		Newtonsoft.Json.Linq.JObject parameters = this.BuildParameters();
		// Unless omitted, the settings are wrapped as {"Operations":[{operationName: settings}]}.
		if (!omitOperations)
		{
			parameters = new Newtonsoft.Json.Linq.JObject
			{
				new Newtonsoft.Json.Linq.JProperty("Operations", new Newtonsoft.Json.Linq.JArray
				{
					new Newtonsoft.Json.Linq.JObject
					{
						new Newtonsoft.Json.Linq.JProperty(operationName, parameters)
					}
				})
			};
		}
		StringBuilder stringBuilder = new StringBuilder();
		string result;
		using (StringWriter stringWriter = new StringWriter(stringBuilder))
		{
			using (Newtonsoft.Json.JsonTextWriter writer = new Newtonsoft.Json.JsonTextWriter(stringWriter))
			{
				writer.Formatting = (indent ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
				// Invariant culture keeps '.' as the decimal separator whatever the thread
				// culture; single quotes are optional.
				writer.Culture = CultureInfo.InvariantCulture;
				if (useSingleQuote)
				{
					writer.QuoteChar = '\'';
				}
				new Newtonsoft.Json.JsonSerializer().Serialize(writer, parameters);
				result = stringBuilder.ToString();
			}
		}
		return result;
	}

	internal void OnReset()
	{
	}

	private void OnDocumentProgress(double progressPercentage, ref bool cancel)
	{
		this.RaiseProgress(ProgressStage.Loading, progressPercentage, ref cancel);
	}

	protected virtual void RaiseProgress(ProgressStage stage, double progressPercentage, ref bool cancel)
	{
		// A local copy keeps the handler from becoming null between the check and the call if
		// another thread unsubscribes.
		PdfExtractorBase.ProgressHandler handler = this.progressChanged;
		if (handler != null)
		{
			// Rounds to two decimals with midpoints away from zero, e.g. 50.125 becomes 50.13.
			progressPercentage = Math.Round(progressPercentage, 2, MidpointRounding.AwayFromZero);
			handler(this, stage, progressPercentage, ref cancel);
		}
	}

	private void OnDocumentPassword(string password, ref bool cancel)
	{
		this.RaisePasswordRequest(password, ref cancel);
	}

	protected virtual void RaisePasswordRequest(string password, ref bool cancel)
	{
		PdfExtractorBase.PasswordRequestHandler handler = this.passwordRequested;
		if (handler != null)
		{
			handler(this, password, ref cancel);
		}
	}

	internal TextBlock ExtractPage(int pageIndex)
	{
		BlockLayout page = this.Pages2[pageIndex];
		// The page is tagged and offered to OnPagePrepared before the area is applied, and
		// IsRefreshed is cleared on every call.
		page.ContextId = pageIndex;
		this.OnPagePrepared(page);
		page.IsRefreshed = false;
		if (this.ApplyAreaToPage(page, this.ExtractionArea))
		{
			// When the clip changed, filtering is enabled and cached runs are dropped so
			// GetClippedLines rebuilds them for the new area.
			page.FilterByClip = true;
			page.ClearRuns();
		}
		return page.GetClippedLines();
	}

	internal CellPlacement FindAnnotationAt(int pageNumber, PointF point)
	{
		BlockLayout page = this.Pages2[pageNumber];
		List<TextSegment> list = page.ExtractElements(true, true, false, null);
		// Converts a top-left point into the page's coordinates by flipping Y against
		// RotatedHeight and adding the box offsets, e.g. height 792 with zero offsets maps (100,
		// 50) to (100, 742).
		PointF pointF = new PointF((float)((double)point.X + page.BoxLeft), (float)((double)page.RotatedHeight - (double)point.Y + page.BoxHeight));
		foreach (TextSegment current in list)
		{
			if (current.IsText && current.Segments != null)
			{
				RectangleF r = new RectangleF((float)current.StartMatrix.X, (float)current.StartMatrix.Y, (float)current.StartMatrix.Width, (float)current.StartMatrix.Height);
				if (r.Contains(pointF))
				{
					// The first text element containing the point gives its first segment; null
					// when none does.
					return current.Segments[0];
				}
			}
		}
		return null;
	}

	internal CellPlacement[] FindAnnotationsIn(int pageNumber, RectangleF rectangle)
	{
		List<CellPlacement> list = new List<CellPlacement>();
		BlockLayout page = this.Pages2[pageNumber];
		List<TextSegment> list2 = page.ExtractElements(true, true, false, null);
		// Y is taken from the rectangle's bottom edge, e.g. (100, 50, 200, 30) on a 792-high page
		// with zero offsets becomes (100, 712, 200, 30).
		RectangleF rectangleF = new RectangleF((float)((double)rectangle.X + page.BoxLeft), (float)((double)page.RotatedHeight - (double)rectangle.Y - (double)rectangle.Height + page.BoxHeight), rectangle.Width, rectangle.Height);
		foreach (TextSegment current in list2)
		{
			if (current.IsText && current.Segments != null)
			{
				RectangleF r = new RectangleF((float)current.StartMatrix.X, (float)current.StartMatrix.Y, (float)current.StartMatrix.Width, (float)current.StartMatrix.Height);
				// Only text elements lying fully inside the rectangle are collected; with no match
				// the array is empty.
				if (rectangleF.Contains(r))
				{
					list.Add(current.Segments[0]);
				}
			}
		}
		return list.ToArray();
	}
}
