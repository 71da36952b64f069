using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The reader of a PDF file (or of a raster image opened as a document) that the text layout,
/// the content reader and the rewriter work on. Objects are read as text: a dictionary becomes a
/// PdfDictionary of name keys and value texts, a stream becomes a StreamObject, and a value that
/// is an indirect reference ("12 0 R") is resolved on demand through the cross reference sections.
/// A file whose cross reference data is missing or points at no objects is read again by scanning
/// it for "n g obj" headers (Repaired is then set).
/// </summary>
internal class PdfDocument : IDisposable
{
	#region Variables

	/// <summary>
	/// Setting cancel to true makes SetProgress throw CancelledException, which stops the load that
	/// is running.
	/// </summary>
	public delegate void ProgressHandler(double percentage, ref bool cancel);
	/// <summary>
	/// Raised when a cross reference stream fails to parse during a rebuild; cancel true rethrows,
	/// false skips that stream.
	/// </summary>
	public delegate void ErrorHandler(string message, ref bool cancel);

	private string fileName = string.Empty;
	private string filePath = string.Empty;

	// Enabled when the input is a raster image (one page a frame) rather than a PDF file.
	private Toggle imageMode = Toggle.Disabled;

	// If the document is raster based, this holds the image.
	private Image docRaster;

	private LcmsTransform cmykConverter;
	private PdfDictionary documentInfo;
	private PdfDictionary documentRootDictionary;
	private int documentRoot;
	private PdfDictionary documentEncryptDictionary;
	private bool strict;
	private bool isValid = true;
	private UniqueSet<string> messages = new UniqueSet<string>();
	// the bitfield with user privileges
	private long encryptionPrivileges;
	// stores which encryption scheme has been used for this file
	private byte encryptionScheme;
	private Dictionary<ObjectRef, StreamObject> objectCache;
	private List<StreamObject> streams;
	private PdfDictionary defaultResources;
	private List<ObjectStreamReader> objectStreams;
	private List<PageNode> pages;
	private List<int> scannedPages;
	private bool hasRotation;
	private int rotation;
	private List<XrefStreamWriter> xrefSections;
	public Stream InputStream;
	private int objectCount;
	private string pdfVersion;
	public long StartXrefOffset;
	public bool Repaired;
	private bool needsRendering;
	private double progress;

	public ProgressHandler OnProgress;
	public ErrorHandler OnError;

	#endregion

	#region Properties

	internal string FileName
	{
		get { return this.fileName; }
		set { this.fileName = value; }
	}

	internal string FilePath
	{
		get { return this.filePath; }
		set
		{
			this.filePath = value;
			this.FileName = Path.GetFileName(this.filePath);
		}
	}

	/// <summary>
	/// Enabled when the document is a raster image opened as a document.
	/// </summary>
	internal Toggle ImageMode
	{
		get { return this.imageMode; }
	}

	/// <summary>
	/// The CMYK to RGB converter, or null when Little CMS is not available.
	/// </summary>
	internal LcmsTransform CmykConverter
	{
		get
		{
			// Built on first use and then kept; while Little CMS is unavailable every get checks
			// again and returns null.
			if (this.cmykConverter == null && PlatformInfo.IsLcms2Available())
				this.cmykConverter = new LcmsTransform();
			return this.cmykConverter;
		}
	}

	internal int RootObjectNumber
	{
		get { return this.documentRoot; }
		set { this.documentRoot = value; }
	}

	/// <summary>
	/// Fonts and other objects already built, keyed by their reference.
	/// </summary>
	public Dictionary<ObjectRef, StreamObject> ObjectCache
	{
		get { return this.objectCache; }
		private set { this.objectCache = value; }
	}

	/// <summary>
	/// The /Rotate of the page tree root, the default rotation of every page.
	/// </summary>
	internal int Rotation
	{
		get { return this.rotation; }
		set { this.rotation = value; }
	}

	internal bool HasRotation
	{
		get { return this.hasRotation; }
	}

	public List<XrefStreamWriter> XrefSections
	{
		get { return this.xrefSections; }
		set { this.xrefSections = value; }
	}

	/// <summary>
	/// In strict mode the reader checks the file against the PDF/A rules it passes and clears
	/// IsValid at the first breach.
	/// </summary>
	internal bool StrictMode
	{
		get { return this.strict; }
		set { this.strict = value; }
	}

	internal bool IsValid
	{
		get { return this.isValid; }
		set { this.isValid = value; }
	}

	internal string[] Messages
	{
		get { return this.messages.ToArray(); }
	}

	public List<PageNode> Pages
	{
		get { return this.pages; }
	}

	/// <summary>
	/// The default resources (/DR) of the interactive form.
	/// </summary>
	internal PdfDictionary DefaultResources
	{
		get { return this.defaultResources; }
	}

	/// <summary>
	/// The image streams found while loading, when the document was opened to collect them.
	/// </summary>
	public List<StreamObject> Streams
	{
		get { return this.streams; }
	}

	public int ObjectCount
	{
		get { return this.objectCount; }
	}

	public bool NeedsRendering
	{
		get { return this.needsRendering; }
	}

	/// <summary>
	/// Gets a value that indicates if any trailer of this document declares encryption.
	/// </summary>
	public bool IsEncrypted
	{
		get
		{
			// Every section counts, so an /Encrypt in any trailer of the /Prev chain marks the
			// file encrypted.
			foreach (XrefStreamWriter section in this.XrefSections)
			{
				if (section.Trailer != null && section.Trailer.IsEncrypted) return true;
			}
			return false;
		}
	}

	/// <summary>
	/// True unless the interactive form declares signatures (bit 1 of /SigFlags).
	/// </summary>
	public bool IsUnsigned
	{
		get
		{
			// An encrypted file skips ReadDocumentInfo, so the catalog is then found through the
			// trailer's /Root.
			PdfDictionary root = this.documentRootDictionary;
			if (root == null)
			{
				string reference = this.GetTrailerEntry("/Root");
				if (reference.Length == 0) return true;
				root = this.GetObject(ObjectNumberOf(reference));
			}
			PdfDictionary form = this.ResolveDictionary(root["/AcroForm"]);
			if (form == null || form["/SigFlags"] == null) return true;
			// Bit 1 is SignaturesExist: /SigFlags 3 gives 3 & 1 = 1, so the document does not
			// count as unsigned.
			return (this.ResolveInt(form["/SigFlags"]) & 1) == 0;
		}
	}

	/// <summary>
	/// The indexes of the pages that draw images and carry no fonts, as a scanned page does.
	/// </summary>
	public List<int> ScannedPages
	{
		get
		{
			// Computed once and cached; Initialize resets it, so it always reflects the pages of
			// the last load.
			if (this.scannedPages != null) return this.scannedPages;
			this.scannedPages = new List<int>();
			if (this.imageMode == Toggle.Enabled)
			{
				for (int i = 0; i < this.pages.Count; i++)
					this.scannedPages.Add(i);
				return this.scannedPages;
			}
			for (int i = 0; i < this.pages.Count; i++)
			{
				PageNode page = this.pages[i];
				// A page without XObjects never counts as scanned, even when it has no fonts.
				if (page.XObjectIds == null || page.XObjectIds.Length == 0) continue;
				PdfDictionary resources = this.GetPageResources(page.Dictionary);
				// A page whose resources cannot be found is not counted.
				if (resources != null && resources["/Font"] == null)
					this.scannedPages.Add(i);
			}
			return this.scannedPages;
		}
	}

	/// <summary>
	/// True when every page is a scanned page (and so for a raster image document).
	/// </summary>
	public bool IsScanned
	{
		get
		{
			if (this.imageMode == Toggle.Enabled) return true;
			// A PDF with no pages is not scanned, although each of its zero pages would match.
			return this.pages.Count > 0 && this.ScannedPages.Count == this.pages.Count;
		}
	}

	#endregion

	#region Constructors

	public PdfDocument()
	{
		this.Initialize();
	}

	public PdfDocument(Stream stream)
		: this(stream, false)
	{
	}

	internal PdfDocument(Stream stream, bool strict)
		: this(stream, strict, false)
	{
	}

	internal PdfDocument(Stream stream, bool strict, bool collectStreams)
	{
		// LoadDocument seeks back to the start more than once, so the stream must be seekable as
		// well as readable.
		if (stream == null || !stream.CanRead || !stream.CanSeek || stream.Length == 0)
			throw new RenderException2("Invalid input stream.");
		this.LoadDocument(stream, strict, collectStreams);
	}

	#endregion

	#region Destructors and Disposers

	~PdfDocument()
	{
		// False releases nothing, so the image is only disposed through Dispose().
		this.Dispose(false);
	}

	protected virtual void Dispose(bool disposing)
	{
		// Only managed state is released, and only when called from Dispose().
		if (!disposing) return;

		if (this.ObjectCache != null)
		{
			this.ObjectCache.Clear();
			this.ObjectCache = null;
		}
		if (this.streams != null)
		{
			this.streams.Clear();
			this.streams = null;
		}
		if (this.objectStreams != null)
		{
			this.objectStreams.Clear();
			this.objectStreams = null;
		}
		if (this.pages != null)
		{
			this.pages.Clear();
			this.pages = null;
		}
		if (this.XrefSections != null)
		{
			this.XrefSections.Clear();
			this.XrefSections = null;
		}
		this.defaultResources = null;
		this.InputStream = null;
		this.documentInfo = null;
		this.documentEncryptDictionary = null;
		this.documentRootDictionary = null;

		// release the raster image
		if (this.docRaster != null)
		{
			this.docRaster.Dispose();
			this.docRaster = null;
		}
	}

	public void Dispose()
	{
		// OnError stays attached; only the progress handler is dropped before the fields are
		// cleared.
		this.OnProgress = null;

		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	#endregion

	#region Messages

	internal void AddMessage(string message)
	{
		this.messages.Add(message);
	}

	#endregion

	#region Values

	/// <summary>
	/// The text of a value: a reference is replaced by the referenced object, a string is decoded.
	/// </summary>
	public string DecodeText(string value)
	{
		return this.ResolveValue(value, true);
	}

	public string ResolveValue(string value, bool decode)
	{
		if (value == null) return null;

		// Only text without string or dictionary delimiters is tested as a bare reference; "12 0
		// R" becomes the text of object 12 with its own references resolved.
		if (value.IndexOf('(') < 0 && value.IndexOf('<') < 0)
		{
			string[] parts = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 3 && parts[2] == "R")
				return this.FormatReference(PdfUtil.ParseInt(parts[0]));
		}

		// Without decode, a value that is not a reference comes back exactly as given.
		if (!decode) return value;
		return DecodeTextString(value);
	}

	#endregion

	#region Loading

	internal bool Load(Stream sourceDataStream, bool strict)
	{
		return this.LoadDocument(sourceDataStream, strict, false);
	}

	internal bool LoadDocument(Stream sourceDataStream, bool strict, bool collectStreams)
	{
		// IsPdfData reads up to 1024 bytes, so the position is reset again before the stream is
		// kept.
		sourceDataStream.Position = 0L;
		if (!IsPdfData(sourceDataStream))
			this.imageMode = Toggle.Enabled;

		sourceDataStream.Position = 0L;
		this.InputStream = sourceDataStream;

		// An image input leaves StrictMode as it was; the PDF/A checks only apply to PDF data.
		if (this.imageMode == Toggle.Disabled)
			this.StrictMode = strict;

		// Comes after the type test but before any reading, because it replaces the caches, page
		// list and cross reference sections that a previous load filled.
		this.Initialize();
		this.SetProgress(10d);

		if (this.imageMode == Toggle.Enabled)
		{
			// A raster document has no header, so its version reads as "0".
			this.pdfVersion = "0";
			this.LoadPages();
			return true;
		}

		this.pdfVersion = this.ReadHeaderVersion();
		this.SetProgress(20d);

		this.ReadXref();
		this.SetProgress(30d);

		// For an encrypted file only the object streams and the encryption dictionary are read;
		// pages, document info and form fields stay empty.
		if (!this.IsEncrypted)
		{
			this.LoadObjectStreams(collectStreams);
			this.SetProgress(40d);

			this.ReadDocumentInfo();
			this.SetProgress(50d);

			this.LoadPages();
			this.LoadFormFields();
			this.SetProgress(80d);

			this.SetProgress(90d);
			return true;
		}

		// encrypted files break PDF/A
		if (strict)
			this.isValid = false;

		// Runs before ReadEncryption so that an /Encrypt object held in an object stream can be
		// found by GetObject.
		this.LoadObjectStreams(collectStreams);
		this.ReadEncryption();
		return true;
	}

	internal void Initialize()
	{
		this.ObjectCache = new Dictionary<ObjectRef, StreamObject>();
		this.streams = new List<StreamObject>();
		this.objectStreams = new List<ObjectStreamReader>();
		this.pages = new List<PageNode>();
		this.scannedPages = null;
		this.XrefSections = new List<XrefStreamWriter>();
		this.objectCount = 0;
	}

