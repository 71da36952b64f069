/*
 * Parses a PDF file, or a raster image, from a seekable stream and exposes its metadata,
 * permissions, pages, embedded files, form fields, multimedia objects and a PDF/A-1 style
 * conformance verdict. LoadDocument drives loading in a fixed order: it sniffs the format, runs
 * Initialize, reads the header version and then the cross-reference sections found from startxref,
 * rebuilding them by a whole-file scan when they are damaged. It then loads object streams, the
 * Info and catalog dictionaries, the page tree and the form fields; an encrypted file stops after
 * its encryption dictionary is read. Objects are fetched by number through GetObjectOffset and
 * ReadObject or ReadToken, falling back to the parsed object streams when an entry has no direct
 * offset. The readers share the one InputStream cursor, so each method seeks before it reads, and
 * the conformance checks that run on the first IsValid read record problems in _isValid and
 * _messages instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Schema;

/// <summary>
/// Implements IDisposable with a finalizer; only an explicit Dispose releases the collections and
/// the raster image, because the finalizer calls Dispose(false), which returns at once.
/// </summary>
internal class PdfDocument : IDisposable
{
    #region Variables

    /// <summary>
    /// Progress callback used by SetProgress, AdvanceProgress and CheckCancel; a handler that sets
    /// cancel to true makes those methods throw CancelledException, which aborts whatever load or
    /// check is running.
    /// </summary>
    public delegate void ProgressHandler(double percentage, ref bool cancel);
    /// <summary>
    /// Error callback used by RaiseError; in RebuildXref a handler that sets cancel to true makes
    /// the caught decoding exception be rethrown instead of skipped.
    /// </summary>
    public delegate void ErrorHandler(String message, ref bool cancel);

    /// <summary>
    /// FileName and FilePath start empty rather than null; setting FilePath also rewrites FileName.
    /// </summary>
    private string _fileName = String.Empty;
    private string _filePath = String.Empty;

    /// <summary>
    /// LoadDocument only ever assigns DocumentKind.Image here; whatever value the field already
    /// holds otherwise decides whether the PDF loading path runs, and BuildOutlineText,
    /// GetFrameBitmap and GetPageSize branch on it.
    /// </summary>
    public DocumentKind docType;

    // If the document is raster based, this contains the images
    private Image _docRaster;

    /// <summary>
    /// Created lazily by Settings and only when PlatformInfo reports lcms2 as available, so it can
    /// stay null for the whole lifetime of the document.
    /// </summary>
    private LcmsTransform _settings;
    /// <summary>
    /// Info dictionary found by ReadDocumentInfo; when no trailer names /Info it stays null and
    /// every metadata property returns null or DateTime.MinValue.
    /// </summary>
    private PdfDictionary _documentInfo;
    /// <summary>
    /// Cache for InfoEntries, filled on its first read and never rebuilt, so later changes to
    /// _documentInfo are not seen.
    /// </summary>
    private Dictionary<string, string> _extraMetaData;
    /// <summary>
    /// Catalog dictionary read by ReadDocumentInfo; it is null for raster images and before
    /// loading, and most conformance checks and LoadPages read it.
    /// </summary>
    private PdfDictionary _documentRootDictionary;
    /// <summary>
    /// Object number of the catalog, taken from the /Root reference of the first trailer that has
    /// one.
    /// </summary>
    private int _documentRoot;
    /// <summary>
    /// Non-null only after ReadEncryption finds an /Encrypt entry; its presence switches the Can*
    /// properties from always true to tests of the /P bits.
    /// </summary>
    private PdfDictionary _documentEncryptDictionary;
    /// <summary>
    /// Strict mode adds syntax checks in ReadObject, ReadStreamOfLength and ReadXrefSection, each
    /// of which clears _isValid and adds a message instead of throwing.
    /// </summary>
    private bool _strict;
    /// <summary>
    /// Starts true and, apart from the IsValid setter, is only ever cleared; no check in this class
    /// sets it back to true.
    /// </summary>
    private bool _isValid = true;
    /// <summary>
    /// Makes DetectConformance run once per load; LoadDocument resets it for PDF input.
    /// </summary>
    private bool _conformanceChecked;
    /// <summary>
    /// Problems found by the checks; the Messages property hands out an array copy, so callers
    /// cannot change the set.
    /// </summary>
    private UniqueSet<string> _messages = new UniqueSet<string>();
    /// <summary>
    /// Output intent dictionaries set by DetectConformance before CheckPageResources runs, because
    /// CheckXObject compares image color spaces against them; null means the catalog has no
    /// /OutputIntents.
    /// </summary>
    private PdfDictionary[] _outputIntents;
    /// <summary>
    /// ICC color space text of the last output intent with a /DestOutputProfile, or empty when
    /// there is none.
    /// </summary>
    private string _outputIntentColorSpace;
    // the bitfield with user privileges
    private long _encryptionPrivileges;
    // stores which encryption scheme has been used for this file
    private byte _encryptionScheme;
    /// <summary>
    /// Exposed through ObjectCache; in this class it is only created in Initialize and cleared in
    /// Dispose.
    /// </summary>
    private Dictionary<ObjectReference, PdfStream> _objectCache;
    /// <summary>
    /// Filled by LoadObjectStreams only when collectStreams is true, after which images that are 1
    /// by 1 pixel are taken out again.
    /// </summary>
    private List<PdfStream> _streams;
    /// <summary>
    /// Null until EmbeddedFiles or LoadEmbeddedFiles runs; null means not yet scanned and an empty
    /// list means scanned and nothing was found, which stops a second full scan.
    /// </summary>
    private List<EmbeddedFile2> _embeddedFiles;
    /// <summary>
    /// /DR entry of the last AcroForm met by LoadFormFields, resolved to a dictionary.
    /// </summary>
    private PdfDictionary _defaultResources;
    /// <summary>
    /// Files from the XFA parts of AcroForms; CreateEmbeddedFiles also checks it for duplicates
    /// when formField is true.
    /// </summary>
    private List<EmbeddedFile2> _formFields;
    /// <summary>
    /// Every /ObjStm object found by LoadObjectStreams; GetObject, GetStreamByNumber, AddPages and
    /// ResolveReferencesIn look up objects here when the cross-reference offset is negative.
    /// </summary>
    private List<ObjectStream> _objectStreams;
    /// <summary>
    /// Page list built by LoadPages, in page-tree order for PDFs or frame order for images.
    /// </summary>
    private List<PageReference> _pages;
    /// <summary>
    /// Set by LoadPages when the root page tree's /Rotate value rounds to a non-zero number.
    /// </summary>
    internal bool hasRotation;
    private int _rotation;
    /// <summary>
    /// Sections in the order they were read, so the section nearest startxref comes first; lookups
    /// scan in this order and usually stop at the first section that knows an object.
    /// </summary>
    private List<XrefEntry> _xrefSections;
    /// <summary>
    /// The one stream every reader seeks in; it is never closed here, and for raster images it must
    /// stay open because the loaded Image reads from it.
    /// </summary>
    public Stream InputStream;
    /// <summary>
    /// Counts objects found by RebuildXref plus the entries of each decoded cross-reference stream;
    /// RebuildXref writes it into /Size of the trailer it builds.
    /// </summary>
    private int _objectCount;
    /// <summary>
    /// Header version text from ReadHeaderVersion, or "0" for raster input.
    /// </summary>
    private string _pdfVersion;
    /// <summary>
    /// Position taken from the startxref keyword, or the value of the fallback search; negative
    /// when nothing was found, which makes IsXrefMissing force a rebuild.
    /// </summary>
    public long StartXrefOffset;
    /// <summary>
    /// Set when the cross-reference data had to be rebuilt by scanning the whole file.
    /// </summary>
    public bool Repaired;
    /// <summary>
    /// Set when a catalog-level /EmbeddedFiles name tree is found; HasEmbeddedContent then reports
    /// true without any other test.
    /// </summary>
    private bool _hasEmbeddedFileTree;
    /// <summary>
    /// Set when any scanned dictionary has /NeedsRendering with the value true, compared without
    /// regard to case.
    /// </summary>
    private bool _needsRendering;
    /// <summary>
    /// Last reported progress percentage; AdvanceProgress adds to it and SetProgress replaces it.
    /// </summary>
    private double _progress;
    /// <summary>
    /// Cached result of BuildOutlineText; null also means the document has no outline, in which
    /// case OutlineText rebuilds it on every read.
    /// </summary>
    private string _outlineText;

    public ProgressHandler OnProgress;
    public ErrorHandler OnError;

    #endregion

    #region Properties

    internal string FileName
    {
        get { return _fileName; }
        set { _fileName = value; }
    }

    /// <summary>
    /// The setter derives FileName from the path, so "docs/report.pdf" gives FileName "report.pdf";
    /// setting FileName alone leaves FilePath unchanged.
    /// </summary>
    internal string FilePath
    {
        get { return _filePath; }
        set
        {
            _filePath = value;
            FileName = Path.GetFileName(_filePath);
        }
    }

    /// <summary>
    /// Returns null when lcms2 is not available; callers must handle that case.
    /// </summary>
    internal LcmsTransform Settings
    {
        get
        {
            if (_settings == null && PlatformInfo.IsLcms2Available())
                _settings = new LcmsTransform();
            return _settings;
        }
    }

    /// <summary>
    /// Gets a dictionary of all entries in the document information table
    /// that are not covered by the standard properties.
    /// </summary>
    public Dictionary<string, string> InfoEntries
    {
        // The nine standard keys are skipped because each has its own property; every other value
        // goes through DecodeText, so references and encoded strings are resolved.
        get
        {
            if (this._extraMetaData == null)
            {
                this._extraMetaData = new Dictionary<string, string>();

                // With no Info dictionary the cached result is an empty dictionary, not null.
                if (_documentInfo != null)
                foreach (DictionaryEntry entry in _documentInfo)
                {
                    string key = (string)entry.Key;
                    if (key == "/Title" ||
                        key == "/Author" ||
                        key == "/Subject" ||
                        key == "/Keywords" ||
                        key == "/Creator" ||
                        key == "/Producer" ||
                        key == "/CreationDate" ||
                        key == "/ModDate" ||
                        key == "/Trapped")
                    {
                        continue;
                    }

                    // Dictionary.Add throws on a repeated key, so this relies on the Info
                    // dictionary having unique keys.
                    this._extraMetaData.Add(key, DecodeText(_documentInfo[key]));
                }
            }
            return this._extraMetaData;
        }
    }

    internal int RootObjectNumber
    {
        get { return _documentRoot; }
        set { _documentRoot = value; }
    }

    public Dictionary<ObjectReference, PdfStream> ObjectCache
    {
        get { return _objectCache; }
        private set { _objectCache = value; }
    }

    internal int Rotation
    {
        get { return _rotation; }
        set { _rotation = value; }
    }

    public List<XrefEntry> XrefSections
    {
        get { return _xrefSections; }
        set { _xrefSections = value; }
    }

    internal bool StrictMode
    {
        get { return _strict; }
        set { _strict = value; }
    }

    /// <summary>
    /// The first read runs DetectConformance, which renders every page at 300 dpi and can be slow;
    /// the setter does not mark the check as done, so a later read still runs it.
    /// </summary>
    internal bool IsValid
    {
        get
        {
            if (!_conformanceChecked)
            {
                DetectConformance();
                // The flag is set only after detection returns, so if detection throws, the next
                // read tries again.
                _conformanceChecked = true;
            }
            return _isValid;
        }
        set { _isValid = value; }
    }

    internal string[] Messages
    {
        get { return _messages.ToArray(); }
    }

    public string OutlineText
    {
        // BuildOutlineText returns an empty string for raster input and null when there is no
        // /Outlines entry; only a non-null result is cached.
        get
        {
            if (_outlineText == null)
                _outlineText = BuildOutlineText();
            return _outlineText;
        }
    }

    public string Title
    {
        get
        {
            // The indexer returns null for a missing key and DecodeText passes null through, so an
            // absent /Title also gives null.
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Title"]);
        }
    }

    public string Author
    {
        get
        {
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Author"]);
        }
    }

    public string Producer
    {
        get
        {
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Producer"]);
        }
    }

    public string Creator
    {
        get
        {
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Creator"]);
        }
    }

    public string Keywords
    {
        get
        {
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Keywords"]);
        }
    }

    public string Subject
    {
        get
        {
            if (_documentInfo == null) return null;
            return DecodeText(_documentInfo["/Subject"]);
        }
    }

    public DateTime CreationDate
    {
        get
        {
            // An absent Info dictionary or /CreationDate gives DateTime.MinValue; otherwise the
            // decoded text is passed through PdfHelpers.afda and the result is converted by
            // PdfHelpers.afea.
            if (_documentInfo == null || _documentInfo["/CreationDate"] == null) return DateTime.MinValue;
            return PdfHelpers.afea(PdfHelpers.afda(DecodeText(_documentInfo["/CreationDate"])));
        }
    }

    public string CreationDateText
    {
        get
        {
            // Same lookup as CreationDate but converted to text with PdfHelpers.afeb, and null
            // when the entry is absent.
            if (_documentInfo == null || _documentInfo["/CreationDate"] == null) return null;
            return PdfHelpers.afeb(PdfHelpers.afda(DecodeText(_documentInfo["/CreationDate"])));
        }
    }

    public DateTime ModificationDate
    {
        get
        {
            // Same handling as CreationDate, applied to /ModDate.
            if (_documentInfo == null || _documentInfo["/ModDate"] == null) return DateTime.MinValue;
            return PdfHelpers.afea(PdfHelpers.afda(DecodeText(_documentInfo["/ModDate"])));
        }
    }

    public string ModificationDateText
    {
        get
        {
            if (_documentInfo == null || _documentInfo["/ModDate"] == null) return null;
            return PdfHelpers.afeb(PdfHelpers.afda(DecodeText(_documentInfo["/ModDate"])));
        }
    }

    public bool CanPrint
    {
        // An unencrypted file allows everything; otherwise the bit with value 4 of /P must be set.
        // For /P = -44, bits 4 and 16 are set and 8 and 32 are clear, so CanPrint and CanCopy are
        // true while CanModify and CanAnnotate are false.
        get { return _documentEncryptDictionary == null || (_encryptionPrivileges & 4L) == 4L; }
    }

    public bool CanModify
    {
        get { return _documentEncryptDictionary == null || (_encryptionPrivileges & 8L) == 8L; }
    }

    public bool CanCopy
    {
        get { return _documentEncryptDictionary == null || (_encryptionPrivileges & 16L) == 16L; }
    }

    public bool CanAnnotate
    {
        get { return _documentEncryptDictionary == null || (_encryptionPrivileges & 32L) == 32L; }
    }

    public bool CanFillForms
    {
        get
        {
            // Only encryption schemes with /R above 2 are tested against the bit with value 256;
            // lower schemes and unencrypted files always allow form filling.
            if (_documentEncryptDictionary != null && _encryptionScheme > 2)
                return (_encryptionPrivileges & 256L) == 256L;
            return true;
        }
    }

    public bool CanExtractForAccessibility
    {
        get
        {
            if (_documentEncryptDictionary == null) return true;
            // For /R above 2 the bit with value 512 decides; for /R 2 or lower the copy bit (16)
            // stands in for it.
            if (_encryptionScheme > 2)
                return (_encryptionPrivileges & 512L) == 512L;
            return (_encryptionPrivileges & 16L) == 16L;
        }
    }

    public bool CanAssemble
    {
        get
        {
            // Tests the bit with value 1024 for /R above 2. With /R 3 and /P = -3904 the bits 4 to
            // 32 and 256 to 2048 are all clear, so every Can* property returns false.
            if (_documentEncryptDictionary != null && _encryptionScheme > 2)
                return (_encryptionPrivileges & 1024L) == 1024L;
            return true;
        }
    }

    public bool CanPrintHighQuality
    {
        get
        {
            // Tests the bit with value 2048, again only for /R above 2.
            if (_documentEncryptDictionary != null && _encryptionScheme > 2)
                return (_encryptionPrivileges & 2048L) == 2048L;
            return true;
        }
    }

    public List<PageReference> Pages
    {
        get { return _pages; }
    }

    public List<EmbeddedFile2> EmbeddedFiles
    {
        // The first read triggers LoadEmbeddedFiles, which reads every object in the file.
        get
        {
            if (_embeddedFiles == null)
                LoadEmbeddedFiles();
            return _embeddedFiles;
        }
    }

    public List<EmbeddedFile2> FormFields
    {
        // Filled by LoadFormFields during loading; it is empty for encrypted files and raster
        // input.
        get { return _formFields; }
    }

    internal PdfDictionary DefaultResources
    {
        get { return _defaultResources; }
    }

    public List<PdfStream> Streams
    {
        get { return _streams; }
    }

    public int ObjectCount
    {
        get { return _objectCount; }
    }

    public bool HasEmbeddedContent
    {
        // A file tree alone is enough; loose attachments count only when some object also asked
        // for rendering, and reading EmbeddedFiles here can start the full object scan.
        get
        {
            if (_hasEmbeddedFileTree) return true;
            if (EmbeddedFiles.Count > 0) return _needsRendering;
            return false;
        }
    }

    public bool NeedsRendering
    {
        get { return _needsRendering; }
    }

    /// <summary>
    /// Gets a value that indicates if any trailer of this document declares encryption.
    /// </summary>
    public bool IsEncrypted
    {
        // Depends on XrefSections, so it is false until ReadXref has filled them; any section's
        // flag is enough.
        get
        {
            foreach (XrefEntry section in XrefSections)
            {
                if (section.bhwm.bhtr) return true;
            }
            return false;
        }
    }

    public string XmpMetadata
    {
        get
        {
            // A missing catalog, a missing /Metadata or the literal null value gives null.
            if (_documentRootDictionary == null) return null;
            if (_documentRootDictionary["/Metadata"] == null || _documentRootDictionary["/Metadata"] == "null") return null;
            try
            {
                // The reference is turned into an object number with PdfHelpers.aeyz and the
                // stream bytes are read as text with Encoding.Default; any failure on the way is
                // swallowed and gives null.
                int id = PdfHelpers.aeyz(_documentRootDictionary["/Metadata"]);
                PdfStream stream = GetStreamByNumber(id);
                return Encoding.Default.GetString(stream.bhvz);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Only creates empty collections; no stream is attached, so reading methods cannot be used
    /// until Load or LoadDocument is called.
    /// </summary>
    public PdfDocument()
    {
        Initialize();
    }

    public PdfDocument(Stream Stream)
    {
        // Parsing seeks back and forth, so the stream must be readable, seekable and non-empty;
        // all three failures throw the same PdfException.
        if (Stream == null || !Stream.CanRead) throw new PdfException("Invalid input stream.");
        if (!Stream.CanSeek) throw new PdfException("Invalid input stream.");
        if (Stream.Length == 0) throw new PdfException("Invalid input stream.");
        Load(Stream, false);
    }

    internal PdfDocument(Stream Stream, bool strict)
    {
        if (Stream == null || !Stream.CanRead) throw new PdfException("Invalid input stream.");
        if (!Stream.CanSeek) throw new PdfException("Invalid input stream.");
        if (Stream.Length == 0) throw new PdfException("Invalid input stream.");
        Load(Stream, strict);
    }

    /// <summary>
    /// Calls LoadDocument directly so the caller can ask for image and other streams to be gathered
    /// into Streams.
    /// </summary>
    internal PdfDocument(Stream Stream, bool strict, bool collectStreams)
    {
        if (Stream == null || !Stream.CanRead) throw new PdfException("Invalid input stream.");
        if (!Stream.CanSeek) throw new PdfException("Invalid input stream.");
        if (Stream.Length == 0) throw new PdfException("Invalid input stream.");
        LoadDocument(Stream, strict, collectStreams);
    }
    #endregion

    #region Destructors and Disposers

    ~PdfDocument()
    {
        // Runs with disposing false, which returns at once; only the managed lists are released,
        // and only by an explicit Dispose.
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Clears the collections created by Initialize before dropping them; InputStream is only
        // set to null, not closed, because the caller owns the stream.
        if (!disposing) return;

        ObjectCache.Clear();
        ObjectCache = null;
        _streams.Clear();
        _streams = null;
        _objectStreams.Clear();
        _objectStreams = null;
        _pages.Clear();
        _pages = null;
        XrefSections.Clear();
        XrefSections = null;
        if (_embeddedFiles != null)
        {
            // Each embedded file is disposed one by one before the list is cleared.
            foreach (EmbeddedFile2 file in _embeddedFiles)
                file.Dispose();
            _embeddedFiles.Clear();
            _embeddedFiles = null;
        }
        _formFields.Clear();
        _formFields = null;
        _defaultResources = null;
        InputStream = null;
        _documentInfo = null;
        _documentEncryptDictionary = null;
        _documentRootDictionary = null;

        // release the raster image
        if (_docRaster != null)
        {
            _docRaster.Dispose();
            _docRaster = null;
        }
    }

    public void Dispose()
    {
        // Detaches the progress handler before any cleanup so no callback reaches a half-released
        // document.
        OnProgress = null;

        Dispose(true);
        // Suppresses the finalizer because the managed cleanup has already happened.
        GC.SuppressFinalize(this);
    }
    #endregion

    #region Conformance

    internal void AddMessage(string message)
    {
        _messages.Add(message);
    }

    /// <summary>
    /// Rereads the whole file as text lines from the start. A line with a number pair and obj that
    /// does not end in j is flagged, for example 12 0 obj&lt;&lt;, as is an endobj line that does
    /// not start with e or does not end with j, for example " endobj". The StreamReader is not
    /// disposed because disposing it would close InputStream; its buffering leaves the cursor at an
    /// arbitrary place, which is why the later checks seek first.
    /// </summary>
    private void CheckObjectSyntax()
    {
        InputStream.Seek(0L, SeekOrigin.Begin);
        StreamReader reader = new StreamReader(InputStream);
        while (true)
        {
            string line = reader.ReadLine();
            if (line == null) break;

            if (line.IndexOf(" obj") > -1)
            {
                // Finding " obj" means the line has at least four characters, so reading its last
                // character cannot go out of range.
                if (line[line.Length - 1] != 'j' && Regex.IsMatch(line, "^\\d+ \\d+ obj"))
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aeuw);
                }
            }

            if (line.IndexOf("endobj") <= -1) continue;

            // Finding "endobj" likewise guarantees the line is long enough to read its first and
            // last characters.
            if (line[0] != 'e')
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeux);
            }

            if (line[line.Length - 1] != 'j')
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeuy);
            }
        }
    }

    /// <summary>
    /// Works out the file conformance to PDF/A-1
    /// </summary>
    private void DetectConformance()
    {
        // The catalog-level checks run first; the output intent values are then worked out because
        // CheckPageResources and the per-page checks below compare image color spaces with them.
        CheckCompliancePDFA1();
        CheckAcroForm();
        CheckObjectSyntax();
        CheckHeader();
        CheckTrailer();
        CheckOutputIntents();

        // Reset here so a document without /OutputIntents is reported as having none.
        _outputIntentColorSpace = "";
        _outputIntents = null;

        if (_documentRootDictionary != null && _documentRootDictionary.Contains("/OutputIntents"))
        {
            // When several intents carry /DestOutputProfile, the color space of the last one wins.
            _outputIntents = PdfHelpers.aezb(_documentRootDictionary["/OutputIntents"], this);
            for (int i = 0; i < _outputIntents.Length; i++)
            {
                if (_outputIntents[i].Contains("/DestOutputProfile"))
                {
                    string destOutput = _outputIntents[i]["/DestOutputProfile"];
                    // The result is not kept, but reading the profile stream through ReadStreamAt
                    // still runs CheckExternalStream on it.
                    GetStreamByNumber(PdfHelpers.aeyz(destOutput));
                    // GetIccColorSpace returns "/ICCDunno" when no cross-reference section knows
                    // the profile object.
                    _outputIntentColorSpace = GetIccColorSpace(PdfHelpers.aeyz(destOutput));
                }
            }
        }

        CheckPageResources();

        for (int k = 0; k < Pages.Count; k++)
        {
            PageReference page = Pages[k];

            // Page-level additional actions: only the /O and /C entries are followed, each
            // expected to be an indirect reference, and each action is checked by
            // MatchPDFA1ActionDictionary.
            if (page.bhwb.Contains("/AA"))
            {
                PdfDictionary annAA = new PdfDictionary(page.bhwb["/AA"]);

                if (annAA.Contains("/O"))
                {
                    int obj = PdfHelpers.aeyz(annAA["/O"]);
                    PdfDictionary dictOObject = GetObject(obj);
                    MatchPDFA1ActionDictionary(dictOObject);
                }

                if (annAA.Contains("/C"))
                {
                    int obj = PdfHelpers.aeyz(annAA["/C"]);
                    PdfDictionary dictCObject = GetObject(obj);
                    MatchPDFA1ActionDictionary(dictCObject);
                }
            }

            // Each page is rendered so that its fonts and content objects become known; the
            // renderer is disposed at the end of each iteration.
            using (PageRenderer decodedPage = PageRenderer.CreatePage(k, this, PdfHelpers.ImageType.png))
            {
                CheckAnnotations(AnnotationRenderer.ParseAnnotations(this, page.bhwb));

                // Page size is treated as 1/72-inch units and scaled to 300 dpi; a 612 by 792 page
                // gives a 2550 by 3300 pixel bitmap.
                int width = (int)Math.Round(decodedPage.RotatedWidth / 72d * 300d);
                int height = (int)Math.Round(decodedPage.RotatedHeight / 72d * 300d);
                // The bitmap and its Graphics are released in the finally block even when
                // rendering throws.
                Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                Graphics gfx = Graphics.FromImage(bmp);
                try
                {
                    decodedPage.Dpi = width;
                    decodedPage.RenderPage(ref gfx, ref bmp);

                    foreach (PdfFont font in decodedPage.FontsByReference.Values)
                    {
                        // A font counts as embedded when it carries bhvz data, when bidn has bhvz
                        // data, or when its bidd dictionary has /FontFile, /FontFile2 or
                        // /FontFile3; anything else is reported.
                        if (font.bhvz == null)
                        {
                            if (font.bidn == null || font.bidn.bhvz == null)
                            {
                                if (font.bidd == null || !(font.bidd.Contains("/FontFile") || font.bidd.Contains("/FontFile2") || font.bidd.Contains("/FontFile3")))
                                {
                                    IsValid = false;

                                    string fontId;

                                    // The message names the font by /FontName when its bidd
                                    // dictionary has one, and otherwise by bicv.
                                    if (font.bidd != null && font.bidd.Contains("/FontName"))
                                        fontId = font.bidd["/FontName"];
                                    else
                                        fontId = font.bicv;

                                    AddMessage(String.Format(FontErrorMessages.aexa, fontId));
                                }
                            }
                        }
                    }

                    if (decodedPage.ContentObjects.Count > 0)
                    {
                        string outputIntentsInsideImages = "";
                        for (int j = 0; j < decodedPage.ContentObjects.Count; j++)
                        {
                            // Only the first non-empty color space is kept; each later different
                            // value adds a message. For /DeviceRGB, /DeviceRGB, /DeviceCMYK the
                            // third value is reported and the variable stays /DeviceRGB.
                            if (decodedPage.ContentObjects[j].bicc != null && decodedPage.ContentObjects[j].bicc.biav != "")
                            {
                                if (outputIntentsInsideImages != "" && outputIntentsInsideImages != decodedPage.ContentObjects[j].bicc.biav)
                                {
                                    _isValid = false;
                                    _messages.Add(FontErrorMessages.aewt);
                                }
                                else
                                {
                                    outputIntentsInsideImages = decodedPage.ContentObjects[j].bicc.biav;
                                }
                            }
                        }

                        if (PdfHelpers.afau(outputIntentsInsideImages, "/Pattern"))
                        {
                            // For a pattern, the name is stripped and the rest is parsed as an
                            // inline dictionary; when that has no /PatternType and aeyw accepts
                            // the text, the pattern object is loaded by number instead.
                            string parserPattern = outputIntentsInsideImages.Replace("/Pattern", "").Trim();
                            PdfDictionary patternDictionary = new PdfDictionary(parserPattern);

                            if (!patternDictionary.Contains("/PatternType") && PdfHelpers.aeyw(parserPattern))
                            {
                                int patternObjId = PdfHelpers.aeyz(parserPattern);
                                patternDictionary = GetObject(patternObjId);
                            }
                            List<string> colorSpacesUsedByPattern = ContentStreamProcessor.GetColorSpaceNames(patternDictionary, this);
                            if (colorSpacesUsedByPattern.Count > 0)
                            {
                                // The last path segment of the first color space name used by the
                                // pattern becomes the compared value, so "/DeviceRGB" splits into
                                // an empty string and DeviceRGB and gives "/DeviceRGB" again.
                                string[] data = colorSpacesUsedByPattern[0].Split('/');
                                outputIntentsInsideImages = "/" + data[data.Length - 1];
                            }
                        }

                        if (outputIntentsInsideImages != "")
                        {
                            // No output intent at all gives one message and a differing intent
                            // gives another; unlike CheckXObject, /DeviceGray gets no exemption
                            // here.
                            if (_outputIntents == null)
                            {
                                _isValid = false;
                                _messages.Add(string.Format(FontErrorMessages.aewu, outputIntentsInsideImages));
                            }
                            else if (outputIntentsInsideImages != _outputIntentColorSpace)
                            {
                                _isValid = false;
                                _messages.Add(string.Format(FontErrorMessages.aewv, outputIntentsInsideImages));
                            }
                        }
                    }
                }
                finally
                {
                    gfx.Dispose();
                    bmp.Dispose();
                }
            }
        }
    }

    private void CheckAnnotations(PdfDictionary[] annotations)
    {
        // Each annotation is checked against every rule; one annotation can add several messages
        // and every failure clears _isValid.
        for (int i = 0; i < annotations.Length; i++)
        {
            PdfDictionary annotation = annotations[i];
            string subtype = annotation["/Subtype"];

            // Sixteen subtypes are accepted; a missing /Subtype reads as null, is not in the list,
            // and is reported.
            if (subtype != "/Text" && subtype != "/Link" && subtype != "/FreeText" && subtype != "/Line" && subtype != "/Square" && subtype != "/Circle" && subtype != "/Highlight" && subtype != "/Underline" && subtype != "/Squiggly" && subtype != "/StrikeOut" && subtype != "/Stamp" && subtype != "/Ink" && subtype != "/Popup" && subtype != "/Widget" && subtype != "/PrinterMark" && subtype != "/TrapNet")
            {
                _isValid = false;
                _messages.Add(string.Format(FontErrorMessages.aevu, annotation["/Subtype"]));
            }

            if (annotation["/CA"] != null)
            {
                // The comparison is on the text, so only "1" and "1.0" pass; a value such as
                // "1.00" is reported.
                if (annotation["/CA"] != "1" && annotation["/CA"] != "1.0")
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aevv);
                }
            }

            if (annotation["/F"] == null)
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevw);
            }
            else
            {
                // int.Parse throws on a non-integer /F value, and that exception leaves the
                // IsValid getter. The bit with value 4 must be set while 1, 2 and 32 must be
                // clear: flags 4 pass, flags 6 fail the test on 2, and flags 0 fail the test on 4.
                int flags = int.Parse(annotation["/F"]);
                if ((flags & 4) != 4)
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aevx);
                }
                if ((flags & 1) == 1)
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aevy);
                }
                if ((flags & 2) == 2)
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aevz);
                }
                if ((flags & 32) == 32)
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aewa);
                }
            }

            if (annotation["/C"] != null || annotation["/IC"] != null)
            {
                // A color entry needs /OutputIntents in the catalog, and _documentRootDictionary
                // must be loaded here. Each intent's profile must be an RGB space, and an intent
                // without a /DestOutputProfile clears _isValid without adding a message.
                if (!_documentRootDictionary.Contains("/OutputIntents"))
                {
                    _isValid = false;
                    if (annotation["/C"] != null)
                        _messages.Add(FontErrorMessages.aewb);
                    else
                        _messages.Add(FontErrorMessages.aewd);
                }
                else
                {
                    PdfDictionary[] intents = PdfHelpers.aezb(_documentRootDictionary["/OutputIntents"], this);
                    for (int d = 0; d < intents.Length; d++)
                    {
                        if (intents[d].Contains("/DestOutputProfile"))
                        {
                            string destOutput = intents[d]["/DestOutputProfile"];
                            GetStreamByNumber(PdfHelpers.aeyz(destOutput));
                            if (GetIccColorSpace(PdfHelpers.aeyz(destOutput)).IndexOf("RGB") < 0)
                            {
                                _isValid = false;
                                if (annotation["/C"] != null)
                                    _messages.Add(FontErrorMessages.aewc);
                                else
                                    _messages.Add(FontErrorMessages.aewe);
                            }
                        }
                        else
                        {
                            _isValid = false;
                        }
                    }
                }
            }

            if (annotation["/AP"] != null)
            {
                // /AP may only hold /N: /N alongside other keys gives one message, other keys
                // without /N give another, and an empty /AP gives a third.
                PdfDictionary appearance = new PdfDictionary(annotation["/AP"]);
                if (appearance.Contains("/N"))
                {
                    if (appearance.Count > 1)
                    {
                        _isValid = false;
                        _messages.Add(FontErrorMessages.aewf);
                    }
                    else
                    {
                        string normal = appearance["/N"];
                        PdfStream stream = GetStreamByNumber(PdfHelpers.aeyz(normal));
                        // The normal appearance must be a stream that has a dictionary with
                        // /Filter and at least one byte of bhvz data.
                        if (stream == null || stream.bhvy == null || !stream.bhvy.Contains("/Filter") || stream.bhvz == null || stream.bhvz.Length < 1)
                        {
                            _isValid = false;
                            _messages.Add(FontErrorMessages.aewi);
                        }
                    }
                }
                else
                {
                    _isValid = false;
                    if (appearance.Count > 0)
                        _messages.Add(FontErrorMessages.aewg);
                    else
                        _messages.Add(FontErrorMessages.aewh);
                }
            }

            if (annotation.Contains("/A"))
            {
                // /A is expected to be an indirect reference to an action dictionary.
                string action = annotation["/A"];
                PdfDictionary actionDictionary = GetObject(PdfHelpers.aeyz(action));
                MatchPDFA1ActionDictionary(actionDictionary);
            }
        }
    }

    private void MatchPDFA1ActionDictionary(PdfDictionary annAA)
    {
        // A dictionary whose /Type is present and is not /Action is skipped; a missing /Type is
        // still checked.
        string actionType = annAA["/Type"];
        if (actionType != null && actionType != "/Action")
            return;

        string actionOfOAction = annAA["/S"];

        // A null /S value falls to the default branch, because a C# switch on a null string
        // matches no case, so it is reported.
        switch (actionOfOAction)
        {
            case "/GoTo":
            case "/GoToR":
            case "/Thread":
            case "/URI":
            case "/Hide":
            case "/SubmitForm":
                return;
            case "/Named":
                // Named actions pass only for the four page navigation names; any other name gets
                // the fixed message.
                switch (annAA["/N"])
                {
                    case "/LastPage":
                    case "/NextPage":
                    case "/PrevPage":
                    case "/FirstPage":
                        return;
                    default:
                        _isValid = false;
                        _messages.Add(FontErrorMessages.aewk);
                        return;
                }
            default:
                _isValid = false;
                _messages.Add(String.Format(FontErrorMessages.aewj, annAA["/S"]));
                return;
        }
    }

    private void CheckCompliancePDFA1()
    {
        if (_documentRootDictionary == null) return;

        if (_documentRootDictionary["/Outlines"] != null && _documentRootDictionary["/Outlines"] != "null")
        {
            // /Outlines is expected to be an indirect reference.
            int id = PdfHelpers.aeyz(_documentRootDictionary["/Outlines"]);

            PdfDictionary dictionaryOutlines = GetObject(id);

            int countOfOutlinesNodes = 0;

            if (dictionaryOutlines["/Count"] != null)
                countOfOutlinesNodes = PdfHelpers.aeyz(dictionaryOutlines["/Count"]);

            int j = 0;

            if (dictionaryOutlines["/First"] != null)
            {
                int refObjOutline = PdfHelpers.aeyz(dictionaryOutlines["/First"]);

                // Walks the top-level items through /First and /Next for /Count steps; child items
                // are not visited. A missing or non-positive /Count means no item is checked, and
                // when an item has no /Next the same item is checked again until the count runs
                // out.
                while (j < countOfOutlinesNodes)
                {
                    PdfDictionary dictionaryOutlineRef = GetObject(refObjOutline);

                    if (dictionaryOutlineRef.Contains("/A"))
                    {
                        PdfDictionary dictionaryAction = GetObject(PdfHelpers.aeyz(dictionaryOutlineRef["/A"]));
                        MatchPDFA1ActionDictionary(dictionaryAction);
                    }

                    j++;

                    if (dictionaryOutlineRef["/Next"] != null)
                    {
                        refObjOutline = PdfHelpers.aeyz(dictionaryOutlineRef["/Next"]);
                    }
                }
            }
        }

        if (_documentRootDictionary["/OpenAction"] != null && _documentRootDictionary["/OpenAction"] != "null")
        {
            // /OpenAction is expected to be an indirect reference; each action and every action
            // linked by /Next is checked in turn.
            int id = PdfHelpers.aeyz(_documentRootDictionary["/OpenAction"]);

            PdfDictionary dictionaryOpenAction = GetObject(id);

            do
            {
                MatchPDFA1ActionDictionary(dictionaryOpenAction);

                if (dictionaryOpenAction["/Next"] != null)
                {
                    id = PdfHelpers.aeyz(dictionaryOpenAction["/Next"]);
                    dictionaryOpenAction = GetObject(id);
                }
                else
                    break;
            } while (true);
        }

        // Any catalog /AA entry is reported, whatever it contains.
        if (_documentRootDictionary.Contains("/AA"))
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aewl);
        }
    }

    private void CheckAcroForm()
    {
        if (_documentRootDictionary == null) return;
        if (!_documentRootDictionary.Contains("/AcroForm")) return;

        // /AcroForm is expected to be an indirect reference.
        int id = PdfHelpers.aeyz(_documentRootDictionary["/AcroForm"]);

        PdfDictionary dictionaryAcroform = GetObject(id);

        // Only the exact text "true" is reported.
        if (dictionaryAcroform.Contains("/NeedAppearances") && dictionaryAcroform["/NeedAppearances"] == "true")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aewq);
        }

        if (!dictionaryAcroform.Contains("/Fields")) return;

        // Only the top-level /Fields array is examined; child fields are not walked.
        PdfDictionary[] fields = PdfHelpers.aezb(dictionaryAcroform["/Fields"], this);

        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i].Contains("/A"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aewr);
            }

            if (fields[i].Contains("/AA"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aews);
            }
        }
    }

    /// <summary>
    /// Any schema validation event, warning or error, clears validity and adds the same message.
    /// </summary>
    private void OnSchemaValidationError(object sender, ValidationEventArgs e)
    {
        _isValid = false;
        _messages.Add(FontErrorMessages.aewp);
    }

    private void CheckHeader()
    {
        try
        {
            InputStream.Seek(0L, SeekOrigin.Begin);
            int value = InputStream.ReadByte();
            // The file must start with byte 37, the ASCII percent sign that opens the header.
            if (value != 37)
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeul);
                return;
            }

            // the header line must be followed by a comment with at least four binary characters
            value = InputStream.ReadByte();
            // Within the first 128 bytes the next percent sign must be followed by four bytes of
            // value 127 or more. A header comment like "%abcd" fails on 'a' (97), and reaching the
            // end of the stream gives -1, which also fails.
            while (value != -1 && InputStream.Position < 128L)
            {
                if (value == 37)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        value = InputStream.ReadByte();
                        if (value < 127)
                        {
                            _isValid = false;
                            _messages.Add(FontErrorMessages.aeul);
                            return;
                        }
                    }
                    return;
                }
                value = InputStream.ReadByte();
            }

            // Reached when no second percent sign appears within the first 128 bytes or before the
            // end of the stream.
            _isValid = false;
            _messages.Add(FontErrorMessages.aeul);
        }
        catch (Exception ex)
        {
            // Any stream failure is wrapped in a RenderException, so the conformance check aborts
            // instead of recording a message.
            throw new RenderException("Cannot read PDF Header", ex);
        }
    }

    private void CheckTrailer()
    {
        // The first section's bhwm dictionary must contain /ID.
        if (!XrefSections[0].bhwm.Contains("/ID"))
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeum);
            return;
        }

        // Looks only at the last ten bytes for the first percent sign; the next four characters
        // must then read %EOF, so the file ends with %%EOF.
        InputStream.Position = InputStream.Length - 10L;

        int value = InputStream.ReadByte();
        while (value != 37 && value != -1)
            value = InputStream.ReadByte();

        if (value != 37)
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeum);
            return;
        }

        StringBuilder marker = new StringBuilder();
        for (int i = 0; i < 4; i++)
            marker.Append(Convert.ToChar(InputStream.ReadByte()));

        int first = InputStream.ReadByte();
        int second = InputStream.ReadByte();
        int third = InputStream.ReadByte();

        if (marker.ToString() != "%EOF")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeum);
            return;
        }

        // One LF or CR alone after %%EOF is accepted; CR followed by LF is accepted below; nothing
        // after %%EOF, or any other ending, is reported. For a file ending in "34\n%%EOF\r\n" the
        // percent sign is found at the fourth byte and first, second and third read 13, 10 and -1,
        // so it passes.
        if ((first == 10 || first == 13) && second == -1) return;

        if (first != 13 || second != 10 || third != -1)
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeum);
        }
    }

    private void CheckOutputIntents()
    {
        if (_documentRootDictionary == null) return;

        // Any /OCProperties entry in the catalog is reported on its own, separate from the output
        // intents.
        if (_documentRootDictionary.Contains("/OCProperties"))
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aevb);
        }

        if (!_documentRootDictionary.Contains("/OutputIntents")) return;

        PdfDictionary[] intents = PdfHelpers.aezb(_documentRootDictionary["/OutputIntents"], this);
        string profile = string.Empty;

        for (int i = 0; i < intents.Length; i++)
        {
            // Every intent's /S must be exactly /GTS_PDFA1.
            if (intents[i]["/S"] != "/GTS_PDFA1")
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevc);
            }

            if (!intents[i].Contains("/DestOutputProfile")) continue;

            // The first profile reference seen is remembered as text; every later one must be the
            // same text, so "5 0 R" twice passes while "5 0 R" and then "7 0 R" is reported once
            // and the loop stops.
            if (profile == string.Empty)
            {
                profile = intents[i]["/DestOutputProfile"];
                continue;
            }

            if (intents[i]["/DestOutputProfile"] != profile)
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevd);
                return;
            }
        }
    }

    private void CheckPageResources()
    {
        foreach (PageReference page in _pages)
        {
            // A page thumbnail is checked by the same rules as an XObject.
            if (page.bhwb.Contains("/Thumb"))
            {
                int thumb = PdfHelpers.aeyz(page.bhwb["/Thumb"]);
                PdfStream thumbStream = GetStreamByNumber(thumb);
                CheckXObject(thumbStream);
            }

            if (page.bhwb.Contains("/Resources"))
            {
                PdfDictionary resources = new PdfDictionary(page.bhwb["/Resources"]);
                if (resources.Contains("/ExtGState"))
                {
                    PdfDictionary states = new PdfDictionary(resources["/ExtGState"]);
                    foreach (string key in states.Keys)
                    {
                        PdfDictionary state;
                        // A negative result from aeyz is treated as an inline dictionary;
                        // otherwise the number is read as a stream and its bhvy dictionary is
                        // used.
                        int number = PdfHelpers.aeyz(states[key]);
                        if (number < 0)
                            state = new PdfDictionary(states[key]);
                        else
                            state = GetStreamByNumber(number).bhvy;

                        // /TR is reported whatever its value; /TR2 passes only as /Default, /SMask
                        // only as /None and /BM only as /Normal or /Compatible. /CA and /ca must
                        // read "1" or "1.0".
                        if (state.Contains("/TR"))
                        {
                            _isValid = false;
                            _messages.Add(FontErrorMessages.aevn);
                        }
                        if (state.Contains("/TR2") && state["/TR2"] != "/Default")
                        {
                            _isValid = false;
                            _messages.Add(FontErrorMessages.aevo);
                        }
                        if (state.Contains("/SMask") && state["/SMask"] != "/None")
                        {
                            _isValid = false;
                            _messages.Add(FontErrorMessages.aevp);
                        }
                        if (state.Contains("/BM") && state["/BM"] != "/Normal" && state["/BM"] != "/Compatible")
                        {
                            _isValid = false;
                            _messages.Add(string.Format(FontErrorMessages.aevr, state["/BM"]));
                        }
                        if (state.Contains("/CA") && state["/CA"] != "1" && state["/CA"] != "1.0")
                        {
                            _isValid = false;
                            _messages.Add(string.Format(FontErrorMessages.aevs, state["/CA"]));
                        }
                        if (state.Contains("/ca") && state["/ca"] != "1" && state["/ca"] != "1.0")
                        {
                            _isValid = false;
                            _messages.Add(string.Format(FontErrorMessages.aevt, state["/ca"]));
                        }
                    }
                }
            }

            // Each number in the page's bhwc array is read as an object and checked as an XObject.
            for (int i = 0; i < page.bhwc.Length; i++)
            {
                PdfStream xObject = GetStreamByNumber(page.bhwc[i]);
                CheckXObject(xObject);
            }
        }
    }

    private void CheckXObject(PdfStream stream)
    {
        // The filter comparison is on the whole text, so it matches only a /Filter whose complete
        // value is /LZWDecode.
        if (stream.bhvy.Contains("/Filter") && stream.bhvy["/Filter"] == "/LZWDecode")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeuz);
        }

        if (stream.bhvy["/Subtype"] == "/Image")
        {
            if (stream.bhvy.Contains("/Alternates"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevf);
            }
            if (stream.bhvy.Contains("/OPI"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevg);
            }
            if (stream.bhvy.Contains("/Interpolate") && stream.bhvy["/Interpolate"] == "true")
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevh);
            }
            // A rendering intent outside the four listed names is reported; a missing /Intent is
            // accepted.
            if (stream.bhvy.Contains("/Intent") && stream.bhvy["/Intent"] != "/RelativeColorimetric" && stream.bhvy["/Intent"] != "/AbsoluteColorimetric" && stream.bhvy["/Intent"] != "/Perceptual" && stream.bhvy["/Intent"] != "/Saturation")
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevi);
            }
            if (stream.bhvy.Contains("/ColorSpace"))
            {
                string colorSpace = stream.bhvy["/ColorSpace"];
                if (colorSpace != "")
                {
                    // Relies on DetectConformance having set _outputIntents and
                    // _outputIntentColorSpace before CheckPageResources; /DeviceGray images pass
                    // whatever the intent is.
                    if (_outputIntents == null)
                    {
                        _isValid = false;
                        _messages.Add(string.Format(FontErrorMessages.aewu, colorSpace));
                    }
                    else if (colorSpace != "/DeviceGray" && colorSpace != _outputIntentColorSpace)
                    {
                        _isValid = false;
                        _messages.Add(string.Format(FontErrorMessages.aewv, colorSpace));
                    }
                }
            }
        }
        else if (stream.bhvy["/Subtype"] == "/Form")
        {
            if (stream.bhvy.Contains("/OPI"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevj);
            }
            if (stream.bhvy.Contains("/PS"))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aevm);
            }
            if (stream.bhvy.Contains("/Group"))
            {
                PdfDictionary group;
                int number = PdfHelpers.aeyz(stream.bhvy["/Group"]);
                // A negative result from aeyz means /Group is inline; otherwise the group is read
                // as a stream and its bhvy dictionary is used.
                if (number < 0)
                    group = new PdfDictionary(stream.bhvy["/Group"]);
                else
                    group = GetStreamByNumber(number).bhvy;

                // Only a group whose /S is /Transparency is reported.
                if (group.Contains("/S") && group["/S"] == "/Transparency")
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aevq);
                }
            }
        }
        else if (stream.bhvy["/Subtype"] == "/PS")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aevl);
        }

        // /Subtype2 /PS is reported with the same message as a form's /PS entry.
        if (stream.bhvy.Contains("/Subtype2") && stream.bhvy["/Subtype2"] == "/PS")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aevm);
        }

        if (stream.bhvy.Contains("/SMask") && stream.bhvy["/SMask"] != "/None")
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aevp);
        }
    }

    private void CheckExternalStream(PdfStream stream)
    {
        // Called from ReadStreamAt for every stream read by offset, and from GetStreamByNumber and
        // GetStreamByReference only in strict mode, so it can clear validity during normal loading
        // too.
        PdfDictionary dictionary = stream.bhvy;
        if (dictionary == null) return;

        // streams must not refer to external files
        if (dictionary["/F"] != null || dictionary["/FFilter"] != null || dictionary["/FDecodeParams"] != null)
        {
            // Uses the IsValid setter, which has the same effect as clearing _isValid.
            IsValid = false;
            _messages.Add(FontErrorMessages.aeuo);
        }
    }

    #endregion

    #region Outlines

    private string BuildOutlineText()
    {
        // Each title goes on its own line ending in CR LF, indented two spaces per level.
        StringBuilder text = new StringBuilder();

        if (docType != DocumentKind.Pdf) return "";

        // Needs the catalog, so it must run after ReadDocumentInfo; a missing or null /Outlines
        // gives null rather than an empty string.
        if (_documentRootDictionary["/Outlines"] == null || _documentRootDictionary["/Outlines"] == "null") return null;

        int id = PdfHelpers.aeyz(_documentRootDictionary["/Outlines"]);
        PdfDictionary outlines = GetObject(id);
        if (outlines["/First"] != null)
        {
            int first = PdfHelpers.aeyz(outlines["/First"]);
            // Starts at /First of the outline root, which has no title of its own, so the root's
            // children form level zero.
            AppendOutline(first, "", text);
        }

        return text.ToString();
    }

    /// <summary>
    /// Depth first: writes the item, then its children one level deeper, then its next sibling at
    /// the same level. Siblings are reached by recursion as well, so each item in a chain adds one
    /// call frame. For A with child A1 followed by B the text is "A", "  A1", "B".
    /// </summary>
    private void AppendOutline(int objectNumber, string indent, StringBuilder text)
    {
        PdfDictionary item = GetObject(objectNumber);
        text.Append(indent + DecodeText(item["/Title"]) + "\r\n");

        if (item["/First"] != null)
        {
            int first = PdfHelpers.aeyz(item["/First"]);
            AppendOutline(first, indent + "  ", text);
        }

        // Without /Next this item ends its chain.
        if (item["/Next"] == null) return;

        int next = -1;
        try
        {
            // A /Next that cannot be parsed is swallowed; next stays -1 and the chain ends here.
            next = PdfHelpers.aeyz(item["/Next"]);
        }
        catch
        {
        }

        if (next != -1)
            AppendOutline(next, indent, text);
    }

    #endregion

    #region Text values

    public string DecodeText(string value)
    {
        return ResolveValue(value, true);
    }

    /// <summary>
    /// Text without '(' or '&lt;' that splits into three tokens ending in R is treated as a
    /// reference, resolved by object number with the generation dropped, and returned without
    /// further decoding; everything else goes through PdfHelpers.afda. "12 0 R" becomes
    /// FormatReference(12), and "(Report)" goes to afda.
    /// </summary>
    public string ResolveValue(string value, bool decode)
    {
        if (value == null) return null;

        if (value.IndexOf('(') < 0 && value.IndexOf('<') < 0)
        {
            string[] parts = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3 && parts[2] == "R")
                return FormatReference(PdfHelpers.aezd(parts[0]));
        }

        return PdfHelpers.afda(value);
    }

    #endregion

    #region Loading

    internal bool Load(Stream sourceDataStream, bool strict)
    {
        // The same as LoadDocument without gathering streams into Streams.
        return LoadDocument(sourceDataStream, strict, false);
    }

    internal bool LoadDocument(Stream sourceDataStream, bool strict, bool collectStreams)
    {
        // The format is sniffed from the start, then the position is reset because sniffing may
        // have moved it.
        sourceDataStream.Position = 0L;
        PdfHelpers.InputFormat format = PdfHelpers.afez(sourceDataStream);
        if (format != PdfHelpers.InputFormat.Pdf)
            docType = DocumentKind.Image;

        sourceDataStream.Position = 0L;
        InputStream = sourceDataStream;

        // Strict mode and the conformance flag are reset only for PDF input; image input leaves
        // the earlier values.
        if (docType == DocumentKind.Pdf)
        {
            StrictMode = strict;
            _conformanceChecked = false;
        }

        // Initialize replaces every collection, so a reload drops earlier pages, sections and
        // object streams; InputStream has to be set before it, because it is not touched there.
        Initialize();
        SetProgress(10d);

        // A raster image only needs its frames turned into pages.
        if (docType == DocumentKind.Image)
        {
            _pdfVersion = "0";
            LoadPages();
            return true;
        }

        if (docType != DocumentKind.Pdf) return true;

        // The header version is read before the cross-reference data; an unreadable header throws
        // a RenderException.
        _pdfVersion = ReadHeaderVersion();
        SetProgress(20d);

        ReadXref();
        SetProgress(30d);

        // IsEncrypted works from the trailers that ReadXref has just loaded.
        if (!IsEncrypted)
        {
            // Object streams must be parsed before the Info and catalog lookups, because those
            // objects may be stored only inside them.
            LoadObjectStreams(collectStreams);
            SetProgress(40d);

            ReadDocumentInfo();
            SetProgress(50d);

            // Pages come before form fields; this order is needed because LoadFormFields rescans
            // the objects but does not touch pages.
            LoadPages();
            LoadFormFields();
            SetProgress(70d);
            SetProgress(80d);

            // Short-circuit evaluation means the full object scan behind EmbeddedFiles runs here
            // only in strict mode.
            if (strict && EmbeddedFiles.Count > 0)
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeva);
            }

            SetProgress(90d);
            return true;
        }

        // An encrypted file is reported in strict mode, and only its object streams and encryption
        // dictionary are loaded, so Pages, the Info and catalog dictionaries and FormFields stay
        // empty.
        if (strict)
        {
            _isValid = false;
            _messages.Add(FontErrorMessages.aeum);
        }

        LoadObjectStreams(collectStreams);
        ReadEncryption();
        return true;
    }

    internal void Initialize()
    {
        // Creates fresh collections and zeroes the object count; _embeddedFiles, the Info and
        // catalog dictionaries and the encryption fields keep their earlier values.
        ObjectCache = new Dictionary<ObjectReference, PdfStream>();
        _streams = new List<PdfStream>();
        _objectStreams = new List<ObjectStream>();
        _pages = new List<PageReference>();
        XrefSections = new List<XrefEntry>();
        _formFields = new List<EmbeddedFile2>();
        _objectCount = 0;
    }

    private void ReadDocumentInfo()
    {
        string reference = "";
        // The first section with /Info wins, which is the newest when sections are stored nearest
        // startxref first.
        foreach (XrefEntry section in XrefSections)
        {
            if (section.bhwm["/Info"] != null)
            {
                reference = section.bhwm["/Info"];
                break;
            }
        }

        if (reference.Length > 0)
        {
            int infoObject = PdfHelpers.aeyz(reference);
            _documentInfo = GetObject(infoObject);
        }

        reference = "";
        foreach (XrefEntry section in XrefSections)
        {
            if (section.bhwm["/Root"] != null)
            {
                reference = section.bhwm["/Root"];
                break;
            }
        }

        // Without a /Root reference the catalog stays null, and the later LoadPages call then
        // fails on it.
        if (reference.Length <= 0) return;

        _documentRoot = PdfHelpers.aeyz(reference);
        _documentRootDictionary = GetObject(_documentRoot);

        // GetObject returns an empty dictionary, not null, for an object it cannot find, so an
        // empty result is the sign that the offsets are bad; the rebuild runs once, with no second
        // retry.
        if (_documentRootDictionary.Count == 0)
        {
            // the cross reference table is damaged, rebuild it and try again
            RebuildXref();
            _documentRootDictionary = GetObject(_documentRoot);
        }
    }

    private void ReadEncryption()
    {
        string reference = "";
        foreach (XrefEntry section in XrefSections)
        {
            if (section.bhwm["/Encrypt"] != null)
            {
                reference = section.bhwm["/Encrypt"];
                break;
            }
        }

        if (reference.Length <= 0) return;

        // /Encrypt can be an inline dictionary or a reference to one.
        if (PdfHelpers.afaw(reference, '<'))
        {
            _documentEncryptDictionary = new PdfDictionary(reference);
        }
        else
        {
            int encryptObject = PdfHelpers.aeyz(reference);
            _documentEncryptDictionary = GetObject(encryptObject);
        }

        // /R is parsed as a byte and /P as a signed long; a missing entry makes the parse throw. A
        // value such as /P -44 is kept as it is, so the bit tests in the Can* properties work on
        // its two's complement.
        _encryptionScheme = byte.Parse(_documentEncryptDictionary["/R"]);
        _encryptionPrivileges = long.Parse(_documentEncryptDictionary["/P"]);
    }

    #endregion

    #region Objects

    public PdfDictionary GetObject(int objectNumber)
    {
        // A direct offset is tried first; a negative offset means the object is compressed or
        // unknown.
        long offset = GetObjectOffset(objectNumber);
        if (offset >= 0L)
            return ReadDictionaryAt(offset);

        // Object streams are keyed by the decimal number in invariant culture, such as "42".
        string key = objectNumber.ToString(CultureInfo.InvariantCulture);
        foreach (ObjectStream objectStream in _objectStreams)
        {
            if (objectStream.aepi(key))
                return new PdfDictionary(objectStream[key]);
        }

        // Never returns null; callers check Count to tell that nothing was found.
        return new PdfDictionary("<<>>");
    }

    public PdfDictionary ResolveDictionary(string value)
    {
        // Null or empty gives null; text that afdy accepts is parsed in place; anything else is
        // treated as a reference, and -1 from aeyz gives null.
        if (string.IsNullOrEmpty(value)) return null;

        if (PdfHelpers.afdy(value)) return new PdfDictionary(value);

        int objectNumber = PdfHelpers.aeyz(value);
        if (objectNumber == -1) return null;

        return GetObject(objectNumber);
    }

    public PdfStream ReadStreamAt(long offset)
    {
        InputStream.Seek(offset, SeekOrigin.Begin);

        int objectNumber;
        PdfDictionary dictionary;
        // ReadObject reads the header and either the dictionary or the object body; content is
        // null for a dictionary object.
        string content = ReadObject(out objectNumber, out dictionary);

        int length = -1;
        if (dictionary != null)
            length = GetStreamLength(dictionary);

        byte[] data;
        // Without a positive length the object body text becomes the data through afam; otherwise
        // ReadStreamBytesAt seeks back to the object start and skips to the stream keyword before
        // reading.
        if (length <= 0)
            data = PdfHelpers.afam(content);
        else
            data = ReadStreamBytesAt(length, offset);

        PdfStream stream = new PdfStream(offset, objectNumber, dictionary, data);
        // Every stream read by offset is checked for references to external files, whatever the
        // strict setting.
        CheckExternalStream(stream);
        return stream;
    }

    public PdfStream GetStreamByNumber(int objectNumber)
    {
        long offset = GetObjectOffset(objectNumber);
        string content = "";

        if (offset >= 0L)
            return ReadStreamAt(offset);

        // Objects without a direct offset are looked up in the object streams; content stays empty
        // when none has the number.
        foreach (ObjectStream objectStream in _objectStreams)
        {
            string key = objectNumber.ToString(CultureInfo.InvariantCulture);
            if (objectStream.aepi(key))
            {
                content = objectStream[key].Trim();
                break;
            }
        }

        PdfStream stream;
        // An array object is wrapped as /ObjectAsArray in a made-up dictionary so callers can
        // still read it through a dictionary; "[1 2 3]" becomes "<</ObjectAsArray [1 2 3]>>",
        // which GetObjectString reads back. Other text is kept as raw data, including the empty
        // text of an object that was not found.
        if (PdfHelpers.afaw(content, '['))
            stream = new PdfStream(offset, objectNumber, new PdfDictionary("<</ObjectAsArray " + content + ">>"), null);
        else if (PdfHelpers.afaw(content, '<') || PdfHelpers.afaw(content, '['))
            stream = new PdfStream(offset, objectNumber, new PdfDictionary(content), null);
        else
            stream = new PdfStream(offset, objectNumber, null, PdfHelpers.afam(content));

        if (StrictMode)
            CheckExternalStream(stream);

        return stream;
    }

    public PdfStream GetStreamByReference(ObjectReference reference)
    {
        // Same lookup as GetStreamByNumber, but the cross-reference match is on the whole
        // ObjectReference and an object that is not found gives null instead of an empty stream.
        long offset = GetObjectOffset(reference);
        string content = "";

        if (offset >= 0L)
            return ReadStreamAt(offset);

        foreach (ObjectStream objectStream in _objectStreams)
        {
            string key = reference.aeqf.ToString(CultureInfo.InvariantCulture);
            if (objectStream.aepi(key))
            {
                content = objectStream[key].Trim();
                break;
            }
        }

        PdfStream stream;
        if (PdfHelpers.afaw(content, '['))
            stream = new PdfStream(offset, reference, new PdfDictionary("<</ObjectAsArray " + content + ">>"), null);
        else if (PdfHelpers.afaw(content, '<') || PdfHelpers.afaw(content, '['))
            stream = new PdfStream(offset, reference, new PdfDictionary(content), null);
        else if (content == "")
            return null;
        else
            stream = new PdfStream(offset, reference, null, PdfHelpers.afam(content));

        if (StrictMode)
            CheckExternalStream(stream);

        return stream;
    }

    private long GetObjectOffset(int objectNumber)
    {
        // Sections are searched in order. Entries of type 'c' are skipped and the search goes on,
        // so a later section with a direct offset can still answer; -1 means the object has no
        // direct offset anywhere.
        foreach (XrefEntry section in XrefSections)
        {
            if (!section.bhwk.Contains(objectNumber)) continue;

            for (int i = 0; i < section.bhwk.Count; i++)
            {
                if (section.bhwk[i] != objectNumber) continue;

                XrefField field = section.bhwl[i];
                // Sets bhwh on each matching field it looks at, including 'c' entries that yield
                // no offset.
                field.bhwh = true;
                if (field.Type != 'c')
                    return field.bhwd;
            }
        }
        return -1L;
    }

    private long GetObjectOffset(ObjectReference reference)
    {
        // Unlike the int overload, the first section whose bhwj map has the reference decides, and
        // a 'c' entry there returns -1 without looking at later sections.
        foreach (XrefEntry section in XrefSections)
        {
            if (!section.bhwj.ContainsKey(reference)) continue;

            XrefField field = section.bhwl[section.bhwj[reference]];
            field.bhwh = true;
            if (field.Type == 'c')
                return -1L;
            return field.bhwd;
        }
        return -1L;
    }

    #endregion

    #region Pages

    private void LoadPages()
    {
        _pages.Clear();

        if (docType == DocumentKind.Image)
        {
            // The image is decoded straight from InputStream, which must stay open for the image's
            // lifetime, and the EXIF orientation is applied before the frames are counted.
            _docRaster = Image.FromStream(InputStream);
            ApplyExifOrientation(_docRaster);
            InputStream.Position = 0L;

            // One page per frame of the page dimension, so a three-frame TIFF gives pages 0, 1 and
            // 2.
            int frameCount = _docRaster.GetFrameCount(FrameDimension.Page);
            for (int i = 0; i < frameCount; i++)
                _pages.Add(new PageReference(i, this));
            return;
        }

        string pages = _documentRootDictionary["/Pages"];
        PdfDictionary pageTree = null;

        // /Pages can be inline or a reference; a reference with no direct offset is looked up in
        // the object streams, and when that also fails pageTree stays null and a RenderException
        // follows.
        if (PdfHelpers.afaw(pages, '<'))
        {
            pageTree = new PdfDictionary(pages);
        }
        else
        {
            int objectNumber = PdfHelpers.aeyz(pages);
            long offset = GetObjectOffset(objectNumber);
            if (offset < 0L)
            {
                foreach (ObjectStream objectStream in _objectStreams)
                {
                    if (objectStream.aepi(objectNumber.ToString(CultureInfo.InvariantCulture)))
                    {
                        pageTree = new PdfDictionary(objectStream[objectNumber.ToString(CultureInfo.InvariantCulture)]);
                        break;
                    }
                }
            }
            else
            {
                InputStream.Seek(offset, SeekOrigin.Begin);
                pageTree = ReadDictionary();
            }
        }

        if (pageTree == null)
            throw new RenderException("damaged PDF document: can not read pages information");

        // A node with /Pages but no /Kids is replaced by the first dictionary its /Pages value
        // resolves to.
        if (!pageTree.Contains("/Kids") && pageTree.Contains("/Pages"))
        {
            pages = pageTree["/Pages"];
            PdfDictionary[] nodes = PdfHelpers.aezb(pages, this);
            if (nodes != null && nodes.Length != 0)
                pageTree = nodes[0];
            else
                throw new RenderException("damaged PDF document: can not read pages information");
        }

        // The result is not kept, but ResolveInt throws a PdfException when /Count cannot be read
        // as an integer.
        ResolveInt(pageTree["/Count"]);

        if (pageTree["/Rotate"] != null)
        {
            string rotate = null;
            int rotateObject = -1;
            // An indirect /Rotate is read as a stream and its bytes are parsed as text; the value
            // is rounded, so "90.0" gives 90 and "-0.4" gives 0 with hasRotation false.
            if (PdfHelpers.aeyx(pageTree["/Rotate"], out rotateObject))
                rotate = PdfHelpers.afaj(GetStreamByNumber(rotateObject).bhvz).Trim();
            else
                rotate = pageTree["/Rotate"];

            if (rotate != null)
            {
                Rotation = (int)Math.Round(PdfHelpers.afah(rotate), 0);
                hasRotation = Rotation != 0;
            }
        }

        string kids = pageTree["/Kids"];
        // When afdz does not accept the /Kids text it is resolved through ResolveIndirect first.
        if (!PdfHelpers.afdz(kids))
            kids = ResolveIndirect(kids).Trim();

        // Kids written inline as dictionaries become pages directly; otherwise each referenced kid
        // is walked by AddPages.
        if (kids.IndexOf("<<") > -1 && kids.IndexOf(">>") > -1)
        {
            PdfDictionary[] kidDictionaries = PdfHelpers.aezb(kids, this);
            for (int i = 0; i < kidDictionaries.Length; i++)
                _pages.Add(new PageReference(kidDictionaries[i], this));
            return;
        }

        List<IndirectRef> references = PdfHelpers.afej(kids, this);
        for (int i = 0; i < references.Count; i++)
        {
            IndirectRef reference = references[i];
            AddPages(_pages, reference.aepe.aeqf);
        }
    }

    private int ResolveInt(string value)
    {
        // A plain integer is returned as it is; otherwise the value is treated as an indirect
        // object whose text must hold the integer, and an empty resolution throws.
        int result = -1;
        if (PdfHelpers.aezf(value, ref result))
            return result;

        string resolved = ResolveIndirect(value);
        if (string.IsNullOrEmpty(resolved))
            throw new PdfException(string.Format("Can not convert {0} to int", value));

        return PdfHelpers.aezd(resolved.Trim());
    }

    private void AddPages(List<PageReference> pages, int objectNumber)
    {
        // The node is read from its direct offset, or else from the object streams; a node found
        // in neither place is silently skipped.
        long offset = GetObjectOffset(objectNumber);
        PdfDictionary node = null;

        if (offset >= 0L)
        {
            node = ReadDictionaryAt(offset);
        }
        else
        {
            string key = objectNumber.ToString(CultureInfo.InvariantCulture);
            foreach (ObjectStream objectStream in _objectStreams)
            {
                if (objectStream.aepi(key))
                {
                    node = new PdfDictionary(objectStream[key]);
                    break;
                }
            }
        }

        if (node == null) return;

        // Intermediate nodes recurse into every kid except one that points straight back at the
        // node itself; only that direct self-reference is guarded. Leaves are appended in tree
        // order.
        if (node.aeie("/Pages"))
        {
            foreach (IndirectRef kid in PdfHelpers.afej(node["/Kids"], this))
            {
                int kidNumber = kid.aepe.aeqf;
                if (kidNumber != objectNumber)
                    AddPages(pages, kidNumber);
            }
            return;
        }

        pages.Add(new PageReference(objectNumber, this));
    }

    #endregion

    #region Embedded files and forms

    public int LoadEmbeddedFiles()
    {
        // Runs once: a non-null list, even an empty one, is returned by count without rescanning.
        if (_embeddedFiles != null)
            return _embeddedFiles.Count;

        _embeddedFiles = new List<EmbeddedFile2>();
        try
        {
            foreach (XrefEntry section in XrefSections)
            {
                // Every cross-reference entry is visited, and each object's real number is written
                // back into bhwk, which repairs the number list of a rebuilt table.
                for (int i = 0; i < section.bhwl.Count; i++)
                {
                    XrefField field = section.bhwl[i];
                    if (field.Type == 'n')
                    {
                        // Entries with offset 0 are skipped because they point at no object.
                        if (field.bhwd != 0L)
                        {
                            InputStream.Seek(field.bhwd, SeekOrigin.Begin);
                            int objectNumber;
                            PdfDictionary dictionary;
                            ReadObject(out objectNumber, out dictionary);
                            section.bhwk[i] = objectNumber;
                            if (dictionary != null)
                                ProcessNamesEntry(dictionary, objectNumber);
                        }
                    }
                    else if (field.Type == 'c')
                    {
                        ObjectStream container = null;
                        // For a 'c' entry the container is the object stream whose bhvx equals the
                        // entry's bhwd.
                        for (int j = 0; j < _objectStreams.Count; j++)
                        {
                            if (_objectStreams[j].bhvx == field.bhwd)
                            {
                                container = _objectStreams[j];
                                break;
                            }
                        }

                        if (container != null)
                        {
                            // Object numbers sit at the even positions of the container's aepg
                            // list. Every object of the container is processed again for each of
                            // its entries, so repeats are kept out by the duplicate check in
                            // CreateEmbeddedFiles.
                            int count = PdfHelpers.aezd(container.bhvy["/N"]);
                            for (int n = 0; n < count; n++)
                            {
                                PdfDictionary dictionary = new PdfDictionary(container[container.aepg[n * 2]]);
                                ProcessNamesEntry(dictionary, PdfHelpers.aezd(container.aepg[n * 2]));
                            }
                        }
                    }
                }
            }
            return _embeddedFiles.Count;
        }
        catch
        {
            _embeddedFiles.Clear();
            return 0;
        }
    }

    public int LoadFormFields()
    {
        // Returns early only when fields were already found; a document without form fields is
        // scanned again on each call.
        if (_formFields.Count > 0)
            return _formFields.Count;

        try
        {
            foreach (XrefEntry section in XrefSections)
            {
                for (int i = 0; i < section.bhwl.Count; i++)
                {
                    XrefField field = section.bhwl[i];
                    if (field.Type != 'n' || field.bhwd == 0L) continue;

                    InputStream.Seek(field.bhwd, SeekOrigin.Begin);
                    int objectNumber;
                    PdfDictionary dictionary;
                    ReadObject(out objectNumber, out dictionary);
                    section.bhwk[i] = objectNumber;

                    // Only dictionaries with bhuf set are examined for forms.
                    if (dictionary == null || !dictionary.bhuf) continue;

                    if (!string.IsNullOrEmpty(dictionary["/NeedsRendering"]) && dictionary["/NeedsRendering"].ToLower() == "true")
                        _needsRendering = true;

                    string acroForm = dictionary["/AcroForm"];
                    if (string.IsNullOrEmpty(acroForm)) continue;

                    PdfDictionary form = null;
                    int formNumber = 0;
                    // "12 0 R" splits into three tokens, so object 12 is loaded; an inline
                    // dictionary is parsed in place. When neither matches, form stays null, the
                    // next lookup throws, and the catch below returns an empty list.
                    if (acroForm.Split(new char[] { ' ', '\n' }).Length == 3 && PdfHelpers.aezf(acroForm.Split(new char[] { ' ', '\n' })[0], ref formNumber))
                        form = GetObject(formNumber);
                    else if (PdfHelpers.afdy(acroForm))
                        form = new PdfDictionary(acroForm);

                    string xfa = "";
                    if (form["/XFA"] != null)
                        xfa = form["/XFA"];

                    if (!string.IsNullOrEmpty(xfa))
                    {
                        // Each reference in /XFA becomes form-field files created with formField
                        // true, so duplicates are checked against FormFields.
                        foreach (IndirectRef part in PdfHelpers.afej(xfa, this))
                        {
                            int partNumber = part.aepe.aeqf;
                            _formFields.AddRange(CreateEmbeddedFiles(true, partNumber, -1, part.Name));
                        }
                    }

                    string resources = "";
                    if (form["/DR"] != null)
                        resources = form["/DR"];

                    // The last AcroForm with a /DR entry decides _defaultResources.
                    if (!string.IsNullOrEmpty(resources))
                        _defaultResources = ResolveDictionary(resources);
                }
            }
            return _formFields.Count;
        }
        catch
        {
            _formFields.Clear();
            return 0;
        }
    }

    private void ProcessNamesEntry(PdfDictionary dictionary, int objectNumber)
    {
        // Dictionaries without bhuf go straight to attachment collection with no /Names handling.
        if (!dictionary.bhuf)
        {
            CollectAttachments(dictionary, objectNumber);
            return;
        }

        if (dictionary["/NeedsRendering"] != null && !string.IsNullOrEmpty(dictionary["/NeedsRendering"]))
        {
            if (dictionary["/NeedsRendering"].ToLower() == "true")
                _needsRendering = true;
        }

        if (dictionary["/Names"] != null)
        {
            string names = dictionary["/Names"];
            // A /Names value that resolves to dictionary text is parsed; a resolution that only
            // changed the text is wrapped in << >>; an unchanged value is parsed by afdj, whose
            // first item is either an object number to load or a ready dictionary.
            string resolved = ResolveReferences(names);
            if (PdfHelpers.afdy(resolved))
            {
                dictionary = new PdfDictionary(resolved);
            }
            else if (resolved != names)
            {
                dictionary = new PdfDictionary("<<" + ResolveReferences(names) + ">>");
            }
            else
            {
                object[] items = PdfHelpers.afdj(names);
                if (items[0] is int)
                    dictionary = GetObject((int)items[0]);
                else
                    dictionary = (PdfDictionary)items[0];
            }
        }

        CollectAttachments(dictionary, objectNumber);
    }

    private void CollectAttachments(PdfDictionary dictionary, int objectNumber)
    {
        // Three cases in order: a bhue dictionary is matched with its file specification, an
        // /EmbeddedFiles name tree is walked, and a file attachment annotation follows its /FS
        // entry. Only the first case that applies runs.
        if (dictionary.bhue)
        {
            int fileSpecNumber = FindFileSpecFor(objectNumber);
            EmbeddedFile2.aegq(_embeddedFiles, CreateEmbeddedFiles(false, objectNumber, fileSpecNumber));
            return;
        }

        if (dictionary["/EmbeddedFiles"] != null)
        {
            string embeddedFiles = dictionary["/EmbeddedFiles"];
            PdfDictionary tree = ResolveDictionary(embeddedFiles);
            if (tree == null || tree.Count == 0)
                return;

            // A non-empty tree is recorded even if none of its entries yields a file.
            _hasEmbeddedFileTree = true;

            // The tree's /Kids are used, falling back to /Names.
            string entries = tree["/Kids"];
            if (string.IsNullOrEmpty(entries))
                entries = tree["/Names"];

            foreach (IndirectRef entry in PdfHelpers.afej(entries, this))
            {
                int entryNumber = entry.aepe.aeqf;
                EmbeddedFile2.aegq(_embeddedFiles, CreateEmbeddedFiles(false, -1, entryNumber, entry.aepf, entry.Name));
            }
            return;
        }

        if (dictionary["/Subtype"] != null && dictionary["/Subtype"] == "/FileAttachment")
        {
            // /FS is expected to be an indirect reference.
            int fileSpecNumber = PdfHelpers.aeyz(dictionary["/FS"]);
            EmbeddedFile2.aegq(_embeddedFiles, CreateEmbeddedFiles(false, -1, fileSpecNumber));
        }
    }

    private EmbeddedFile2[] CreateEmbeddedFiles(bool formField, int objectNumber, int fileSpecNumber)
    {
        // No file specification dictionary and an empty name.
        return CreateEmbeddedFiles(formField, objectNumber, fileSpecNumber, null, "");
    }

    private EmbeddedFile2[] CreateEmbeddedFiles(bool formField, int objectNumber, int fileSpecNumber, string name)
    {
        return CreateEmbeddedFiles(formField, objectNumber, fileSpecNumber, null, name);
    }

    private EmbeddedFile2[] CreateEmbeddedFiles(bool formField, int objectNumber, int fileSpecNumber, PdfDictionary fileSpec, string name)
    {
        string kids = null;

        // The node is chosen in order: the given fileSpec, then objectNumber, then fileSpecNumber;
        // /Names is preferred over /Kids.
        if (fileSpec != null)
        {
            kids = fileSpec["/Names"];
            if (string.IsNullOrEmpty(kids))
                kids = fileSpec["/Kids"];
        }
        else if (objectNumber > -1)
        {
            PdfDictionary node = GetObject(objectNumber);
            kids = node["/Names"];
            if (string.IsNullOrEmpty(kids))
                kids = node["/Kids"];
        }
        else if (fileSpecNumber > -1)
        {
            PdfDictionary node = GetObject(fileSpecNumber);
            kids = node["/Names"];
            if (string.IsNullOrEmpty(kids))
                kids = node["/Kids"];
        }

        // When the node holds an array, each referenced child is created as a file specification,
        // and the results are flattened into one array.
        if (!string.IsNullOrEmpty(kids) && PdfHelpers.afau(kids, "["))
        {
            List<IndirectRef> references = PdfHelpers.afej(kids, this);
            List<EmbeddedFile2> children = new List<EmbeddedFile2>();
            foreach (IndirectRef reference in references)
            {
                int childNumber = reference.aepe.aeqf;
                children.AddRange(CreateEmbeddedFiles(formField, -1, childNumber));
            }
            return children.ToArray();
        }

        List<EmbeddedFile2> result = new List<EmbeddedFile2>();
        bool exists = false;

        if (objectNumber > -1 || fileSpecNumber > -1)
        {
            // Duplicates are matched on bhsv against objectNumber or bhsw against fileSpecNumber,
            // in FormFields or _embeddedFiles depending on formField; a match gives an empty
            // array.
            List<EmbeddedFile2> known = formField ? FormFields : _embeddedFiles;
            foreach (EmbeddedFile2 file in known)
            {
                if (objectNumber > -1 && file.bhsv == objectNumber)
                {
                    exists = true;
                    break;
                }
                if (fileSpecNumber > -1 && file.bhsw == fileSpecNumber)
                {
                    exists = true;
                    break;
                }
            }
        }

        if (exists)
            return result.ToArray();

        EmbeddedFile2 created;
        if (objectNumber > -1 || fileSpecNumber > -1)
            created = new EmbeddedFile2(objectNumber, fileSpecNumber, this, name);
        else
            created = new EmbeddedFile2(fileSpec, this, name);

        // A file whose bhtq flag is false is disposed and dropped.
        if (created.bhtq)
            result.Add(created);
        else
            created.Dispose();

        return result.ToArray();
    }

    private int FindFileSpecFor(int objectNumber)
    {
        string key = objectNumber.ToString(CultureInfo.InvariantCulture);
        // Reads every object in the file, which is costly. Any dictionary with bhug and /EF clears
        // _isValid even when it does not match objectNumber.
        foreach (XrefEntry section in XrefSections)
        {
            for (int i = 0; i < section.bhwl.Count; i++)
            {
                XrefField field = section.bhwl[i];
                if (field.Type != 'n' || field.bhwd == 0L) continue;

                InputStream.Seek(field.bhwd, SeekOrigin.Begin);
                int specNumber;
                PdfDictionary dictionary;
                ReadObject(out specNumber, out dictionary);
                section.bhwk[i] = specNumber;

                if (dictionary == null || !dictionary.bhug) continue;

                string embedded = dictionary["/EF"];
                if (embedded == null) continue;

                // embedded files are not allowed in PDF/A-1
                _isValid = false;

                // For inline /EF text the object number must appear with a space on each side, so
                // key 15 matches "<</F 15 0 R>>" but not "<</F 150 0 R>>".
                if (PdfHelpers.afaw(embedded, '<'))
                {
                    if (PdfHelpers.afco(embedded, " " + key + " ") <= -1) continue;
                    return specNumber;
                }

                // Otherwise /EF is loaded by reference and its /F entry is matched with afau
                // against the number followed by a space.
                dictionary = GetObject(PdfHelpers.aeyz(embedded));
                embedded = dictionary["/F"];
                if (embedded != null && PdfHelpers.afau(embedded, key + " "))
                    return specNumber;
            }
        }
        // -1 means no file specification embeds the object.
        return -1;
    }

    #endregion

    #region Header

    public string ReadHeaderVersion()
    {
        try
        {
            InputStream.Seek(0L, SeekOrigin.Begin);
            StringBuilder text = new StringBuilder();
            bool found = false;

            int value;
            while ((value = InputStream.ReadByte()) != -1)
            {
                // Zero bytes before the signature are ignored.
                if (value <= 0) continue;

                text.Append(Convert.ToChar(value));
                if (PdfHelpers.afbp(text, "%PDF-"))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
                throw new RenderException("Cannot read PDF Header (no PDF signature found)");

            text.Length = 0;
            // The version is read until a line end, a percent sign or a space, and that stop
            // character is then removed, so the header %PDF-1.4 gives "1.4".
            while (!PdfHelpers.afce(text) && !PdfHelpers.afci(text) && !PdfHelpers.afbw(text, '%') && !PdfHelpers.afbw(text, ' '))
                text.Append(Convert.ToChar(InputStream.ReadByte()));

            text.Remove(text.Length - 1, 1);
            return text.ToString();
        }
        catch (Exception ex)
        {
            // An exception from the loop, including a missing signature, is wrapped in a
            // RenderException with a generic message.
            throw new RenderException("Cannot read PDF Header", ex);
        }
    }

    #endregion

    #region References

    public byte[] GetObjectBytes(int objectNumber)
    {
        // The object is read twice from the same offset: once for its dictionary and /Length, and
        // once for the raw bytes, which StreamDecoder.aexe then decodes.
        long offset = GetObjectOffset(objectNumber);
        InputStream.Seek(offset, SeekOrigin.Begin);

        PdfDictionary dictionary;
        ReadObject(out objectNumber, out dictionary);
        int length = GetStreamLength(dictionary);

        InputStream.Seek(offset, SeekOrigin.Begin);
        byte[] data = ReadStreamOfLength(length);

        return StreamDecoder.aexe(new PdfStream(offset, objectNumber, dictionary, data), this);
    }

    public string FormatReference(int objectNumber)
    {
        // The generation is always written as 0, so FormatReference(12) resolves "12 0 R".
        return ResolveReferences(objectNumber.ToString() + " 0 R");
    }

    internal string ResolveReferences(string value)
    {
        // A fresh visited list per call keeps separate resolutions from blocking each other.
        List<string> visited = new List<string>();
        string result = ResolveReferencesIn(value, ref visited);
        visited.Clear();
        return result;
    }

    public string ResolveReferencesIn(string value, ref List<string> visited)
    {
        string original = value;
        bool found = false;

        // A value that contains, or is contained in, any visited entry is returned unchanged. This
        // guards against cycles and lets callers seed stop words, as GetColorSpaceName does with
        // "/Device" and "/ICC".
        if (visited != null)
        {
            for (int i = 0; i < visited.Count; i++)
            {
                found = PdfHelpers.afco(value, visited[i]) != -1 || PdfHelpers.afco(visited[i], value) != -1;
                if (found) break;
            }
        }

        if (found) return value;

        string[] parts = PdfHelpers.aezr(value);

        // For a value of more than three tokens, the first "n g R" triple ending at index 3 or
        // later is resolved and spliced back, and the tokens are rebuilt; this repeats until
        // nothing changes or a visited entry is met. A reference in the first three tokens is not
        // touched in this branch.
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
                    bool isReference = PdfHelpers.aezf(parts[i - 1], ref number) && PdfHelpers.aezf(parts[i - 2], ref number);
                    if (!isReference) continue;

                    string reference = parts[i - 2] + " " + parts[i - 1] + " " + parts[i];
                    string resolved = ResolveReferencesIn(reference, ref visited).Trim();
                    if (resolved == reference) continue;

                    if (visited != null)
                    {
                        for (int j = 0; j < visited.Count; j++)
                        {
                            found = PdfHelpers.afco(resolved, visited[j]) != -1 || PdfHelpers.afco(visited[j], value) != -1;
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

                    value = rebuilt.ToString();
                    parts = PdfHelpers.aezr(value);
                    changed = true;
                    break;
                }
            } while (changed && !found);

            return value;
        }

        // Anything that is not exactly one reference is returned as it is.
        if (parts.Length != 3 || parts[2] != "R")
            return value;

        int objectNumber = PdfHelpers.aezd(parts[0]);
        StringBuilder buffer = new StringBuilder();

        foreach (XrefEntry section in XrefSections)
        {
            // Only the first section that lists the number is used; a dictionary object is left as
            // a reference so dictionaries are not inlined.
            if (!section.bhwk.Contains(objectNumber)) continue;

            for (int i = 0; i < section.bhwk.Count; i++)
            {
                if (section.bhwk[i] != objectNumber) continue;

                XrefField field = section.bhwl[section.bhwk.IndexOf(objectNumber)];
                if (field.Type == 'c') continue;

                // dictionaries are left as references
                if (ReadRawObjectText(field.bhwd, buffer))
                    return value;
                break;
            }
            break;
        }

        // The object-stream copy, when one exists, replaces whatever was read from the file.
        foreach (ObjectStream objectStream in _objectStreams)
        {
            if (objectStream.aepg != null && objectStream.aepi(parts[0]))
            {
                buffer = new StringBuilder(objectStream[parts[0]]);
                break;
            }
        }

        string content = buffer.ToString();
        // An indexed color space is kept raw because its lookup string must not be altered; other
        // content goes through afdh.
        bool isIndexed = PdfHelpers.afau(content, "[/Indexed ") || PdfHelpers.afau(content, "[/Indexed\n") || PdfHelpers.afau(content, "[/I ") || PdfHelpers.afau(content, "[/I\n");
        if (!isIndexed)
            content = PdfHelpers.afdh(content);

        found = false;
        if (visited != null)
        {
            for (int i = 0; i < visited.Count; i++)
            {
                found = PdfHelpers.afco(content, visited[i]) != -1;
                if (found) break;
            }
        }

        // Content that mentions a visited entry or the original reference is returned unexpanded
        // to stop self-reference.
        if (!found)
            found = PdfHelpers.afco(content, original) > -1;

        if (found) return content;

        // Indexed content is split on plain whitespace instead of aezr so the lookup data stays
        // intact.
        string[] tokens;
        if (!isIndexed)
            tokens = PdfHelpers.aezr(content);
        else
            tokens = content.Split(new char[] { ' ', '\r', '\n', '\0' }, StringSplitOptions.RemoveEmptyEntries);

        StringBuilder result = new StringBuilder();
        for (int i = 0; i < tokens.Length; i++)
        {
            if (tokens[i] != "R")
            {
                result.Append(tokens[i]);
                result.Append(' ');
                continue;
            }

            int number = 0;
            bool isReference = PdfHelpers.aezf(tokens[i - 1], ref number) && PdfHelpers.aezf(tokens[i - 2], ref number);
            if (isReference)
            {
                string reference = tokens[i - 2] + " " + tokens[i - 1] + " R";

                // remove the object and generation number already written
                int spaces = 3;
                // Removes the object and generation numbers already written. For "/A 12 0 " the
                // scan from the end counts spaces down to zero at index 2 and cuts to "/A ". For
                // "12 0 " alone it reaches index 0 with one space left and cuts everything.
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
                // Assumes visited is non-null here; ResolveReferences always passes a list.
                visited.Add(content);
                result.Append(ResolveReferencesIn(reference, ref visited));
                result.Append(' ');
            }
            else
            {
                result.Append(tokens[i]);
                result.Append(' ');
            }
        }

        // When tokenizing leaves nothing, the raw buffer is returned instead.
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
        // Reads the header up to obj, turning line ends into spaces; the LF of a CR LF pair is
        // consumed so it is not turned into a second space.
        InputStream.Seek(offset, SeekOrigin.Begin);
        while (!PdfHelpers.afbm(buffer, "obj"))
        {
            buffer.Append(Convert.ToChar(InputStream.ReadByte()));
            if (PdfHelpers.afce(buffer) || PdfHelpers.afci(buffer))
            {
                if (PdfHelpers.afce(buffer) && Convert.ToChar(InputStream.ReadByte()) != '\n')
                    InputStream.Seek(-1L, SeekOrigin.Current);
                buffer.Remove(buffer.Length - 1, 1);
                buffer.Append(' ');
            }
        }

        buffer.Length = 0;

        // Skips one optional CR and one optional LF after obj.
        if (InputStream.ReadByte() != 13)
            InputStream.Seek(-1L, SeekOrigin.Current);
        if (InputStream.ReadByte() != 10)
            InputStream.Seek(-1L, SeekOrigin.Current);

        // Two '<' bytes (ASCII 60) mean a dictionary, and the method returns true at once, leaving
        // the cursor just past them.
        if (InputStream.ReadByte() == 60)
        {
            if (InputStream.ReadByte() == 60)
                return true;
            InputStream.Seek(-2L, SeekOrigin.Current);
        }
        else
        {
            InputStream.Seek(-1L, SeekOrigin.Current);
        }

        char current = ' ';
        int parens = 0;
        int streams = 0;
        int read = 0;
        while (read > -1)
        {
            char previous = current;
            read = InputStream.ReadByte();
            if (read == -1)
                return false;

            current = Convert.ToChar(read);
            int code = current;

            // Once the buffer reaches a stream keyword followed by CR or LF, the streams counter
            // goes up, or down for endstream; while it is above zero, parentheses in stream data
            // are not treated as strings.
            if (PdfHelpers.afbp(buffer, "stream"))
            {
                int next = InputStream.ReadByte();
                if (next == 13 || next == 10)
                {
                    if (PdfHelpers.afbp(buffer, "endstream"))
                        streams--;
                    else
                        streams++;
                }
                InputStream.Seek(-1L, SeekOrigin.Current);
            }

            if (current == '(' && streams == 0 && previous != '\\')
            {
                parens++;
                buffer.Append(current);
            }
            else if (parens > 0)
            {
                if (current == ')' && streams == 0 && previous != '\\')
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
                    buffer.Append("134");
                    // After \\ the current character is reset so that the next character is not
                    // taken as escaped.
                    current = ' ';
                }
                else
                {
                    if ((32 > code || code > 126) && code != 10 && code != 13)
                    {
                        // Other unprintable bytes become a backslash and three octal digits; byte
                        // 200 becomes \310.
                        buffer.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString(code, 8))));
                        continue;
                    }
                    buffer.Append(current);
                }
            }
            else
            {
                // Outside strings, CR, LF and tab become spaces, and reading stops at endobj,
                // which is removed.
                if (current == '\r' || current == '\n' || current == '\t')
                    buffer.Append(' ');
                else
                    buffer.Append(current);

                if (PdfHelpers.afbm(buffer, "endobj"))
                {
                    buffer.Remove(buffer.Length - 6, 6);
                    return false;
                }
                if (PdfHelpers.afbp(buffer, "endobj"))
                {
                    buffer.Remove(buffer.Length - 6, 6);
                    return false;
                }
            }
        }
        return false;
    }

    internal string GetObjectString(int objectNumber)
    {
        PdfStream stream = GetStreamByNumber(objectNumber);

        // Stream data is decoded and returned as text; an array object is returned as its
        // /ObjectAsArray text; any other dictionary gives null, which ResolveIndirect treats as
        // unresolved; an object with neither gives an empty string.
        if (stream.bhvz != null)
            return PdfHelpers.afaj(StreamDecoder.aexe(stream, this));

        if (stream.bhvy != null && stream.bhvy.Count > 0)
        {
            if (stream.bhvy["/ObjectAsArray"] != null)
                return stream.bhvy["/ObjectAsArray"];
            return null;
        }

        return "";
    }

    #endregion

    #region Color spaces

    public string GetColorSpaceName(ref PdfStream stream)
    {
        // The color space is looked up in /MyAltColorSpace, then /ColorSpace, then /CS; none of
        // them gives "/G".
        string colorSpace = stream.bhvy["/MyAltColorSpace"];
        if (colorSpace == null)
            colorSpace = stream.bhvy["/ColorSpace"];
        if (colorSpace == null)
            colorSpace = stream.bhvy["/CS"];
        if (colorSpace == null)
            return "/G";

        string indexed = "";
        // The indexed form is captured before normalization because afdh and reference resolution
        // can change its layout.
        if (PdfHelpers.afau(colorSpace, "[/Indexed ") || PdfHelpers.afau(colorSpace, "[/Indexed\n") || PdfHelpers.afau(colorSpace, "[/I ") || PdfHelpers.afau(colorSpace, "[/I\n"))
            indexed = colorSpace.Trim('[', ']');

        colorSpace = PdfHelpers.afdh(colorSpace);

        List<string> stopWords = new List<string>();
        stopWords.Add("/Device");
        stopWords.Add("/ICC");
        // The stop words keep device names and ICC references unexpanded, so they can be
        // recognized below.
        colorSpace = ResolveReferencesIn(colorSpace, ref stopWords).Trim();

        if (indexed == "")
        {
            if (PdfHelpers.afau(colorSpace, "[/Indexed ") || PdfHelpers.afau(colorSpace, "[/Indexed\n") || PdfHelpers.afau(colorSpace, "[ /Indexed ") || PdfHelpers.afau(colorSpace, "[ /Indexed\n"))
                indexed = colorSpace.Trim('[', ']', ' ');
        }

        stopWords.Clear();

        colorSpace = PdfHelpers.aezk(colorSpace);

        // Calibrated and device spaces fold to device names by substring, so "[/CalRGB 9 0 R]"
        // gives "/DeviceRGB".
        if (PdfHelpers.afau(colorSpace, "/CalRGB") || PdfHelpers.afau(colorSpace, "/DeviceRGB"))
            return "/DeviceRGB";
        if (PdfHelpers.afau(colorSpace, "/CalGray") || PdfHelpers.afau(colorSpace, "/DeviceGray"))
            return "/DeviceGray";
        if (PdfHelpers.afau(colorSpace, "/CalCMYK") || PdfHelpers.afau(colorSpace, "/DeviceCMYK"))
            return "/DeviceCMYK";

        if (PdfHelpers.afau(colorSpace, "/ICCBased"))
        {
            // The text after the first space is taken as the profile reference.
            colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
            return GetIccProfileName(colorSpace);
        }

        // Non-indexed spaces are returned after normalization.
        if (!PdfHelpers.afau(colorSpace, "/Indexed ") && !PdfHelpers.afau(colorSpace, "/I "))
            return colorSpace;

        StringBuilder result = new StringBuilder("[/Indexed ");
        int components = 1;

        if (indexed.Length > 0)
        {
            // For an inline indexed space the base starts after the first space; a space is put
            // before a '(' lookup string so it becomes a separate token.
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
        // A hex lookup string is tidied so that '<' stands alone and its digits follow it
        // directly.
        if (hexStart > -1 && (stringStart == -1 || hexStart < stringStart))
        {
            while (colorSpace[hexStart + 1] == ' ')
                colorSpace = colorSpace.Remove(hexStart + 1, 1);

            if (colorSpace[hexStart - 1] != ' ')
                colorSpace = colorSpace.Insert(hexStart, " ");
        }

        string[] tokens = colorSpace.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        // A bracketed base is parsed on its own. An ICC base becomes its profile name, or stays as
        // [/ICCBased ref ] when the profile is unknown; calibrated bases map to device names with
        // 3, 1 or 4 components; anything else is kept in brackets.
        if (PdfHelpers.afaw(colorSpace, '['))
        {
            string baseSpace = PdfHelpers.aezk(colorSpace);
            string[] baseTokens = PdfHelpers.aezr(baseSpace);
            int referenceIndex = PdfHelpers.affc(baseTokens);
            int nameIndex = 0;

            if (referenceIndex > -1)
            {
                nameIndex = referenceIndex - 3;
                if (!PdfHelpers.afau("/", baseTokens[nameIndex]))
                {
                    nameIndex = 0;
                    if (PdfHelpers.afaw(baseTokens[nameIndex], '['))
                        nameIndex++;
                }
            }
            else if (PdfHelpers.afaw(baseTokens[0], '['))
            {
                nameIndex = 1;
            }

            if (baseTokens.Length >= 4 && PdfHelpers.afau(baseTokens[nameIndex], "/ICC") && baseTokens[referenceIndex] == "R")
            {
                baseSpace = string.Format("{0} {1} {2}", baseTokens[referenceIndex - 2], baseTokens[referenceIndex - 1], baseTokens[referenceIndex]);
                string profile = GetIccProfileName(baseSpace);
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
            else if (PdfHelpers.afau(baseTokens[nameIndex], "/CalRGB"))
            {
                result.Append("/DeviceRGB ");
                components = 3;
            }
            else if (PdfHelpers.afau(baseTokens[nameIndex], "/CalGray"))
            {
                result.Append("/DeviceGray ");
                components = 1;
            }
            else if (PdfHelpers.afau(baseTokens[nameIndex], "/CalCMYK"))
            {
                result.Append("/DeviceCMYK ");
                components = 4;
            }
            else if (PdfHelpers.afau(baseTokens[nameIndex], "/DeviceN"))
            {
                result.Append("[");
                result.Append(baseSpace);
                result.Append(" ] ");
            }
            else
            {
                result.Append("[");
                result.Append(baseSpace);
                result.Append(" ] ");
            }

            // The rest after the base array's end, found by affd, holds hival and the lookup.
            colorSpace = colorSpace.Substring(PdfHelpers.affd(colorSpace) + 1).Trim();
        }
        else if (tokens.Length > 2 && tokens[2] == "R")
        {
            // A referenced base is expanded by FormatReference, and the text after its R is kept.
            int baseObject = PdfHelpers.aezd(tokens[0]);
            string baseSpace = FormatReference(baseObject);
            result.Append(baseSpace);
            int referenceEnd = colorSpace.IndexOf("R");
            colorSpace = colorSpace.Substring(referenceEnd + 1, colorSpace.Length - referenceEnd - 1);
            colorSpace = colorSpace.Trim();
        }
        else
        {
            // A named base sets the component count by substring: RGB gives 3, CMYK 4 and Gray 1;
            // an unknown name gives 1 and keeps the rest as it is.
            string baseName = tokens[0];
            if (PdfHelpers.afco(baseName, "RGB") > -1)
            {
                components = 3;
                colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
            }
            else if (PdfHelpers.afco(baseName, "CMYK") > -1)
            {
                components = 4;
                colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();
            }
            else if (PdfHelpers.afco(baseName, "Gray") > -1)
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
        // For "/DeviceRGB 255 <...>" the tokens are three, so hival is 255 and the rest becomes
        // "255 <...>". Otherwise the first three, then two, then one characters are tried as
        // hival.
        if (tokens.Length == 3)
        {
            hival = PdfHelpers.aezd(tokens[1]);
            colorSpace = hival.ToString() + " " + tokens[2].Trim();
        }
        else if (PdfHelpers.aezf(colorSpace.Substring(0, 3), ref hival))
        {
            colorSpace = colorSpace.Substring(3).Trim();
            colorSpace = hival.ToString() + " " + colorSpace;
        }
        else if (PdfHelpers.aezf(colorSpace.Substring(0, 2), ref hival))
        {
            colorSpace = colorSpace.Substring(2).Trim();
            colorSpace = hival.ToString() + " " + colorSpace;
        }
        else
        {
            hival = PdfHelpers.aezd(colorSpace.Substring(0, 1));
            colorSpace = colorSpace.Substring(1).Trim();
            colorSpace = hival.ToString() + " " + colorSpace;
        }

        int colorCount = 0;
        // The number before the first space becomes the count written into the result; a
        // non-integer throws.
        if (!PdfHelpers.aezf(colorSpace.Substring(0, colorSpace.IndexOf(' ')), ref colorCount))
            throw new RenderException("Number of indexed colors is not an integer");

        result.Append(' ');
        result.Append(colorCount);
        result.Append(' ');

        colorSpace = colorSpace.Substring(colorSpace.IndexOf(' ')).Trim();

        // A referenced lookup table is read as hex through ReadLookupTable.
        if (PdfHelpers.afbj(colorSpace, " R"))
            colorSpace = ReadLookupTable(colorSpace, colorCount, components);

        if (PdfHelpers.afff(colorSpace))
        {
            colorSpace = PdfHelpers.afct(colorSpace);
        }
        else if (PdfHelpers.afaw(colorSpace, '('))
        {
            // A string lookup that affk cannot convert makes the whole color space fall back to
            // "/G".
            try
            {
                colorSpace = PdfHelpers.affk(colorSpace);
            }
            catch (Exception)
            {
                return "/G";
            }
        }
        else
        {
            string[] lookup = colorSpace.Split(' ');
            if (lookup.Length == 3 && lookup[2] == "R")
                result.Append(ReadLookupTable(colorSpace, colorCount, components));
        }

        result.Append(colorSpace);
        result.Append(" ]");
        return result.ToString();
    }

    private string ReadLookupTable(string reference, int colorCount, int components)
    {
        // The table holds hival + 1 entries, so hival 255 with RGB gives 256 entries of 3 bytes.
        colorCount = colorCount + 1;
        string[] parts = reference.Split(' ');
        byte[] data = null;

        if (parts.Length == 3 && parts[2] == "R")
        {
            // Only the first section that lists the object is used.
            foreach (XrefEntry section in XrefSections)
            {
                int objectNumber = PdfHelpers.aezd(parts[0]);
                if (!section.bhwk.Contains(objectNumber)) continue;

                long offset = section.bhwl[section.bhwk.IndexOf(objectNumber)].bhwd;
                InputStream.Seek(offset, SeekOrigin.Begin);

                int streamNumber;
                PdfDictionary dictionary;
                ReadObject(out streamNumber, out dictionary);
                int length = GetStreamLength(dictionary);

                InputStream.Seek(offset, SeekOrigin.Begin);
                // Without /Length the data is read up to endstream and then cut to entries times
                // components, for example 768 bytes; with a length the decoded data is kept whole.
                if (length < 0)
                    data = ReadStreamToEnd();
                else
                    data = ReadStreamOfLength(length);

                data = StreamDecoder.aexe(new PdfStream(offset, streamNumber, dictionary, data), this);
                // A failed decode throws, with a separate message for encrypted files.
                if (data == null)
                {
                    if (IsEncrypted)
                        throw new RenderException("Error: Cannot process data, file is encrypted");
                    throw new RenderException("Incompatible filter in obj " + streamNumber.ToString());
                }

                if (length >= 0) break;

                byte[] table = new byte[colorCount * components];
                Array.Copy(data, 0, table, 0, table.Length);
                data = table;
                break;
            }
        }

        // Bytes become uppercase hex without separators inside angle brackets, so FF 00 gives
        // "<FF00>".
        return "<" + BitConverter.ToString(data).Replace("-", "") + ">";
    }

    public string GetIccProfileName(string reference)
    {
        string[] parts = reference.Split(' ');
        // Only a single "n g R" reference is looked up; other text gives the "/ICCDunno" sentinel,
        // which GetColorSpaceName tests for.
        if (parts.Length == 3 && parts[2] == "R")
        {
            int objectNumber = PdfHelpers.aezd(parts[0]);
            return GetIccColorSpace(objectNumber);
        }
        return "/ICCDunno";
    }

    public string GetIccColorSpace(int objectNumber)
    {
        foreach (XrefEntry section in XrefSections)
        {
            // The first section that lists the object is used, and the profile dictionary is
            // turned into a color space name by PdfHelpers.affu.
            if (!section.bhwk.Contains(objectNumber)) continue;

            int index = section.bhwk.IndexOf(objectNumber);
            InputStream.Seek(section.bhwl[index].bhwd, SeekOrigin.Begin);

            int profileNumber;
            PdfDictionary dictionary;
            ReadObject(out profileNumber, out dictionary);
            return PdfHelpers.affu(dictionary);
        }
        return "/ICCDunno";
    }

    #endregion

    #region Cross reference

    private bool IsObjectAt(long offset)
    {
        // Reads up to the first 'o' plus two more characters and expects the last three tokens to
        // be two unsigned integers and obj. "\n12 0 obj" passes; the start of an endobj line gives
        // the single token endobj and fails.
        if (offset > InputStream.Length) return false;

        InputStream.Seek(offset, SeekOrigin.Begin);
        StringBuilder text = new StringBuilder();

        char c = Convert.ToChar(InputStream.ReadByte());
        while (c != 'o')
        {
            text.Append(c);
            c = Convert.ToChar(InputStream.ReadByte());
        }

        text.Append(c);
        text.Append(Convert.ToChar(InputStream.ReadByte()));
        text.Append(Convert.ToChar(InputStream.ReadByte()));

        string[] parts = text.ToString().Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length < 3) return false;
        if (parts[parts.Length - 1] != "obj") return false;

        uint number;
        if (!uint.TryParse(parts[parts.Length - 2], out number)) return false;
        if (!uint.TryParse(parts[parts.Length - 3], out number)) return false;

        return true;
    }

    private void LoadObjectStreams(bool collectStreams)
    {
        // Every in-use entry is read once; objects that fail to parse are skipped instead of
        // stopping the load.
        foreach (XrefEntry section in XrefSections)
        {
            for (int i = 0; i < section.bhwl.Count; i++)
            {
                XrefField field = section.bhwl[i];
                if (field.Type != 'n') continue;

                long offset = field.bhwd;
                if (offset <= 0L) continue;

                InputStream.Seek(offset, SeekOrigin.Begin);
                int objectNumber;
                PdfDictionary dictionary;
                try
                {
                    ReadObject(out objectNumber, out dictionary);
                }
                catch (Exception)
                {
                    continue;
                }

                // The real object number is written back into bhwk.
                section.bhwk[i] = objectNumber;

                if (dictionary != null && dictionary.aeie("/ObjStm"))
                {
                    // An object stream without a positive /Length is kept with null data.
                    int length = GetStreamLength(dictionary);
                    byte[] data = null;
                    if (length > 0)
                    {
                        InputStream.Seek(field.bhwd, SeekOrigin.Begin);
                        data = ReadStreamOfLength(length);
                    }
                    ObjectStream objectStream = new ObjectStream(field.bhwd, objectNumber, dictionary, data, this);
                    _objectStreams.Add(objectStream);
                }

                if (!collectStreams || dictionary == null) continue;

                // With collectStreams, dictionaries with bhud are remembered without data, with
                // duplicates skipped by offset.
                if (dictionary.bhud)
                    AddUniqueStream(_streams, offset, objectNumber, dictionary);
            }
        }

        if (collectStreams)
        {
            // ignore placeholder images of a single pixel
            List<PdfStream> tiny = new List<PdfStream>();
            foreach (PdfStream stream in _streams)
            {
                // Width and height are read through GetImageWidth and GetImageHeight, so /W and /H
                // and indirect values count too.
                if (GetImageWidth(stream.bhvy) == 1 && GetImageHeight(stream.bhvy) == 1)
                    tiny.Add(stream);
            }
            foreach (PdfStream stream in tiny)
                _streams.Remove(stream);
        }
    }

    private PdfDictionary ReadXrefObject(XrefField field, out int objectNumber)
    {
        objectNumber = -1;

        // 'n' entries are read at their offset, and offset 0 gives null; 'c' entries are looked up
        // in the object stream whose bhvx matches, keyed by field.bhwi.aeqf, so LoadObjectStreams
        // must already have run.
        if (field.Type == 'n')
        {
            if (field.bhwd == 0L) return null;

            InputStream.Seek(field.bhwd, SeekOrigin.Begin);
            PdfDictionary dictionary;
            ReadObject(out objectNumber, out dictionary);
            return dictionary;
        }

        if (field.Type != 'c') return null;

        ObjectStream container = null;
        for (int i = 0; i < _objectStreams.Count; i++)
        {
            if (_objectStreams[i].bhvx == field.bhwd)
            {
                container = _objectStreams[i];
                break;
            }
        }

        string key = field.bhwi.aeqf.ToString();
        if (container != null && container.aepi(key))
            return new PdfDictionary(container[key]);

        return null;
    }

    public void CollectMultimedia(out List<PdfStream> videos, out List<PdfStream> sounds, out List<PdfStream> models)
    {
        videos = new List<PdfStream>();
        sounds = new List<PdfStream>();
        models = new List<PdfStream>();

        // Every entry of every section is read, and the real object numbers are written back into
        // bhwk.
        foreach (XrefEntry section in XrefSections)
        {
            for (int i = 0; i < section.bhwl.Count; i++)
            {
                XrefField field = section.bhwl[i];
                long offset = field.bhwd;
                int objectNumber;
                PdfDictionary dictionary = ReadXrefObject(field, out objectNumber);
                if (dictionary == null) continue;

                section.bhwk[i] = objectNumber;

                // Subtypes containing /video or /audio are sorted by substring, so each dictionary
                // can land in more than one list.
                if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/video") > -1)
                    AddUniqueStream(videos, offset, objectNumber, dictionary);

                if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/audio") > -1)
                    AddUniqueStream(sounds, offset, objectNumber, dictionary);

                int soundNumber;
                // A /Sound annotation contributes the sound object it refers to, not itself.
                if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"] == "/Sound" && PdfHelpers.aeyx(dictionary["/Sound"], out soundNumber))
                {
                    long soundOffset = GetObjectOffset(soundNumber);
                    PdfDictionary sound = GetObject(soundNumber);
                    AddUniqueStream(sounds, soundOffset, soundNumber, sound);
                }

                // Rich media: the configuration subtype decides video or sound, the assets name
                // tree gives the first file specification, and its /EF /F stream is the media.
                if (dictionary.ContainsKey("/Subtype") && dictionary["/Subtype"].IndexOf("/RichMedia") > -1 && dictionary.ContainsKey("/RichMediaContent"))
                {
                    PdfDictionary content = GetObject(PdfHelpers.aeyz(dictionary["/RichMediaContent"]));
                    string mediaType = "";

                    if (content.ContainsKey("/Configurations"))
                    {
                        PdfDictionary configuration = GetObject(PdfHelpers.aeyz(content["/Configurations"]));
                        if (configuration.ContainsKey("/Subtype"))
                            mediaType = configuration["/Subtype"];
                    }

                    if (content.ContainsKey("/Assets"))
                        content = GetObject(PdfHelpers.aeyz(content["/Assets"]));

                    if (content.ContainsKey("/Names"))
                    {
                        string names = content["/Names"];
                        // The first reference is the text between the first '>' or ')' and the
                        // next '(', '<' or ']'; for "[(clip.mp4) 23 0 R]" that is " 23 0 R", which
                        // aeyz turns into 23.
                        int start = names.IndexOfAny(new char[] { '>', ')' }) + 1;
                        int end = names.IndexOfAny(new char[] { '(', '<', ']' }, start);
                        content = GetObject(PdfHelpers.aeyz(names.Substring(start, end - start)));

                        if (content.ContainsKey("/EF"))
                        {
                            // The extension comes from the file specification's /F name,
                            // defaulting to ".avi", and is stored in /ext on the stream
                            // dictionary.
                            string extension = ".avi";
                            if (content.ContainsKey("/F"))
                                extension = Path.GetExtension(content["/F"].Trim('(', ')'));

                            content = new PdfDictionary(content["/EF"]);
                            if (content.ContainsKey("/F"))
                            {
                                objectNumber = PdfHelpers.aeyz(content["/F"]);
                                offset = GetObjectOffset(objectNumber);
                                content = GetObject(objectNumber);
                                content.Add("/ext", extension);

                                if (mediaType == "/Video")
                                    AddUniqueStream(videos, offset, objectNumber, content);
                                else if (mediaType == "/Sound")
                                    AddUniqueStream(sounds, offset, objectNumber, content);
                            }
                        }
                    }
                }

                if (dictionary.ContainsKey("/D") && dictionary.ContainsKey("/CT"))
                {
                    // The content type becomes a name by adding a slash, so "(video/mp4)" gives
                    // "/video/mp4"; it is also stored as /Subtype when the data has none.
                    string mimeType = "/" + dictionary["/CT"].Trim('(', ')');
                    int dataNumber;
                    if (PdfHelpers.aeyx(dictionary["/D"], out dataNumber))
                    {
                        PdfStream fileSpec = GetStreamByNumber(dataNumber);
                        if (fileSpec.bhvy.Contains("/EF"))
                        {
                            PdfDictionary embedded = new PdfDictionary(fileSpec.bhvy["/EF"]);
                            if (embedded.Contains("/F") && PdfHelpers.aeyx(embedded["/F"], out dataNumber))
                            {
                                long dataOffset = GetObjectOffset(dataNumber);
                                PdfDictionary data = GetObject(dataNumber);
                                if (!data.Contains("/Subtype"))
                                    data.Add("/Subtype", mimeType);

                                if (mimeType.IndexOf("video") > -1)
                                    AddUniqueStream(videos, dataOffset, dataNumber, data);
                                else if (mimeType.IndexOf("audio") > -1)
                                    AddUniqueStream(sounds, dataOffset, dataNumber, data);
                            }
                        }
                    }
                }

                // 3D streams count only with /Type /3D and a /PRC or /U3D subtype.
                if (dictionary.ContainsKey("/Type") && dictionary["/Type"] == "/3D" && dictionary.ContainsKey("/Subtype") && (dictionary["/Subtype"] == "/PRC" || dictionary["/Subtype"] == "/U3D"))
                    AddUniqueStream(models, offset, objectNumber, dictionary);
            }
        }
    }

    private void AddUniqueStream(List<PdfStream> streams, long offset, int objectNumber, PdfDictionary dictionary)
    {
        // Duplicates are decided by file offset alone; the stream is stored without data.
        bool exists = false;
        foreach (PdfStream stream in streams)
        {
            if (stream.bhvw == offset)
            {
                exists = true;
                break;
            }
        }

        if (exists) return;

        streams.Add(new PdfStream(offset, objectNumber, dictionary, null));
    }

    public int GetStreamLength(PdfDictionary dictionary)
    {
        // /L is accepted in place of /Length; -1 means no length is given.
        string value = dictionary["/Length"];
        if (value == null)
            value = dictionary["/L"];
        if (value == null)
            return -1;

        string[] parts = value.Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // An indirect length is resolved to the referenced object's text, so "42 0 R" pointing at
        // an object holding 1024 gives 1024.
        if (parts.Length == 3 && parts[2] == "R")
            value = ResolveReferences(value).Trim();

        return PdfHelpers.aezd(value);
    }

    public int GetImageHeight(PdfDictionary dictionary)
    {
        string value = dictionary["/Height"];
        // /H is accepted in place of /Height; an indirect value is resolved and -1 means absent.
        if (value == null)
            value = dictionary["/H"];
        if (value == null)
            return -1;

        string[] parts = value.Split(' ');
        if (parts.Length == 3 && parts[2] == "R")
            value = ResolveReferences(value).Trim();

        return PdfHelpers.aezd(value);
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
            value = ResolveReferences(value).Trim();
        else if (parts.Length == 3 && parts[2] == "%")
            value = parts[0];

        return PdfHelpers.aezd(value);
    }

    public string GetFilterName(PdfDictionary dictionary)
    {
        string value = dictionary["/Filter"];
        // /F is accepted in place of /Filter; an indirect value is resolved, and the text, which
        // may be an array, is returned unparsed.
        if (value == null)
            value = dictionary["/F"];
        if (value == null)
            return null;

        string[] parts = value.Split(' ', '\n');
        if (parts.Length == 3 && parts[2] == "R")
            value = ResolveReferences(value);

        return value;
    }

    public byte[] ReadStreamBytesAt(int length, long offset)
    {
        InputStream.Seek(offset, SeekOrigin.Begin);
        return ReadStreamOfLength(length);
    }

    private byte[] ReadStreamToEnd()
    {
        StringBuilder text = new StringBuilder();

        // Expects the cursor at the object start: it skips to the dictionary, reads past it and
        // past the stream keyword, then skips one optional CR and LF.
        while (Convert.ToChar(InputStream.ReadByte()) != '<')
        {
        }
        InputStream.Seek(-1L, SeekOrigin.Current);
        ReadToken();

        while (!PdfHelpers.afbp(text, "stream"))
            text.Append(Convert.ToChar(InputStream.ReadByte()));

        if ('\r' != Convert.ToChar(InputStream.ReadByte()))
            InputStream.Seek(-1L, SeekOrigin.Current);
        if (Convert.ToChar(InputStream.ReadByte()) != '\n')
            InputStream.Seek(-1L, SeekOrigin.Current);

        MemoryStream data = new MemoryStream();
        // Bytes are copied until the data ends with endstream, and those 9 bytes are dropped; any
        // line end before endstream stays in the result.
        while (!PdfHelpers.afan(ref data, "endstream"))
            data.WriteByte((byte)InputStream.ReadByte());

        byte[] result = new byte[data.Length - 9L];
        Array.Copy(data.ToArray(), 0, result, 0, result.Length);
        return result;
    }

    public byte[] ReadStreamOfLength(int length)
    {
        byte[] data = null;

        // Expects the cursor at the object start, like ReadStreamToEnd.
        while (Convert.ToChar(InputStream.ReadByte()) != '<')
        {
        }
        InputStream.Seek(-1L, SeekOrigin.Current);
        ReadToken();

        StringBuilder text = new StringBuilder();
        while (!PdfHelpers.afbp(text, "stream"))
            text.Append(Convert.ToChar(InputStream.ReadByte()));

        // An object whose text reaches endobj before any stream keyword has no stream, and null is
        // returned.
        if (PdfHelpers.afco(text.ToString(), "endobj") != -1)
            return null;

        text.Length = 0;

        // the keyword 'stream' has to be followed by CRLF or LF
        int value = InputStream.ReadByte();
        bool lineBreakValid = true;
        // After stream only LF or CR LF is valid; any other byte is reported in strict mode, and
        // the line is then skipped up to its end.
        if (value != 10)
        {
            if (value == 13)
            {
                value = InputStream.ReadByte();
                if (value != 10)
                {
                    lineBreakValid = false;
                    InputStream.Seek(-1L, SeekOrigin.Current);
                }
            }
            else
            {
                lineBreakValid = false;
            }
        }

        long start = InputStream.Position;
        if (!lineBreakValid)
        {
            if (_strict)
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeup);
            }

            InputStream.Seek(-1L, SeekOrigin.Current);
            while (!PdfHelpers.afci(text) && !PdfHelpers.afce(text) && !PdfHelpers.afbp(text, "endstream"))
                text.Append(Convert.ToChar(InputStream.ReadByte()));

            // If endstream follows before any line end, the data starts right after the keyword.
            if (PdfHelpers.afbp(text, "endstream"))
                InputStream.Position = start;
            else if (PdfHelpers.afce(text) && Convert.ToChar(InputStream.ReadByte()) != '\n')
                InputStream.Seek(-1L, SeekOrigin.Current);
        }

        text.Length = 0;
        start = InputStream.Position;

        // verify the declared length
        bool lengthInvalid = false;
        // The declared length is checked by jumping to its end and expecting endstream after any
        // spaces, CR or LF; running past the stream also counts as invalid.
        if (InputStream.Length < start + length)
        {
            lengthInvalid = true;
        }
        else
        {
            InputStream.Position = start + length;
            StringBuilder marker = new StringBuilder(10);
            while (marker.Length < 9)
            {
                char c = Convert.ToChar(InputStream.ReadByte());
                if (c != ' ' && c != '\n' && c != '\r')
                    marker.Append(c);
            }
            if (marker.ToString() != "endstream")
                lengthInvalid = true;
        }

        InputStream.Position = start;

        // The real length is measured by scanning to endstream: the 9 keyword bytes and one
        // line-end byte are taken off, and one more for a CR LF or LF CR pair. For
        // "abcde\r\nendstream" this gives 16 - 10 - 1 = 5.
        if (_strict || lengthInvalid)
        {
            char c;
            do
            {
                c = Convert.ToChar(InputStream.ReadByte());
                text.Append(c);
            } while (c != 'm' || !PdfHelpers.afbp(text, "endstream"));

            // Strict mode wants a CR or LF right before endstream.
            if (_strict && text[text.Length - 10] != '\n' && text[text.Length - 10] != '\r')
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeuq);
            }

            int actualLength = (int)(InputStream.Position - start - 10L);
            if (text.Length > 10)
            {
                if (text[text.Length - 11] == '\n' && text[text.Length - 10] == '\r' || text[text.Length - 11] == '\r' && text[text.Length - 10] == '\n')
                    actualLength--;
            }

            if (actualLength != length)
            {
                if (_strict)
                {
                    _isValid = false;
                    _messages.Add(FontErrorMessages.aeur);
                }

                // The buffer is resized to the measured length only when the declared length
                // failed the check; a strict-only mismatch just adds a message.
                if (lengthInvalid)
                    data = new byte[actualLength];
            }
        }

        if (data == null)
            data = new byte[length];

        // The read starts at the data start with the chosen buffer size.
        InputStream.Position = start;
        InputStream.Read(data, 0, data.Length);
        return data;
    }

    private void ReadXref()
    {
        bool found = true;
        long footer = 0L;
        bool missing;

        try
        {
            InputStream.Seek(0L, SeekOrigin.End);

            int startIndex = 0;
            int position = -1;
            StringBuilder text;

            // Scans backwards in windows of up to 1024 bytes. The cursor is left at each window
            // start, so a match index is also the offset from the current position; with a
            // 5000-byte file and startxref at 4980, the first window starts at 3976 and matches at
            // 1004.
            while (position == -1)
            {
                long size = Math.Min(1024L, InputStream.Position);
                if (size > 0L)
                {
                    InputStream.Seek(-size, SeekOrigin.Current);
                    byte[] buffer = new byte[size];
                    InputStream.Read(buffer, 0, (int)size);
                    InputStream.Seek(-size, SeekOrigin.Current);
                    position = PdfHelpers.afcn(buffer, "startxref");
                }
                else
                {
                    found = false;
                    break;
                }
            }

            if (position > -1)
                InputStream.Seek(position, SeekOrigin.Current);

            text = new StringBuilder();

            // When no window matched, a second backward scan keeps prepending windows to the text
            // and searches it with afcl; after a miss the text is cut to its first 7 characters so
            // a keyword split across two windows can still match.
            if (!found)
            {
                found = true;
                text.Length = 0;
                footer = 0L;
                InputStream.Seek(0L, SeekOrigin.End);
                startIndex = 0;
                position = -1;

                while (position == -1)
                {
                    long size = Math.Min(1024L, InputStream.Position);
                    if (size > 0L)
                    {
                        InputStream.Seek(-size, SeekOrigin.Current);
                        byte[] buffer = new byte[size];
                        InputStream.Read(buffer, 0, (int)size);
                        InputStream.Seek(-size, SeekOrigin.Current);
                        text.Insert(0, Encoding.ASCII.GetString(buffer));
                    }
                    else
                    {
                        found = false;
                        break;
                    }

                    position = PdfHelpers.afcl(text, "startref", startIndex, false);
                    if (position == -1)
                        text.Length = 7;
                }

                if (position > -1)
                    InputStream.Seek(position, SeekOrigin.Current);
            }

            if (found)
            {
                // After aeyv, lines are read until one is not empty, and its first token, parsed
                // by aeze, becomes the footer offset.
                PdfHelpers.aeyv(InputStream);
                string line = "";
                while (line == "")
                    line = PdfHelpers.aeyu(InputStream).Trim();
                footer = PdfHelpers.aeze(line.Split(' ')[0]);
            }

            // An offset beyond the file, or no keyword at all, falls back to finding the last xref
            // text within about the last 2 KB.
            if (footer >= InputStream.Length || !found)
            {
                // search for the last cross reference table instead
                text.Length = 0;
                InputStream.Seek(0L, SeekOrigin.End);
                startIndex = 0;
                position = -1;

                while (position == -1)
                {
                    long size = Math.Min(1024L, InputStream.Position);
                    if (size > 0L)
                    {
                        InputStream.Seek(-size, SeekOrigin.Current);
                        byte[] buffer = new byte[size];
                        InputStream.Read(buffer, 0, (int)size);
                        InputStream.Seek(-size, SeekOrigin.Current);
                        text.Insert(0, Encoding.UTF8.GetString(buffer));
                    }
                    else
                    {
                        found = false;
                        break;
                    }

                    position = PdfHelpers.afcl(text, "xref", startIndex, false);
                    if (position == -1)
                    {
                        // The text keeps its first 8 characters for the same boundary reason, and
                        // the search stops once more than 1024 bytes from the end have been
                        // covered.
                        text.Length = 8;
                        if (InputStream.Length - InputStream.Position > 1024L)
                            break;
                    }
                }

                if (position > -1)
                {
                    InputStream.Seek(position, SeekOrigin.Current);
                    // The footer is set from the found position, or to -1 when nothing was found,
                    // which makes IsXrefMissing report missing and forces a rebuild.
                    footer = InputStream.Length - InputStream.Position;
                }
                else
                {
                    footer = -1L;
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure while locating the footer becomes a RenderException carrying the inner
            // message.
            throw new RenderException("Could not read document footer: " + ex.Message, ex);
        }

        StartXrefOffset = footer;

        // The sections are read only when the footer points at an xref table or an /XRef stream.
        missing = IsXrefMissing(footer);
        if (!missing)
            ReadXrefSection(footer);

        // verify that the offsets point to objects
        foreach (XrefEntry section in XrefSections)
        {
            // Each section is checked until its first in-use entry whose offset does not start an
            // object; that entry's number is set to -1 and a rebuild is requested.
            for (int i = 0; i < section.bhwl.Count; i++)
            {
                XrefField field = section.bhwl[i];
                if (field.Type == 'n' && field.bhwd != 0L && !IsObjectAt(field.bhwd))
                {
                    section.bhwk[i] = -1;
                    missing = true;
                    break;
                }
            }
        }

        if (missing)
        {
            // Rebuilding replaces every section with one made by scanning the file.
            RebuildXref();
            Repaired = true;
        }
    }

    private void RebuildXref()
    {
        XrefSections.Clear();
        InputStream.Seek(0L, SeekOrigin.Begin);

        // One synthetic section, created with -1 as its offset, receives every object found.
        XrefEntry section = new XrefEntry(-1L);
        List<int> xrefStreams = new List<int>();
        int start = 0;
        string root = "";
        string encrypt = "";
        StringBuilder text = new StringBuilder();

        // scan the whole file for 'n g obj' declarations
        while (InputStream.Position < InputStream.Length)
        {
            char c = Convert.ToChar(InputStream.ReadByte());
            // Each digit starts a candidate, which is kept while only digits, spaces and the
            // letters of obj follow and at most two spaces appear; any other character abandons
            // it.
            if ("1234567890".IndexOf(c) <= -1) continue;

            start = (int)InputStream.Position - 1;
            text.Append(c);

            int spaces = 0;
            while (!PdfHelpers.afbp(text, " obj") && InputStream.Position < InputStream.Length)
            {
                c = Convert.ToChar(InputStream.ReadByte());
                if ("0123456789 obj".IndexOf(c) < 0)
                {
                    text.Length = 0;
                    break;
                }
                if (c == ' ')
                    spaces++;
                if (spaces > 2)
                {
                    text.Length = 0;
                    break;
                }
                text.Append(c);
            }

            if (text.Length == 0)
            {
                // On a miss the scan resumes one byte after the candidate start, so numbers inside
                // a failed candidate are tried again.
                InputStream.Seek(start + 1, SeekOrigin.Begin);
                continue;
            }

            string[] parts = text.ToString().Split(' ');
            if (parts.Length != 3)
            {
                InputStream.Seek(start + 1, SeekOrigin.Begin);
                text.Length = 0;
                continue;
            }

            int number = 0;
            int generation = 0;
            // A candidate such as "12 0 obj" must split into three parts, the first two integers,
            // before it is recorded at its start offset.
            if (!PdfHelpers.aezf(parts[0], ref number) || !PdfHelpers.aezf(parts[1], ref generation))
            {
                InputStream.Seek(start + 1, SeekOrigin.Begin);
                text.Length = 0;
                continue;
            }

            section.aerr(number, new XrefField(start, generation, 'n'));
            _objectCount++;

            // Each found object is read to classify it, and the scan goes on from where ReadObject
            // stopped.
            InputStream.Seek(start, SeekOrigin.Begin);
            int objectNumber;
            PdfDictionary dictionary;
            ReadObject(out objectNumber, out dictionary);

            if (dictionary != null)
            {
                // /XRef streams are remembered for later decoding; a later /Catalog or /Standard
                // filter object overwrites an earlier one, so the last in the file wins.
                if (dictionary.aeie("/XRef"))
                    xrefStreams.Add(start);
                if (dictionary.aeie("/Catalog"))
                    root = objectNumber.ToString() + " 0 R";
                if (GetFilterName(dictionary) == "/Standard")
                    encrypt = objectNumber.ToString() + " 0 R";
            }

            text.Length = 0;
        }

        // The synthetic trailer holds /Size from the object count, /Root, and /Encrypt when one
        // was seen.
        PdfDictionary trailer = new PdfDictionary("<<>>");
        trailer.Add("/Size", ObjectCount.ToString(CultureInfo.InvariantCulture));
        trailer.Add("/Root", root);
        if (encrypt != "")
            trailer.Add("/Encrypt", encrypt);

        section.bhwm = trailer;
        XrefSections.Add(section);

        // Each cross-reference stream found is decoded into an extra section after the synthetic
        // one; streams without a length are skipped.
        foreach (int position in xrefStreams)
        {
            InputStream.Seek(position, SeekOrigin.Begin);
            int objectNumber;
            PdfDictionary dictionary;
            ReadObject(out objectNumber, out dictionary);

            int length = GetStreamLength(dictionary);
            if (length == -1) continue;

            InputStream.Seek(position, SeekOrigin.Begin);
            byte[] data = ReadStreamOfLength(length);
            PdfStream stream = new PdfStream(position, objectNumber, dictionary, data);
            try
            {
                XrefEntry streamSection = StreamDecoder.aexr(stream, this);
                streamSection.bhwm = dictionary;
                XrefSections.Add(streamSection);
                _objectCount += streamSection.bhwl.Count;
            }
            catch (Exception ex)
            {
                // A decoding failure is reported through RaiseError, and it is rethrown only when
                // a handler asks to cancel.
                bool cancel = false;
                RaiseError(ex.ToString(), ref cancel);
                if (cancel)
                    throw;
            }
        }
    }

    private bool IsXrefMissing(long offset)
    {
        // A negative offset always counts as missing.
        if (offset < 0L) return true;

        InputStream.Seek(offset, SeekOrigin.Begin);

        string line = PdfHelpers.aeyu(InputStream).Trim();
        while (line == "" && InputStream.Position < InputStream.Length)
            line = PdfHelpers.aeyu(InputStream).Trim();

        // A plain xref line is a table; a line without an object header is missing; an object
        // counts only when its dictionary is an /XRef stream, and any parse failure counts as
        // missing.
        if (line == "xref") return false;
        if (PdfHelpers.afco(line, " obj") < 0) return true;

        InputStream.Seek(offset, SeekOrigin.Begin);
        try
        {
            int objectNumber;
            PdfDictionary dictionary;
            ReadObject(out objectNumber, out dictionary);
            if (dictionary == null) return true;
            if (dictionary.aeie("/XRef")) return false;
            return true;
        }
        catch
        {
            return true;
        }
    }

    private void ReadXrefSection(long offset)
    {
        XrefEntry section = new XrefEntry(offset);
        InputStream.Seek(offset, SeekOrigin.Begin);

        string line = PdfHelpers.aeyu(InputStream).Trim();
        while (line == "")
            line = PdfHelpers.aeyu(InputStream).Trim();

        // Classic table: rows of offset, generation and f or n fill entries from the current
        // index; a two-token row such as "10 2" starts a new subsection at index 10.
        if (line == "xref")
        {
            section.bhwr = XrefEntry.EntryType.Table;

            string row = PdfHelpers.aeyu(InputStream).TrimEnd();
            int index = 0;
            while (!PdfHelpers.afau(line = row.Trim(), "trailer"))
            {
                string[] parts = row.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3 && (parts[2] == "f" || parts[2] == "n"))
                {
                    long position = 0L;
                    // A row whose offset does not parse is skipped without advancing the index.
                    if (!long.TryParse(parts[0], out position))
                    {
                        row = PdfHelpers.aeyu(InputStream).TrimEnd().Trim();
                        continue;
                    }

                    int generation = int.Parse(parts[1]);
                    char type = parts[2][0];
                    // A free entry with generation 65535 after index 0 is stored as type 'c' at
                    // generation 0, and the offset lookups skip that type.
                    if (type == 'f' && index > 0 && generation == 65535)
                        section.aerr(index, new XrefField(position, 0, 'c'));
                    else
                        section.aerr(index, new XrefField(position, generation, type));
                    index++;
                }
                else if (row != "")
                {
                    if (_strict && !Regex.IsMatch(row, "^\\d+ \\d+"))
                    {
                        _isValid = false;
                        _messages.Add(FontErrorMessages.aeus);
                    }

                    // Any other row shape abandons the table and rebuilds from a file scan.
                    if (parts.Length == 2)
                    {
                        index = int.Parse(parts[0]);
                    }
                    else
                    {
                        RebuildXref();
                        return;
                    }
                }

                row = PdfHelpers.aeyu(InputStream).TrimEnd().Trim();
            }

            // The cursor is moved back by the trailer line's length so ReadDictionary finds the
            // trailer dictionary.
            InputStream.Seek(-line.Length, SeekOrigin.Current);
            section.bhwm = ReadDictionary();

            StringBuilder tail = new StringBuilder();
            // Bytes are read until the xref text; when it was part of startxref, the following
            // digits are stored in bhwq.
            while (!PdfHelpers.afbp(tail, "xref"))
                tail.Append(Convert.ToChar(InputStream.ReadByte()));

            if (PdfHelpers.afbp(tail, "startxref"))
            {
                while ("1234567890".IndexOf(Convert.ToChar(InputStream.ReadByte())) < 0)
                {
                }
                InputStream.Seek(-1L, SeekOrigin.Current);

                StringBuilder digits = new StringBuilder();
                char c = '1';
                while ("1234567890".IndexOf(c) > -1)
                {
                    c = Convert.ToChar(InputStream.ReadByte());
                    digits.Append(c);
                }
                digits.Remove(digits.Length - 1, 1);
                section.bhwq = digits.ToString();
            }

            // The section is added before any older section it points to, so the newest comes
            // first.
            XrefSections.Add(section);

            // A non-negative bhtz in the trailer is followed as the next section's offset, or
            // everything is rebuilt when nothing valid is there; a non-negative bhua is followed
            // without that check.
            if (section.bhwm.bhtz > -1)
            {
                if (!IsXrefMissing(section.bhwm.bhtz))
                {
                    ReadXrefSection(section.bhwm.bhtz);
                }
                else
                {
                    XrefSections.Clear();
                    RebuildXref();
                    Repaired = true;
                }
            }

            if (section.bhwm.bhua > -1)
                ReadXrefSection(section.bhwm.bhua);
            return;
        }

        // cross reference streams are not allowed in PDF/A-1
        _isValid = false;
        // Cross-reference stream: it is decoded by StreamDecoder.aexr and keeps its dictionary and
        // object number, and its entries are added to the object count.
        section.bhwr = XrefEntry.EntryType.Stream;

        InputStream.Seek(offset, SeekOrigin.Begin);
        int objectNumber;
        PdfDictionary dictionary;
        ReadObject(out objectNumber, out dictionary);
        int length = GetStreamLength(dictionary);

        InputStream.Seek(offset, SeekOrigin.Begin);
        byte[] data = ReadStreamOfLength(length);

        section = StreamDecoder.aexr(new PdfStream(offset, objectNumber, dictionary, data), this);
        section.bhwm = dictionary;
        section.bhwo = objectNumber;
        XrefSections.Add(section);
        _objectCount += section.bhwl.Count;

        // The next section is followed only when both the stream dictionary and the decoded
        // section's dictionary have a non-negative bhtz.
        if (dictionary.bhtz <= -1 || section.bhwm.bhtz <= -1) return;

        if (!IsXrefMissing(dictionary.bhtz))
        {
            ReadXrefSection(dictionary.bhtz);
            return;
        }

        XrefSections.Clear();
        RebuildXref();
        Repaired = true;
    }

    #endregion

    #region Parsing

    public string ReadObjectText(long offset)
    {
        StringBuilder text = new StringBuilder();
        InputStream.Seek(offset, SeekOrigin.Begin);

        // A read past the end of the stream surfaces as an invalid-offset RenderException.
        while (!PdfHelpers.afbp(text, "obj"))
        {
            try
            {
                text.Append(Convert.ToChar(InputStream.ReadByte()));
            }
            catch
            {
                throw new RenderException("Invalid offset");
            }
        }

        text.Length = 0;
        int depth = 0;

        while (!PdfHelpers.afbp(text, "endobj"))
        {
            text.Append(Convert.ToChar(InputStream.ReadByte()));

            // A '<<' outside arrays starts a dictionary, which ReadDictionary consumes; only its
            // two opening characters stay in the text. Spaces and one optional CR and LF after it
            // are skipped.
            if (PdfHelpers.afbw(text, '<') && depth < 1)
            {
                text.Append(Convert.ToChar(InputStream.ReadByte()));
                if (PdfHelpers.afbp(text, "<<"))
                {
                    InputStream.Seek(-2L, SeekOrigin.Current);
                    ReadDictionary();

                    while (Convert.ToChar(InputStream.ReadByte()) == ' ')
                    {
                    }
                    InputStream.Seek(-1L, SeekOrigin.Current);

                    if (Convert.ToChar(InputStream.ReadByte()) != '\r')
                        InputStream.Seek(-1L, SeekOrigin.Current);
                    if (Convert.ToChar(InputStream.ReadByte()) != '\n')
                        InputStream.Seek(-1L, SeekOrigin.Current);
                }
            }
            else if (PdfHelpers.afbw(text, '['))
            {
                // The depth counts open arrays so that '<' inside them is not taken as a
                // dictionary.
                depth++;
            }

            if (depth > 0 && PdfHelpers.afbw(text, ']'))
                depth--;
        }

        string result = text.ToString();
        // endobj is cut off, and then one trailing character for each of the afcg and afcc tests.
        result = result.Substring(0, result.Length - 6);
        if (PdfHelpers.afcg(result))
            result = result.Substring(0, result.Length - 1);
        if (PdfHelpers.afcc(result))
            result = result.Substring(0, result.Length - 1);

        return result;
    }

    public string ReadObject(out int objectNumber, out PdfDictionary dictionary)
    {
        StringBuilder text = new StringBuilder();

        // Reads the header up to obj; a read past the end becomes an invalid-offset
        // RenderException.
        while (!PdfHelpers.afbp(text, "obj"))
        {
            try
            {
                text.Append(Convert.ToChar(InputStream.ReadByte()));
            }
            catch
            {
                throw new RenderException("Invalid crossreference offset");
            }
        }

        if (_strict)
        {
            // Strict checks on the header: it must start with a digit, obj must be preceded by a
            // space and a digit, and the digit run before that must be preceded by a space and a
            // digit. "12 0 obj" passes, "12 0obj" fails the second test, and leading whitespace
            // fails the first.
            if (!char.IsDigit(text[0]))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeuv);
            }

            int index = text.Length - 4;
            if (text[index] != ' ' || !char.IsDigit(text[--index]))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeuu);
            }

            do
            {
                index--;
            } while (char.IsDigit(text[index]));

            if (text[index] != ' ' || !char.IsDigit(text[--index]))
            {
                _isValid = false;
                _messages.Add(FontErrorMessages.aeut);
            }
        }

        string result = PdfHelpers.afcs(text.ToString()).Trim();
        // The object number is parsed from the header through afcs and aeyz.
        objectNumber = PdfHelpers.aeyz(result);

        text.Length = 0;
        bool first = true;
        bool inArray = false;

        while (!PdfHelpers.afbp(text, "endobj"))
        {
            text.Append(Convert.ToChar(InputStream.ReadByte()));

            // A '[' before any dictionary puts the body in array mode, where '<' is not taken as a
            // dictionary start.
            if (PdfHelpers.afbw(text, '[') && first)
                inArray = true;

            if (PdfHelpers.afbw(text, '<') && !inArray)
            {
                text.Append(Convert.ToChar(InputStream.ReadByte()));
                // A dictionary body is read whole; the method returns null with the dictionary
                // set, leaving the cursor right after '>>', where stream data may follow.
                if (PdfHelpers.afbp(text, "<<"))
                {
                    first = false;
                    InputStream.Seek(-2L, SeekOrigin.Current);
                    dictionary = ReadDictionary();
                    return null;
                }
            }

            // skip comments
            if (PdfHelpers.afbw(text, '%') && !inArray && first)
            {
                // Comments outside arrays are dropped up to the next LF.
                text.Remove(text.Length - 1, 1);
                int value = InputStream.ReadByte();
                while (value != 10 && value != -1)
                    value = InputStream.ReadByte();
            }
        }

        dictionary = null;
        // For non-dictionary objects the cursor is moved back 7 bytes, to just before endobj and
        // one more character.
        InputStream.Seek(-7L, SeekOrigin.Current);

        result = text.ToString();
        // endobj is cut off and up to two trailing characters are trimmed, as in ReadObjectText.
        result = result.Substring(0, result.Length - 6);
        if (PdfHelpers.afcg(result))
            result = result.Substring(0, result.Length - 1);
        if (PdfHelpers.afcc(result))
            result = result.Substring(0, result.Length - 1);

        return result;
    }

    public string ResolveObjectText(int objectNumber, out PdfDictionary dictionary)
    {
        // A direct offset is used when there is one; otherwise the object-stream text is returned,
        // with a dictionary parsed when it starts with '<', or an empty string when no stream has
        // the object.
        long offset = GetObjectOffset(objectNumber);
        string text = string.Empty;
        dictionary = null;

        if (offset >= 0L)
        {
            InputStream.Seek(offset, SeekOrigin.Begin);
            text = ReadObject(out objectNumber, out dictionary);
            return text;
        }

        foreach (ObjectStream objectStream in _objectStreams)
        {
            if (objectStream.aepi(objectNumber.ToString()))
            {
                text = objectStream[objectNumber.ToString()];
                if (PdfHelpers.afaw(text, '<'))
                    dictionary = new PdfDictionary(text);
                break;
            }
        }

        return text;
    }

    public PdfDictionary ReadDictionary()
    {
        // Reads the next balanced << >> block from the current cursor.
        return new PdfDictionary(ReadToken());
    }

    /// <summary>
    /// Seeks first, so the result does not depend on earlier reads.
    /// </summary>
    private PdfDictionary ReadDictionaryAt(long offset)
    {
        InputStream.Seek(offset, SeekOrigin.Begin);
        return ReadDictionary();
    }

    /// <summary>
    /// Returns the first balanced &lt;&lt; &gt;&gt; block at or after the cursor, skipping
    /// everything before the first '&lt;'. For "&lt;&lt;/Length 5&gt;&gt;" the depth goes to 1 and
    /// back to 0, and reading stops right after the closing '&gt;&gt;'.
    /// </summary>
    public string ReadToken()
    {
        StringBuilder text = new StringBuilder();
        int depth = -1;
        bool openPending = false;
        bool closePending = false;
        char current = ' ';
        char previous;
        int parens = 0;

        while (true)
        {
            previous = current;
            try
            {
                // Reading past the end makes Convert.ToChar(-1) throw OverflowException, which is
                // caught and ends the token with what was read.
                current = Convert.ToChar(InputStream.ReadByte());
            }
            catch (Exception)
            {
                break;
            }

            // skip everything before the first '<'
            if (depth == -1)
            {
                if (current != '<') continue;
                depth = 0;
            }

            if (current == '<' && parens == 0)
            {
                text.Append(current);
                closePending = false;
                // Two '<' in a row open one level; a single '<' leaves openPending set until a '>'
                // closes it, so hex strings like <01> keep the depth unchanged.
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
                // Two '>' in a row close one level, and the token ends when the depth returns to
                // 0.
                if (closePending)
                {
                    depth--;
                    closePending = false;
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
                // A backslash before a line end inside a string is a continuation: the backslash
                // already written is removed, and for CR an optional LF is skipped too.
                if (current == '\r' && previous == '\\')
                {
                    string content = text.ToString();
                    text = new StringBuilder(content.Substring(0, content.Length - 1));
                    current = Convert.ToChar(InputStream.ReadByte());
                    if (current != '\n')
                        InputStream.Seek(-1L, SeekOrigin.Current);
                    continue;
                }
                if (current == '\n' && previous == '\\')
                {
                    string content = text.ToString();
                    text = new StringBuilder(content.Substring(0, content.Length - 1));
                    continue;
                }
                // Escapes become their octal codes after the written backslash, as in
                // ReadRawObjectText.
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
                    // After \\ the current character is reset so that the next character is not
                    // taken as escaped.
                    current = ' ';
                    continue;
                }
                // Unprintable bytes in strings become a backslash and three octal digits; byte 233
                // becomes \351.
                if (' ' > current || current > '~')
                {
                    int code = current;
                    text.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString(code, 8))));
                    continue;
                }
                text.Append(current);
                continue;
            }

            // An unescaped '(' outside strings starts string mode.
            if (current == '(')
                parens++;

            // Outside strings CR and tab become spaces, while LF is kept.
            if (current == '\r' || current == '\t')
                text.Append(' ');
            else
                text.Append(current);
        }

        return text.ToString();
    }

    internal string ResolveIndirect(string value)
    {
        // Only text that aeyx accepts as a reference is resolved; anything else, or an object that
        // GetObjectString cannot turn into text, returns the input unchanged.
        int objectNumber = -1;

        if (string.IsNullOrEmpty(value)) return value;
        if (!PdfHelpers.aeyx(value, out objectNumber)) return value;

        string resolved = GetObjectString(objectNumber);
        if (resolved == null) return value;

        return resolved;
    }

    #endregion

    #region Raster documents

    public void SetFileName(string fileName)
    {
        FileName = fileName;
    }

    /// <summary>
    /// Throws for PDFs. Selecting a frame changes the shared image's active frame, and the clone is
    /// a separate bitmap the caller must dispose.
    /// </summary>
    public Bitmap GetFrameBitmap(int frame)
    {
        if (docType != DocumentKind.Image)
            throw new PdfException("Invalid document type");

        _docRaster.SelectActiveFrame(FrameDimension.Page, frame);
        return (Bitmap)_docRaster.Clone();
    }

    /// <summary>
    /// Throws for PDFs; the size and resolution come from the currently active frame.
    /// </summary>
    public Size GetPageSize(out float horizontalResolution, out float verticalResolution)
    {
        if (docType != DocumentKind.Image)
            throw new PdfException("Invalid document type");

        horizontalResolution = _docRaster.HorizontalResolution;
        verticalResolution = _docRaster.VerticalResolution;
        return _docRaster.Size;
    }

    internal static bool ApplyExifOrientation(Image image)
    {
        try
        {
            // Array.BinarySearch expects the id list in ascending order; the EXIF value is read
            // from the first byte of the property.
            int[] propertyIds = image.PropertyIdList;

            // 274 is the EXIF orientation tag
            if (Array.BinarySearch(propertyIds, 0, propertyIds.Length, 274) > -1)
            {
                int orientation = image.GetPropertyItem(274).Value[0];
                // Values 2 to 8 map to their flip and rotation; 6, for example, rotates 90 degrees
                // without a flip. Value 1 or any other value changes nothing.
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
                // The tag is removed after the transform so that later readers of the image do not
                // rotate it again.
                image.RemovePropertyItem(274);
            }
            return true;
        }
        catch
        {
            // Any failure, such as an image with no property support, returns false and leaves the
            // image as it was.
            return false;
        }
    }

    #endregion

    #region Progress

    internal void AdvanceProgress(double delta)
    {
        // The step is added to the current value, so 40 plus 5 reports 45; with no handler the
        // value is still updated.
        _progress = _progress + delta;
        if (OnProgress == null) return;

        bool cancel = false;
        OnProgress(_progress, ref cancel);
        // A cancel request throws CancelledException, which ends the running load or check.
        if (cancel)
            throw new CancelledException();
    }

    internal void SetProgress(double percentage)
    {
        // Replaces the value rather than adding to it, so LoadDocument reports fixed stages from
        // 10 to 90.
        _progress = percentage;
        if (OnProgress == null) return;

        bool cancel = false;
        OnProgress(_progress, ref cancel);
        if (cancel)
            throw new CancelledException();
    }

    internal void CheckCancel()
    {
        // Reports the current value unchanged, only to give the handler a chance to cancel.
        if (OnProgress == null) return;

        bool cancel = false;
        OnProgress(_progress, ref cancel);
        if (cancel)
            throw new CancelledException();
    }

    protected internal virtual void RaiseError(string message, ref bool cancel)
    {
        // Without a handler cancel stays false, so callers such as RebuildXref carry on.
        if (OnError != null)
            OnError(message, ref cancel);
    }

    #endregion
}
