/*
 * Wraps one page dictionary and exposes the page's size, rotation, boxes, content, annotations,
 * thumbnail, header and footer as properties that read from and write back to that dictionary.
 * Content graphics, resources, annotations and form properties are built lazily on first access,
 * and their loaders add a fresh entry when the dictionary has none, so merely reading a property
 * can change the page. Box setters map a rectangle given in the rotated view back to unrotated
 * coordinates and store it as a four-number array. CloneForDocument either adopts an unowned page
 * into a document or builds a copy when the page already belongs to one.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

internal class Page
{
    private ImageAsset thumbnail;
    private PdfGraphics content;
    private ExportProfile resources;
    private AnnotationCollection elements;
    private ImageProperties form;
    private readonly PdfDictionary2 pageDictionary;
    /// <summary>
    /// Owning document; it stays null for pages made by the public constructors until
    /// CloneForDocument adopts them.
    /// </summary>
    private PdfDocument3 document;
    private Action2 header;
    private Action2 footer;
    private ObjectCollection2 marks;
    /// <summary>
    /// A new GUID string per instance; CloneForDocument and CopyElementsTo copy it to the other
    /// page, so both then share one Id.
    /// </summary>
    private string id = Guid.NewGuid().ToString();

    [ComVisible(false)]
    public ItemList<ImageAsset> Thumbnails
    {
        get
        {
            // Goes through Resources, so the first call may create the resources entry in the page
            // dictionary.
            return Resources.Resources;
        }
    }

    public float Width
    {
        get
        {
            return Bounds.Width;
        }
        set
        {
            // Zero or negative widths are rejected before any box is rewritten.
            if (value <= 0f)
            {
                throw new ArgumentException();
            }
            SetWidth(value);
        }
    }

    public float Height
    {
        get
        {
            return Bounds.Height;
        }
        set
        {
            if (value <= 0f)
            {
                throw new ArgumentException();
            }
            SetHeight(value);
        }
    }

    public IconType Rotation
    {
        get
        {
            // The stored number is mapped to a rotation kind by PdfEnumMapper; the setter below
            // stores the reverse mapping.
            return PdfEnumMapper.RealToRotationAngleKind(pageDictionary[StringTable.Get(287124)] as PdfNumber);
        }
        set
        {
            pageDictionary.Set(StringTable.Get(287123), PdfEnumMapper.RotationAngleKindToReal(value));
        }
    }

    public PdfGraphics Content
    {
        get
        {
            // The first access rewrites the page's content entry (see CreateContent), so reading
            // this property alone changes what gets saved.
            if (content == null)
            {
                CreateContent();
            }
            return content;
        }
    }

    public AnnotationCollection Elements
    {
        get
        {
            if (elements == null)
            {
                LoadElements();
            }
            return elements;
        }
        private set
        {
            elements = value;
            // Stores the collection's backing array in the dictionary so the page and the
            // collection share the same annotation list.
            pageDictionary.Set(StringTable.Get(287210), value.GetElements());
        }
    }

    public ImageAsset Thumbnail
    {
        get
        {
            if (thumbnail == null)
            {
                // When no thumbnail stream exists the field stays null, so every later get repeats
                // the lookup.
                LoadThumbnail();
            }
            return thumbnail;
        }
        set
        {
            thumbnail = value;
            // Assigning null removes the entry rather than storing an empty one.
            if (thumbnail == null)
            {
                pageDictionary.Remove(StringTable.Get(287201));
                return;
            }
            pageDictionary.Set(StringTable.Get(287201), thumbnail.GetMetadata());
        }
    }

    public Action2 Header
    {
        get
        {
            if (header == null)
            {
                // If the page has no header entry the field stays null and each get retries the
                // lookup.
                LoadHeaderFooter(StringTable.Get(287231));
            }
            return header;
        }
        set
        {
            // SetHeaderFooter stores a copy bound to this page's document, not the given instance.
            SetHeaderFooter(value, StringTable.Get(287225));
        }
    }

    public Action2 Footer
    {
        get
        {
            if (footer == null)
            {
                LoadHeaderFooter(StringTable.Get(287227));
            }
            return footer;
        }
        set
        {
            SetHeaderFooter(value, StringTable.Get(287221));
        }
    }

    public ObjectCollection2 Marks
    {
        get
        {
            return marks;
        }
        private set
        {
            marks = value;
        }
    }

    internal PageCollection Style
    {
        set
        {
            pageDictionary.Set(StringTable.Get(287223), value.GetDictionary());
        }
    }

    internal ExportProfile Resources
    {
        get
        {
            if (resources == null)
            {
                // May add an empty resource dictionary to the page when none is present.
                LoadResources();
            }
            return resources;
        }
    }

    internal RectangleF Bounds
    {
        get
        {
            // Combines the media and crop boxes into their overlap in size; for example MediaBox
            // (0,0,612,792) and CropBox (10,10,500,700) give width 500, height 700, X 10, Y 10.
            RectangleF bounds = default(RectangleF);
            RectangleF mediaBox = MediaBox;
            RectangleF cropBox = CropBox;
            // A missing media box falls back to the crop box, which itself falls back to the media
            // box, so with neither present the result is empty.
            if (mediaBox.IsEmpty)
            {
                mediaBox = cropBox;
            }
            bounds.Width = Math.Min(mediaBox.Width, cropBox.Width);
            bounds.Height = Math.Min(mediaBox.Height, cropBox.Height);
            // MaxPositive prefers a non-negative origin when the two signs differ.
            bounds.X = MaxPositive(mediaBox.X, cropBox.X);
            bounds.Y = MaxPositive(mediaBox.Y, cropBox.Y);
            return bounds;
        }
    }

    internal RectangleF MediaBox
    {
        get
        {
            return ReadRectangle(pageDictionary[StringTable.Get(287182)] as PdfArray);
        }
    }

    internal RectangleF CropBox
    {
        get
        {
            RectangleF box = ReadRectangle(pageDictionary[StringTable.Get(287175)] as PdfArray);
            // A missing or unreadable entry reads as Empty, as does a stored box of all zeros, and
            // then the media box is used instead.
            if (box == RectangleF.Empty)
            {
                return MediaBox;
            }
            return box;
        }
    }

    public void InsetCropBox(float horizontal, float vertical)
    {
        RectangleF box;
        // The inset is measured from the crop box; if it would collapse the box, nothing is
        // written.
        if (TryInsetCropBox(horizontal, vertical, out box))
        {
            ApplyCropBox(box);
        }
    }

    public void SetCropBoxBounds(float x, float y, float width, float height)
    {
        ApplyCropBox(new RectangleF(x, y, width, height));
    }

    [ComVisible(false)]
    public void ApplyCropBox(RectangleF rectangle)
    {
        // Rectangles arrive in rotated page coordinates and are stored unrotated as [x1 y1 x2 y2].
        pageDictionary.Set(StringTable.Get(287199), ToArray(ToUnrotatedBox(rectangle)));
    }

    internal RectangleF BleedBox
    {
        get
        {
            // Falls back to the crop box, which in turn may fall back to the media box.
            RectangleF box = ReadRectangle(pageDictionary[StringTable.Get(287191)] as PdfArray);
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    public void InsetBleedBox(float horizontal, float vertical)
    {
        RectangleF box;
        // Bleed, trim and art insets all start from the crop box, not from their own current box.
        if (TryInsetCropBox(horizontal, vertical, out box))
        {
            ApplyBleedBox(box);
        }
    }

    public void SetBleedBoxBounds(float x, float y, float width, float height)
    {
        ApplyBleedBox(new RectangleF(x, y, width, height));
    }

    [ComVisible(false)]
    public void ApplyBleedBox(RectangleF rectangle)
    {
        pageDictionary.Set(StringTable.Get(287016), ToArray(ToUnrotatedBox(rectangle)));
    }

    internal RectangleF TrimBox
    {
        get
        {
            // Same fallback chain as BleedBox: trim box, then crop box, then media box.
            RectangleF box = ReadRectangle(pageDictionary[StringTable.Get(287009)] as PdfArray);
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    public void InsetTrimBox(float horizontal, float vertical)
    {
        RectangleF box;
        if (TryInsetCropBox(horizontal, vertical, out box))
        {
            ApplyTrimBox(box);
        }
    }

    public void SetTrimBoxBounds(float x, float y, float width, float height)
    {
        ApplyTrimBox(new RectangleF(x, y, width, height));
    }

    [ComVisible(false)]
    public void ApplyTrimBox(RectangleF rectangle)
    {
        pageDictionary.Set(StringTable.Get(287033), ToArray(ToUnrotatedBox(rectangle)));
    }

    internal RectangleF ArtBox
    {
        get
        {
            // Same fallback chain as BleedBox: art box, then crop box, then media box.
            RectangleF box = ReadRectangle(pageDictionary[StringTable.Get(287025)] as PdfArray);
            if (box == RectangleF.Empty)
            {
                return CropBox;
            }
            return box;
        }
    }

    public void InsetArtBox(float horizontal, float vertical)
    {
        RectangleF box;
        if (TryInsetCropBox(horizontal, vertical, out box))
        {
            ApplyArtBox(box);
        }
    }

    public void SetArtBoxBounds(float x, float y, float width, float height)
    {
        ApplyArtBox(new RectangleF(x, y, width, height));
    }

    [ComVisible(false)]
    public void ApplyArtBox(RectangleF rectangle)
    {
        pageDictionary.Set(StringTable.Get(286984), ToArray(ToUnrotatedBox(rectangle)));
    }

    internal ImageProperties Form
    {
        get
        {
            if (form == null)
            {
                // Creates and stores an empty properties dictionary when the page has none.
                LoadForm();
            }
            return form;
        }
    }

    internal string Id
    {
        get
        {
            return id;
        }
    }

    public Page(float width, float height)
    {
        if (width <= 0f)
        {
            // Both sizes must be strictly positive; the box is stored from the origin as [0 0
            // width height].
            throw new ArgumentOutOfRangeException(StringTable.Get(286983));
        }
        if (height <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(287005));
        }
        pageDictionary = new PdfDictionary2();
        pageDictionary.Set(StringTable.Get(286996), new PdfName(StringTable.Get(286993)));
        pageDictionary.Set(StringTable.Get(287086), CreateArray(0f, 0f, width, height));
        // Every constructor creates Marks, so it is never null after construction.
        Marks = new ObjectCollection2();
    }

    public Page(float width, float height, Units unitOfMeasure)
    {
        if (width <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(287079));
        }
        if (height <= 0f)
        {
            throw new ArgumentOutOfRangeException(StringTable.Get(287101));
        }
        float pointWidth;
        float pointHeight;
        // Converts to points at 72 per inch; for example 210 millimeters gives 210 / 25.4 * 72,
        // about 595.3 points. Document units are taken as 1/300, Pixel as 1/96, Pixel120Dpi as
        // 1/120 and Pixel20Dpi as 1/20 of an inch, and any other unit is used as given.
        switch (unitOfMeasure)
        {
            case Units.Inch:
                pointWidth = width * 72f;
                pointHeight = height * 72f;
                break;
            case Units.Millimeter:
                pointWidth = width / 25.4f * 72f;
                pointHeight = height / 25.4f * 72f;
                break;
            case Units.Centimeter:
                pointWidth = width / 2.54f * 72f;
                pointHeight = height / 2.54f * 72f;
                break;
            case Units.Pixel:
                pointWidth = width / 96f * 72f;
                pointHeight = height / 96f * 72f;
                break;
            case Units.Pixel120Dpi:
                pointWidth = width / 120f * 72f;
                pointHeight = height / 120f * 72f;
                break;
            case Units.Pixel20Dpi:
                pointWidth = width / 20f * 72f;
                pointHeight = height / 20f * 72f;
                break;
            case Units.Document:
                pointWidth = width / 300f * 72f;
                pointHeight = height / 300f * 72f;
                break;
            default:
                pointWidth = width;
                pointHeight = height;
                break;
        }
        pageDictionary = new PdfDictionary2();
        pageDictionary.Set(StringTable.Get(287092), new PdfName(StringTable.Get(287089)));
        pageDictionary.Set(StringTable.Get(287054), CreateArray(0f, 0f, pointWidth, pointHeight));
        Marks = new ObjectCollection2();
    }

    public Page(PageFormat pageSize, PageOrientation orientation)
    {
        pageDictionary = new PdfDictionary2();
        pageDictionary.Set(StringTable.Get(287047), new PdfName(StringTable.Get(287068)));
        // The size comes from PageSizing for the chosen format and orientation and is stored
        // through ToArray.
        pageDictionary.Set(StringTable.Get(287065), ToArray(PageSizing.GetPageSize(pageSize, orientation)));
        Marks = new ObjectCollection2();
    }

    public Page(PageFormat pageSize) : this(pageSize, PageOrientation.Portrait)
    {
    }

    /// <summary>
    /// Wraps an existing dictionary without validating it; the page is owned by the given document
    /// from the start.
    /// </summary>
    internal Page(PdfDictionary2 dictionary, PdfDocument3 owner)
    {
        pageDictionary = dictionary;
        document = owner;
        Marks = new ObjectCollection2();
    }

    public string ExtractText()
    {
        try
        {
            // Any exception during extraction is swallowed and an empty string is returned.
            return TextExtractor.Extract(pageDictionary[StringTable.Get(287058)], Resources);
        }
        catch
        {
            return "";
        }
    }

    public ImageContent Export()
    {
        // Builds one decoded byte stream of the page's drawing content: a two-byte prefix, then
        // each content stream in order.
        MemoryStream output = new MemoryStream();
        output.WriteByte((byte)113);
        output.WriteByte((byte)10);
        byte[] buffer = new byte[4096];
        PdfObject contents = pageDictionary[StringTable.Get(288427)];
        // The content entry may be a single stream or an array of streams; parts that are not
        // streams are skipped by CopyStream.
        if (contents is PdfStream2)
        {
            CopyStream(contents as PdfStream2, buffer, output);
        }
        else if (contents is PdfArray)
        {
            PdfArray parts = contents as PdfArray;
            for (int index = 0; index < parts.Count; index++)
            {
                CopyStream(parts[index] as PdfStream2, buffer, output);
                // A separator byte follows each array part so operators at the end of one part and
                // the start of the next stay apart.
                output.WriteByte((byte)10);
            }
        }
        // Resources are cloned so the returned content does not share the page's resource object.
        return new ImageContent(output, Resources.Clone() as ExportProfile, Width, Height);
    }

    public void CopyElementsTo(Page target, float x, float y, float width, float height, IconType rotation = IconType.Rotate0)
    {
        if (target == null)
        {
            throw new CacheException(StringTable.Get(288444));
        }
        if (width <= 0f || height <= 0f)
        {
            throw new CacheException(StringTable.Get(288414));
        }
        // Only link annotations are copied; every other annotation kind is skipped.
        foreach (AnnotationBase annotation in Elements)
        {
            if (!(annotation is LinkAnnotation))
            {
                continue;
            }
            float oldLeft = annotation.Left;
            float oldBottom = annotation.Bottom;
            float oldWidth = annotation.Width;
            float oldHeight = annotation.Height;
            // Scale factors map this page's size onto the target rectangle; for example a 612-wide
            // page placed into width 306 gives scaleX 0.5.
            float scaleX = width / Width;
            float scaleY = height / Height;
            float x1 = x + annotation.Left * scaleX;
            float y1 = y + annotation.Bottom * scaleY;
            float x2 = x1 + annotation.Width * scaleX;
            float y2 = y1 + annotation.Height * scaleY;
            // Rotation cases use this page's Width and Height; for Rotate90 with Height 792 and a
            // scaled rectangle from y1 100 to y2 150, Left becomes 642.
            switch (rotation)
            {
                case IconType.Rotate90:
                    annotation.Left = Height - y2;
                    annotation.Bottom = x1;
                    annotation.Width = y2 - y1;
                    annotation.Height = x2 - x1;
                    break;
                case IconType.Rotate180:
                    annotation.Left = Width - x2;
                    annotation.Bottom = Height - y2;
                    annotation.Width = x2 - x1;
                    annotation.Height = y2 - y1;
                    break;
                case IconType.Rotate270:
                    annotation.Left = y1;
                    annotation.Bottom = Width - x2;
                    annotation.Width = y2 - y1;
                    annotation.Height = x2 - x1;
                    break;
                default:
                    annotation.Left = x1;
                    annotation.Bottom = y1;
                    annotation.Width = x2 - x1;
                    annotation.Height = y2 - y1;
                    break;
            }
            // The annotation's coordinates are changed only for the Add call and then put back, so
            // this page keeps its own layout.
            target.Elements.Add(annotation);
            annotation.Left = oldLeft;
            annotation.Bottom = oldBottom;
            annotation.Width = oldWidth;
            annotation.Height = oldHeight;
        }
        if (id != null)
        {
            target.id = id;
        }
    }

    internal PdfDictionary2 GetPageDictionary()
    {
        return pageDictionary;
    }

    internal Page CloneForDocument(PdfDocument3 targetDocument)
    {
        // An unowned page is adopted: it and its header, footer and annotations are bound to the
        // target document, and the same instance is returned.
        if (document == null)
        {
            document = targetDocument;
            if (footer != null)
            {
                footer.SetDocument(targetDocument);
            }
            if (header != null)
            {
                header.SetDocument(targetDocument);
            }
            if (pageDictionary[StringTable.Get(288487)] is PdfArray)
            {
                // Elements is read only when an annotation array exists, so adoption never adds an
                // empty one.
                for (int index = 0; index < Elements.Count; index++)
                {
                    Elements[index].SetDocument(targetDocument);
                    if (Elements[index] is Annotation3)
                    {
                        // Annotation3 elements must also be registered with the document after
                        // being bound to it.
                        document.Register(Elements[index] as Annotation3);
                    }
                }
            }
            return this;
        }
        // A page that already has an owner is copied: the dictionary is copied through
        // SettingsCopier and annotations are copied for the target document.
        Page copy = new Page(SettingsCopier.CopySettings(GetPageDictionary()), targetDocument);
        if (pageDictionary[StringTable.Get(288487)] is PdfArray)
        {
            copy.Elements = Elements.Copy(targetDocument, this);
        }
        // Reading Footer and Header here may load them from the dictionary; the copy's setters
        // then clone them for the copy's document.
        if (Footer != null)
        {
            copy.Footer = Footer;
        }
        if (Header != null)
        {
            copy.Header = Header;
        }
        copy.id = id;
        return copy;
    }

    /// <summary>
    /// Shrinks the crop box by the total horizontal and vertical amount, half from each side; for
    /// example X 0, Right 612 and horizontal 72 give x 36 and width 540.
    /// </summary>
    private bool TryInsetCropBox(float horizontal, float vertical, out RectangleF result)
    {
        RectangleF box = CropBox;
        result = RectangleF.Empty;
        float left = box.X;
        float bottom = box.Y;
        float right = box.Right;
        float top = box.Bottom;
        float x;
        float y;
        float width;
        float height;
        if (right > left)
        {
            // Fails when the inset is not smaller than the span, so a box can never shrink to zero
            // or turn inside out.
            if (!(right - left > horizontal))
            {
                return false;
            }
            x = left + horizontal / 2f;
            width = right - horizontal / 2f - x;
        }
        else
        {
            if (!(left - right > horizontal))
            {
                return false;
            }
            x = left - horizontal / 2f;
            width = right + horizontal / 2f - x;
        }
        if (top > bottom)
        {
            if (!(top - bottom > vertical))
            {
                return false;
            }
            y = bottom + vertical / 2f;
            height = top - vertical / 2f - y;
        }
        else
        {
            if (!(bottom - top > vertical))
            {
                return false;
            }
            y = bottom - vertical / 2f;
            height = top + vertical / 2f - y;
        }
        result = new RectangleF(x, y, width, height);
        return true;
    }

    /// <summary>
    /// Maps a rectangle seen in the rotated view back to the unrotated page; for Rotate90 with
    /// Width 612, the rectangle (10,20,100,50) becomes (542,10,50,100), with width and height
    /// swapped.
    /// </summary>
    private RectangleF ToUnrotatedBox(RectangleF rectangle)
    {
        switch (Rotation)
        {
            case IconType.Rotate0:
                return new RectangleF(rectangle.Left, rectangle.Top, rectangle.Right - rectangle.Left, rectangle.Bottom - rectangle.Top);
            case IconType.Rotate90:
                return new RectangleF(Width - rectangle.Bottom, rectangle.Left, rectangle.Bottom - rectangle.Top, rectangle.Right - rectangle.Left);
            case IconType.Rotate180:
                return new RectangleF(Width - rectangle.Right, Height - rectangle.Bottom, rectangle.Right - rectangle.Left, rectangle.Bottom - rectangle.Top);
            case IconType.Rotate270:
                return new RectangleF(rectangle.Top, Height - rectangle.Right, rectangle.Bottom - rectangle.Top, rectangle.Right - rectangle.Left);
            // Unrecognized rotation values ignore the given rectangle and return the current crop
            // box.
            default:
                return CropBox;
        }
    }

    /// <summary>
    /// Puts a new two-byte stream first in the content array so it runs before every existing part.
    /// </summary>
    private void InsertSaveState(PdfArray contents)
    {
        MemoryStream data = new MemoryStream(2);
        data.WriteByte((byte)113);
        data.WriteByte((byte)13);
        PdfStream2 stream = new PdfStream2(new PdfDictionary2(), data);
        contents.Insert(0, stream);
    }

    /// <summary>
    /// Appends a new stream after the existing parts and makes it the target of the PdfGraphics, so
    /// new drawing comes after the page's original content.
    /// </summary>
    private void AppendContentStream(PdfArray contents)
    {
        MemoryStream data = new MemoryStream();
        data.WriteByte((byte)81);
        data.WriteByte((byte)13);
        data.WriteByte((byte)113);
        data.WriteByte((byte)13);
        data.WriteByte((byte)81);
        PdfStream2 stream = new PdfStream2(new PdfDictionary2(), data);
        contents.Add(stream);
        // The graphics object writes into the same MemoryStream that backs the appended stream,
        // sized to the page's current Bounds.
        content = new PdfGraphics(data, Resources, Bounds);
        content.textPage = this;
        // Drawing errors are routed to OnContentError, which records them in the form properties.
        content.ErrorOccurred += OnContentError;
    }

    private void CreateContent()
    {
        PdfObject contents = pageDictionary[StringTable.Get(288510)];
        PdfArray parts = contents as PdfArray;
        // An existing array is changed in place, since it is the same object the dictionary holds,
        // so no Set call is needed.
        if (parts != null)
        {
            InsertSaveState(parts);
            AppendContentStream(parts);
            return;
        }
        if (contents is PdfStream2)
        {
            // A single stream is wrapped into a new array between the prefix stream and the
            // drawing stream, and the array replaces it in the dictionary.
            PdfArray wrapped = new PdfArray();
            InsertSaveState(wrapped);
            wrapped.Add(contents);
            AppendContentStream(wrapped);
            pageDictionary.Set(StringTable.Get(288510), wrapped);
            return;
        }
        // A page without content gets one new stream that serves as the drawing target.
        PdfArray created = new PdfArray();
        PdfStream2 stream = new PdfStream2();
        MemoryStream data = stream.GetData();
        data.WriteByte((byte)113);
        data.WriteByte((byte)13);
        data.WriteByte((byte)81);
        created.Add(stream);
        pageDictionary.Set(StringTable.Get(288510), created);
        content = new PdfGraphics(data, Resources, Bounds);
        content.textPage = this;
        content.ErrorOccurred += OnContentError;
    }

    private void OnContentError(object sender, DataEventArgs e)
    {
        // Reading Form may first create and store the form properties dictionary.
        Form.Setting = e.Payload;
        Form.UseGamma = true;
    }

    private void LoadThumbnail()
    {
        PdfStream2 stream = pageDictionary[StringTable.Get(288503)] as PdfStream2;
        if (stream != null)
        {
            thumbnail = new ImageAsset(stream);
        }
    }

    private void LoadResources()
    {
        // A missing resource dictionary is replaced by a new one stored in the page, so later
        // additions are saved with the page.
        PdfDictionary2 dictionary = pageDictionary[StringTable.Get(288461)] as PdfDictionary2;
        if (dictionary == null)
        {
            resources = new ExportProfile();
            pageDictionary.Set(StringTable.Get(288461), resources.Root);
            return;
        }
        resources = new ExportProfile(dictionary);
    }

    private void LoadElements()
    {
        // Existing annotation arrays are wrapped; otherwise a new empty collection is created and
        // its array stored in the page.
        PdfArray array = pageDictionary[StringTable.Get(288455)] as PdfArray;
        if (array != null)
        {
            elements = new AnnotationCollection(array, document, this);
            return;
        }
        elements = new AnnotationCollection(document, this);
        pageDictionary.Set(StringTable.Get(288455), elements.GetElements());
    }

    private void LoadForm()
    {
        PdfDictionary2 dictionary = pageDictionary[StringTable.Get(288478)] as PdfDictionary2;
        if (dictionary != null)
        {
            form = new ImageProperties(dictionary);
            return;
        }
        form = new ImageProperties();
        pageDictionary.Set(StringTable.Get(288478), form.GetProperties());
    }

    private void SetWidth(float width)
    {
        // Keeps the left edge and Y fixed and changes only the width; the crop entry is rewritten
        // only if present, the other box entry always.
        RectangleF bounds = Bounds;
        PdfArray cropBox = pageDictionary[StringTable.Get(288468)] as PdfArray;
        if (cropBox != null)
        {
            pageDictionary.Set(StringTable.Get(288468), CreateArray(bounds.Left, bounds.Top, width, bounds.Height));
        }
        pageDictionary.Set(StringTable.Get(288300), CreateArray(bounds.Left, bounds.Top, width, bounds.Height));
        // The graphics object, if it already exists, is told the new Bounds so drawing follows the
        // resized page.
        if (content != null)
        {
            content.SetBounds(Bounds);
        }
    }

    private void SetHeight(float height)
    {
        RectangleF bounds = Bounds;
        PdfArray cropBox = pageDictionary[StringTable.Get(288293)] as PdfArray;
        if (cropBox != null)
        {
            // Keeps the upper edge fixed and moves Y; for example bounds (0,0,612,792) with height
            // 500 store [0 292 612 792].
            pageDictionary.Set(StringTable.Get(288293), CreateArray(bounds.Left, bounds.Bottom - height, bounds.Width, height));
        }
        pageDictionary.Set(StringTable.Get(288317), CreateArray(bounds.Left, bounds.Bottom - height, bounds.Width, height));
        if (content != null)
        {
            content.SetBounds(Bounds);
        }
    }

    /// <summary>
    /// Reads [x1 y1 x2 y2] into a rectangle of width x2 - x1 and height y2 - y1; a null array, a
    /// short array or a non-number entry yields Empty.
    /// </summary>
    private static RectangleF ReadRectangle(PdfArray array)
    {
        if (array == null)
        {
            return RectangleF.Empty;
        }
        try
        {
            float x1 = (float)((PdfNumber)array[0]).GetValue();
            float y1 = (float)((PdfNumber)array[1]).GetValue();
            float x2 = (float)((PdfNumber)array[2]).GetValue();
            float y2 = (float)((PdfNumber)array[3]).GetValue();
            return new RectangleF(x1, y1, x2 - x1, y2 - y1);
        }
        catch
        {
            return RectangleF.Empty;
        }
    }

    /// <summary>
    /// Inverse of ReadRectangle: stores the two corners x, y and x + width, y + height.
    /// </summary>
    private static PdfArray CreateArray(float x, float y, float width, float height)
    {
        PdfArray array = new PdfArray();
        array.Add(new PdfNumber(x));
        array.Add(new PdfNumber(y));
        array.Add(new PdfNumber(x + width));
        array.Add(new PdfNumber(y + height));
        return array;
    }

    private static PdfArray ToArray(RectangleF rectangle)
    {
        PdfArray array = new PdfArray();
        array.Add(new PdfNumber(rectangle.X));
        array.Add(new PdfNumber(rectangle.Y));
        array.Add(new PdfNumber(rectangle.Right));
        array.Add(new PdfNumber(rectangle.Bottom));
        return array;
    }

    private void LoadHeaderFooter(string key)
    {
        // With no container dictionary, nothing is loaded and the cached value stays null.
        PdfDictionary2 entries = pageDictionary[StringTable.Get(288310)] as PdfDictionary2;
        if (entries == null)
        {
            return;
        }
        PdfDictionary2 entry = entries[key] as PdfDictionary2;
        if (entry != null)
        {
            AssignHeaderFooter(Action2.Create(entry, document), key);
        }
    }

    private void SetHeaderFooter(Action2 value, string key)
    {
        if (value != null)
        {
            // The stored value is a copy bound to this page's document, so later changes to the
            // caller's instance do not reach the page.
            Action2 copy = value.CloneFor(document);
            AssignHeaderFooter(copy, key);
            // The container dictionary is created on the first non-null assignment.
            if (!(pageDictionary[StringTable.Get(288305)] is PdfDictionary2))
            {
                pageDictionary.Set(StringTable.Get(288305), new PdfDictionary2());
            }
            (pageDictionary[StringTable.Get(288305)] as PdfDictionary2).Set(key, copy.GetDictionary());
            return;
        }
        // Clearing removes the key, and the container itself once it holds no entries.
        AssignHeaderFooter(null, key);
        PdfDictionary2 entries = pageDictionary[StringTable.Get(288305)] as PdfDictionary2;
        if (entries == null)
        {
            return;
        }
        entries.Remove(key);
        if (entries.Count == 0)
        {
            pageDictionary.Remove(StringTable.Get(288305));
        }
    }

    private void AssignHeaderFooter(Action2 value, string key)
    {
        // A key that matches neither branch leaves both cached values unchanged.
        if (key == StringTable.Get(288268))
        {
            header = value;
        }
        else if (key == StringTable.Get(288270))
        {
            footer = value;
        }
    }

    /// <summary>
    /// Returns the larger value when both have the same sign, otherwise the non-negative one; for
    /// example (-5, 3) gives 3 and (-5, -2) gives -2.
    /// </summary>
    private static float MaxPositive(float first, float second)
    {
        if ((first >= 0f && second >= 0f) || (first < 0f && second < 0f))
        {
            return Math.Max(first, second);
        }
        return first < 0f ? second : first;
    }

    private void CopyStream(PdfStream2 source, byte[] buffer, Stream target)
    {
        if (source == null)
        {
            return;
        }
        // Streams are decoded before copying so the output holds plain content bytes.
        source.Decode();
        Stream data = source.GetData();
        // Rewinds the source so the whole stream is copied regardless of earlier reads; the shared
        // buffer is reused across parts.
        data.Position = 0L;
        int read;
        while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
        {
            target.Write(buffer, 0, read);
        }
    }
}
