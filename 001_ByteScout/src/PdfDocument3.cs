using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Bytescout.PDFRenderer;

/// <summary>
/// Base class for PDF documents.
/// </summary>
internal abstract class PdfDocument3 : IImageWriter, IDisposable, IDocument
{
    private LicenseManager2 options2 = new LicenseManager2();

    private string password = string.Empty;

    internal PdfDocument spineDocument;

    private Stream sourceStream;

    private string tag;

    /// <summary>
    /// The part of the page for sequential extraction or search.
    /// </summary>
    protected internal RectangleF bounds = RectangleF.Empty;

    /// <summary>
    /// Render settings used when no other settings are given.
    /// </summary>
    protected internal readonly RenderSettings defaultRenderOptions = new RenderSettings();

    protected PdfDocument3()
    {
    }

    protected PdfDocument3(string title, string author) : this()
    {
        this.Title = title;
        this.Author = author;
    }

    /// <summary>
    /// Occurs when a PDF document is in an ecrypted state and requires a password to decrypt it.
    /// </summary>
    public event PasswordRequestHandler PasswordRequested;

    /// <summary>
    /// Occurs when the document is opening.
    /// </summary>
    public event ProgressHandler Progress;

    /// <summary>
    /// Occurs when the PDF document cannot be decrypted with the current password.
    /// </summary>
    public event EventHandler PasswordInvalid;

    internal LicenseManager2 Options2
    {
        get
        {
            return this.options2;
        }

        set
        {
            this.options2 = value;
        }
    }

    [Browsable(false)]
    public string Title
    {
        get
        {
            return this.Options2.LicenseeName;
        }

        set
        {
            this.Options2.LicenseeName = value;
        }
    }

    [Browsable(false)]
    public string Author
    {
        get
        {
            return this.Options2.LicenseeCompany;
        }

        set
        {
            this.Options2.LicenseeCompany = value;
        }
    }

    /// <summary>
    /// Gets or sets PDF document password.
    /// </summary>
    [Description("PDF document password.")]
    public string Password2
    {
        get
        {
            return this.password;
        }

        set
        {
            this.password = value == null ? string.Empty : value;
        }
    }

    /// <summary>
    /// Text Extraction Library version.
    /// </summary>
    [Browsable(false)]
    public string Version
    {
        get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }

    [Browsable(false)]
    public LicenseReport Metadata
    {
        get { return this.Options2.BuildLicenseReport(); }
    }

    [Browsable(false)]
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
    /// Closes the current PDF document.
    /// </summary>
    public void Dispose()
    {
        this.Begin();
    }

    /// <summary>
    /// Closes the current PDF document
    /// </summary>
    public virtual void Begin()
    {
        if (this.spineDocument != null)
        {
            this.spineDocument.OnProgress = null;
            this.spineDocument.OnError = null;
            this.spineDocument.Dispose();
            this.spineDocument = null;
        }

        if (this.sourceStream != null)
        {
            this.sourceStream.Dispose();
            this.sourceStream = null;
        }
    }

    /// <summary>
    /// Opens the PDF document from a file.
    /// </summary>
    /// <param name="filePath">The path to the file.</param>
    /// <exception cref="DocumentException"></exception>
    public void Open(string filePath)
    {
        this.Begin();

        try
        {
            FileStream stream = File.OpenRead(filePath);
            this.sourceStream = stream;
            this.Feed(stream);
            this.spineDocument.FileName = filePath;
        }
        catch (DocumentException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new DocumentException(ResourceStrings.DecodeString("", 62389) + e.Message, e);
        }
    }