	/// <summary>
	/// Sections are searched in the order read, the one found through startxref first, so its entry
	/// wins over those of its /Prev sections. Returns an empty string, never null, when no trailer
	/// has the key.
	/// </summary>
	private string GetTrailerEntry(string key)
	{
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			if (section.Trailer != null && section.Trailer[key] != null)
				return section.Trailer[key];
		}
		return "";
	}

	private void ReadDocumentInfo()
	{
		string reference = this.GetTrailerEntry("/Info");
		if (reference.Length > 0)
		{
			int infoObject = ObjectNumberOf(reference);
			this.documentInfo = this.GetObject(infoObject);
		}

		reference = this.GetTrailerEntry("/Root");
		if (reference.Length <= 0) return;

		this.documentRoot = ObjectNumberOf(reference);
		this.documentRootDictionary = this.GetObject(this.documentRoot);

		// GetObject gives an empty dictionary for an object it cannot find; the root number from
		// the old trailer is then looked up again in the rebuilt table.
		if (this.documentRootDictionary.Count == 0)
		{
			// the cross reference table is damaged, rebuild it and try again
			this.RebuildXref();
			this.documentRootDictionary = this.GetObject(this.documentRoot);
		}
	}

	private void ReadEncryption()
	{
		string reference = this.GetTrailerEntry("/Encrypt");
		if (reference.Length <= 0) return;

		if (PdfUtil.StartsWithChar(reference, '<'))
		{
			this.documentEncryptDictionary = new PdfDictionary(reference);
		}
		else
		{
			int encryptObject = ObjectNumberOf(reference);
			this.documentEncryptDictionary = this.GetObject(encryptObject);
		}

		// An encryption dictionary without numeric /R and /P makes these parses throw; an /R above
		// 255 does not fit the byte.
		this.encryptionScheme = byte.Parse(this.documentEncryptDictionary["/R"], CultureInfo.InvariantCulture);
		this.encryptionPrivileges = long.Parse(this.documentEncryptDictionary["/P"], CultureInfo.InvariantCulture);
	}

	#endregion

	#region Objects

	/// <summary>
	/// Never returns null: an object that is neither in the file nor in an object stream gives an
	/// empty dictionary.
	/// </summary>
	public PdfDictionary GetObject(int objectNumber)
	{
		long offset = this.GetObjectOffset(objectNumber);
		if (offset >= 0L)
			return this.ReadDictionaryAt(offset);

		string key = objectNumber.ToString(CultureInfo.InvariantCulture);
		foreach (ObjectStreamReader objectStream in this.objectStreams)
		{
			if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
				return new PdfDictionary(objectStream[key]);
		}

		return new PdfDictionary("<<>>");
	}

	/// <summary>
	/// An inline dictionary, or the dictionary a reference points at; null for no value.
	/// </summary>
	public PdfDictionary ResolveDictionary(string value)
	{
		if (string.IsNullOrEmpty(value)) return null;

		if (IsInlineDictionary(value)) return new PdfDictionary(value);

		int objectNumber = ObjectNumberOf(value);
		if (objectNumber == -1) return null;

		return this.GetObject(objectNumber);
	}

	/// <summary>
	/// Data is the stream of /Length bytes; an object with no dictionary or no positive length gets
	/// its own text as ASCII bytes instead.
	/// </summary>
	public StreamObject ReadStreamAt(long offset)
	{
		this.InputStream.Seek(offset, SeekOrigin.Begin);

		int objectNumber;
		PdfDictionary dictionary;
		string content = this.ReadObject(out objectNumber, out dictionary);

		int length = -1;
		if (dictionary != null)
			length = this.GetStreamLength(dictionary);

		byte[] data;
		// ReadObject moved past the dictionary, so the data is read from the object start again,
		// where ReadStreamOfLength looks for the dictionary itself.
		if (length <= 0)
			data = PdfUtil.ToAsciiBytes(content ?? "");
		else
			data = this.ReadStreamBytesAt(length, offset);

		return new StreamObject(offset, objectNumber, dictionary, data);
	}

	public StreamObject GetStreamByNumber(int objectNumber)
	{
		long offset = this.GetObjectOffset(objectNumber);
		string content = "";

		if (offset >= 0L)
			return this.ReadStreamAt(offset);

		string key = objectNumber.ToString(CultureInfo.InvariantCulture);
		foreach (ObjectStreamReader objectStream in this.objectStreams)
		{
			if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
			{
				content = objectStream[key].Trim();
				break;
			}
		}

		// An array object is wrapped under /ObjectAsArray so GetObjectString can hand its text
		// back.
		if (PdfUtil.StartsWithChar(content, '['))
			return new StreamObject(offset, objectNumber, new PdfDictionary("<</ObjectAsArray " + content + ">>"), null);
		if (PdfUtil.StartsWithChar(content, '<'))
			return new StreamObject(offset, objectNumber, new PdfDictionary(content), null);
		return new StreamObject(offset, objectNumber, null, PdfUtil.ToAsciiBytes(content));
	}

	/// <summary>
	/// The object a reference points at, or null when it is neither in the file nor in an object
	/// stream.
	/// </summary>
	public StreamObject GetStreamByReference(ObjectRef reference)
	{
		long offset = this.GetObjectOffset(reference);
		string content = "";

		if (offset >= 0L)
			return this.ReadStreamAt(offset);

		string key = reference.Index.ToString(CultureInfo.InvariantCulture);
		foreach (ObjectStreamReader objectStream in this.objectStreams)
		{
			if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
			{
				content = objectStream[key].Trim();
				break;
			}
		}

		if (PdfUtil.StartsWithChar(content, '['))
			return new StreamObject(offset, reference, new PdfDictionary("<</ObjectAsArray " + content + ">>"), null);
		if (PdfUtil.StartsWithChar(content, '<'))
			return new StreamObject(offset, reference, new PdfDictionary(content), null);
		// Unlike GetStreamByNumber, an object found nowhere gives null rather than an empty
		// object.
		if (content == "")
			return null;
		return new StreamObject(offset, reference, null, PdfUtil.ToAsciiBytes(content));
	}

	/// <summary>
	/// The first entry of this number that is not of type 'c' decides; -1 when there is none, so
	/// callers fall back to object streams.
	/// </summary>
	private long GetObjectOffset(int objectNumber)
	{
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			// Offsets holds the object number of each entry, index for index with Entries.
			if (!section.Offsets.Contains(objectNumber)) continue;

			for (int i = 0; i < section.Offsets.Count; i++)
			{
				if (section.Offsets[i] != objectNumber) continue;

				XRefEntry field = section.Entries[i];
				// Marking happens on every lookup, including one that ends on a 'c' entry.
				field.IsMarked = true;
				if (field.EntryType != 'c')
					return field.Offset;
			}
		}
		return -1L;
	}

	private long GetObjectOffset(ObjectRef reference)
	{
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			if (!section.ObjectIndex.ContainsKey(reference)) continue;

			XRefEntry field = section.Entries[section.ObjectIndex[reference]];
			field.IsMarked = true;
			// Unlike the lookup by number, a 'c' entry here ends the search at once.
			if (field.EntryType == 'c')
				return -1L;
			return field.Offset;
		}
		return -1L;
	}

	#endregion

	#region Pages

	private void LoadPages()
	{
		this.pages.Clear();

		if (this.imageMode == Toggle.Enabled)
		{
			// Image.FromStream needs its stream to stay open for the life of the image, so
			// InputStream must outlive docRaster.
			this.docRaster = Image.FromStream(this.InputStream);
			ApplyExifOrientation(this.docRaster);
			// Reading the image moved the position; later readers expect it at the start.
			this.InputStream.Position = 0L;

			// One page per frame: a multi-page TIFF gives several pages, other images one.
			int frameCount = this.docRaster.GetFrameCount(FrameDimension.Page);
			for (int i = 0; i < frameCount; i++)
				this.pages.Add(new PageNode(this));
			return;
		}

		string pagesValue = this.documentRootDictionary["/Pages"];
		PdfDictionary pageTree = null;

		// /Pages may be written inline in the catalog instead of as a reference.
		if (PdfUtil.StartsWithChar(pagesValue, '<'))
		{
			pageTree = new PdfDictionary(pagesValue);
		}
		else
		{
			int objectNumber = ObjectNumberOf(pagesValue);
			long offset = this.GetObjectOffset(objectNumber);
			if (offset < 0L)
			{
				string key = objectNumber.ToString(CultureInfo.InvariantCulture);
				foreach (ObjectStreamReader objectStream in this.objectStreams)
				{
					if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
					{
						pageTree = new PdfDictionary(objectStream[key]);
						break;
					}
				}
			}
			else
			{
				this.InputStream.Seek(offset, SeekOrigin.Begin);
				pageTree = this.ReadDictionary();
			}
		}

		if (pageTree == null)
			throw new RenderException2("damaged PDF document: can not read pages information");

		// A tree root without /Kids but with a /Pages entry is replaced by the first dictionary
		// that entry holds.
		if (!pageTree.Contains("/Kids") && pageTree.Contains("/Pages"))
		{
			PdfDictionary[] nodes = this.ReadDictionaryArray(pageTree["/Pages"]);
			if (nodes != null && nodes.Length != 0)
				pageTree = nodes[0];
			else
				throw new RenderException2("damaged PDF document: can not read pages information");
		}

		// The value is not kept; a missing or unresolvable /Count throws here and stops the load.
		this.ResolveInt(pageTree["/Count"]);

		if (pageTree["/Rotate"] != null)
		{
			string rotate = null;
			int rotateObject;
			// /Rotate may itself be a reference; the text of that object is used then.
			if (PdfUtil.TryParseReference(pageTree["/Rotate"], out rotateObject))
				rotate = PdfUtil.BytesToString(this.GetStreamByNumber(rotateObject).Data).Trim();
			else
				rotate = pageTree["/Rotate"];

			if (rotate != null)
			{
				// Rounded to a whole number, so "90.0" gives 90; any value other than 0 sets
				// HasRotation.
				this.Rotation = (int)Math.Round(PdfUtil.ParseDouble(rotate), 0);
				this.hasRotation = this.Rotation != 0;
			}
		}

		string kids = pageTree["/Kids"];
		// /Kids given as a reference is resolved to the array text first.
		if (!PdfUtil.StartsWithChar(kids, '['))
			kids = this.ResolveIndirect(kids).Trim();

		// Kids written inline as dictionaries become pages directly, without descending into
		// nested page tree nodes.
		if (kids.IndexOf("<<", StringComparison.Ordinal) > -1 && kids.IndexOf(">>", StringComparison.Ordinal) > -1)
		{
			PdfDictionary[] kidDictionaries = this.ReadDictionaryArray(kids);
			for (int i = 0; i < kidDictionaries.Length; i++)
				this.pages.Add(new PageNode(kidDictionaries[i], this));
			return;
		}

		// Otherwise each referenced kid is walked in /Kids order, which keeps the page order of
		// the tree.
		foreach (object kid in PdfUtil.ParseReferenceNumbers(kids))
			this.AddPages(this.pages, (int)kid);
	}

	private int ResolveInt(string value)
	{
		int result = -1;
		if (PdfUtil.TryParseInt(value, ref result))
			return result;

		string resolved = this.ResolveIndirect(value);
		if (string.IsNullOrEmpty(resolved))
			throw new RenderException2(string.Format(CultureInfo.InvariantCulture, "Can not convert {0} to int", value));

		return PdfUtil.ParseInt(resolved.Trim());
	}

	/// <summary>
	/// Walks the tree depth first, so pages are appended in document order.
	/// </summary>
	private void AddPages(List<PageNode> pageList, int objectNumber)
	{
		long offset = this.GetObjectOffset(objectNumber);
		PdfDictionary node = null;

		if (offset >= 0L)
		{
			node = this.ReadDictionaryAt(offset);
		}
		else
		{
			string key = objectNumber.ToString(CultureInfo.InvariantCulture);
			foreach (ObjectStreamReader objectStream in this.objectStreams)
			{
				if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
				{
					node = new PdfDictionary(objectStream[key]);
					break;
				}
			}
		}

		// A kid that is in neither the file nor an object stream adds no page.
		if (node == null) return;

		// Only nodes typed /Pages are descended into; any other node counts as a page.
		if (node.HasType("/Pages"))
		{
			foreach (object kid in PdfUtil.ParseReferenceNumbers(this.ResolveIndirect(node["/Kids"])))
			{
				int kidNumber = (int)kid;
				// A kid naming its own node is skipped, which stops a loop of one node.
				if (kidNumber != objectNumber)
					this.AddPages(pageList, kidNumber);
			}
			return;
		}

		pageList.Add(new PageNode(objectNumber, this));
	}

	/// <summary>
	/// The /Resources of a page, inherited from the nearest ancestor that has them.
	/// </summary>
	private PdfDictionary GetPageResources(PdfDictionary node)
	{
		int depth = 0;
		// At most 64 levels up, so a /Parent chain that loops still ends with null.
		while (node != null && depth++ < 64)
		{
			// The nearest /Resources wins, even when it lacks entries an ancestor has.
			if (node["/Resources"] != null)
				return this.ResolveDictionary(node["/Resources"]);
			node = this.ResolveDictionary(node["/Parent"]);
		}
		return null;
	}

	/// <summary>
	/// The raster document's frame as a page image.
	/// </summary>
	public Bitmap GetFrameBitmap(int frame)
	{
		if (this.imageMode != Toggle.Enabled)
			throw new RenderException2("Invalid document type");

		// Selecting the frame changes the shared image; the clone copies that frame out so the
		// caller gets its own bitmap.
		this.docRaster.SelectActiveFrame(FrameDimension.Page, frame);
		return (Bitmap)this.docRaster.Clone();
	}

	/// <summary>
	/// The pixel size and resolution of the raster document.
	/// </summary>
	public Size GetPageSize(out float horizontalResolution, out float verticalResolution)
	{
		if (this.imageMode != Toggle.Enabled)
			throw new RenderException2("Invalid document type");

		horizontalResolution = this.docRaster.HorizontalResolution;
		verticalResolution = this.docRaster.VerticalResolution;
		return this.docRaster.Size;
	}

	/// <summary>
	/// Turns the pixels to match the EXIF orientation values 2 to 8; 1 and any other value leave
	/// them alone. False when reading or changing the properties throws.
	/// </summary>
	internal static bool ApplyExifOrientation(Image image)
	{
		try
		{
			int[] propertyIds = image.PropertyIdList;

			// 274 is the EXIF orientation tag
			if (Array.IndexOf(propertyIds, 274) > -1)
			{
				int orientation = image.GetPropertyItem(274).Value[0];
				switch (orientation)
				{
					case 2:
						image.RotateFlip(RotateFlipType.RotateNoneFlipX);
						break;
					case 3:
						image.RotateFlip(RotateFlipType.Rotate180FlipNone);
						break;
					case 4:
						image.RotateFlip(RotateFlipType.Rotate180FlipX);
						break;
					case 5:
						image.RotateFlip(RotateFlipType.Rotate90FlipX);
						break;
					case 6:
						image.RotateFlip(RotateFlipType.Rotate90FlipNone);
						break;
					case 7:
						image.RotateFlip(RotateFlipType.Rotate270FlipX);
						break;
					case 8:
						image.RotateFlip(RotateFlipType.Rotate270FlipNone);
						break;
				}
				// The tag is removed so code that honours it does not turn the image a second
				// time.
				image.RemovePropertyItem(274);
			}
			return true;
		}
		catch
		{
			return false;
		}
	}

	#endregion

	#region Forms

	/// <summary>
	/// Reads the interactive form of the catalog for its default resources and the
	/// /NeedsRendering flag of the catalog.
	/// </summary>
	private void LoadFormFields()
	{
		// Every in-use entry is read, which also refreshes Offsets with the object number found at
		// each offset.
		try
		{
			foreach (XrefStreamWriter section in this.XrefSections)
			{
				for (int i = 0; i < section.Entries.Count; i++)
				{
					XRefEntry field = section.Entries[i];
					if (field.EntryType != 'n' || field.Offset == 0L) continue;

					this.InputStream.Seek(field.Offset, SeekOrigin.Begin);
					int objectNumber;
					PdfDictionary dictionary;
					this.ReadObject(out objectNumber, out dictionary);
					section.Offsets[i] = objectNumber;

					// Every catalog found is read, so the last one in table order sets the default
					// resources.
					if (dictionary == null || !dictionary.IsCatalog) continue;

					// Compared without regard to case, so "True" counts too.
					if (!string.IsNullOrEmpty(dictionary["/NeedsRendering"]) && dictionary["/NeedsRendering"].ToLowerInvariant() == "true")
						this.needsRendering = true;

					string acroForm = dictionary["/AcroForm"];
					if (string.IsNullOrEmpty(acroForm)) continue;

					PdfDictionary form = this.ResolveDictionary(acroForm);
					if (form == null) continue;

					string resources = form["/DR"];
					if (!string.IsNullOrEmpty(resources))
						this.defaultResources = this.ResolveDictionary(resources);
				}
			}
		}
		catch
		{
			// A read failure leaves no default resources, while a /NeedsRendering seen before it
			// stays set.
			this.defaultResources = null;
		}
	}

	#endregion

	#region Header

	/// <summary>
	/// Scans from the start for "%PDF-", so bytes before the signature are allowed.
	/// </summary>
	public string ReadHeaderVersion()
	{
		try
		{
			this.InputStream.Seek(0L, SeekOrigin.Begin);
			StringBuilder text = new StringBuilder();
			bool found = false;

			int value;
			while ((value = this.InputStream.ReadByte()) != -1)
			{
				// NUL bytes are skipped so they cannot break the signature match.
				if (value <= 0) continue;

				text.Append(Convert.ToChar(value));
				if (PdfUtil.EndsWith(text, "%PDF-"))
				{
					found = true;
					break;
				}
			}

			if (!found)
				throw new RenderException2("Cannot read PDF Header (no PDF signature found)");

			text.Length = 0;
			// The version runs to the first CR, LF, '%' or space: "%PDF-1.7\n" gives "1.7".
			// Reaching the end of the data throws and is reported as an unreadable header.
			while (!PdfUtil.EndsWith(text, '\r') && !PdfUtil.EndsWith(text, '\n') && !PdfUtil.EndsWith(text, '%') && !PdfUtil.EndsWith(text, ' '))
				text.Append(Convert.ToChar(this.InputStream.ReadByte()));

			// Drops the terminating character the loop stopped on.
			text.Remove(text.Length - 1, 1);
			return text.ToString();
		}
		catch (Exception ex)
		{
			throw new RenderException2("Cannot read PDF Header", ex);
		}
	}

	#endregion

	#region References

	/// <summary>
	/// The text of the object with the given number, its references resolved.
	/// </summary>
	public string FormatReference(int objectNumber)
	{
		return this.ResolveReferences(objectNumber.ToString(CultureInfo.InvariantCulture) + " 0 R");
	}

	/// <summary>
	/// Replaces every indirect reference in the value by the text of the object it points at,
	/// recursively; dictionaries stay references.
	/// </summary>
	internal string ResolveReferences(string value)
	{
		// A fresh visited list for each call, so texts expanded by one call do not block the next.
		List<string> visited = new List<string>();
		string result = this.ResolveReferencesIn(value, ref visited);
		visited.Clear();
		return result;
	}

	/// <summary>
	/// visited holds texts already expanded, plus any stop words the caller passes in. A value that
	/// holds one of them, or is held by one, is returned unchanged, which ends reference loops.
	/// </summary>
	public string ResolveReferencesIn(string value, ref List<string> visited)
	{
		string original = value;
		bool found = false;

		if (visited != null)
		{
			for (int i = 0; i < visited.Count; i++)
			{
				found = value.IndexOf(visited[i], StringComparison.Ordinal) != -1 || visited[i].IndexOf(value, StringComparison.Ordinal) != -1;
				if (found) break;
			}
		}

		if (found) return value;

		string[] parts = PdfUtil.SplitTokens(value);

		// Text longer than one reference: each "n g R" triple is replaced by its object's text,
		// one at a time, tokenizing again after every change until none is left that resolves.
		if (parts.Length > 3)
		{
			bool changed;
			do
			{
				changed = false;
				found = false;
				for (int i = 3; i < parts.Length; i++)
				{
					if (parts[i] != "R") continue;

					int number = 0;
					bool isReference = PdfUtil.TryParseInt(parts[i - 1], ref number) && PdfUtil.TryParseInt(parts[i - 2], ref number);
					if (!isReference) continue;

					string reference = parts[i - 2] + " " + parts[i - 1] + " " + parts[i];
					string resolved = this.ResolveReferencesIn(reference, ref visited).Trim();
					// A reference that stays as it is (a dictionary, or an object found nowhere)
					// is passed over, so the loop can end.
					if (resolved == reference) continue;

					if (visited != null)
					{
						for (int j = 0; j < visited.Count; j++)
						{
							found = resolved.IndexOf(visited[j], StringComparison.Ordinal) != -1 || visited[j].IndexOf(value, StringComparison.Ordinal) != -1;
							if (found) break;
						}
					}

					StringBuilder rebuilt = new StringBuilder();
					for (int k = 0; k < parts.Length; k++)
					{
						if (k == i - 2)
							rebuilt.Append(resolved);
						else if (k != i - 1 && k != i)
							rebuilt.Append(parts[k]);

						if (k < parts.Length - 1)
							rebuilt.Append(" ");
					}

					// With object 7 holding /DeviceRGB, "/Indexed 7 0 R 255 9 0 R" first becomes
					// "/Indexed /DeviceRGB 255 9 0 R".
					value = rebuilt.ToString();
					parts = PdfUtil.SplitTokens(value);
					changed = true;
					break;
				}
			} while (changed && !found);

			return value;
		}

		// A single reference "n g R"; anything else is returned unchanged.
		if (parts.Length != 3 || parts[2] != "R")
			return value;

		int objectNumber = PdfUtil.ParseInt(parts[0]);
		StringBuilder buffer = new StringBuilder();

		foreach (XrefStreamWriter section in this.XrefSections)
		{
			if (!section.Offsets.Contains(objectNumber)) continue;

			XRefEntry field = section.Entries[section.Offsets.IndexOf(objectNumber)];
			// A 'c' entry sends the search on to the next section and then to the object streams.
			if (field.EntryType == 'c') continue;

			// dictionaries are left as references
			if (this.ReadRawObjectText(field.Offset, buffer))
				return value;
			// Only the first section holding the number is read.
			break;
		}

		// A match here replaces any text read from the file above.
		foreach (ObjectStreamReader objectStream in this.objectStreams)
		{
			if (objectStream.HeaderTokens != null && objectStream.HasObjectId(parts[0]))
			{
				buffer = new StringBuilder(objectStream[parts[0]]);
				break;
			}
		}

		string content = buffer.ToString();
		// Indexed colour spaces keep their spacing so the bytes of a lookup string stay intact.
		bool isIndexed = IsIndexedColorSpace(content);
		if (!isIndexed)
			content = PdfUtil.NormalizeSpaces(content);

		found = false;
		if (visited != null)
		{
			for (int i = 0; i < visited.Count; i++)
			{
				found = content.IndexOf(visited[i], StringComparison.Ordinal) != -1;
				if (found) break;
			}
		}

		// An object whose text contains the reference to itself is returned as is.
		if (!found)
			found = content.IndexOf(original, StringComparison.Ordinal) > -1;

		if (found) return content;

		string[] tokens;
		if (!isIndexed)
			tokens = PdfUtil.SplitTokens(content);
		else
			tokens = content.Split(new char[] { ' ', '\r', '\n', '\0' }, StringSplitOptions.RemoveEmptyEntries);

		StringBuilder result = new StringBuilder();
		for (int i = 0; i < tokens.Length; i++)
		{
			// The first two tokens cannot end a reference, so an "R" there is plain text.
			if (tokens[i] != "R" || i < 2)
			{
				result.Append(tokens[i]);
				result.Append(' ');
				continue;
			}

			int number = 0;
			bool isReference = PdfUtil.TryParseInt(tokens[i - 1], ref number) && PdfUtil.TryParseInt(tokens[i - 2], ref number);
			if (isReference)
			{
				string reference = tokens[i - 2] + " " + tokens[i - 1] + " R";

				// remove the object and generation number already written
				int spaces = 3;
				int cut = result.Length - 1;
				for (int k = result.Length - 1; k >= 0; k--)
				{
					if (result[k] == ' ')
						spaces--;

					if (spaces <= 0 || spaces == 1 && k == 0)
					{
						if (k != 0)
							cut = k + 1;
						else
							cut = k;
						break;
					}
				}

				result.Remove(cut, result.Length - cut);
				// The containing text is recorded before recursing, so a nested reference back
				// into it stops.
				if (visited != null)
					visited.Add(content);
				result.Append(this.ResolveReferencesIn(reference, ref visited));
				result.Append(' ');
			}
			else
			{
				result.Append(tokens[i]);
				result.Append(' ');
			}
		}

		// When nothing was tokenized, the raw text read is returned.
		if (result.Length == 0)
			result = buffer;

		if (result.Length > 0 && result[result.Length - 1] == ' ')
			result.Remove(result.Length - 1, 1);

		return result.ToString();
	}

	/// <summary>
	/// Reads the body of the object at the given offset into the buffer.
	/// Returns true if the object is a dictionary.
	/// </summary>
	private bool ReadRawObjectText(long offset, StringBuilder buffer)
	{
		// Line breaks in the header become spaces while looking for "obj"; running out of data
		// gives false.
		this.InputStream.Seek(offset, SeekOrigin.Begin);
		while (!PdfUtil.EndsWith(buffer, "obj"))
		{
			int read = this.InputStream.ReadByte();
			if (read == -1)
				return false;
			buffer.Append(Convert.ToChar(read));
			if (PdfUtil.EndsWith(buffer, '\r') || PdfUtil.EndsWith(buffer, '\n'))
			{
				if (PdfUtil.EndsWith(buffer, '\r') && Convert.ToChar(this.InputStream.ReadByte()) != '\n')
					this.InputStream.Seek(-1L, SeekOrigin.Current);
				buffer.Remove(buffer.Length - 1, 1);
				buffer.Append(' ');
			}
		}

		// The header is dropped; buffer now collects only the object body.
		buffer.Length = 0;

		// One optional CR and one optional LF after "obj" are skipped before looking for "<<".
		if (this.InputStream.ReadByte() != 13)
			this.InputStream.Seek(-1L, SeekOrigin.Current);
		if (this.InputStream.ReadByte() != 10)
			this.InputStream.Seek(-1L, SeekOrigin.Current);

		// The object counts as a dictionary only when "<<" follows at once; a single '<' is
		// stepped back over.
		if (this.InputStream.ReadByte() == 60)
		{
			if (this.InputStream.ReadByte() == 60)
				return true;
			this.InputStream.Seek(-2L, SeekOrigin.Current);
		}
		else
		{
			this.InputStream.Seek(-1L, SeekOrigin.Current);
		}

		char current = ' ';
		int parens = 0;
		int streamDepth = 0;
		int readByte = 0;
		while (readByte > -1)
		{
			char previous = current;
			readByte = this.InputStream.ReadByte();
			if (readByte == -1)
				return false;

			current = Convert.ToChar(readByte);
			int code = current;

			// streamDepth counts "stream" keywords followed by an end of line, so parentheses
			// inside stream data are not taken as strings.
			if (PdfUtil.EndsWith(buffer, "stream"))
			{
				int next = this.InputStream.ReadByte();
				if (next == 13 || next == 10)
				{
					if (PdfUtil.EndsWith(buffer, "endstream"))
						streamDepth--;
					else
						streamDepth++;
				}
				this.InputStream.Seek(-1L, SeekOrigin.Current);
			}

			// A backslash before '(' or ')' keeps them from opening or closing a string.
			if (current == '(' && streamDepth == 0 && previous != '\\')
			{
				parens++;
				buffer.Append(current);
			}
			else if (parens > 0)
			{
				// Inside a string the backslash is already written, so a named escape gets octal
				// digits after it: "\t" becomes "\011".
				if (current == ')' && streamDepth == 0 && previous != '\\')
				{
					parens--;
					buffer.Append(current);
				}
				else if (current == 't' && previous == '\\')
					buffer.Append("011");
				else if (current == 'f' && previous == '\\')
					buffer.Append("014");
				else if (current == 'b' && previous == '\\')
					buffer.Append("010");
				else if (current == 'r' && previous == '\\')
					buffer.Append("015");
				else if (current == 'n' && previous == '\\')
					buffer.Append("012");
				else if (current == ')' && previous == '\\')
					buffer.Append("051");
				else if (current == '(' && previous == '\\')
					buffer.Append("050");
				else if (current == '\\' && previous == '\\')
				{
					// Resetting current keeps the character after "\\" from being taken as
					// escaped.
					buffer.Append("134");
					current = ' ';
				}
				else
				{
					// Bytes outside printable ASCII, other than CR and LF, become three-digit
					// octal escapes, byte 7 as "\007".
					if ((32 > code || code > 126) && code != 10 && code != 13)
					{
						buffer.Append("\\" + Convert.ToString(code, 8).PadLeft(3, '0'));
						continue;
					}
					buffer.Append(current);
				}
			}
			else
			{
				if (current == '\r' || current == '\n' || current == '\t')
					buffer.Append(' ');
				else
					buffer.Append(current);

				// The body ends at "endobj", which is cut off; false means the object is not a
				// dictionary.
				if (PdfUtil.EndsWith(buffer, "endobj"))
				{
					buffer.Remove(buffer.Length - 6, 6);
					return false;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The text of an object: the decoded data of a stream, the array of an object that is one,
	/// null for any other dictionary.
	/// </summary>
	internal string GetObjectString(int objectNumber)
	{
		// Stream data is decoded through its filters; a plain dictionary gives null, an array
		// object its text.
		StreamObject stream = this.GetStreamByNumber(objectNumber);

		if (stream.Data != null)
			return PdfUtil.BytesToString(PdfFilterDecoder.DecodeStreamData(stream, this));

		if (stream.Dictionary != null && stream.Dictionary.Count > 0)
		{
			if (stream.Dictionary["/ObjectAsArray"] != null)
				return stream.Dictionary["/ObjectAsArray"];
			return null;
		}

		return "";
	}

	/// <summary>
	/// The value itself, or the text of the object it points at when it is a reference.
	/// </summary>
	internal string ResolveIndirect(string value)
	{
		int objectNumber;

		if (string.IsNullOrEmpty(value)) return value;
		if (!PdfUtil.TryParseReference(value, out objectNumber)) return value;

		string resolved = this.GetObjectString(objectNumber);
		// A reference to a dictionary gives null text, so the reference itself is returned.
		if (resolved == null) return value;

		return resolved;
	}

	#endregion

	#region Color spaces

	/// <summary>
	/// The colour space of an image or shading stream in the form the decoders take: a device
	/// space name, an ICC space reduced to its device space, or an indexed space written out
	/// with its base and its lookup table as hexadecimal text. "/G" when there is none.
	/// </summary>
	public string GetColorSpaceName(ref StreamObject stream)
	{
		// /MyAltColorSpace overrides the declared space; /CS is the inline image abbreviation.
		string colorSpace = stream.Dictionary["/MyAltColorSpace"];
		if (colorSpace == null)
			colorSpace = stream.Dictionary["/ColorSpace"];
		if (colorSpace == null)
			colorSpace = stream.Dictionary["/CS"];
		if (colorSpace == null)
			return "/G";

		string indexed = "";
		// The indexed text is saved before spacing is normalised, so a literal lookup string keeps
		// its bytes.
		if (IsIndexedColorSpace(colorSpace))
			indexed = colorSpace.Trim('[', ']');

		colorSpace = PdfUtil.NormalizeSpaces(colorSpace);

		// Any text holding "/Device" or "/ICC" is not expanded, so an ICC stream stays a reference
		// for GetIccProfileName.
		List<string> stopWords = new List<string>();
		stopWords.Add("/Device");
		stopWords.Add("/ICC");
		colorSpace = this.ResolveReferencesIn(colorSpace, ref stopWords).Trim();

		if (indexed == "")
		{
			// A reference can resolve to an indexed space, which only shows after expansion.
			if (IsIndexedColorSpace(colorSpace) || PdfUtil.StartsWithText(colorSpace, "[ /Indexed ") || PdfUtil.StartsWithText(colorSpace, "[ /Indexed\n"))
				indexed = colorSpace.Trim('[', ']', ' ');
		}

		stopWords.Clear();

		// "[/DeviceRGB]" and "/DeviceRGB" are treated alike from here on.
		colorSpace = PdfUtil.StripArrayBrackets(colorSpace);

		if (PdfUtil.StartsWithText(colorSpace, "/CalRGB") || PdfUtil.StartsWithText(colorSpace, "/DeviceRGB"))
			return "/DeviceRGB";
		if (PdfUtil.StartsWithText(colorSpace, "/CalGray") || PdfUtil.StartsWithText(colorSpace, "/DeviceGray"))
			return "/DeviceGray";
		if (PdfUtil.StartsWithText(colorSpace, "/CalCMYK") || PdfUtil.StartsWithText(colorSpace, "/DeviceCMYK"))
			return "/DeviceCMYK";

		if (PdfUtil.StartsWithText(colorSpace, "/ICCBased"))
		{
			// "/ICCBased 5 0 R" leaves "5 0 R", whose profile gives the device space.
			colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
			return this.GetIccProfileName(colorSpace);
		}

		// Any other family, such as /Separation or /Pattern, is returned as its text.
		if (!PdfUtil.StartsWithText(colorSpace, "/Indexed ") && !PdfUtil.StartsWithText(colorSpace, "/I "))
			return colorSpace;

		// The result reads "[/Indexed base hival table ]", for example "[/Indexed /DeviceRGB 1
		// <000000FFFFFF> ]".
		StringBuilder result = new StringBuilder("[/Indexed ");
		int components = 1;

		if (indexed.Length > 0)
		{
			// The text after the family name is taken from the saved copy, and a space is put
			// before a literal lookup string.
			colorSpace = indexed.Substring(colorSpace.IndexOf(' ')).Trim();
			int parenthesis = colorSpace.IndexOf('(');
			if (parenthesis > 0 && colorSpace[parenthesis - 1] != ' ')
				colorSpace = colorSpace.Insert(parenthesis, " ");
		}
		else
		{
			colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
		}

		colorSpace = colorSpace.Replace("\n", " ");

		int hexStart = colorSpace.IndexOf('<');
		int stringStart = colorSpace.IndexOf('(');
		if (hexStart > -1 && (stringStart == -1 || hexStart < stringStart))
		{
			// "< 0A0B>" becomes "<0A0B>", and a space goes before '<' so the table splits as its
			// own token.
			while (hexStart + 1 < colorSpace.Length && colorSpace[hexStart + 1] == ' ')
				colorSpace = colorSpace.Remove(hexStart + 1, 1);

			if (hexStart > 0 && colorSpace[hexStart - 1] != ' ')
				colorSpace = colorSpace.Insert(hexStart, " ");
		}

		string[] tokens = colorSpace.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

		// The base is an array such as "[/ICCBased 5 0 R]".
		if (PdfUtil.StartsWithChar(colorSpace, '['))
		{
			string baseSpace = PdfUtil.StripArrayBrackets(colorSpace.Substring(0, ClosingBracketIndex(colorSpace) + 1));
			string[] baseTokens = PdfUtil.SplitTokens(baseSpace);
			int referenceIndex = Array.IndexOf(baseTokens, "R");
			int nameIndex = 0;

			if (referenceIndex > -1)
			{
				// In "/ICCBased 5 0 R" the family name sits three tokens before "R".
				nameIndex = referenceIndex - 3;
				if (nameIndex < 0 || !PdfUtil.StartsWithText(baseTokens[nameIndex], "/"))
				{
					nameIndex = 0;
					if (PdfUtil.StartsWithChar(baseTokens[nameIndex], '['))
						nameIndex++;
				}
			}
			else if (PdfUtil.StartsWithChar(baseTokens[0], '['))
			{
				nameIndex = 1;
			}

			if (baseTokens.Length >= 4 && PdfUtil.StartsWithText(baseTokens[nameIndex], "/ICC") && referenceIndex > -1)
			{
				baseSpace = string.Format("{0} {1} {2}", baseTokens[referenceIndex - 2], baseTokens[referenceIndex - 1], baseTokens[referenceIndex]);
				string profile = this.GetIccProfileName(baseSpace);
				// "/ICCDunno" means no device space was found, so the ICC array is written back
				// with its reference.
				if (profile != "/ICCDunno")
				{
					result.Append(profile);
					result.Append(" ");
				}
				else
				{
					result.Append("[/ICCBased ");
					result.Append(baseSpace);
					result.Append(" ] ");
				}
			}
			else if (PdfUtil.StartsWithText(baseTokens[nameIndex], "/CalRGB"))
			{
				result.Append("/DeviceRGB ");
				components = 3;
			}
			else if (PdfUtil.StartsWithText(baseTokens[nameIndex], "/CalGray"))
			{
				result.Append("/DeviceGray ");
				components = 1;
			}
			else if (PdfUtil.StartsWithText(baseTokens[nameIndex], "/CalCMYK"))
			{
				result.Append("/DeviceCMYK ");
				components = 4;
			}
			else
			{
				result.Append("[");
				result.Append(baseSpace);
				result.Append(" ] ");
			}

			colorSpace = colorSpace.Substring(ClosingBracketIndex(colorSpace) + 1).Trim();
		}
		else if (tokens.Length > 2 && tokens[2] == "R")
		{
			// A base given as a reference is replaced by the text of that object.
			int baseObject = PdfUtil.ParseInt(tokens[0]);
			string baseSpace = this.FormatReference(baseObject);
			result.Append(baseSpace);
			int referenceEnd = colorSpace.IndexOf("R", StringComparison.Ordinal);
			colorSpace = colorSpace.Substring(referenceEnd + 1, colorSpace.Length - referenceEnd - 1);
			colorSpace = colorSpace.Trim();
		}
		else
		{
			// The component count follows the family name; it only limits a lookup table read from
			// a stream.
			string baseName = tokens[0];
			if (baseName.IndexOf("RGB", StringComparison.Ordinal) > -1)
			{
				components = 3;
				colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
			}
			else if (baseName.IndexOf("CMYK", StringComparison.Ordinal) > -1)
			{
				components = 4;
				colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
			}
			else if (baseName.IndexOf("Gray", StringComparison.Ordinal) > -1)
			{
				components = 1;
				colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
			}
			else
			{
				components = 1;
			}
			result.Append(baseName);
		}

		colorSpace = colorSpace.Trim();

		int hival = 0;
		// Three tokens mean "base hival table", as in "/DeviceRGB 1 <000000FFFFFF>".
		if (tokens.Length == 3)
		{
			hival = PdfUtil.ParseInt(tokens[1]);
			colorSpace = hival.ToString(CultureInfo.InvariantCulture) + " " + tokens[2].Trim();
		}
		else if (colorSpace.Length >= 3 && PdfUtil.TryParseInt(colorSpace.Substring(0, 3), ref hival))
		{
			// hival may run straight into the table, as in "255<00...>"; three, then two, then one
			// leading characters are tried.
			colorSpace = colorSpace.Substring(3).Trim();
			colorSpace = hival.ToString(CultureInfo.InvariantCulture) + " " + colorSpace;
		}
		else if (colorSpace.Length >= 2 && PdfUtil.TryParseInt(colorSpace.Substring(0, 2), ref hival))
		{
			colorSpace = colorSpace.Substring(2).Trim();
			colorSpace = hival.ToString(CultureInfo.InvariantCulture) + " " + colorSpace;
		}
		else
		{
			hival = PdfUtil.ParseInt(colorSpace.Substring(0, 1));
			colorSpace = colorSpace.Substring(1).Trim();
			colorSpace = hival.ToString(CultureInfo.InvariantCulture) + " " + colorSpace;
		}

		int colorCount = 0;
		// hival must be followed by a space; otherwise this throws.
		if (colorSpace.IndexOf(' ') < 0 || !PdfUtil.TryParseInt(colorSpace.Substring(0, colorSpace.IndexOf(' ')), ref colorCount))
			throw new RenderException2("Number of indexed colors is not an integer");

		result.Append(' ');
		// hival is written, not the number of colours; ReadLookupTable adds one itself.
		result.Append(colorCount);
		result.Append(' ');

		colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();

		// A lookup table held in a stream is read and written as a hexadecimal string.
		if (PdfUtil.EndsWithText(colorSpace, " R"))
			colorSpace = this.ReadLookupTable(colorSpace, colorCount, components);

		if (IsHexString(colorSpace))
		{
			// Whitespace inside the hex string is removed: "< 0A 0B >" becomes "<0A0B>".
			colorSpace = "<" + RemoveWhiteSpace(colorSpace.Trim().TrimStart('<').TrimEnd('>')) + ">";
		}
		else if (PdfUtil.StartsWithChar(colorSpace, '('))
		{
			try
			{
				// A literal lookup string becomes hex through its escapes; if that fails the whole
				// space falls back to "/G".
				colorSpace = "<" + BitConverter.ToString(LiteralStringBytes(colorSpace)).Replace("-", "") + ">";
			}
			catch (Exception)
			{
				return "/G";
			}
		}

		result.Append(colorSpace);
		result.Append(" ]");
		return result.ToString();
	}

	/// <summary>
	/// Only a plain "n g R" reference is read; anything else, or an object in no section, gives
	/// "&lt;&gt;".
	/// </summary>
	private string ReadLookupTable(string reference, int colorCount, int components)
	{
		// hival 255 means 256 entries; with three components the table holds up to 768 bytes.
		colorCount = colorCount + 1;
		string[] parts = reference.Split(' ');
		byte[] data = null;

		if (parts.Length == 3 && parts[2] == "R")
		{
			int objectNumber = PdfUtil.ParseInt(parts[0]);
			foreach (XrefStreamWriter section in this.XrefSections)
			{
				if (!section.Offsets.Contains(objectNumber)) continue;

				long offset = section.Entries[section.Offsets.IndexOf(objectNumber)].Offset;
				this.InputStream.Seek(offset, SeekOrigin.Begin);

				int streamNumber;
				PdfDictionary dictionary;
				this.ReadObject(out streamNumber, out dictionary);
				int length = dictionary != null ? this.GetStreamLength(dictionary) : -1;

				// ReadObject moved past the dictionary, and both readers expect to start at the
				// object.
				this.InputStream.Seek(offset, SeekOrigin.Begin);
				if (length < 0)
					data = this.ReadStreamToEnd();
				else
					data = this.ReadStreamOfLength(length);

				data = PdfFilterDecoder.DecodeStreamData(new StreamObject(offset, streamNumber, dictionary, data), this);
				if (data == null)
				{
					if (this.IsEncrypted)
						throw new RenderException2("Error: Cannot process data, file is encrypted");
					throw new RenderException2("Incompatible filter in obj " + streamNumber.ToString(CultureInfo.InvariantCulture));
				}

				// With a declared /Length the decoded data is used whole; only data read up to
				// "endstream" is cut to (hival + 1) × components bytes.
				if (length >= 0) break;

				byte[] table = new byte[Math.Min(colorCount * components, data.Length)];
				Array.Copy(data, 0, table, 0, table.Length);
				data = table;
				break;
			}
		}

		if (data == null)
			data = new byte[0];
		return "<" + BitConverter.ToString(data).Replace("-", "") + ">";
	}

	/// <summary>
	/// "/ICCDunno" is the marker callers test for when no device space is known.
	/// </summary>
	public string GetIccProfileName(string reference)
	{
		string[] parts = reference.Split(' ');
		if (parts.Length == 3 && parts[2] == "R")
		{
			int objectNumber = PdfUtil.ParseInt(parts[0]);
			return this.GetIccColorSpace(objectNumber);
		}
		return "/ICCDunno";
	}

	/// <summary>
	/// The device space that stands for the ICC profile stream with the given number: its
	/// /Alternate, else the device space of its /N components.
	/// </summary>
	public string GetIccColorSpace(int objectNumber)
	{
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			if (!section.Offsets.Contains(objectNumber)) continue;

			int index = section.Offsets.IndexOf(objectNumber);
			// The object is read straight from the offset; the entry type is not checked.
			this.InputStream.Seek(section.Entries[index].Offset, SeekOrigin.Begin);

			int profileNumber;
			PdfDictionary dictionary;
			this.ReadObject(out profileNumber, out dictionary);
			return IccAlternateSpace(dictionary);
		}

		// Not in any section: the profile may sit in an object stream.
		PdfDictionary profile = this.GetObject(objectNumber);
		if (profile.Count > 0)
			return IccAlternateSpace(profile);
		return "/ICCDunno";
	}

	internal static string IccAlternateSpace(PdfDictionary dictionary)
	{
		if (dictionary == null)
			return "/ICCDunno";
		string alternate = dictionary["/Alternate"];
		// Only a name alternate is taken; an array alternate falls through to /N.
		if (alternate != null && PdfUtil.StartsWithChar(alternate, '/'))
			return alternate.Trim();
		switch (PdfUtil.ParseInt(dictionary["/N"]))
		{
			case 1:
				return "/DeviceGray";
			case 3:
				return "/DeviceRGB";
			case 4:
				return "/DeviceCMYK";
		}
		return "/ICCDunno";
	}

	#endregion

	#region Cross reference

	/// <summary>
	/// True when the text up to the first 'o', plus two more bytes, ends with "n g obj" of two
	/// unsigned numbers, e.g. "12 0 obj".
	/// </summary>
	private bool IsObjectAt(long offset)
	{
		if (offset > this.InputStream.Length) return false;

		this.InputStream.Seek(offset, SeekOrigin.Begin);
		StringBuilder text = new StringBuilder();

		// Reading stops at the first 'o', which may lie far past the offset.
		int read = this.InputStream.ReadByte();
		while (read != -1 && read != 'o')
		{
			text.Append(Convert.ToChar(read));
			read = this.InputStream.ReadByte();
		}
		if (read == -1) return false;

		text.Append('o');
		text.Append(Convert.ToChar(this.InputStream.ReadByte()));
		text.Append(Convert.ToChar(this.InputStream.ReadByte()));

		string[] parts = text.ToString().Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 3) return false;
		if (parts[parts.Length - 1] != "obj") return false;

		uint number;
		if (!uint.TryParse(parts[parts.Length - 2], out number)) return false;
		if (!uint.TryParse(parts[parts.Length - 3], out number)) return false;

		return true;
	}

	/// <summary>
	/// Also writes into Offsets the object number read at each offset; an object that cannot be
	/// read keeps its old value.
	/// </summary>
	private void LoadObjectStreams(bool collectStreams)
	{
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			for (int i = 0; i < section.Entries.Count; i++)
			{
				XRefEntry field = section.Entries[i];
				if (field.EntryType != 'n') continue;

				long offset = field.Offset;
				// A zero offset is treated as no object.
				if (offset <= 0L) continue;

				this.InputStream.Seek(offset, SeekOrigin.Begin);
				int objectNumber;
				PdfDictionary dictionary;
				try
				{
					this.ReadObject(out objectNumber, out dictionary);
				}
				catch (Exception)
				{
					continue;
				}

				section.Offsets[i] = objectNumber;

				if (dictionary != null && dictionary.HasType("/ObjStm"))
				{
					int length = this.GetStreamLength(dictionary);
					byte[] data = null;
					// Without a positive length the object stream gets no data.
					if (length > 0)
					{
						this.InputStream.Seek(field.Offset, SeekOrigin.Begin);
						data = this.ReadStreamOfLength(length);
					}
					ObjectStreamReader objectStream = new ObjectStreamReader(field.Offset, objectNumber, dictionary, data, this);
					this.objectStreams.Add(objectStream);
				}

				if (!collectStreams || dictionary == null) continue;

				if (dictionary.IsImage)
					this.AddUniqueStream(this.streams, offset, objectNumber, dictionary);
			}
		}

		// Only done when images are collected; a 1 × 1 image is taken as a placeholder.
		if (collectStreams)
		{
			// ignore placeholder images of a single pixel
			List<StreamObject> tiny = new List<StreamObject>();
			foreach (StreamObject stream in this.streams)
			{
				if (this.GetImageWidth(stream.Dictionary) == 1 && this.GetImageHeight(stream.Dictionary) == 1)
					tiny.Add(stream);
			}
			foreach (StreamObject stream in tiny)
				this.streams.Remove(stream);
		}
	}

	private void AddUniqueStream(List<StreamObject> list, long offset, int objectNumber, PdfDictionary dictionary)
	{
		foreach (StreamObject stream in list)
		{
			if (stream.ObjectNumber == offset)
				return;
		}

		list.Add(new StreamObject(offset, objectNumber, dictionary, null));
	}

	/// <summary>
	/// /L is accepted as the short key, and a reference is resolved to its number; -1 when neither
	/// key is present.
	/// </summary>
	public int GetStreamLength(PdfDictionary dictionary)
	{
		string value = dictionary["/Length"];
		if (value == null)
			value = dictionary["/L"];
		if (value == null)
			return -1;

		string[] parts = value.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 3 && parts[2] == "R")
			value = this.ResolveReferences(value).Trim();

		return PdfUtil.ParseInt(value);
	}

	public int GetImageHeight(PdfDictionary dictionary)
	{
		string value = dictionary["/Height"];
		if (value == null)
			value = dictionary["/H"];
		if (value == null)
			return -1;

		string[] parts = value.Split(' ');
		if (parts.Length == 3 && parts[2] == "R")
			value = this.ResolveReferences(value).Trim();

		return PdfUtil.ParseInt(value);
	}

	public int GetImageWidth(PdfDictionary dictionary)
	{
		string value = dictionary["/Width"];
		if (value == null)
			value = dictionary["/W"];
		if (value == null)
			return -1;

		string[] parts = value.Split(' ');
		if (parts.Length == 3 && parts[2] == "R")
			value = this.ResolveReferences(value).Trim();
		else if (parts.Length == 3 && parts[2] == "%")
			value = parts[0];

		return PdfUtil.ParseInt(value);
	}

	public string GetFilterName(PdfDictionary dictionary)
	{
		string value = dictionary["/Filter"];
		if (value == null)
			value = dictionary["/F"];
		if (value == null)
			return null;

		string[] parts = value.Split(' ', '\n');
		if (parts.Length == 3 && parts[2] == "R")
			value = this.ResolveReferences(value);

		return value;
	}

	/// <summary>
	/// The offset must be the object start, since the reader looks for the dictionary first.
	/// </summary>
	public byte[] ReadStreamBytesAt(int length, long offset)
	{
		this.InputStream.Seek(offset, SeekOrigin.Begin);
		return this.ReadStreamOfLength(length);
	}

	/// <summary>
	/// Reads from the object start up to "endstream" without using /Length.
	/// </summary>
	private byte[] ReadStreamToEnd()
	{
		StringBuilder text = new StringBuilder();

		// Skips to the dictionary and reads past it, so "stream" inside the dictionary is not
		// taken as the keyword.
		while (Convert.ToChar(this.InputStream.ReadByte()) != '<')
		{
		}
		this.InputStream.Seek(-1L, SeekOrigin.Current);
		this.ReadToken();

		while (!PdfUtil.EndsWith(text, "stream"))
			text.Append(Convert.ToChar(this.InputStream.ReadByte()));

		// One optional CR and one optional LF after "stream" are not part of the data.
		if ('\r' != Convert.ToChar(this.InputStream.ReadByte()))
			this.InputStream.Seek(-1L, SeekOrigin.Current);
		if (Convert.ToChar(this.InputStream.ReadByte()) != '\n')
			this.InputStream.Seek(-1L, SeekOrigin.Current);

		MemoryStream data = new MemoryStream();
		while (!PdfUtil.StreamEndsWith(ref data, "endstream"))
		{
			int read = this.InputStream.ReadByte();
			if (read == -1) break;
			data.WriteByte((byte)read);
		}

		// The 9 bytes of "endstream" are cut; an end of line before it stays in the data.
		byte[] result = new byte[Math.Max(0L, data.Length - 9L)];
		Array.Copy(data.ToArray(), 0, result, 0, result.Length);
		return result;
	}

	/// <summary>
	/// Reads the data of the stream object that starts at the current position, taking the
	/// declared length unless it does not end at "endstream" (the data then runs to that keyword).
	/// Null for an object that has no stream.
	/// </summary>
	public byte[] ReadStreamOfLength(int length)
	{
		// Null tells the caller the object has no stream.
		byte[] data = null;

		while (Convert.ToChar(this.InputStream.ReadByte()) != '<')
		{
		}
		this.InputStream.Seek(-1L, SeekOrigin.Current);
		this.ReadToken();

		StringBuilder text = new StringBuilder();
		while (!PdfUtil.EndsWith(text, "stream"))
			text.Append(Convert.ToChar(this.InputStream.ReadByte()));

		// The search for "stream" may run on into later objects; an "endobj" on the way means this
		// object had none.
		if (text.ToString().IndexOf("endobj", StringComparison.Ordinal) != -1)
			return null;

		text.Length = 0;

		// the keyword 'stream' has to be followed by CRLF or LF
		int value = this.InputStream.ReadByte();
		bool lineBreakValid = true;
		if (value != 10)
		{
			if (value == 13)
			{
				value = this.InputStream.ReadByte();
				if (value != 10)
				{
					lineBreakValid = false;
					this.InputStream.Seek(-1L, SeekOrigin.Current);
				}
			}
			else
			{
				lineBreakValid = false;
			}
		}

		long start = this.InputStream.Position;
		// A lone CR or any other byte after "stream" marks the break invalid, and strict mode then
		// clears IsValid.
		if (!lineBreakValid)
		{
			if (this.strict)
				this.isValid = false;

			// The rest of that line is skipped; if "endstream" comes first, the data starts where
			// it was.
			this.InputStream.Seek(-1L, SeekOrigin.Current);
			while (!PdfUtil.EndsWith(text, '\n') && !PdfUtil.EndsWith(text, '\r') && !PdfUtil.EndsWith(text, "endstream"))
				text.Append(Convert.ToChar(this.InputStream.ReadByte()));

			if (PdfUtil.EndsWith(text, "endstream"))
				this.InputStream.Position = start;
			else if (PdfUtil.EndsWith(text, '\r') && Convert.ToChar(this.InputStream.ReadByte()) != '\n')
				this.InputStream.Seek(-1L, SeekOrigin.Current);
		}

		text.Length = 0;
		start = this.InputStream.Position;

		// verify the declared length
		bool lengthInvalid = false;
		// The declared length holds only if the next nine non-whitespace characters after it spell
		// "endstream".
		if (length < 0 || this.InputStream.Length < start + length)
		{
			lengthInvalid = true;
		}
		else
		{
			this.InputStream.Position = start + length;
			StringBuilder marker = new StringBuilder(10);
			while (marker.Length < 9)
			{
				int read = this.InputStream.ReadByte();
				if (read == -1) break;
				char c = Convert.ToChar(read);
				if (c != ' ' && c != '\n' && c != '\r')
					marker.Append(c);
			}
			if (marker.ToString() != "endstream")
				lengthInvalid = true;
		}

		this.InputStream.Position = start;

		// Strict mode, or a length that failed, measures the real length by scanning for
		// "endstream".
		if (this.strict || lengthInvalid)
		{
			int read;
			do
			{
				read = this.InputStream.ReadByte();
				if (read == -1) break;
				text.Append(Convert.ToChar(read));
			} while (read != 'm' || !PdfUtil.EndsWith(text, "endstream"));

			// In strict mode the byte before "endstream" must be an end of line.
			if (this.strict && text.Length >= 10 && text[text.Length - 10] != '\n' && text[text.Length - 10] != '\r')
				this.isValid = false;

			// Ten is "endstream" plus one end-of-line byte; a CRLF or LFCR takes one more. 100
			// data bytes then "\r\nendstream" give 111 - 10 - 1 = 100.
			int actualLength = (int)(this.InputStream.Position - start - 10L);
			if (text.Length > 10)
			{
				if (text[text.Length - 11] == '\n' && text[text.Length - 10] == '\r' || text[text.Length - 11] == '\r' && text[text.Length - 10] == '\n')
					actualLength--;
			}

			if (actualLength != length)
			{
				if (this.strict)
					this.isValid = false;

				// The measured length is used only when the declared one failed; in strict mode a
				// differing but valid length only clears IsValid.
				if (lengthInvalid)
					data = new byte[Math.Max(0, actualLength)];
			}
		}

		if (data == null)
			data = new byte[Math.Max(0, length)];

		// Reading starts from the data start again after the checks moved the position.
		this.InputStream.Position = start;
		this.InputStream.Read(data, 0, data.Length);
		return data;
	}

	/// <summary>
	/// Looks for "startxref" backward from the end in 1024-byte windows; the offset after it leads
	/// to the newest cross reference section.
	/// </summary>
	private void ReadXref()
	{
		bool found = true;
		long footer = 0L;
		bool missing;

		try
		{
			this.InputStream.Seek(0L, SeekOrigin.End);

			int position = -1;
			StringBuilder text;

			while (position == -1)
			{
				long size = Math.Min(1024L, this.InputStream.Position);
				if (size > 0L)
				{
					this.InputStream.Seek(-size, SeekOrigin.Current);
					byte[] buffer = new byte[size];
					this.InputStream.Read(buffer, 0, (int)size);
					this.InputStream.Seek(-size, SeekOrigin.Current);
					// LastIndexOf gives a position inside the window, and the stream stands at the
					// window start, so it is added to the current position.
					position = LastIndexOf(buffer, "startxref");
				}
				else
				{
					found = false;
					break;
				}
			}

			if (position > -1)
				this.InputStream.Seek(position, SeekOrigin.Current);

			text = new StringBuilder();

			// This search looks for "startref", keeping the first seven characters of the later
			// window so a keyword split across two windows is still found.
			if (!found)
			{
				found = true;
				text.Length = 0;
				footer = 0L;
				this.InputStream.Seek(0L, SeekOrigin.End);
				position = -1;

				while (position == -1)
				{
					long size = Math.Min(1024L, this.InputStream.Position);
					if (size > 0L)
					{
						this.InputStream.Seek(-size, SeekOrigin.Current);
						byte[] buffer = new byte[size];
						this.InputStream.Read(buffer, 0, (int)size);
						this.InputStream.Seek(-size, SeekOrigin.Current);
						text.Insert(0, Encoding.ASCII.GetString(buffer));
					}
					else
					{
						found = false;
						break;
					}

					position = text.ToString().LastIndexOf("startref", StringComparison.Ordinal);
					if (position == -1)
						text.Length = Math.Min(text.Length, 7);
				}

				if (position > -1)
					this.InputStream.Seek(position, SeekOrigin.Current);
			}

			if (found)
			{
				// Skips the rest of the keyword line; the first non-empty line after it holds the
				// offset, e.g. "startxref\n1234" gives 1234.
				ReadLine(this.InputStream);
				string line = "";
				while (line == "" && this.InputStream.Position < this.InputStream.Length)
					line = ReadLine(this.InputStream).Trim();
				footer = long.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture);
			}

			// An offset past the end, or no keyword at all, falls back to the last "xref" text in
			// the final 2048 bytes.
			if (footer >= this.InputStream.Length || !found)
			{
				// search for the last cross reference table instead
				text.Length = 0;
				this.InputStream.Seek(0L, SeekOrigin.End);
				position = -1;

				while (position == -1)
				{
					long size = Math.Min(1024L, this.InputStream.Position);
					if (size > 0L)
					{
						this.InputStream.Seek(-size, SeekOrigin.Current);
						byte[] buffer = new byte[size];
						this.InputStream.Read(buffer, 0, (int)size);
						this.InputStream.Seek(-size, SeekOrigin.Current);
						text.Insert(0, Encoding.UTF8.GetString(buffer));
					}
					else
					{
						found = false;
						break;
					}

					position = text.ToString().LastIndexOf("xref", StringComparison.Ordinal);
					if (position == -1)
					{
						// Eight characters are kept so "xref" split across windows is still found.
						text.Length = Math.Min(text.Length, 8);
						if (this.InputStream.Length - this.InputStream.Position > 1024L)
							break;
					}
				}

				if (position > -1)
				{
					this.InputStream.Seek(position, SeekOrigin.Current);
					footer = this.InputStream.Position;
				}
				else
				{
					footer = -1L;
				}
			}
		}
		catch (Exception ex)
		{
			throw new RenderException2("Could not read document footer: " + ex.Message, ex);
		}

		// -1 when no cross reference position could be found; IsXrefMissing then forces a rebuild.
		this.StartXrefOffset = footer;

		missing = this.IsXrefMissing(footer);
		if (!missing)
			this.ReadXrefSection(footer);

		// verify that the offsets point to objects
		foreach (XrefStreamWriter section in this.XrefSections)
		{
			// The first entry in a section whose offset holds no object header is set to -1 and
			// forces a full rebuild.
			for (int i = 0; i < section.Entries.Count; i++)
			{
				XRefEntry field = section.Entries[i];
				if (field.EntryType == 'n' && field.Offset != 0L && !this.IsObjectAt(field.Offset))
				{
					section.Offsets[i] = -1;
					missing = true;
					break;
				}
			}
		}

		if (missing)
		{
			this.RebuildXref();
			this.Repaired = true;
		}
	}

	/// <summary>
	/// Builds one cross reference section by scanning the whole file for "n g obj" headers, with
	/// a trailer naming the catalog and the encryption dictionary found, followed by the sections
	/// of the cross reference streams found.
	/// </summary>
	private void RebuildXref()
	{
		// All sections read so far are dropped; the scan is the only source afterwards.
		this.XrefSections.Clear();
		this.objectCount = 0;
		this.InputStream.Seek(0L, SeekOrigin.Begin);

		XrefStreamWriter section = new XrefStreamWriter(-1L);
		List<int> xrefStreams = new List<int>();
		int start = 0;
		string root = "";
		string encrypt = "";
		StringBuilder text = new StringBuilder();

		// scan the whole file for 'n g obj' declarations
		while (this.InputStream.Position < this.InputStream.Length)
		{
			char c = Convert.ToChar(this.InputStream.ReadByte());
			// An object header starts at a digit; everything else is passed over.
			if ("1234567890".IndexOf(c) <= -1) continue;

			start = (int)this.InputStream.Position - 1;
			text.Append(c);

			int spaces = 0;
			while (!PdfUtil.EndsWith(text, " obj") && this.InputStream.Position < this.InputStream.Length)
			{
				c = Convert.ToChar(this.InputStream.ReadByte());
				// Only digits, spaces and the letters of "obj" can form a header.
				if ("0123456789 obj".IndexOf(c) < 0)
				{
					text.Length = 0;
					break;
				}
				if (c == ' ')
					spaces++;
				// "n g obj" has two spaces; a third rejects the candidate.
				if (spaces > 2)
				{
					text.Length = 0;
					break;
				}
				text.Append(c);
			}

			if (text.Length == 0)
			{
				// Scanning resumes one byte after the first digit, so in "1 12 0 obj" the header
				// "12 0 obj" is still found.
				this.InputStream.Seek(start + 1, SeekOrigin.Begin);
				continue;
			}

			string[] parts = text.ToString().Split(' ');
			if (parts.Length != 3)
			{
				this.InputStream.Seek(start + 1, SeekOrigin.Begin);
				text.Length = 0;
				continue;
			}

			int number = 0;
			int generation = 0;
			if (!PdfUtil.TryParseInt(parts[0], ref number) || !PdfUtil.TryParseInt(parts[1], ref generation))
			{
				this.InputStream.Seek(start + 1, SeekOrigin.Begin);
				text.Length = 0;
				continue;
			}

			section.AddEntry(number, new XRefEntry(start, generation, 'n'));
			this.objectCount++;

			// ReadObject needs the header, so the position goes back to its start.
			this.InputStream.Seek(start, SeekOrigin.Begin);
			int objectNumber;
			PdfDictionary dictionary;
			this.ReadObject(out objectNumber, out dictionary);

			if (dictionary != null)
			{
				if (dictionary.HasType("/XRef"))
					xrefStreams.Add(start);
				// The last catalog in the file becomes /Root; with none, /Root is empty and
				// ReadDocumentInfo reads no catalog.
				if (dictionary.IsCatalog)
					root = objectNumber.ToString(CultureInfo.InvariantCulture) + " 0 R";
				// An encryption dictionary is recognised by /Filter (or /F) being /Standard.
				if (this.GetFilterName(dictionary) == "/Standard")
					encrypt = objectNumber.ToString(CultureInfo.InvariantCulture) + " 0 R";
			}

			text.Length = 0;
		}

		PdfDictionary trailer = new PdfDictionary("<<>>");
		// /Size is the number of headers found, not the highest object number plus one.
		trailer.Add("/Size", this.ObjectCount.ToString(CultureInfo.InvariantCulture));
		trailer.Add("/Root", root);
		if (encrypt != "")
			trailer.Add("/Encrypt", encrypt);

		section.Trailer = trailer;
		this.XrefSections.Add(section);

		// Sections from cross reference streams come after the scanned one, so the scanned offsets
		// win in lookups.
		foreach (int position in xrefStreams)
		{
			this.InputStream.Seek(position, SeekOrigin.Begin);
			int objectNumber;
			PdfDictionary dictionary;
			this.ReadObject(out objectNumber, out dictionary);

			int length = this.GetStreamLength(dictionary);
			if (length == -1) continue;

			this.InputStream.Seek(position, SeekOrigin.Begin);
			byte[] data = this.ReadStreamOfLength(length);
			StreamObject stream = new StreamObject(position, objectNumber, dictionary, data);
			try
			{
				XrefStreamWriter streamSection = PdfFilterDecoder.ParseXrefStream(stream, this);
				streamSection.Trailer = dictionary;
				this.XrefSections.Add(streamSection);
				this.objectCount += streamSection.Entries.Count;
			}
			catch (Exception ex)
			{
				bool cancel = false;
				this.RaiseError(ex.ToString(), ref cancel);
				// The handler decides: cancel rethrows, otherwise the stream is skipped.
				if (cancel)
					throw;
			}
		}
	}

	/// <summary>
	/// False only for an "xref" keyword line or an object of /Type /XRef at the offset; a negative
	/// offset or a read failure counts as missing.
	/// </summary>
	private bool IsXrefMissing(long offset)
	{
		if (offset < 0L) return true;

		this.InputStream.Seek(offset, SeekOrigin.Begin);

		string line = ReadLine(this.InputStream).Trim();
		while (line == "" && this.InputStream.Position < this.InputStream.Length)
			line = ReadLine(this.InputStream).Trim();

		if (line == "xref") return false;
		if (line.IndexOf(" obj", StringComparison.Ordinal) < 0) return true;

		this.InputStream.Seek(offset, SeekOrigin.Begin);
		try
		{
			int objectNumber;
			PdfDictionary dictionary;
			this.ReadObject(out objectNumber, out dictionary);
			if (dictionary == null) return true;
			if (dictionary.HasType("/XRef")) return false;
			return true;
		}
		catch
		{
			return true;
		}
	}

	/// <summary>
	/// Appends this section before those its /Prev leads to, then the /XRefStm section of a hybrid
	/// file.
	/// </summary>
	private void ReadXrefSection(long offset)
	{
		XrefStreamWriter section = new XrefStreamWriter(offset);
		this.InputStream.Seek(offset, SeekOrigin.Begin);

		string line = ReadLine(this.InputStream).Trim();
		while (line == "" && this.InputStream.Position < this.InputStream.Length)
			line = ReadLine(this.InputStream).Trim();

		if (line == "xref")
		{
			section.EntryType = XrefStreamWriter.EntryType2.Table;

			string row = ReadLine(this.InputStream).TrimEnd();
			int index = 0;
			while (!PdfUtil.StartsWithText(line = row.Trim(), "trailer"))
			{
				// End of data before "trailer" means the table cannot be read, so the whole file
				// is rebuilt.
				if (this.InputStream.Position >= this.InputStream.Length)
				{
					this.RebuildXref();
					this.Repaired = true;
					return;
				}

				// A row "0000000017 00000 n" gives an entry for the current number at offset 17,
				// generation 0.
				string[] parts = row.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 3 && (parts[2] == "f" || parts[2] == "n"))
				{
					long position = 0L;
					if (!long.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out position))
					{
						row = ReadLine(this.InputStream).TrimEnd().Trim();
						continue;
					}

					int generation = int.Parse(parts[1], CultureInfo.InvariantCulture);
					char type = parts[2][0];
					// A free entry with generation 65535 beyond object 0 is stored as type 'c'
					// with generation 0, which the lookups skip.
					if (type == 'f' && index > 0 && generation == 65535)
						section.AddEntry(index, new XRefEntry(position, 0, 'c'));
					else
						section.AddEntry(index, new XRefEntry(position, generation, type));
					index++;
				}
				else if (row != "")
				{
					if (parts.Length == 2)
					{
						// a subsection header: first object number and count
						if (this.strict && (parts[0].Length == 0 || !char.IsDigit(parts[0][0])))
							this.isValid = false;
						// A subsection header "first count" sets the number of the next row; rows
						// are numbered on from first and the count is not used.
						index = int.Parse(parts[0], CultureInfo.InvariantCulture);
					}
					else
					{
						// Any other row makes the table unreadable; the file is rebuilt from a
						// scan.
						this.RebuildXref();
						return;
					}
				}

				row = ReadLine(this.InputStream).TrimEnd().Trim();
			}

			// Steps back over the "trailer" line, since its dictionary may start on the same line.
			this.InputStream.Seek(-line.Length, SeekOrigin.Current);
			section.Trailer = this.ReadDictionary();

			StringBuilder tail = new StringBuilder();
			// Reads on to the next "xref"; only when that is "startxref" is the number after it
			// kept as Label.
			while (!PdfUtil.EndsWith(tail, "xref"))
			{
				int read = this.InputStream.ReadByte();
				if (read == -1) break;
				tail.Append(Convert.ToChar(read));
			}

			if (PdfUtil.EndsWith(tail, "startxref"))
			{
				int read;
				while ((read = this.InputStream.ReadByte()) != -1 && "1234567890".IndexOf(Convert.ToChar(read)) < 0)
				{
				}
				this.InputStream.Seek(-1L, SeekOrigin.Current);

				StringBuilder digits = new StringBuilder();
				char c = '1';
				while ("1234567890".IndexOf(c) > -1)
				{
					read = this.InputStream.ReadByte();
					c = read == -1 ? ' ' : Convert.ToChar(read);
					digits.Append(c);
				}
				// Drops the non-digit that ended the number.
				digits.Remove(digits.Length - 1, 1);
				section.Label = digits.ToString();
			}

			this.XrefSections.Add(section);

			// A /Prev that points at no section drops everything and rebuilds from a scan.
			if (section.Trailer.Previous > -1)
			{
				if (!this.IsXrefMissing(section.Trailer.Previous))
				{
					this.ReadXrefSection(section.Trailer.Previous);
				}
				else
				{
					this.XrefSections.Clear();
					this.RebuildXref();
					this.Repaired = true;
				}
			}

			// a hybrid file keeps the objects of its object streams in a cross reference stream
			int xrefStream = -1;
			// A hybrid file's /XRefStm section is read after the /Prev chain.
			if (section.Trailer["/XRefStm"] != null && PdfUtil.TryParseInt(section.Trailer["/XRefStm"], ref xrefStream) && xrefStream > -1)
				this.ReadXrefSection(xrefStream);
			return;
		}

		// cross reference streams are not allowed in PDF/A-1
		if (this.strict)
			this.isValid = false;

		// A cross reference stream is parsed from its decoded data; its dictionary serves as the
		// trailer.
		this.InputStream.Seek(offset, SeekOrigin.Begin);
		int objectNumber;
		PdfDictionary dictionary;
		this.ReadObject(out objectNumber, out dictionary);
		int length = this.GetStreamLength(dictionary);

		this.InputStream.Seek(offset, SeekOrigin.Begin);
		byte[] data = this.ReadStreamOfLength(length);

		section = PdfFilterDecoder.ParseXrefStream(new StreamObject(offset, objectNumber, dictionary, data), this);
		section.Trailer = dictionary;
		section.EntryType = XrefStreamWriter.EntryType2.Stream;
		section.Generation = objectNumber;
		this.XrefSections.Add(section);
		this.objectCount += section.Entries.Count;

		if (dictionary.Previous <= -1 || section.Trailer.Previous <= -1) return;

		if (!this.IsXrefMissing(dictionary.Previous))
		{
			this.ReadXrefSection(dictionary.Previous);
			return;
		}

		this.XrefSections.Clear();
		this.RebuildXref();
		this.Repaired = true;
	}

	#endregion

	#region Parsing

	/// <summary>
	/// Reads the object whose header ("n g obj") starts at the current position. A dictionary
	/// (of a stream or not) comes back in dictionary, with the position left after it, and the
	/// result is null; any other object comes back as its text, with dictionary null.
	/// </summary>
	public string ReadObject(out int objectNumber, out PdfDictionary dictionary)
	{
		// Everything up to "obj" is the header; running out of data throws.
		StringBuilder text = new StringBuilder();

		while (!PdfUtil.EndsWith(text, "obj"))
		{
			int read = this.InputStream.ReadByte();
			if (read == -1)
				throw new RenderException2("Invalid crossreference offset");
			text.Append(Convert.ToChar(read));
		}

		if (this.strict)
		{
			// the header is "n g obj" with single spaces and nothing before the object number
			string header = text.ToString();
			// In "12 0 obj" the character four from the end is the space before "obj".
			if (header.Length == 0 || !char.IsDigit(header[0]) || header.Length < 4 || header[header.Length - 4] != ' ')
				this.isValid = false;
		}

		string result = PdfUtil.NormalizeSpaces(text.ToString().Replace("obj", " ")).Trim();
		string[] header2 = PdfUtil.SplitTokens(result);
		// The object number is the second-to-last token, "12" in "12 0"; anything before it is
		// ignored.
		objectNumber = header2.Length >= 2 ? PdfUtil.ParseInt(header2[header2.Length - 2]) : (header2.Length == 1 ? PdfUtil.ParseInt(header2[0]) : -1);

		text.Length = 0;
		bool first = true;
		bool inArray = false;

		while (!PdfUtil.EndsWith(text, "endobj"))
		{
			int read = this.InputStream.ReadByte();
			if (read == -1)
				break;
			text.Append(Convert.ToChar(read));

			// After a '[' seen before any dictionary, '<' no longer starts a dictionary, so an
			// array object comes back as text.
			if (PdfUtil.EndsWith(text, '[') && first)
				inArray = true;

			if (PdfUtil.EndsWith(text, '<') && !inArray)
			{
				// One byte more tells "<<" from a hex string.
				text.Append(Convert.ToChar(this.InputStream.ReadByte()));
				if (PdfUtil.EndsWith(text, "<<"))
				{
					first = false;
					// Back two bytes so ReadToken starts on "<<".
					this.InputStream.Seek(-2L, SeekOrigin.Current);
					dictionary = this.ReadDictionary();
					return null;
				}
			}

			// skip comments
			if (PdfUtil.EndsWith(text, '%') && !inArray && first)
			{
				// A comment before the body is dropped up to the next LF.
				text.Remove(text.Length - 1, 1);
				int value = this.InputStream.ReadByte();
				while (value != 10 && value != -1)
					value = this.InputStream.ReadByte();
			}
		}

		dictionary = null;
		this.InputStream.Seek(-7L, SeekOrigin.Current);

		result = text.ToString();
		// "endobj" is cut, then a trailing LF and a CR before it.
		if (result.Length >= 6)
			result = result.Substring(0, result.Length - 6);
		if (result.EndsWith("\n", StringComparison.Ordinal))
			result = result.Substring(0, result.Length - 1);
		if (result.EndsWith("\r", StringComparison.Ordinal))
			result = result.Substring(0, result.Length - 1);

		return result;
	}

	/// <summary>
	/// The text of the object with the given number, with its dictionary when it is one.
	/// </summary>
	public string ResolveObjectText(int objectNumber, out PdfDictionary dictionary)
	{
		long offset = this.GetObjectOffset(objectNumber);
		string text = string.Empty;
		dictionary = null;

		if (offset >= 0L)
		{
			this.InputStream.Seek(offset, SeekOrigin.Begin);
			text = this.ReadObject(out objectNumber, out dictionary);
			return text;
		}

		string key = objectNumber.ToString(CultureInfo.InvariantCulture);
		foreach (ObjectStreamReader objectStream in this.objectStreams)
		{
			if (objectStream.HeaderTokens != null && objectStream.HasObjectId(key))
			{
				text = objectStream[key];
				// A text starting with '<' is also parsed as a dictionary.
				if (PdfUtil.StartsWithChar(text, '<'))
					dictionary = new PdfDictionary(text);
				break;
			}
		}

		return text;
	}

	/// <summary>
	/// Reading starts at the next '&lt;' from the current position and stops after the matching
	/// "&gt;&gt;".
	/// </summary>
	public PdfDictionary ReadDictionary()
	{
		return new PdfDictionary(this.ReadToken());
	}

	private PdfDictionary ReadDictionaryAt(long offset)
	{
		this.InputStream.Seek(offset, SeekOrigin.Begin);
		return this.ReadDictionary();
	}

	/// <summary>
	/// Reads the dictionary that starts at the next '&lt;&lt;', nested dictionaries included.
	/// Escapes in literal strings are written as octal escapes, and line breaks as spaces.
	/// </summary>
	public string ReadToken()
	{
		StringBuilder text = new StringBuilder();
		// -1 until the first '<' is met; the read ends when the depth comes back to 0.
		int depth = -1;
		bool openPending = false;
		bool closePending = false;
		char current = ' ';
		char previous;
		int parens = 0;

		while (true)
		{
			previous = current;
			int read = this.InputStream.ReadByte();
			if (read == -1)
				break;
			current = Convert.ToChar(read);

			// skip everything before the first '<'
			if (depth == -1)
			{
				if (current != '<') continue;
				depth = 0;
			}

			// "<<" raises the depth; a single '<' opens a hex string, which the next '>' closes
			// without changing it. In "<</A<</B 1>>>>" the depth goes 1, 2, 1, 0.
			if (current == '<' && parens == 0)
			{
				text.Append(current);
				closePending = false;
				if (openPending)
				{
					depth++;
					openPending = false;
					continue;
				}
				openPending = true;
				continue;
			}

			if (current == '>' && parens == 0)
			{
				text.Append(current);
				if (openPending)
				{
					openPending = false;
					continue;
				}
				if (closePending)
				{
					depth--;
					closePending = false;
					// The read ends with the ">>" that closes the outermost dictionary.
					if (depth != 0) continue;
					break;
				}
				closePending = true;
				continue;
			}

			closePending = false;

			if (parens > 0)
			{
				if (current == ')' && previous != '\\')
				{
					parens--;
					text.Append(current);
					continue;
				}
				// A backslash before an end of line continues the string; both are dropped.
				if (current == '\r' && previous == '\\')
				{
					text.Length = text.Length - 1;
					int next = this.InputStream.ReadByte();
					if (next != '\n')
						this.InputStream.Seek(-1L, SeekOrigin.Current);
					continue;
				}
				if (current == '\n' && previous == '\\')
				{
					text.Length = text.Length - 1;
					continue;
				}
				if (current == ')' && previous == '\\')
				{
					text.Append("051");
					continue;
				}
				if (current == '(' && previous == '\\')
				{
					text.Append("050");
					continue;
				}
				if (current == 't' && previous == '\\')
				{
					text.Append("011");
					continue;
				}
				if (current == 'b' && previous == '\\')
				{
					text.Append("010");
					continue;
				}
				if (current == 'f' && previous == '\\')
				{
					text.Append("014");
					continue;
				}
				if (current == 'r' && previous == '\\')
				{
					text.Append("015");
					continue;
				}
				if (current == 'n' && previous == '\\')
				{
					text.Append("012");
					continue;
				}
				if (current == '\\' && previous == '\\')
				{
					text.Append("134");
					// Resetting current keeps the character after "\\" from being taken as
					// escaped.
					current = ' ';
					continue;
				}
				// Bytes outside printable ASCII become three-digit octal escapes.
				if (' ' > current || current > '~')
				{
					int code = current;
					text.Append("\\" + Convert.ToString(code, 8).PadLeft(3, '0'));
					continue;
				}
				text.Append(current);
				continue;
			}

			if (current == '(')
				parens++;

			// CR and tab outside strings become spaces; LF is kept.
			if (current == '\r' || current == '\t')
				text.Append(' ');
			else
				text.Append(current);
		}

		return text.ToString();
	}

	/// <summary>
	/// The dictionaries of an array, written inline or as references (or a single one).
	/// </summary>
	private PdfDictionary[] ReadDictionaryArray(string value)
	{
		// Inline dictionaries are cut out at depth 0 of "<<" and ">>"; only when there are none
		// are the values read as references.
		List<PdfDictionary> result = new List<PdfDictionary>();
		if (string.IsNullOrEmpty(value))
			return result.ToArray();

		// A reference to the array is resolved first, so both "[1 0 R 2 0 R]" and "5 0 R" work.
		value = this.ResolveIndirect(value);
		int depth = 0;
		int start = -1;
		for (int i = 0; i + 1 < value.Length; i++)
		{
			if (value[i] == '<' && value[i + 1] == '<')
			{
				if (depth == 0)
					start = i;
				depth++;
				i++;
			}
			else if (value[i] == '>' && value[i + 1] == '>')
			{
				depth--;
				i++;
				if (depth == 0 && start > -1)
				{
					result.Add(new PdfDictionary(value.Substring(start, i - start + 1)));
					start = -1;
				}
			}
		}
		if (result.Count > 0)
			return result.ToArray();

		// Each referenced object becomes a dictionary; one found nowhere becomes an empty one.
		foreach (object number in PdfUtil.ParseReferenceNumbers(value))
			result.Add(this.GetObject((int)number));
		return result.ToArray();
	}

	#endregion

	#region Progress

	internal void AdvanceProgress(double delta)
	{
		this.SetProgress(this.progress + delta);
	}

	internal void SetProgress(double percentage)
	{
		this.progress = percentage;
		if (this.OnProgress == null) return;

		bool cancel = false;
		this.OnProgress(this.progress, ref cancel);
		// Cancelling from the handler stops whatever step is running.
		if (cancel)
			throw new CancelledException();
	}

	/// <summary>
	/// Reports an error to the handler; the handler tells through cancel whether to stop.
	/// </summary>
	protected internal virtual void RaiseError(string message, ref bool cancel)
	{
		if (this.OnError != null)
			this.OnError(message, ref cancel);
	}

	#endregion

	#region Helpers

	/// <summary>
	/// True when the data starts with the "%PDF" signature within its first kilobyte.
	/// </summary>
	private static bool IsPdfData(Stream stream)
	{
		// "%PDF" anywhere in the first 1024 bytes counts; the stream is left after what was read.
		byte[] buffer = new byte[1024];
		int count = stream.Read(buffer, 0, buffer.Length);
		string head = Encoding.ASCII.GetString(buffer, 0, count);
		return head.IndexOf("%PDF", StringComparison.Ordinal) > -1;
	}

	/// <summary>
	/// The object number of a reference ("12 0 R" gives 12) or of a bare number; -1 otherwise.
	/// </summary>
	private static int ObjectNumberOf(string value)
	{
		// "12 0 R" and "12" both give 12; null, or a value whose first token is not a number,
		// gives -1.
		int objectNumber;
		if (PdfUtil.TryParseReference(value, out objectNumber))
			return objectNumber;
		if (value == null)
			return -1;
		string[] parts = PdfUtil.SplitTokens(value);
		int number = -1;
		if (parts.Length > 0 && PdfUtil.TryParseInt(parts[0], ref number))
			return number;
		return -1;
	}

	private static bool IsInlineDictionary(string value)
	{
		return value != null && value.TrimStart().StartsWith("<<", StringComparison.Ordinal);
	}

	private static bool IsHexString(string value)
	{
		string trimmed = value.Trim();
		return trimmed.StartsWith("<", StringComparison.Ordinal) && !trimmed.StartsWith("<<", StringComparison.Ordinal) && trimmed.EndsWith(">", StringComparison.Ordinal);
	}

	private static bool IsIndexedColorSpace(string value)
	{
		// "/I" is the abbreviated family name used in inline images.
		return PdfUtil.StartsWithText(value, "[/Indexed ") || PdfUtil.StartsWithText(value, "[/Indexed\n") || PdfUtil.StartsWithText(value, "[/I ") || PdfUtil.StartsWithText(value, "[/I\n");
	}

	/// <summary>
	/// The position of the ']' that closes the first '[' of the text, or the last character.
	/// </summary>
	private static int ClosingBracketIndex(string value)
	{
		// For "[/CalRGB [1 1 1]] 255 <...>" the index of the second ']' is returned.
		int depth = 0;
		for (int i = 0; i < value.Length; i++)
		{
			if (value[i] == '[')
			{
				depth++;
			}
			else if (value[i] == ']')
			{
				depth--;
				if (depth == 0)
					return i;
			}
		}
		return value.Length - 1;
	}

	private static string RemoveWhiteSpace(string value)
	{
		StringBuilder result = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			if (!char.IsWhiteSpace(c))
				result.Append(c);
		}
		return result.ToString();
	}

	/// <summary>
	/// The bytes of a literal string "(...)": escapes (octal ones too) are undone.
	/// </summary>
	private static byte[] LiteralStringBytes(string value)
	{
		string text = value.Trim();
		if (text.StartsWith("(", StringComparison.Ordinal))
			text = text.Substring(1);
		if (text.EndsWith(")", StringComparison.Ordinal))
			text = text.Substring(0, text.Length - 1);

		List<byte> bytes = new List<byte>(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			// A lone backslash at the end is kept as a byte.
			if (c != '\\' || i + 1 >= text.Length)
			{
				bytes.Add((byte)c);
				continue;
			}
			char next = text[++i];
			// Up to three octal digits: "\101" gives 65, "\7" gives 7; the byte cast keeps the low
			// eight bits of larger codes.
			if (next >= '0' && next <= '7')
			{
				int code = next - '0';
				int digits = 1;
				while (digits < 3 && i + 1 < text.Length && text[i + 1] >= '0' && text[i + 1] <= '7')
				{
					code = code * 8 + (text[++i] - '0');
					digits++;
				}
				bytes.Add((byte)code);
				continue;
			}
			switch (next)
			{
				case 'n':
					bytes.Add(10);
					break;
				case 'r':
					bytes.Add(13);
					break;
				case 't':
					bytes.Add(9);
					break;
				case 'b':
					bytes.Add(8);
					break;
				case 'f':
					bytes.Add(12);
					break;
				default:
					// Any other escaped character stands for itself, so "\(" gives '('.
					bytes.Add((byte)next);
					break;
			}
		}
		return bytes.ToArray();
	}

	/// <summary>
	/// The text of a PDF string value: a literal or hexadecimal string read as UTF-16BE when it
	/// starts with the byte order mark, else one character a byte. Any other value comes back
	/// unchanged.
	/// </summary>
	private static string DecodeTextString(string value)
	{
		string trimmed = value.Trim();
		byte[] bytes;
		if (trimmed.StartsWith("(", StringComparison.Ordinal))
		{
			bytes = LiteralStringBytes(trimmed);
		}
		else if (IsHexString(trimmed))
		{
			string hex = RemoveWhiteSpace(trimmed.Substring(1, trimmed.Length - 2));
			// An odd number of hex digits gets a trailing 0: "<ABC>" reads as AB C0.
			if (hex.Length % 2 == 1)
				hex += "0";
			bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				int b;
				// A pair that is not hexadecimal returns the value unchanged.
				if (!int.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b))
					return value;
				bytes[i] = (byte)b;
			}
		}
		else
		{
			return value;
		}

		// FE FF at the start is the UTF-16BE byte order mark and is not part of the text.
		if (bytes.Length >= 2 && bytes[0] == 254 && bytes[1] == 255)
			return Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
		return PdfUtil.BytesToString(bytes);
	}

	/// <summary>
	/// Reads one line (without its end) from the stream; CR, LF and CRLF end a line.
	/// </summary>
	private static string ReadLine(Stream stream)
	{
		StringBuilder line = new StringBuilder();
		int read;
		while ((read = stream.ReadByte()) != -1)
		{
			if (read == '\n')
				break;
			if (read == '\r')
			{
				// A CR not followed by LF steps back so the next byte is not lost.
				if (stream.ReadByte() != '\n')
					stream.Seek(-1L, SeekOrigin.Current);
				break;
			}
			line.Append((char)read);
		}
		return line.ToString();
	}

	/// <summary>
	/// The position of the last occurrence of the ASCII text in the buffer, or -1.
	/// </summary>
	private static int LastIndexOf(byte[] buffer, string text)
	{
		// A text longer than the buffer gives -1, as the loop never runs.
		for (int i = buffer.Length - text.Length; i >= 0; i--)
		{
			int j = 0;
			while (j < text.Length && buffer[i + j] == (byte)text[j])
				j++;
			if (j == text.Length)
				return i;
		}
		return -1;
	}

	#endregion
}
