/*
 * Wraps one PDF document. Loading parses a file or stream into a ResourceBuilder store, whose two
 * root dictionaries become the document-info settings and the catalog. Most public properties read
 * through to that catalog, including pages, outlines, labels, styles and the form store. Loading
 * first tries the raw stream and, only on LoadException, retries after cutting off any lines
 * before the first "%PDF" marker. Both Save overloads draw watermarks onto the pages first;
 * CreateWriter then repoints destinations at current pages, closes any file this instance opened
 * and serializes from a new ResourceBuilder. Flattening, signing, extraction and appending all
 * work on the same catalog page collection, so each sees the others' changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Owns at most one FileStream, the one opened by a file-name constructor or Load(string). That
/// stream is released on Dispose, on a LoadException, on the next Load, or when a writer is
/// created.
/// </summary>
internal class PdfDocument2 : IDisposable
{
    /// <summary>
    /// Built from the store's primary dictionary on load, or empty for a new document. CreateWriter
    /// visits it first and marks it as the primary item again.
    /// </summary>
    private UserSettings documentInfo;
    /// <summary>
    /// Nearly every property below reads through this object. InitCatalog must therefore have run
    /// before Pages, Outlines, PrintOptions or the style properties are used.
    /// </summary>
    private MapDocument catalog;
    /// <summary>
    /// Recreated from the store header on each load and handed to BuildHeader when saving.
    /// </summary>
    private EncryptionOptions encryption;
    /// <summary>
    /// Set only when this class opened the file itself. Streams passed in by callers are never
    /// stored here, so this class never disposes them.
    /// </summary>
    private FileStream fileStream;
    /// <summary>
    /// Each Sign overload sets this to "User", "UserDefined" or "UserDefinedNonStd".
    /// FindSignatureObjectIndex compares it with each dictionary's "Extension" text.
    /// </summary>
    private string signatureKind;
    /// <summary>
    /// Null unless Sign was called. CreateWriter hands it to the writer together with the index of
    /// the signature dictionary.
    /// </summary>
    private PdfDocumentReader signer;
    private string tag;
    /// <summary>
    /// Document-wide watermark elements, drawn on every page at save time before each page's own
    /// Tags.
    /// </summary>
    private ElementCollection watermarks;
    private PdfObjectFactory objectFactory;
    private ResourceBuilder builder;
    /// <summary>
    /// Backed by the license field initialized further down. UserName, CompanyName and
    /// LicenseReport all forward to this object.
    /// </summary>
    internal LicenseInfo3 License
    {
        get
        {
            return this.license;
        }
        set
        {
            this.license = value;
        }
    }
    public string UserName
    {
        get
        {
            return this.License.UserName;
        }
        set
        {
            this.License.UserName = value;
        }
    }
    public string CompanyName
    {
        get
        {
            return this.License.CompanyName;
        }
        set
        {
            this.License.CompanyName = value;
        }
    }
    /// <summary>
    /// Returns the catalog's "Extensions" entry decoded with the system default encoding, but only
    /// when that entry is a stream. A missing catalog, a missing entry, a non-stream object or an
    /// exception while reading the content all give null.
    /// </summary>
    public string ExtensionText
    {
        get
        {
            if (this.catalog == null)
            {
                return null;
            }
            PdfObject extension = this.catalog.GetPropertyBag()["Extensions"];
            if (extension == null)
            {
                return null;
            }
            // The test compares the object's ToString output, not its type. An entry whose text
            // form is "Array" is rejected before the stream cast is tried.
            if (extension.ToString() == "Array")
            {
                return null;
            }
            try
            {
                PdfStream stream = extension as PdfStream;
                if (stream != null)
                {
                    // Any exception from reading or decoding the content lands in the catch below
                    // and becomes null rather than propagating.
                    byte[] bytes = stream.GetContentStream().ToArray();
                    return Encoding.Default.GetString(bytes);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
    }
    public UserSettings DocumentInfo
    {

        get
        {
            return this.documentInfo;
        }
    }
    public EncryptionOptions Encryption
    {

        get
        {
            return this.encryption;
        }
    }
    /// <summary>
    /// This is the catalog's live collection. Adding or removing pages here changes what gets
    /// saved, flattened, watermarked and signed.
    /// </summary>
    public PageCollection Pages
    {

        get
        {
            return this.catalog.Features;
        }
    }
    public OutputMode OutputMode
    {
        get
        {
            return this.outputMode;
        }
        set
        {
            this.outputMode = value;
        }
    }
    public PrintOptions PrintOptions
    {

        get
        {
            return this.catalog.Labels;
        }
    }
    public OutlineList Outlines
    {

        get
        {
            return this.catalog.Legend;
        }
    }
    internal ConfigStore FormStore
    {

        get
        {
            return this.catalog.Theme;
        }
    }
    /// <summary>
    /// Assigned only in Initialize, which gives every instance its own empty collection before any
    /// load.
    /// </summary>
    public ElementCollection Watermarks
    {
        get
        {
            return this.watermarks;
        }
        private set
        {
            this.watermarks = value;
        }
    }
    public PageLabelCollection PageLabels
    {

        get
        {
            return this.catalog.Zoom;
        }
    }
    public Spacing Spacing
    {
        get
        {
            return this.catalog.Projection;
        }
        set
        {
            this.catalog.Projection = value;
        }
    }
    public Weight3 Weight
    {
        get
        {
            return this.catalog.ViewExtent;
        }
        set
        {
            this.catalog.ViewExtent = value;
        }
    }
    public ActionBase OpenAction
    {
        get
        {
            return this.catalog.Renderer;
        }
        set
        {
            this.catalog.Renderer = value;
        }
    }
    public EncodedTextNode TextStyle
    {
        get
        {
            return this.catalog.TextStyle;
        }
        set
        {
            this.catalog.TextStyle = value;
        }
    }
    public EncodedTextNode PolygonStyle
    {
        get
        {
            return this.catalog.PolygonStyle;
        }
        set
        {
            this.catalog.PolygonStyle = value;
        }
    }
    public EncodedTextNode PointStyle
    {
        get
        {
            return this.catalog.PointStyle;
        }
        set
        {
            this.catalog.PointStyle = value;
        }
    }
    public EncodedTextNode LabelStyle
    {
        get
        {
            return this.catalog.LabelStyle;
        }
        set
        {
            this.catalog.LabelStyle = value;
        }
    }
    public EncodedTextNode LineStyle
    {
        get
        {
            return this.catalog.LineStyle;
        }
        set
        {
            this.catalog.LineStyle = value;
        }
    }
    public ShapeDocument Shapes
    {

        get
        {
            return this.catalog.Settings;
        }
    }
    /// <summary>
    /// Created in Initialize with this document as its owner, so it exists even before a load
    /// finishes.
    /// </summary>
    public PdfObjectFactory ObjectFactory
    {
        get
        {
            return this.objectFactory;
        }
        private set
        {
            this.objectFactory = value;
        }
    }
    /// <summary>
    /// Reports all four parts of the executing assembly's version, whereas GetProducerName drops
    /// the last part.
    /// </summary>
    public string Version
    {
        get
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
    public ExecutionRecord LicenseReport
    {
        get
        {
            return this.License.CreateReport();
        }
    }
    public string Tag
    {
        get
        {
            return this.tag;
        }
        set
        {
            this.tag = value;
        }
    }
    /// <summary>
    /// Defaults to true. Every Append overload passes the negation of this value as the third
    /// AppendPagesFrom argument.
    /// </summary>
    public bool ReuseResources
    {
        get
        {
            return this.reuseResources;
        }
        set
        {
            this.reuseResources = value;
        }
    }
    /// <summary>
    /// Holds the store produced by the last load. CreateWriter builds its own new ResourceBuilder
    /// and does not read this one.
    /// </summary>
    internal ResourceBuilder Builder
    {
        get
        {
            return this.builder;
        }
        set
        {
            this.builder = value;
        }
    }
    /// <summary>
    /// Field initializers run before any constructor body, so License is already non-null inside
    /// every constructor.
    /// </summary>
    private LicenseInfo3 license = new LicenseInfo3();
    /// <summary>
    /// Passed unchanged to the CacheFileWriter created in CreateWriter.
    /// </summary>
    private OutputMode outputMode = OutputMode.Compressed;
    private bool reuseResources = true;
    /// <summary>
    /// Builds an empty document. The order matters: SetIdentity and ExpiresAt act on the
    /// documentInfo that InitDocumentInfo(null) has just created, and the catalog must exist before
    /// Pages can be used.
    /// </summary>
    public PdfDocument2()
    {
        this.Initialize();
        this.InitEncryption(null);
        this.InitDocumentInfo(null);
        this.InitCatalog(null);
        // The producer text comes from the assembly's product attribute plus a three-part version,
        // for example "Tool Version 2.5.1".
        this.documentInfo.SetIdentity(this.GetProducerName());
        this.documentInfo.ExpiresAt = DateTime.Now;
    }
    /// <summary>
    /// Opens the file read-only and keeps it in fileStream until Dispose, another Load or
    /// CreateWriter. Only a LoadException closes the stream here before being rethrown with its
    /// original stack.
    /// </summary>
    public PdfDocument2(string fileName, string password)
    {
        this.Initialize();
        try
        {
            this.fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            this.LoadFromStream(this.fileStream, password);
        }
        catch (LoadException)
        {
            if (this.fileStream != null)
            {
                this.fileStream.Dispose();
            }
            this.fileStream = null;
            throw;
        }
    }
    /// <summary>
    /// An empty password is passed, so only files that open without a user password load.
    /// </summary>
    public PdfDocument2(string fileName) : this(fileName, "")
    {
    }
    /// <summary>
    /// The caller keeps ownership of the stream. It is read, but it is never put in fileStream or
    /// disposed by this class.
    /// </summary>
    public PdfDocument2(Stream stream, string password)
    {
        this.Initialize();
        this.LoadFromStream(stream, password);
    }
    public PdfDocument2(Stream stream) : this(stream, "")
    {
    }
    /// <summary>
    /// Makes two parse attempts. The second, over the bytes from the marker line on, runs only if
    /// the first throws LoadException; a second LoadException reaches the caller, and other
    /// exceptions propagate from the first attempt directly.
    /// </summary>
    private void LoadFromStream(Stream stream, string password)
    {
        try
        {
            RecordLoader loader = new RecordLoader(stream);
            this.LoadFromReader(loader, password);
        }
        catch (LoadException)
        {
            // SkipLeadingGarbage may hand back the same stream when nothing precedes the marker.
            // In that case the retry parses the same data again.
            stream = PdfDocument2.SkipLeadingGarbage(stream);
            RecordLoader loader2 = new RecordLoader(stream);
            this.LoadFromReader(loader2, password);
        }
    }
    /// <summary>
    /// Reads ASCII lines from offset 0 until one contains "%PDF". num2 keeps the stream position
    /// after the last line without the marker, which is where the marker line starts. Example: if a
    /// junk line ends at byte 5 and the next line holds "%PDF-1.4", copying starts at byte 5 into a
    /// new MemoryStream. If the very first line holds the marker, num and num2 stay -1 and the
    /// original stream is returned.
    /// </summary>
    private static Stream SkipLeadingGarbage(Stream istmPDFData)
    {
        string text = null;
        long num = -1L;
        long num2 = -1L;
        istmPDFData.Position = 0L;
        for (text = DataFormatting.ReadAsciiLine(istmPDFData); text != null && text.IndexOf("%PDF") == -1; text = DataFormatting.ReadAsciiLine(istmPDFData))
        {
            // num only flags that at least one line without the marker was read; its value is
            // never used otherwise.
            if (num == -1L)
            {
                num = 0L;
            }
            num2 = istmPDFData.Position;
        }
        // Both values are still -1 only when the first line already had the marker or the stream
        // had no lines at all.
        if (num == -1L || num2 == -1L)
        {
            return istmPDFData;
        }
        istmPDFData.Position = num2;
        byte[] array = new byte[8192];
        // The capacity is the byte count from num2 to the end, so the copy below does not need to
        // grow the buffer.
        MemoryStream memoryStream = new MemoryStream((int)(istmPDFData.Length - num2));
        int num3;
        // Copies in 8 KB chunks until Read returns 0, the end of the source stream.
        while ((num3 = istmPDFData.Read(array, 0, array.Length)) > 0)
        {
            memoryStream.Write(array, 0, num3);
        }
        return memoryStream;
    }
    /// <summary>
    /// Every constructor calls this first. ObjectFactory and Watermarks are created nowhere else,
    /// and the file-loading constructors skip the default constructor.
    /// </summary>
    private void Initialize()
    {
        this.ObjectFactory = new PdfObjectFactory(this);
        this.Watermarks = new ElementCollection();
    }
    /// <summary>
    /// Calls Dispose(false), which releases nothing, because the only resource, the file stream, is
    /// closed only on the disposing path.
    /// </summary>
    ~PdfDocument2()
    {
        this.Dispose(false);
    }
    public void Dispose()
    {
        this.Dispose(true);
    }
    /// <summary>
    /// Closes the file this instance opened and clears the field, so a second Dispose finds null
    /// and does nothing more.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            // After an explicit Dispose the finalizer has no work left, so it is removed from the
            // finalization queue.
            GC.SuppressFinalize(this);
            if (this.fileStream != null)
            {
                this.fileStream.Dispose();
            }
            this.fileStream = null;
        }
    }
    public void Load(string fileName)
    {
        this.Load(fileName, "");
    }
    /// <summary>
    /// Replaces the current content. The previously owned file is closed before the new one is
    /// opened. After a LoadException the new stream is closed and the field cleared, so no file
    /// handle stays open.
    /// </summary>
    public void Load(string fileName, string password)
    {
        try
        {
            if (this.fileStream != null)
            {
                this.fileStream.Dispose();
            }
            this.fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            this.LoadFromStream(this.fileStream, password);
        }
        catch (LoadException)
        {
            if (this.fileStream != null)
            {
                this.fileStream.Dispose();
            }
            this.fileStream = null;
            throw;
        }
    }
    [ComVisible(false)]
    public void Load(Stream stream)
    {
        this.Load(stream, "");
    }
    [ComVisible(false)]
    public void Load(Stream stream, string password)
    {
        if (this.fileStream != null)
        {
            this.fileStream.Dispose();
        }
        this.fileStream = null;
        this.LoadFromStream(stream, password);
    }
    /// <summary>
    /// Watermarks are drawn into page content before the writer exists. CreateWriter also closes
    /// the loaded source file before SaveToFile runs.
    /// </summary>
    public void Save(string fileName)
    {
        this.ApplyWatermarks();
        this.CreateWriter().SaveToFile(fileName);
    }
    [ComVisible(false)]
    public void Save(Stream stream)
    {
        try
        {
            this.ApplyWatermarks();
            this.CreateWriter().WriteTo(stream);
            stream.Flush();
        }
        catch (Exception ex)
        {
            DiagnosticLog.WriteLogLine(ex.ToString(), new object[0]);
            if (ex.InnerException != null)
            {
                DiagnosticLog.WriteLogLine("Parsed PDF document has 'GetParsedDocument' : " + ex.InnerException.ToString(), new object[0]);
            }
            throw;
        }
    }
    /// <summary>
    /// Builds a temporary document holding the requested range, saves it, then disposes it.
    /// ExtractPages performs the range checks and throws before anything is written.
    /// </summary>
    public void SavePages(string fileName, int index, int count)
    {
        using (PdfDocument2 result = this.ExtractPages(index, count))
        {
            result.Save(fileName);
        }
    }
    [ComVisible(false)]
    public void SavePages(Stream stream, int index, int count)
    {
        using (PdfDocument2 result = this.ExtractPages(index, count))
        {
            result.Save(stream);
        }
    }
    /// <summary>
    /// Runs the complete Save path into memory, including the watermark pass and the closing of the
    /// source file, and returns the finished bytes.
    /// </summary>
    public byte[] GetBytes()
    {
        byte[] result;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            this.Save(memoryStream);
            result = memoryStream.ToArray();
        }
        return result;
    }
    /// <summary>
    /// Hands each page object to Pages.Add, unlike Append, which goes through AppendPagesFrom with
    /// the ReuseResources flag. The count is read once before the loop, so pages added during the
    /// loop do not extend it.
    /// </summary>
    public void AddPagesFrom(PdfDocument2 document)
    {
        if (document == null)
        {
            throw new ArgumentNullException();
        }
        int count = document.Pages.Count;
        int i = 0;
        while (i < count)
        {
            this.Pages.Add(document.Pages[i]);
            i++;
        }
    }
    /// <summary>
    /// Writes through a StreamWriter with its default UTF-8 encoding and disposes the writer, which
    /// also closes the file.
    /// </summary>
    public void SaveAsText(string fileName)
    {
        using (StreamWriter streamWriter = new StreamWriter(fileName))
        {
            this.WriteText(streamWriter);
        }
    }
    /// <summary>
    /// The writer is flushed but not disposed, so the caller's stream stays open afterwards.
    /// </summary>
    public void SaveAsText(Stream stream)
    {
        StreamWriter streamWriter = new StreamWriter(stream);
        this.WriteText(streamWriter);
        streamWriter.Flush();
    }
    /// <summary>
    /// Each page produces a 1-based header, a blank line, its extracted text and another blank
    /// line. The second page, for example, starts with "LAYOUT PAGE 2".
    /// </summary>
    private void WriteText(StreamWriter writer)
    {
        int count = this.Pages.Count;
        int i = 0;
        while (i < count)
        {
            writer.WriteLine("LAYOUT PAGE {0}", i + 1);
            writer.WriteLine();
            writer.WriteLine(this.Pages[i].ExtractText());
            writer.WriteLine();
            i++;
        }
    }
    /// <summary>
    /// Asks the catalog for a symbol stream and an optional box array, and does nothing when there
    /// is no stream. For every page it registers the stream as an XObject resource, optionally
    /// emits a translation, then emits the operator that draws the XObject into the page content.
    /// </summary>
    internal void ApplyStamp()
    {
        PdfArray box;
        PdfStream stream = this.catalog.FindSymbol(out box);
        if (stream == null)
        {
            return;
        }
        int i = 0;
        while (i < this.Pages.Count)
        {
            // Resolve returns the resource name under which this page refers to the stream; the
            // draw operator below uses that name.
            string text = this.Pages[i].Resources.Resolve(ResourceKind.XObject, stream);
            // The translation is applied only when the box has exactly four entries. Its first two
            // entries are cast directly to PdfNumber, so entries of any other type throw
            // InvalidCastException.
            if (box != null && box.Count == 4)
            {
                PdfNumber left = (PdfNumber)box[0];
                PdfNumber bottom = (PdfNumber)box[1];
                // Example: a box starting [20, 700 ...] on a page with Bounds X 0 and height 792
                // gives a translation of (20, -92).
                float notRotatedX = (float)(this.Pages[i].Bounds.X + left.GetValue());
                float notRotatedY = (float)(bottom.GetValue() - this.Pages[i].Bounds.Height);
                IContentOperator rotateProgram = new ConcatMatrix(1f, 0f, 0f, 1f, notRotatedX, notRotatedY);
                // The matrix operator is written before the XObject operator, so the translation
                // applies to the drawn XObject.
                rotateProgram.DecodeFromStream(this.Pages[i].Renderer.ContentStream);
            }
            IContentOperator xObject = new XObjectOperator(text);
            xObject.DecodeFromStream(this.Pages[i].Renderer.ContentStream);
            i++;
        }
    }
    /// <summary>
    /// Draws a text field's value as static page text. Without a "DA" dictionary it draws
    /// field.Text with field.Font in the field rectangle, aligned as field.Alignment says and
    /// centred vertically. With "DA" it extracts text runs from the "DR" stream and draws each run
    /// instead, ignoring field.Text. If "DR" is not a stream, nothing is drawn.
    /// </summary>
    private void FlattenTextField(TextField field, Annotation page)
    {
        PdfFont2 font = field.Font;
        string text = field.Text;
        RectangleF rectangleF = new RectangleF(((FieldGeometry)field).OffsetX, ((FieldGeometry)field).OffsetY, ((FieldGeometry)field).Width, ((FieldGeometry)field).Height);
        StyleSettings style = new StyleSettings();
        // Alignment values other than these three leave style.Mode at the default of a new
        // StyleSettings.
        switch (field.Alignment)
        {
            case Alignment3.Left:
                style.Mode = TextAlignment2.Left;
                break;
            case Alignment3.Center:
                style.Mode = TextAlignment2.Center;
                break;
            case Alignment3.Right:
                style.Mode = TextAlignment2.Right;
                break;
        }
        style.Border = VerticalAlignment2.Center;
        PdfDictionary2 appearance = ((LayoutElement)field).Properties["DA"] as PdfDictionary2;
        if (appearance != null)
        {
            PdfStream resourceStream = appearance["DR"] as PdfStream;
            if (resourceStream != null)
            {
                PdfDictionary2 fonts = resourceStream.Dictionary["Font"] as PdfDictionary2;
                // Run extraction needs a font dictionary. When the stream has none, an empty one
                // is created and also written into the stream dictionary under "Font".
                FileOptions resources;
                if (fonts != null)
                {
                    resources = new FileOptions(fonts);
                }
                else
                {
                    resources = new FileOptions();
                    resourceStream.Dictionary.Set("Font", resources.Root);
                }
                List<TextRun> list = new List<TextRun>();
                // The identity matrix [1 0 0 1 0 0] keeps run positions in the appearance stream's
                // own coordinate space.
                PathRenderer.CollectTextRuns(list, new float[]
                    {
                        1f,
                        0f,
                        0f,
                        1f,
                        0f,
                        0f
                    }, appearance["DR"], resources);
                style.Mode = TextAlignment2.Left;
                // Several runs are bottom-aligned so their offsets stack them; a single run stays
                // vertically centred.
                style.Border = (list.Count > 1) ? VerticalAlignment2.Bottom : VerticalAlignment2.Center;
                int j = 0;
                while (j < list.Count)
                {
                    // The per-run font keeps its own backend, but its size comes from the first
                    // run's CharSpacing times its WordSpacing. For example, 12 and 1 give size 12.
                    PdfFont2 font2 = this.CreateFont(list[j].Font, list[0].CharSpacing, list[0].WordSpacing);
                    // Example: a field rect (100, 200, 150, 40) and a run at (5, 10) give (105,
                    // 200, 150, 30). The text shifts right by 5, and with bottom alignment its
                    // baseline edge moves 10 units toward the top edge.
                    RectangleF rectangleF2 = new RectangleF(rectangleF.X + list[j].Position.X, rectangleF.Y, rectangleF.Width, rectangleF.Height - list[j].Position.Y);
                    // A lone run gets the full field height back, because it is centred rather
                    // than stacked.
                    if (list.Count == 1)
                    {
                        rectangleF2.Height = rectangleF.Height;
                    }
                    // field.BorderColor is used as the fill colour for the drawn text.
                    page.Renderer.ShowFormattedTextInRect(list[j].Text.ToString(), font2, new SolidFillShape((ColorModel)field.BorderColor), rectangleF2, style);
                    j++;
                }
            }
            return;
        }
        page.Renderer.ShowFormattedTextInRect(text, font, new SolidFillShape((ColorModel)field.BorderColor), rectangleF, style);
    }
    /// <summary>
    /// Draws a check or choice field's state as static text. If the field is checked and has no
    /// "MK" caption, it looks up the down-appearance stream named by the field's own "CA" entry. It
    /// then draws that stream's text, or the ZapfDingbats glyph "4" when the text is empty or there
    /// are no runs. Otherwise, when "MK" exists, it uses the caption name for the lookup and draws
    /// text only if runs exist. An unchecked field without "MK" draws nothing.
    /// </summary>
    private void FlattenChoiceField(ChoiceFieldElement field, Annotation page)
    {
        PdfDictionary2 characteristics = ((LayoutElement)field).Properties["MK"] as PdfDictionary2;
        if (field.Checked && (characteristics == null || characteristics["CA"] == null))
        {
            // This name is used below as the key into the "D" appearance dictionary.
            PdfName state = ((LayoutElement)field).Properties["CA"] as PdfName;
            PdfDictionary2 appearances = ((LayoutElement)field).Properties["AP"] as PdfDictionary2;
            if (appearances != null)
            {
                PdfDictionary2 down = appearances["D"] as PdfDictionary2;
                if (down != null)
                {
                    PdfStream stream = down[state.GetName()] as PdfStream;
                    if (stream != null)
                    {
                        // As with the font dictionaries above, a missing "Resources" entry is
                        // replaced by an empty one written back into the stream dictionary.
                        PdfDictionary2 resourceDictionary = stream.Dictionary["Resources"] as PdfDictionary2;
                        FileOptions resources;
                        if (resourceDictionary != null)
                        {
                            resources = new FileOptions(resourceDictionary);
                        }
                        else
                        {
                            resources = new FileOptions();
                            stream.Dictionary.Set("Resources", resources.Root);
                        }
                        List<TextRun> list = new List<TextRun>();
                        PathRenderer.CollectTextRuns(list, new float[]
                            {
                                1f,
                                0f,
                                0f,
                                1f,
                                0f,
                                0f
                            }, stream, resources);
                        if (list.Count > 0)
                        {
                            // ArrangeRuns merges the runs into one string. The drawing rectangle
                            // is offset by the first run's position.
                            string text = PathRenderer.ArrangeRuns(list);
                            RectangleF rectangleF = new RectangleF(((FieldGeometry)field).OffsetX + list[0].Position.X, ((FieldGeometry)field).OffsetY + list[0].Position.Y, ((FieldGeometry)field).Width, ((FieldGeometry)field).Height);
                            if (!string.IsNullOrEmpty(text))
                            {
                                PdfFont2 font = this.CreateFont(list[0].Font, list[0].CharSpacing, list[0].WordSpacing);
                                page.Renderer.ShowFormattedTextInRect(text, font, new SolidFillShape(), rectangleF, new StyleSettings());
                            }
                            else
                            {
                                // Glyph box with a 1-unit margin. Example: a 20x20 field gives
                                // font size 18 and num4 = 1, so the rect is (x+1, y+1, 19, 19).
                                int num2 = 1;
                                int num3 = (int)(((FieldGeometry)field).Height - 2 * num2);
                                int num4 = (int)((((FieldGeometry)field).Width - num3) / 2f);
                                RectangleF layoutRectangle = new RectangleF(((FieldGeometry)field).OffsetX + num4, ((FieldGeometry)field).OffsetY + num2, ((FieldGeometry)field).Width - num4, ((FieldGeometry)field).Height - num2);
                                PdfFont2 font2 = new PdfFont2("ZapfDingbats", (float)num3);
                                page.Renderer.ShowFormattedTextInRect("4", font2, new SolidFillShape(), layoutRectangle, new StyleSettings());
                            }
                        }
                        else
                        {
                            // Same geometry as above, used when the appearance stream yields no
                            // runs at all.
                            int num5 = 1;
                            int num6 = (int)(((FieldGeometry)field).Height - 2 * num5);
                            int num7 = (int)((((FieldGeometry)field).Width - num6) / 2f);
                            RectangleF layoutRectangle2 = new RectangleF(((FieldGeometry)field).OffsetX + num7, ((FieldGeometry)field).OffsetY + num5, ((FieldGeometry)field).Width - num7, ((FieldGeometry)field).Height - num5);
                            PdfFont2 font3 = new PdfFont2("ZapfDingbats", (float)num6);
                            page.Renderer.ShowFormattedTextInRect("4", font3, new SolidFillShape(), layoutRectangle2, new StyleSettings());
                        }
                    }
                }
            }
        }
        else if (characteristics != null)
        {
            // Reached when the field is unchecked and has "MK", or checked with an "MK" caption. A
            // "CA" entry that is not a PdfName skips drawing.
            PdfName caption = characteristics["CA"] as PdfName;
            PdfDictionary2 appearances2 = ((LayoutElement)field).Properties["AP"] as PdfDictionary2;
            if (caption != null && appearances2 != null)
            {
                PdfDictionary2 down2 = appearances2["D"] as PdfDictionary2;
                if (down2 != null)
                {
                    PdfStream stream2 = down2[caption.GetName()] as PdfStream;
                    if (stream2 != null)
                    {
                        PdfDictionary2 resourceDictionary2 = stream2.Dictionary["Resources"] as PdfDictionary2;
                        FileOptions resources2;
                        if (resourceDictionary2 != null)
                        {
                            resources2 = new FileOptions(resourceDictionary2);
                        }
                        else
                        {
                            resources2 = new FileOptions();
                            stream2.Dictionary.Set("Resources", resources2.Root);
                        }
                        List<TextRun> list2 = new List<TextRun>();
                        PathRenderer.CollectTextRuns(list2, new float[]
                            {
                                1f,
                                0f,
                                0f,
                                1f,
                                0f,
                                0f
                            }, stream2, resources2);
                        if (list2.Count > 0)
                        {
                            string text2 = PathRenderer.ArrangeRuns(list2);
                            RectangleF rectangleF2 = new RectangleF(((FieldGeometry)field).OffsetX + list2[0].Position.X, ((FieldGeometry)field).OffsetY + list2[0].Position.Y, ((FieldGeometry)field).Width, ((FieldGeometry)field).Height);
                            PdfFont2 font4 = this.CreateFont(list2[0].Font, list2[0].CharSpacing, list2[0].WordSpacing);
                            StyleSettings format = new StyleSettings();
                            page.Renderer.ShowFormattedTextInRect(text2, font4, new SolidFillShape(), rectangleF2, format);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Flattens a plain text element. The differences from FlattenTextField: it uses Typeface and
    /// Brush, centres text horizontally and aligns it to the bottom. With "DA" and a "DR" stream,
    /// every run, even a single one, is drawn left-aligned with its height reduced by the run's Y
    /// offset.
    /// </summary>
    private void FlattenTextElement(TextElement3 element, Annotation page)
    {
        string text = element.Text;
        PdfFont2 font = element.Typeface;
        RectangleF rectangleF = new RectangleF(((FieldGeometry)element).OffsetX, ((FieldGeometry)element).OffsetY, ((FieldGeometry)element).Width, ((FieldGeometry)element).Height);
        StyleSettings style = new StyleSettings();
        style.Mode = TextAlignment2.Center;
        style.Border = VerticalAlignment2.Bottom;
        PdfDictionary2 appearance = ((LayoutElement)element).Properties["DA"] as PdfDictionary2;
        if (appearance != null)
        {
            PdfStream resourceStream = appearance["DR"] as PdfStream;
            if (resourceStream != null)
            {
                PdfDictionary2 fonts = resourceStream.Dictionary["Font"] as PdfDictionary2;
                FileOptions resources;
                if (fonts != null)
                {
                    resources = new FileOptions(fonts);
                }
                else
                {
                    resources = new FileOptions();
                    resourceStream.Dictionary.Set("Font", resources.Root);
                }
                List<TextRun> list = new List<TextRun>();
                PathRenderer.CollectTextRuns(list, new float[]
                    {
                        1f,
                        0f,
                        0f,
                        1f,
                        0f,
                        0f
                    }, appearance["DR"], resources);
                text = PathRenderer.ArrangeRuns(list);
                style.Mode = TextAlignment2.Left;
                for (int i = 0; i < list.Count; i++)
                {
                    PdfFont2 font2 = this.CreateFont(list[i].Font, list[0].CharSpacing, list[0].WordSpacing);
                    RectangleF rectangleF2 = new RectangleF(rectangleF.X + list[i].Position.X, rectangleF.Y, rectangleF.Width, rectangleF.Height - list[i].Position.Y);
                    page.Renderer.ShowFormattedTextInRect(list[i].Text.ToString(), font2, new SolidFillShape((ColorModel)element.Brush), rectangleF2, style);
                }
            }
            return;
        }
        page.Renderer.ShowFormattedTextInRect(text, font, new SolidFillShape((ColorModel)element.Brush), rectangleF, style);
    }
    /// <summary>
    /// Flattens a combo field. The shown text is the selected item, or field.Text when UseRawText
    /// is set or the selection is the empty string. Horizontal alignment comes from DefaultValue,
    /// the colour from Border, and text is bottom-aligned.
    /// </summary>
    private void FlattenComboField(ComboField field, Annotation page)
    {
        string text = field.SelectedItem;
        // Only an empty string falls back to Text; a null SelectedItem fails this comparison and
        // is kept.
        if (field.UseRawText || field.SelectedItem == "")
        {
            text = field.Text;
        }
        PdfFont2 font = ((FormFieldBase)field).Font;
        RectangleF rectangleF = new RectangleF(((FieldGeometry)field).OffsetX, ((FieldGeometry)field).OffsetY, ((FieldGeometry)field).Width, ((FieldGeometry)field).Height);
        StyleSettings style = new StyleSettings();
        // DefaultValue is switched on as an Alignment3 value here, mapped exactly as Alignment is
        // in FlattenTextField.
        switch (field.DefaultValue)
        {
            case Alignment3.Left:
                style.Mode = TextAlignment2.Left;
                break;
            case Alignment3.Center:
                style.Mode = TextAlignment2.Center;
                break;
            case Alignment3.Right:
                style.Mode = TextAlignment2.Right;
                break;
        }
        style.Border = VerticalAlignment2.Bottom;
        PdfDictionary2 appearance = ((LayoutElement)field).Properties["DA"] as PdfDictionary2;
        if (appearance != null)
        {
            PdfStream resourceStream = appearance["DR"] as PdfStream;
            if (resourceStream != null)
            {
                PdfDictionary2 fonts = resourceStream.Dictionary["Font"] as PdfDictionary2;
                FileOptions resources;
                if (fonts != null)
                {
                    resources = new FileOptions(fonts);
                }
                else
                {
                    resources = new FileOptions();
                    resourceStream.Dictionary.Set("Font", resources.Root);
                }
                List<TextRun> list = new List<TextRun>();
                PathRenderer.CollectTextRuns(list, new float[]
                    {
                        1f,
                        0f,
                        0f,
                        1f,
                        0f,
                        0f
                    }, appearance["DR"], resources);
                style.Mode = TextAlignment2.Left;
                for (int i = 0; i < list.Count; i++)
                {
                    PdfFont2 font2 = this.CreateFont(list[i].Font, list[0].CharSpacing, list[0].WordSpacing);
                    RectangleF rectangleF2 = new RectangleF(rectangleF.X + list[i].Position.X, rectangleF.Y, rectangleF.Width, rectangleF.Height - list[i].Position.Y);
                    page.Renderer.ShowFormattedTextInRect(list[i].Text.ToString(), font2, new SolidFillShape((ColorModel)field.Border), rectangleF2, style);
                }
            }
            return;
        }
        page.Renderer.ShowFormattedTextInRect(text, font, new SolidFillShape((ColorModel)field.Border), rectangleF, style);
    }
    /// <summary>
    /// Creates a font of size size*scale, for example 12 * 0.5 = 6. If building from the backend
    /// throws, it looks for a standard font whose enum name equals backend.Name ignoring case, and
    /// falls back to Helvetica.
    /// </summary>
    private PdfFont2 CreateFont(FontBackend backend, float size, float scale)
    {
        PdfFont2 result = null;
        try
        {
            result = new PdfFont2(backend);
            result.Size = size * scale;
        }
        catch
        {
            Array values = Enum.GetValues(typeof(Bytescout.PDF.StandardFonts));
            foreach (Bytescout.PDF.StandardFonts standardFonts in values)
            {
                if (string.Compare(standardFonts.ToString(), backend.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    result = new PdfFont2(standardFonts, size * scale);
                    break;
                }
            }
            // If the exception came from setting Size, result already holds the backend font. In
            // that case, when no name matches, Helvetica is not substituted.
            if (result == null)
            {
                result = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, size * scale);
            }
        }
        return result;
    }
    /// <summary>
    /// Turns the four supported field kinds into static page content, then removes the annotations.
    /// Page references are repaired first so destinations still point at live pages.
    /// </summary>
    public void FlattenFormFields()
    {
        this.FixPageReferences();
        for (int i = 0; i < this.catalog.Features.Count; i++)
        {
            Annotation page = this.catalog.Features[i];
            AnnotationCollection children = page.Children;
            if (children == null)
            {
                continue;
            }
            // Walks backwards so that RemoveAnnotation(j) shifts only entries already visited. The
            // first matching type test handles an element; children of other types are left in
            // place.
            for (int j = children.Count - 1; j >= 0; j--)
            {
                if (page.Children[j] is TextField)
                {
                    this.FlattenTextField(page.Children[j] as TextField, page);
                    page.Children.RemoveAnnotation(j);
                }
                else if (page.Children[j] is ChoiceFieldElement)
                {
                    this.FlattenChoiceField(page.Children[j] as ChoiceFieldElement, page);
                    page.Children.RemoveAnnotation(j);
                }
                else if (page.Children[j] is TextElement3)
                {
                    this.FlattenTextElement(page.Children[j] as TextElement3, page);
                    page.Children.RemoveAnnotation(j);
                }
                else if (page.Children[j] is ComboField)
                {
                    this.FlattenComboField(page.Children[j] as ComboField, page);
                    page.Children.RemoveAnnotation(j);
                }
            }
        }
        if (this.catalog.Theme != null)
        {
            PdfDictionary2 root = this.catalog.Theme.GetRoot();
            PdfArray fields = root["Fields"] as PdfArray;
            if (fields != null)
            {
                for (int j = fields.Count - 1; j >= 0; j--)
                {
                    PdfDictionary2 field = fields[j] as PdfDictionary2;
                    if (field != null)
                    {
                        PdfName fieldType = field["FT"] as PdfName;
                        if (fieldType != null && fieldType.GetName() == "Btn")
                        {
                            PdfName title = field["T"] as PdfName;
                            if (title != null && title.GetName() == "Copyright")
                            {
                                PdfName value = field["V"] as PdfName;
                                if (value != null)
                                {
                                    if (value.GetName() == "Powered By http://sdkvendor.example")
                                    {
                                        ((PdfArray)root["Fields"]).RemoveAt(j);
                                    }
                                    else if (value.GetName() == "Created with ByteScout PDF SDK - www.sdkvendor.example")
                                    {
                                        ((PdfArray)root["Fields"]).RemoveAt(j);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Opens the signing file with its password and adds a signature element to the first page. The
    /// signature itself is produced at save time from signer and the index found by
    /// FindSignatureObjectIndex. A later Sign call replaces signer and signatureKind but keeps the
    /// elements already added.
    /// </summary>
    public void Sign(string fileName, string password)
    {
        this.signer = new PdfDocumentReader(fileName, password);
        this.signatureKind = "User";
        PdfEncryptionDictionary signatureDictionary = new PdfEncryptionDictionary(this.signer);
        TextElement4 item = new TextElement4(this.signatureKind, signatureDictionary.GetDictionary());
        this.Pages[0].Children.Add(item);
    }
    [ComVisible(false)]
    public void Sign(string fileName, string password, RectangleF bounds, string reason, string contact, string location)
    {
        this.signer = new PdfDocumentReader(fileName, password);
        this.signatureKind = "UserDefined";
        PdfEncryptionDictionary signatureDictionary = new PdfEncryptionDictionary(this.signer, reason, contact, location);
        TextElement4 item = new TextElement4(bounds.Left, bounds.Top, bounds.Width, bounds.Height, this.signatureKind, signatureDictionary.GetDictionary(), reason, contact, location);
        this.Pages[0].Children.Add(item);
    }
    /// <summary>
    /// Same as the RectangleF overload, with the rectangle given as four floats, but marks the
    /// signature kind as "UserDefinedNonStd".
    /// </summary>
    public void Sign(string fileName, string password, float left, float top, float width, float height, string reason, string contact, string
        location)
    {
        this.signer = new PdfDocumentReader(fileName, password);
        this.signatureKind = "UserDefinedNonStd";
        PdfEncryptionDictionary signatureDictionary = new PdfEncryptionDictionary(this.signer, reason, contact, location);
        TextElement4 item = new TextElement4(left, top, width, height, this.signatureKind, signatureDictionary.GetDictionary(), reason, contact, location);
        this.Pages[0].Children.Add(item);
    }
    /// <summary>
    /// Scans the builder's segments from index 1, skipping the one CreateWriter adds first. It
    /// looks for a dictionary whose "IsoIEC11179" entry is the name "Array" and whose "Extension"
    /// text equals signatureKind, and returns the Depth of its "CompliantVersion" dictionary. It
    /// returns -1 when none matches. The casts on "Extension" and "CompliantVersion" are direct, so
    /// entries of other types throw.
    /// </summary>
    private int FindSignatureObjectIndex(ResourceBuilder resourceBuilder)
    {
        for (int i = 1; i < resourceBuilder.Segments.Count; i++)
        {
            PdfDictionary2 dictionary = resourceBuilder.Segments[i].Value as PdfDictionary2;
            if (dictionary != null)
            {
                PdfObject type = dictionary["IsoIEC11179"];
                if (type != null)
                {
                    if (type is PdfName)
                    {
                        if (((PdfName)type).GetName() == "Array")
                        {
                            PdfString filter = (PdfString)dictionary["Extension"];
                            if (filter != null)
                            {
                                if (filter.GetText() == this.signatureKind)
                                {
                                    PdfDictionary2 value = (PdfDictionary2)dictionary["CompliantVersion"];
                                    if (value != null)
                                    {
                                        return value.Depth;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return -1;
    }
    /// <summary>
    /// The order matters. References are repaired and the page count is pushed to the catalog
    /// before objects are collected. The info store is visited before the catalog and marked as
    /// primary, the catalog as secondary, which is what LoadFromReader reads back. The header is
    /// built from the current encryption options, and the source file is closed just before the
    /// writer is created.
    /// </summary>
    private CacheFileWriter CreateWriter()
    {
        RuntimeSetup.Initialize();
        this.FixReferences();
        this.catalog.SetZoom(this.Pages.Count);
        ResourceBuilder resourceBuilder = new ResourceBuilder();
        // This segment is added before visiting, which is why FindSignatureObjectIndex starts its
        // scan at index 1.
        resourceBuilder.Segments.Add(new Segment4(0, 65535));
        this.documentInfo.GetStore().Visit(resourceBuilder);
        this.catalog.GetPropertyBag().Visit(resourceBuilder);
        resourceBuilder.SetPrimaryItem(this.documentInfo.GetStore());
        resourceBuilder.SetSecondaryItem(this.catalog.GetPropertyBag());
        resourceBuilder.BuildHeader(this.encryption);
        if (this.fileStream != null)
        {
            this.fileStream.Dispose();
        }
        this.fileStream = null;
        CacheFileWriter writer = new CacheFileWriter(resourceBuilder, this.outputMode);
        // BlockIndex is -1 when there is no matching signature dictionary.
        writer.BlockIndex = this.FindSignatureObjectIndex(resourceBuilder);
        writer.index = this.signer;
        return writer;
    }
    /// <summary>
    /// Parses with the password, then rebuilds info, catalog and encryption from the resulting
    /// store. A null primary or secondary item falls back to an empty object, and the store is kept
    /// in Builder.
    /// </summary>
    private void LoadFromReader(RecordLoader reader, string password)
    {
        reader.Load(password);
        ResourceBuilder store = reader.GetStore();
        this.InitDocumentInfo(store.GetPrimaryItem());
        this.InitCatalog(store.GetSecondaryItem());
        this.InitEncryption(store.Header);
        this.Builder = store;
    }
    private void InitDocumentInfo(PdfDictionary2 dictionary)
    {
        if (dictionary != null)
        {
            this.documentInfo = new UserSettings(dictionary);
            return;
        }
        this.documentInfo = new UserSettings();
    }
    private void InitCatalog(PdfDictionary2 dictionary)
    {
        if (dictionary != null)
        {
            this.catalog = new MapDocument(dictionary);
            return;
        }
        this.catalog = new MapDocument();
    }
    private string GetProducerName()
    {
        string text = "";
        object[] customAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (customAttributes.Length != 0)
        {
            text += ((AssemblyProductAttribute)customAttributes[0]).Product;
        }
        text += " Version ";
        string text3 = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        text3 = text3.Substring(0, text3.LastIndexOf('.'));
        return text + text3;
    }
    /// <summary>
    /// Always replaces the options. A null source, as for a new document, leaves the defaults of a
    /// new EncryptionOptions; otherwise passwords, protection level and permissions are copied.
    /// </summary>
    private void InitEncryption(PdfEncryption source)
    {
        this.encryption = new EncryptionOptions();
        if (source != null)
        {
            this.encryption.OwnerPassword = source.OwnerPassword;
            this.encryption.UserPassword = source.UserPassword;
            this.encryption.EncryptionType = source.GetProtectionLevel();
            this.encryption.SetPermissions(source.Permissions);
        }
    }
    /// <summary>
    /// For each page, the document-wide watermarks are drawn first and the page's own Tags after
    /// them, so later drawing lands on top.
    /// </summary>
    private void ApplyWatermarks()
    {
        for (int i = 0; i < this.Pages.Count; i++)
        {
            Annotation currentPage = this.Pages[i];
            this.DrawWatermarks(currentPage, this.Watermarks);
            this.DrawWatermarks(currentPage, currentPage.Tags);
        }
    }
    /// <summary>
    /// Only TextElement5 items are drawn; other element types are skipped. Custom uses the
    /// element's own font, angle and Left/Top. Tiled computes a grid. Every other alignment fits
    /// the font size, origin and angle to the page.
    /// </summary>
    private void DrawWatermarks(Annotation page, ElementCollection elements)
    {
        foreach (ElementBase2 element in elements)
        {
            TextElement5 watermark = element as TextElement5;
            if (watermark == null)
            {
                continue;
            }
            PdfCanvas canvas = page.Renderer;
            PdfFont2 font;
            float angle;
            PointF origin;
            int rows = 1;
            int columns = 1;
            float stepX = 0f;
            float stepY = 0f;
            if (watermark.Alignment == TextAlignment.Custom)
            {
                font = watermark.Font;
                angle = watermark.Angle;
                origin = new PointF(watermark.Left, watermark.Top);
            }
            else if (watermark.Alignment == TextAlignment.Tiled)
            {
                font = watermark.Font;
                angle = watermark.Angle;
                this.ComputeTiledPlacement(page, watermark.Text, watermark.Font, watermark.Angle, out rows, out columns, out origin, out stepX, out stepY);
            }
            else
            {
                float fontSize;
                this.ComputeWatermarkPlacement(page, watermark.Text, watermark.Font, watermark.Alignment, out fontSize, out origin, out angle);
                // A new font is built at the fitted size and copies the name, embedding,
                // subsetting, bold and italic settings of the watermark font.
                font = new PdfFont2(watermark.Font.Name, fontSize, watermark.Font.IsEmbeddable, watermark.Font.IsSubsettable,
                    watermark.Font.Bold, watermark.Font.Italic);
            }
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    // Save and restore bracket each cell, so translation and rotation do not
                    // accumulate across cells or leak into later drawing.
                    canvas.SaveState();
                    if (Math.Abs(origin.X) > float.Epsilon || Math.Abs(origin.Y) > float.Epsilon)
                    {
                        // The cell anchor is origin plus the step times the column and row.
                        // Example: origin (30, 40), stepX 100 and j = 2 give x = 230.
                        canvas.Translate(origin.X + stepX * j, origin.Y + stepY * i);
                    }
                    if (Math.Abs(angle) > float.Epsilon)
                    {
                        canvas.Rotate(angle);
                    }
                    StyleSettings style = new StyleSettings();
                    style.Mode = TextAlignment2.Center;
                    style.Border = VerticalAlignment2.Center;
                    // When Link is set, the text is filled and stroked using Outline and Link;
                    // otherwise it is only shown with Outline. In both cases it is centred on the
                    // translated origin.
                    if (watermark.Link != null)
                    {
                        canvas.FillAndStrokeFormattedText(watermark.Text, font, watermark.Outline, watermark.Link, 0f, 0f, style);
                    }
                    else
                    {
                        canvas.ShowFormattedText(watermark.Text, font, watermark.Outline, 0f, 0f, style);
                    }
                    canvas.RestoreState();
                }
            }
        }
    }
    /// <summary>
    /// The usable area is the content size minus 20, leaving 10 on each side. Diagonal angles are
    /// atan2(height, width) converted from radians to degrees. Example: content 612x792 gives
    /// 592x772 and about 52.5 degrees.
    /// </summary>
    private void ComputeWatermarkPlacement(Annotation page, string text, PdfFont2 baseFont, TextAlignment position, out float fontSize, out PointF origin,
        out float angle)
    {
        float pageWidth = page.ContentWidth - 20f;
        float pageHeight = page.ContentHeight - 20f;
        switch (position)
        {
            case TextAlignment.Custom:
            case TextAlignment.Tiled:
                // Custom and Tiled are placed by DrawWatermarks itself, so they are rejected here.
                throw new ArgumentException();
            case TextAlignment.TopLeft:
            case TextAlignment.BottomLeft:
            case TextAlignment.Center:
                angle = 0f;
                break;
            case TextAlignment.Vertical:
                angle = 90f;
                break;
            case TextAlignment.VerticalReversed:
                angle = -90f;
                break;
            case TextAlignment.Diagonal:
                angle = (float)(Math.Atan2(pageHeight, pageWidth) / 0.017453292519943295);
                break;
            case TextAlignment.DiagonalReversed:
                angle = -(float)(Math.Atan2(pageHeight, pageWidth) / 0.017453292519943295);
                break;
            default:
                throw new ArgumentOutOfRangeException("watermarkPositionType", position, null);
        }
        // The horizontal inset is 3% of the width, split evenly. Example: width 592 gives num
        // 17.76 and a layout rect at x 18.88 with width 574.24.
        float num = pageWidth * 0.03f;
        RectangleF layoutRectangle = new RectangleF(10f + num / 2f, 10f, pageWidth - num,
            pageHeight);
        PdfFont2 font = new PdfFont2(baseFont.Name, 9f, baseFont.IsEmbeddable, baseFont.IsSubsettable, baseFont.Bold,
            baseFont.Italic);
        // Text is measured at 9 points and scaled linearly to fill the longer dimension. Example:
        // 90 units wide at 9 points in a 574.24-wide rect gives 9 * 574.24 / 90, about 57.4.
        SizeF size = page.Renderer.MeasureText(text, font);
        if (size.Width > size.Height)
        {
            fontSize = 9f * layoutRectangle.Width / size.Width;
        }
        else
        {
            fontSize = 9f * layoutRectangle.Height / size.Height;
        }
        if (fontSize < 1f)
        {
            fontSize = 1f;
        }
        // The size is kept between 1 and the smaller side of the layout rect, so very short text
        // cannot grow beyond the area.
        fontSize = Math.Min(fontSize, Math.Min(layoutRectangle.Height, layoutRectangle.Width));
        PdfFont2 font2 = new PdfFont2(baseFont.Name, fontSize, baseFont.IsEmbeddable, baseFont.IsSubsettable, baseFont.Bold,
            baseFont.Italic);
        size = page.Renderer.MeasureText(text, font2);
        // By default the measured text box is centred in the layout rect. TopLeft and BottomLeft
        // then move it to the left edge, at the top or the bottom.
        RectangleF rectangleF = new RectangleF(layoutRectangle.Left + layoutRectangle.Width / 2f - size.Width / 2f,
            layoutRectangle.Top + layoutRectangle.Height / 2f - size.Height / 2f, size.Width, size.Height);
        if (position == TextAlignment.TopLeft)
        {
            rectangleF.X = layoutRectangle.Left;
            rectangleF.Y = layoutRectangle.Top;
        }
        else if (position == TextAlignment.BottomLeft)
        {
            rectangleF.X = layoutRectangle.Left;
            rectangleF.Y = layoutRectangle.Bottom - rectangleF.Height;
        }
        PointF[] array = new PointF[]
            {
                new PointF(rectangleF.Left, rectangleF.Top),
                new PointF(rectangleF.Right, rectangleF.Top),
                new PointF(rectangleF.Right, rectangleF.Bottom),
                new PointF(rectangleF.Left, rectangleF.Bottom)
            };
        // The four corners are rotated about the layout centre. The rotated top-left corner
        // becomes the origin; DrawWatermarks translates there and rotates by the same angle.
        if (Math.Abs(angle) > 0f)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.RotateAt(angle, new PointF(layoutRectangle.X + layoutRectangle.Width / 2f,
                layoutRectangle.Y + layoutRectangle.Height / 2f));
            matrix.TransformPoints(array);
        }
        origin = array[0];
    }
    /// <summary>
    /// The text box is measured at its own font size and rotated about its centre. The rotated
    /// corners' bounds decide how many cells fit with 10-unit gaps. Example: content width 612 and
    /// bounds width 100 give (602 / 110) = 5 columns, marginX (602 - 550) / 6 = 8.67 and stepX
    /// 118.67.
    /// </summary>
    private void ComputeTiledPlacement(Annotation page, string text, PdfFont2 font, float angle, out int rows, out int columns, out PointF origin, out float stepX, out float stepY)
    {
        SizeF size = page.Renderer.MeasureText(text, font);
        float num = 0f;
        float num2 = 0f;
        RectangleF layoutRectangle = new RectangleF(num, num2, size.Width, size.Height);
        PointF[] array = new PointF[]
            {
                new PointF(layoutRectangle.Left, layoutRectangle.Top),
                new PointF(layoutRectangle.Right, layoutRectangle.Top),
                new PointF(layoutRectangle.Right, layoutRectangle.Bottom),
                new PointF(layoutRectangle.Left, layoutRectangle.Bottom)
            };
        if (Math.Abs(angle) > 0f)
        {
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.RotateAt(angle, new PointF(layoutRectangle.X + layoutRectangle.Width / 2f, layoutRectangle.Y + layoutRectangle.Height / 2f));
            matrix.TransformPoints(array);
            // Point types 0 then 1 start a figure and join the remaining corners with lines, so
            // GetBounds returns the rotated box's bounding rectangle.
            using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath(array, new byte[]
                {
                    0,
                    1,
                    1,
                    1
                }))
            {
                layoutRectangle = graphicsPath.GetBounds();
            }
        }
        // The origin sits 10 units in from the rotated first corner. It is lowered by half the
        // bounds height, minus half the text height when the text is rotated.
        origin = new PointF(10f + array[0].X, 10f + array[0].Y);
        origin.Y += layoutRectangle.Height / 2f - ((Math.Abs(angle) > 0f) ? (size.Height / 2f) : 0f);
        // At least one row and one column are always produced, even when the text is larger than
        // the page.
        columns = Math.Max(1, (int)((page.ContentWidth - 10f) / (layoutRectangle.Width + 10f)));
        rows = Math.Max(1, (int)((page.ContentHeight - 10f) / (layoutRectangle.Height + 10f)));
        float marginX = (page.ContentWidth - 10f - (layoutRectangle.Width + 10f) * columns) / (columns + 1);
        stepX = marginX + layoutRectangle.Width + 10f;
        float marginY = (page.ContentHeight - 10f - (layoutRectangle.Height + 10f) * rows) / (rows + 1);
        stepY = marginY + layoutRectangle.Height + 10f;
        origin.X += marginX;
        // Adding the margins spreads the leftover space evenly, including before the first cell.
        origin.Y += marginY;
    }
    /// <summary>
    /// Pages are handled before outlines. Both must run before objects are visited, so destinations
    /// are written pointing at pages that are still present.
    /// </summary>
    private void FixReferences()
    {
        this.FixPageReferences();
        this.FixOutlineReferences();
    }
    /// <summary>
    /// Child elements are processed only on pages whose properties have a "Type" entry. The
    /// DownState and NormalState actions are processed for every page.
    /// </summary>
    private void FixPageReferences()
    {
        for (int i = 0; i < this.Pages.Count; i++)
        {
            PdfObject type = this.Pages[i].GetProperties()["Type"];
            if (type != null)
            {
                AnnotationCollection children = this.Pages[i].Children;
                for (int j = 0; j < children.Count; j++)
                {
                    LayoutElement element = children[j];
                    this.FixElementReferences(element);
                }
            }
            this.FixActionReferences(this.Pages[i].DownState);
            this.FixActionReferences(this.Pages[i].NormalState);
        }
    }
    /// <summary>
    /// A ShapeElement has its Brush destination and Pen action processed and then returns, so it is
    /// never also treated as a FormField. For a FormField, all fifteen action-valued properties are
    /// processed; other elements are untouched.
    /// </summary>
    private void FixElementReferences(LayoutElement element)
    {
        ShapeElement shape = element as ShapeElement;
        if (shape != null)
        {
            LabelPlacement brush = shape.Brush;
            if (brush != null)
            {
                this.FixDestination(brush);
            }
            this.FixActionReferences(shape.Pen);
            return;
        }
        FormField formField = element as FormField;
        if (formField != null)
        {
            this.FixActionReferences(((FieldGeometry)formField).BackgroundBrush);
            this.FixActionReferences(formField.LineBrush);
            this.FixActionReferences(formField.TextBrush);
            this.FixActionReferences(formField.FillBrush);
            this.FixActionReferences(formField.SelectedBrush);
            this.FixActionReferences(formField.PressedBrush);
            this.FixActionReferences(((FieldGeometry)formField).HighlightBrush);
            this.FixActionReferences(((FieldGeometry)formField).HoverBrush);
            this.FixActionReferences(formField.DisabledBrush);
            this.FixActionReferences(formField.ShadowBrush);
            this.FixActionReferences(formField.RollOverAppearance);
            this.FixActionReferences(formField.AlternateAppearance);
            this.FixActionReferences(formField.NormalAppearance);
            this.FixActionReferences(formField.DownAppearance);
            this.FixActionReferences(formField.FocusBrush);
        }
    }
    /// <summary>
    /// Null actions are ignored. A ReferenceNode's destination is processed, and child actions are
    /// walked recursively only when the action's config has a "Kids" entry.
    /// </summary>
    private void FixActionReferences(ActionBase action)
    {
        if (action == null)
        {
            return;
        }
        ReferenceNode reference = action as ReferenceNode;
        if (reference != null)
        {
            LabelPlacement value = reference.Value;
            if (value != null)
            {
                this.FixDestination(value);
            }
        }
        if (action.GetConfig()["Kids"] == null)
        {
            return;
        }
        for (int i = 0; i < action.Children.Count; i++)
        {
            this.FixActionReferences(action.Children[i]);
        }
    }
    /// <summary>
    /// The first entry of a destination's command array is its target page, and this method
    /// rewrites that entry. With no Shape, the target becomes PdfNull. If the shape's "Contents" is
    /// the very same object as the page collection's properties, the target is kept while the page
    /// is still in this collection. Otherwise the page is looked up by InstanceId and inserted, or
    /// PdfNull is inserted when it is not found.
    /// </summary>
    private void FixDestination(LabelPlacement destination)
    {
        if (destination == null)
        {
            return;
        }
        if (destination.Shape == null)
        {
            PdfArray commands = destination.GetCommands();
            commands.RemoveAt(0);
            commands.InsertAt(0, new PdfNull());
            return;
        }
        PdfObject contents = destination.Shape.GetProperties()["Contents"];
        PdfDictionary2 pagesProperties = this.Pages.GetProperties();
        // ReferenceEquals tests object identity, so an equal but separate dictionary takes the
        // lookup path below.
        if (ReferenceEquals(contents, pagesProperties))
        {
            if (this.Pages.FindPage(destination.Shape.GetProperties()) == null)
            {
                PdfArray commands2 = destination.GetCommands();
                commands2.RemoveAt(0);
                commands2.InsertAt(0, new PdfNull());
            }
            return;
        }
        PdfArray commands3 = destination.GetCommands();
        commands3.RemoveAt(0);
        Annotation page = this.Pages.FindPageByName(destination.Shape.InstanceId);
        if (page == null)
        {
            commands3.InsertAt(0, new PdfNull());
            return;
        }
        commands3.InsertAt(0, page.GetProperties());
    }
    /// <summary>
    /// Outlines are processed only when the catalog has a "Resources" entry; otherwise their
    /// destinations are written as they are.
    /// </summary>
    private void FixOutlineReferences()
    {
        PdfObject resources = this.catalog.GetPropertyBag()["Resources"];
        if (resources != null)
        {
            for (int i = 0; i < this.Outlines.Count; i++)
            {
                this.FixOutline(this.Outlines[i]);
            }
        }
    }
    /// <summary>
    /// Processes the outline's destination and action, then its children depth-first, so nested
    /// outline trees are fully covered.
    /// </summary>
    private void FixOutline(Outline2 outline)
    {
        if (outline.Paint != null)
        {
            this.FixDestination(outline.Paint);
        }
        if (outline.Stroke != null)
        {
            this.FixActionReferences(outline.Stroke);
        }
        for (int i = 0; i < outline.Children.Count; i++)
        {
            this.FixOutline(outline.Children[i]);
        }
    }
    /// <summary>
    /// The index must name an existing page and index + count must not pass the end; a count of
    /// zero is accepted. Example: with 10 pages, index 8 and count 3 give 11 &gt; 10 and throw.
    /// </summary>
    private PdfDocument2 ExtractPages(int index, int count)
    {
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        if (index >= this.Pages.Count)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException("extractingPageCount");
        }
        if (index + count > this.Pages.Count)
        {
            throw new ArgumentOutOfRangeException("extractingPageCount");
        }
        PdfDocument2 document = new PdfDocument2();
        int k = index;
        while (k - index < count)
        {
            document.Pages.Add(this.Pages[k]);
            k++;
        }
        // Clearing first removes the producer and date that the default constructor set, so the
        // copy holds only this document's info entries.
        document.DocumentInfo.GetStore().Clear();
        document.DocumentInfo.GetStore().CopyFrom(this.DocumentInfo.GetStore());
        return document;
    }
    /// <summary>
    /// Throws when the path is not an existing file, which includes directories and paths
    /// File.Exists cannot check; otherwise it does nothing.
    /// </summary>
    public void VerifyFile(string fileName)
    {
        if (!File.Exists(fileName))
        {
            throw new ArgumentException("File is not exists", "fileName");
        }
    }
    public void ImportFormData(string fileName)
    {
    }
    public void ExportFormData(string fileName)
    {
    }
    /// <summary>
    /// This document is passed as the target owner, and the negated ReuseResources flag controls
    /// how AppendPagesFrom treats resources.
    /// </summary>
    public void Append(PdfDocument2 document)
    {
        this.Pages.AppendPagesFrom(this, document.Pages, !this.ReuseResources);
    }
    /// <summary>
    /// Pages are appended in argument order: all of first, then all of second.
    /// </summary>
    public void Append(PdfDocument2 first, PdfDocument2 second)
    {
        this.Pages.AppendPagesFrom(this, first.Pages, !this.ReuseResources);
        this.Pages.AppendPagesFrom(this, second.Pages, !this.ReuseResources);
    }
    public void Append(PdfDocument2 first, PdfDocument2 second, PdfDocument2 third)
    {
        this.Pages.AppendPagesFrom(this, first.Pages, !this.ReuseResources);
        this.Pages.AppendPagesFrom(this, second.Pages, !this.ReuseResources);
        this.Pages.AppendPagesFrom(this, third.Pages, !this.ReuseResources);
    }
    /// <summary>
    /// Documents are appended in array order; an empty array leaves the page collection unchanged.
    /// </summary>
    public void Append(params PdfDocument2[] documents)
    {
        for (int i = 0; i < documents.Length; i++)
        {
            PdfDocument2 document = documents[i];
            this.Pages.AppendPagesFrom(this, document.Pages, !this.ReuseResources);
        }
    }
}