    /// <summary>
    /// Opens the PDF document from a stream.
    /// </summary>
    /// <param name="stream">The PDF document stream.</param>
    /// <exception cref="ExportCanceledException"></exception>
    public void Feed(Stream stream)
    {
        if (!object.ReferenceEquals(stream, sourceStream))
        {
            this.Begin();
        }

        try
        {
            bool canceled = false;
            OnProgress(RenderStage.Loading, 1.0, ref canceled);

            if (canceled)
                throw new ExportCanceledException();

            this.spineDocument = new PdfDocument();
            this.spineDocument.OnProgress = new PdfDocument.ProgressHandler(OnDocumentProgress);
            this.spineDocument.OnError = new PdfDocument.ErrorHandler(OnDocumentPasswordRequested);
            this.spineDocument.Load(stream, false);

            if (this.spineDocument.IsEncrypted)
            {
                // The document is encrypted, we need to choose a way to decrypt it
                PdfDocument2 FasterParser = null;
                Stream decryptedStream;
                try
                {
                    stream.Position = 0;
                    FasterParser = new PdfDocument2(stream, this.Password2);
                }
                catch (EncryptionException)
                {
                    // For unknown encryption schemes ask the user for its choice
                    string messageTpl = ResourceStrings.DecodeString("", 58501);
                    if (this.PasswordInvalid != null)
                    {
                        // Notify about the encryption problem
                        this.PasswordInvalid(this, EventArgs.Empty);

                        // The handler could update the encryption configuration, try to re-open the document again for future triaing
                        stream.Position = 0;
                        if (FasterParser != null)
                            FasterParser.Dispose();
                        try
                        {
                            FasterParser = new PdfDocument2(stream, Password2);
                        }
                        catch (EncryptionException)
                        {
                            throw new PasswordException(messageTpl);
                        }
                    }
                    else
                    {
                        throw new PasswordException(messageTpl);
                    }
                }

                FasterParser.Encryption.EncryptionType = EncryptionLevel.None; // Minimal parsing
                decryptedStream = new MemoryStream();
                FasterParser.Save(decryptedStream);
                FasterParser.Dispose(); // This should totally overwrite the document

                string filePath = this.spineDocument.FilePath;
                this.Begin();

                this.spineDocument = new PdfDocument();
                this.spineDocument.OnProgress = new PdfDocument.ProgressHandler(OnDocumentProgress);
                this.spineDocument.Load(decryptedStream, false);
                this.spineDocument.FilePath = filePath; // The document opened, that is not encrypted anymore
            }

            OnProgress(RenderStage.Loading, 100.0, ref canceled);
        }
        catch (CancelledException)
        {
            Begin();
            throw new ExportCanceledException();
        }
        catch (ParseException ex)
        {
            throw new RenderException2(ResourceStrings.DecodeString("", 63220) + ex.Message, ex);
        }
        catch (StreamException ex)
        {
            throw new RenderException2(ResourceStrings.DecodeString("", 63220) + ex.Message, ex);
        }
    }

    /// <summary>
    /// Returns count of pages in the PDF document
    /// </summary>
    public int Finish()
    {
        if (this.spineDocument == null)
            throw new DocumentException(ResourceStrings.DecodeString("", 62492));
        return this.spineDocument.Pages.Count;
    }

    /// <summary>
    /// Returns the size of the page.
    /// </summary>
    [ComVisible(false)]
    public RectangleF GetPageSize(int page)
    {
        return this.GetPageSize(page, false);
    }

    /// <summary>
    /// Returns the size of the page, optionally the cropped one.
    /// </summary>
    [ComVisible(false)]
    public RectangleF GetPageSize(int page, bool cropped)
    {
        if (this.spineDocument == null)
            throw new DocumentException(ResourceStrings.DecodeString("", 60888));
        if (!ImageHelpers.ContainsIndex(this.spineDocument.Pages, page))
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63736), ResourceStrings.DecodeString("", 59405));
        using (var currentPage = PdfPageRenderer.CreateForPage2(page, this.spineDocument, PdfUtil.ImageType.png))
        {
            var imageSize = currentPage.GetPageRectangle(cropped);
            return new RectangleF(0f, 0f, (float)Math.Round(imageSize.Width, 2), (float)Math.Round(imageSize.Height, 2));
        }
    }

    public float GetWidth(int page)
    {
        return 0.0f;
    }

    public float GetHeight(int page)
    {
        return 0.0f;
    }

    public float GetX(int page)
    {
        return this.GetPageSize(page).Width;
    }

    public float GetY(int page)
    {
        return this.GetPageSize(page).Height;
    }

    /// <summary>
    /// The part of the page for sequential extraction or search as left, top, width and height.
    /// </summary>
    public double[] BoundsValues
    {
        get
        {
            return new double[]
            {
                this.bounds.Left,
                this.bounds.Top,
                this.bounds.Width,
                this.bounds.Height
            };
        }

        set
        {
            this.PartRectangleF(value[0], value[1], value[2], value[3]);
        }
    }

    /// <summary>
    /// Gets or sets the part of the page for sequential extraction or search.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Utilize this property to specify the part of the page for sequential extraction or search.
    /// An empty rectnalge removes such filtering.
    /// </para>
    /// </remarks>
    [ComVisible(false)]
    public RectangleF Bounds
    {
        get { return this.bounds; }
        set { PartRectangleF(value); }
    }

    /// <summary>
    /// Sets the part of the page for sequential extraction or search.
    /// </summary>
    [ComVisible(false)]
    public void PartRectangleF(RectangleF rectangle)
    {
        this.bounds = rectangle;
    }

    /// <summary>
    /// Sets the part of the page for sequential extraction or search.
    /// </summary>
    /// <param name="left">The x-coordinate of the upper-left corner of the rectangle.</param>
    /// <param name="top">The y-coordinate of the upper-left corner of the rectangle.</param>
    /// <param name="width">The width of the rectangle.</param>
    /// <param name="height">The height of the rectangle.</param>
    public void PartRectangleF(float left, float top, float width, float height)
    {
        this.bounds = new RectangleF(left, top, width, height);
    }

    /// <summary>
    /// Sets the part of the page for sequential extraction or search.
    /// </summary>
    public void PartRectangleF(double left, double top, double width, double height)
    {
        this.bounds = new RectangleF((float)left, (float)top, (float)width, (float)height);
    }

    /// <summary>
    /// Removes the part of the page filter.
    /// </summary>
    public void Reset()
    {
        this.bounds = RectangleF.Empty;
    }

    /// <summary>
    /// Apply rectangle-based filter on rectangle.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="rectangle">Rectangle to apply filter to.</param>
    internal void ApplyRenderBounds(BlockLayout context, RectangleF rectangle)
    {
        bool needFilterRectangle = rectangle != (RectangleF)Rectangle.Empty;

        if (needFilterRectangle)
        {
            context.SetClipRegion(rectangle.Left,
                          rectangle.Top,
                          rectangle.Width,
                          rectangle.Height);
            context.IsPreview = true;
            return;
        }

        context.ResetClip();
        if (!context.Rotation)
        {
            context.IsPreview = false;
        }
    }

    private void OnDocumentProgress(double percent, ref bool cancel)
    {
        OnProgress(RenderStage.Loading, percent, ref cancel);
    }

    /// <summary>
    /// Invokes the Progress delegate of the subscriber.
    /// </summary>
    /// <param name="stage">The stage.</param>
    /// <param name="percent">The percent.</param>
    /// <param name="cancel">if set to <c>true</c> [cancel].</param>
    protected virtual void OnProgress(RenderStage stage, double percent, ref bool cancel)
    {
        ProgressHandler d = this.Progress;
        if (d != null)
        {
            percent = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
            d(this, stage, percent, ref cancel);
        }
    }

    private void OnDocumentPasswordRequested(string password, ref bool cancel)
    {
        OnPasswordRequested(password, ref cancel);
    }

    /// <summary>
    /// Invokes the PasswordRequested delegate of the subscriber.
    /// </summary>
    /// <param name="password">The password to decrypt the document.</param>
    /// <param name="cancel">if set to <c>true</c> [cancel].</param>
    protected virtual void OnPasswordRequested(string password, ref bool cancel)
    {
        PasswordRequestHandler pm = this.PasswordRequested;
        if (pm != null)
        {
            pm(this, password, ref cancel);
        }
    }

    /// <summary>
    /// Throws ArgumentException if specified file path is invalid
    /// </summary>
    /// <param name="filePath">Path to a file to validate</param>
    /// <exception cref="ArgumentException">In case file path is invalid</exception>
    public void SetFileName(string filePath)
    {
        if (!File.Exists(filePath))
            throw new ArgumentException(ResourceStrings.DecodeString("", 61528), ResourceStrings.DecodeString("", 60451));
    }

    public void SetPassword(string password)
    {
    }

    public void Encrypt(string password, RenderSettings settings = null)
    {
    }

    /// <summary>
    /// Builds a document holding the render settings that differ from their defaults.
    /// </summary>
    internal virtual Newtonsoft.Json.Linq.JObject BuildOptionsDocument(RenderSettings settings)
    {
        Newtonsoft.Json.Linq.JObject result = new Newtonsoft.Json.Linq.JObject();

        if (settings.TextSmoothingMode != default(GraphicsTransformationQuality))
        {
            result.Add(ResourceStrings.DecodeString("", 60200), settings.TextSmoothingMode.ToString());
        }

        if (settings.VectorSmoothingMode != default(GraphicsTransformationQuality))
        {
            result.Add(ResourceStrings.DecodeString("", 61022), settings.VectorSmoothingMode.ToString());
        }

        if (settings.ImageInterpolationMode != default)
        {
            result.Add(ResourceStrings.DecodeString("", 63309), settings.ImageInterpolationMode.ToString());
        }

        if (!settings.RenderText)
        {
            result.Add(ResourceStrings.DecodeString("", 60329), settings.RenderText);
        }

        if (!settings.RenderVector)
        {
            result.Add(ResourceStrings.DecodeString("", 61010), settings.RenderVector);
        }

        if (!settings.RenderImages)
        {
            result.Add(ResourceStrings.DecodeString("", 60575), settings.RenderImages);
        }

        if (!settings.RenderCurves)
        {
            result.Add(ResourceStrings.DecodeString("", 62895), settings.RenderCurves);
        }

        if (settings.JpegQuality != 80)
        {
            result.Add(ResourceStrings.DecodeString("", 58852), settings.JpegQuality);
        }

        if (settings.TiffCompression != TIFFCompression.LZW)
        {
            result.Add(ResourceStrings.DecodeString("", 63437), settings.TiffCompression.ToString());
        }

        if (settings.OutputRotation != default)
        {
            result.Add(ResourceStrings.DecodeString("", 57507), settings.OutputRotation.ToString());
        }

        if (settings.BitsPerPixel != ImageBitsPerPixel.BPP24)
        {
            result.Add(ResourceStrings.DecodeString("", 61437), settings.BitsPerPixel.ToString());
        }

        if (settings.OneBitAlgorithm != default)
        {
            result.Add(ResourceStrings.DecodeString("", 59136), settings.OneBitAlgorithm.ToString());
        }

        if (settings.FontHinting != default)
        {
            result.Add(ResourceStrings.DecodeString("", 60433), settings.FontHinting.ToString());
        }

        if (settings.OutputResolution > 0f)
        {
            result.Add(ResourceStrings.DecodeString("", 57974), settings.OutputResolution);
        }

        if (settings.NightMode)
        {
            result.Add(ResourceStrings.DecodeString("", 57953), settings.NightMode);
        }

        return result;
    }

    /// <summary>
    /// Writes the render settings to a file.
    /// </summary>
    public void ExportOptions(string name, string filePath, RenderSettings settings = null, bool indent = false, bool singleQuotes = false, bool bare = false)
    {
        File.WriteAllText(filePath, ExportOptions(name, settings, indent, singleQuotes, bare));
    }

    /// <summary>
    /// Returns the render settings as text.
    /// </summary>
    public string ExportOptions(string name, RenderSettings settings = null, bool indent = false, bool singleQuotes = false, bool bare = false)
    {
        Newtonsoft.Json.Linq.JObject document = BuildOptionsDocument(settings ?? this.defaultRenderOptions);
        if (!bare)
        {
            document = new Newtonsoft.Json.Linq.JObject
            {
                new Newtonsoft.Json.Linq.JProperty(ResourceStrings.DecodeString("", 61481), new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject
                    {
                        new Newtonsoft.Json.Linq.JProperty(name, document)
                    }
                })
            };
        }

        StringBuilder builder = new StringBuilder();
        using (StringWriter stringWriter = new StringWriter(builder))
        {
            using (Newtonsoft.Json.JsonTextWriter writer = new Newtonsoft.Json.JsonTextWriter(stringWriter))
            {
                writer.Formatting = indent ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
                writer.Culture = CultureInfo.InvariantCulture;
                if (singleQuotes)
                {
                    writer.QuoteChar = '\'';
                }

                Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                serializer.Serialize(writer, document);
                return builder.ToString();
            }
        }
    }

    internal void ApplyOptions(RenderSettings settings)
    {
    }

    public delegate void PasswordRequestHandler(object sender, string password, ref bool cancel);

    public delegate void ProgressHandler(object sender, RenderStage stage, double percent, ref bool cancel);
}
