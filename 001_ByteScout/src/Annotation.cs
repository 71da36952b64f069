/*
 * Wraps one PDF dictionary and exposes its boxes, rotation, resources, content streams, child
 * collection and two state handlers as properties. Most sub-objects are built lazily on first
 * read, and several of those reads store a fresh empty entry in the dictionary when none exists,
 * so reading a property can change what gets saved. Rectangles are stored as four-number corner
 * arrays and converted to and from RectangleF through GetRect and GetNewRect, and Bounds combines
 * two of them. Drawing goes through a PdfCanvas writing into a stream appended after the existing
 * content, and its ContentAdded event records the added name in Options. Duplicate either attaches
 * this instance to a document context or, when it already has one, builds a copy for the new
 * context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

internal class Annotation
{

    /// <summary>
    /// Wrapped from a stream entry by InitContent; stays null when that entry is absent or is not a
    /// stream.
    /// </summary>
    private PdfImage content;

    /// <summary>
    /// Created by InitContentsField together with the memory stream it writes into; SetWidthImpl
    /// and SetHeightImpl push new bounds to it only once it exists.
    /// </summary>
    private PdfCanvas renderer;

    private FileOptions rsrcs;

    private AnnotationCollection children;

    private FieldOptions options;


    private readonly PdfDictionary2 pageDict;


    /// <summary>
    /// Document context; null for annotations built from sizes until Duplicate attaches one, and
    /// once it is set Duplicate copies instead of attaching.
    /// </summary>
    private Context docReader;

    private ActionBase normalState;

    private ActionBase downState;

    private ElementCollection tags;

    /// <summary>
    /// Generated per instance and copied unchanged by Duplicate, so a copy reports the same
    /// InstanceId as its source.
    /// </summary>
    private String id = Guid.NewGuid().ToString();

    [ComVisible(false)]
    public ItemList2<PdfImage> ContentItems
    {

        get
        {

            // Goes through Resources, so the first read may create and store an empty resource
            // dictionary.
            return Resources.Entries;
        }
    }

    public float ContentWidth
    {

        get
        {

            return Bounds.Width;
        }
        set
        {

            // Zero and negative widths are rejected before any dictionary entry is touched.
            if (value <= 0)
                throw new ArgumentException();

            SetWidthImpl(value);
        }
    }

    public float ContentHeight
    {

        get
        {
            return Bounds.Height;
        }
        set
        {
            if (value <= 0)

                throw new ArgumentException();

            SetHeightImpl(value);
        }
    }

    public PageRotation Alignment
    {
        get
        {

            // A missing or non-numeric entry reaches the converter as null.
            return AnnotationConverters.NumberToRotation(
                pageDict[ResourceStrings.DecodeString("", 63031)] as PdfNumber);
        }
        set
        {

            pageDict.Set(ResourceStrings.DecodeString("", 60980), AnnotationConverters.RotationToNumber(value));
        }
    }

    internal FileOptions Resources
    {
        get
        {

            FileOptions us = rsrcs;

            // On first read the wrapper is built; when the dictionary has no resource entry a new
            // one is created and stored, so later writes through it persist.
            if (us == null)
            {

                InitRsrcsField();
            }

            return rsrcs;
        }
    }

    public PdfCanvas Renderer
    {
        get
        {

            PdfCanvas us = renderer;

            // Initialization runs only while the field is null; a second run would insert another
            // save-state stream and append another canvas stream.
            if (us == null)
            {
                InitContentsField();
            }

            return renderer;
        }
    }

    public AnnotationCollection Children
    {
        get
        {

            AnnotationCollection current = children;

            if (current == null)
            {
                InitChildren();
            }

            return children;
        }
        private set
        {
            // Replaces the collection and stores its container in the dictionary so the two stay
            // in step; within this class only Duplicate assigns it.
            children = value;
            pageDict.Set(ResourceStrings.DecodeString("", 60221), value.GetContainer());
        }

    }

    public PdfImage Content
    {
        get
        {

            PdfImage current = content;

            // Unlike the other lazy getters this stores nothing, so the result stays null, and is
            // looked up again on each read, while there is no stream entry.
            if (current == null)

                InitContent();

            return content;
        }

        set
        {

            content = value;

            // Null removes the entry rather than writing an empty one.
            if (content == null)

                pageDict.Remove(ResourceStrings.DecodeString("", 59480));
            else
                pageDict.Set(ResourceStrings.DecodeString("", 59480), content.GetPdfStream());
        }
    }

    public ActionBase NormalState
    {
        get
        {

            ActionBase us = normalState;

            // Loaded from the handler sub-dictionary only when a matching entry exists; otherwise
            // the getter returns null and retries on the next read.
            if (us == null)
            {

                InitUserUnitColl(ResourceStrings.DecodeString("", 62966));
            }

            return normalState;
        }

        set
        {

            // Binds the value to the current context and writes its config, or clears the entry
            // when the value is null.
            InitUserUnitColl(value, ResourceStrings.DecodeString("", 58219));
        }
    }

    public ActionBase DownState
    {
        get
        {

            ActionBase us = downState;

            if (us == null)
            {
                InitUserUnitColl(ResourceStrings.DecodeString("", 62347));

            }

            return downState;
        }

        set
        {

            InitUserUnitColl(value, ResourceStrings.DecodeString("", 57585));
        }
    }

    public ElementCollection Tags
    {
        get { return tags; }

        private set { tags = value; }
    }

    internal PageCollection StrokeStyle
    {
        // Write-only: stores the value's properties object directly.
        set { pageDict.Set(ResourceStrings.DecodeString("", 59275), value.GetProperties()); }
    }

    internal FieldOptions Options
    {
        get
        {
            FieldOptions ci = options;

            // Creates and stores an options dictionary when none exists, so the first read can add
            // an entry.
            if (ci == null)
            {

                GetGraphUtilsDictField();
            }

            return options;

        }
    }

    internal RectangleF Bounds
    {

        get
        {
            RectangleF pageRec = RawBounds;
            RectangleF tempRect = DefaultBounds;

            // A missing or malformed raw box falls back to the default box, which itself falls
            // back to the raw box, so both missing yields an empty rectangle.
            if (pageRec.IsEmpty)
                pageRec = tempRect;

            RectangleF retRect = new RectangleF();

            // Takes the smaller size and a ComputeRect origin on each axis; raw (0,0,612,792) and
            // default (10,10,500,700) give X 10, Y 10, width 500, height 700.
            retRect.Width = Math.Min(pageRec.Width, tempRect.Width);
            retRect.Height = Math.Min(pageRec.Height, tempRect.Height);
            retRect.X = ComputeRect(pageRec.X, tempRect.X);
            retRect.Y = ComputeRect(pageRec.Y, tempRect.Y);

            return retRect;
        }

    }

    internal RectangleF RawBounds
    {

        get
        {
            return GetRect(pageDict[ResourceStrings.DecodeString("", 63514)] as PdfArray);
        }
    }

    internal RectangleF DefaultBounds
    {
        get
        {
            RectangleF r = GetRect(pageDict[ResourceStrings.DecodeString("", 58976)] as PdfArray);

            if (r == RectangleF.Empty)
            {
                return RawBounds;
            }

            return r;
        }
    }

    internal RectangleF ViewBounds
    {
        get
        {
            // The view, crop and trim bounds all fall back to DefaultBounds when their own entry
            // is absent or unreadable.
            RectangleF r = GetRect(pageDict[ResourceStrings.DecodeString("", 62404)] as PdfArray);

            if (r == RectangleF.Empty)
            {

                return DefaultBounds;
            }

            return r;
        }
    }

    internal RectangleF CropBounds
    {
        get
        {
            RectangleF r = GetRect(pageDict[ResourceStrings.DecodeString("", 62003)] as PdfArray);

            if (r == RectangleF.Empty)
            {
                return DefaultBounds;
            }

            return r;
        }
    }

    internal RectangleF TrimBounds
    {
        get
        {
            RectangleF r = GetRect(pageDict[ResourceStrings.DecodeString("", 63283)] as PdfArray);

            if (r == RectangleF.Empty)
            {
                return DefaultBounds;
            }

            return r;
        }
    }

    internal String InstanceId
    {
        get { return id; }
    }

    public Annotation(float width, float height)
    {

        // Sizes are in points and must be positive; the box starts at origin 0,0.
        if (width <= 0)

            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59339));

        if (height <= 0)

            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61337));

        pageDict = new PdfDictionary2();

        pageDict.Set(ResourceStrings.DecodeString("", 58703), new PdfName(ResourceStrings.DecodeString("", 62370)));

        pageDict.Set(ResourceStrings.DecodeString("", 59103), GetNewRect(0, 0, width, height));


        Tags = new ElementCollection();

    }

    public Annotation(float width, float height, UnitKind unit)
    {
        Guid g = Guid.NewGuid();
        // Replaces the identifier from the field initializer with another fresh one.
        id = g.ToString(); 

        float tempWidth = width;

        float tempheight = 0f;

        if (tempWidth <= tempheight)
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63188));

        if (height <= 0)

            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 58025));

        float wid, hgt;

        // Each case converts to points at 72 per inch: 210 millimetres gives 210 / 25.4 * 72,
        // about 595.3, and 8.5 inches gives 612. Pixel assumes 120 per inch and device independent
        // pixel 96 per inch; any other unit is taken as points already.
        switch (unit)
        {

            case UnitKind.Inch:

                wid = width * 72f;

                hgt = height * 72f;
                break;

            case UnitKind.Milimeter:

                wid = (width / 25.4f) * 72f;

                hgt = (height / 25.4f) * 72f;

                break;

            case UnitKind.Centimeter:

                wid = (width / 2.54f) * 72f;

                hgt = (height / 2.54f) * 72f;

                break;

            case UnitKind.Pica:

                wid = (width / 6f) * 72f;

                hgt = (height / 6f) * 72f;

                break;

            case UnitKind.Pixel:

                wid = (width / 120f) * 72f;

                hgt = (height / 120f) * 72f;

                break;

            case UnitKind.DeviceIndependentPixel:

                wid = (width / 96f) * 72f;

                hgt = (height / 96f) * 72f;

                break;

            case UnitKind.Twip:

                wid = (width / 1440f) * 72f;

                hgt = (height / 1440f) * 72f;

                break;
            default:

                wid = width;

                hgt = height;
                break;
        }

        pageDict = new PdfDictionary2();

        pageDict.Set(ResourceStrings.DecodeString("", 58414), new PdfName(ResourceStrings.DecodeString("", 59940)));

        pageDict.Set(ResourceStrings.DecodeString("", 62621), GetNewRect(0, 0, wid, hgt));

        Tags = new ElementCollection();
    }

    public Annotation(PageSize size, ScaleMode mode)
    {

        pageDict = new PdfDictionary2();
        pageDict.Set(ResourceStrings.DecodeString("", 62547), new PdfName(ResourceStrings.DecodeString("", 61355)));

        // The paper size rectangle is written through the overload that uses its Right and Bottom
        // as the far corner.
        pageDict.Set(ResourceStrings.DecodeString("", 60585), GetNewRect(PageSizes.GetPaperSize(size, mode)));

        Tags = new ElementCollection();

    }

    /// <summary>
    /// Uses the default ScaleMode value.
    /// </summary>
    public Annotation(PageSize size) : this(size, default(ScaleMode))
    {
        
    }

    /// <summary>
    /// Wraps the given dictionary without copying it, so changes made here write straight into it;
    /// unlike the other constructors it adds no type or box entry.
    /// </summary>
    internal Annotation(PdfDictionary2 pageDict, Context docReader)
    {

        this.pageDict = pageDict;


        this.docReader = docReader;


        Tags = new ElementCollection();
    }

    public String ExtractText()
    {

        // Any failure during extraction, including a malformed content entry, returns an empty
        // string instead of throwing.
        try
        {
            return PathRenderer.ExtractText(pageDict[ResourceStrings.DecodeString("", 58079)], Resources);
        }
        catch (Exception)
        {
            return "";
        }
    }

    public PageTemplate BuildPageContent()
    {

        MemoryStream ms = new MemoryStream();

        // Starts with the save-state operator q, then the decoded content streams follow, with a
        // newline after each array element.
        ms.WriteByte((byte)'q');
        ms.WriteByte((byte)'\n');

        byte[] tempBuff = new byte[4096];

        // The content entry may be one stream or an array of streams; non-stream array elements
        // are skipped by WriteStream, and any other entry leaves only the q prefix.
        PdfObject obj = pageDict[ResourceStrings.DecodeString("", 62197)];

        if (obj is PdfStream)
        {

            WriteStream(obj as PdfStream, tempBuff, ms);
        }
        else if (obj is PdfArray)
        {

            PdfArray kidsArr = obj as PdfArray;

            for (int i = 0; i < kidsArr.Count; i++)
            {
                WriteStream(kidsArr[i] as PdfStream, tempBuff, ms);

                ms.WriteByte((byte)'\n');
            }
        }

        // The template gets a cloned resource dictionary, so later resource changes here don't
        // reach it; width and height come from Bounds.
        return new PageTemplate(ms, Resources.Clone() as FileOptions, ContentWidth, ContentHeight);
    }

    internal PdfDictionary2 GetProperties()
    {

        return pageDict;
    }

    internal Annotation Duplicate(Context docReader)
    {

        // An annotation already bound to a context is copied into the new one; an unbound one is
        // attached in place and returns itself.
        if (this.docReader != null)
        {

            // CopyPage duplicates the dictionary, and the copy gets a fresh identifier that is
            // overwritten below.
            Annotation copy = new Annotation(PageDictionaryCopier.CopyPage(GetProperties()), docReader);

            if (pageDict[ResourceStrings.DecodeString("", 59292)] is PdfArray)
            {

                // Children are copied only when the entry is an array, with this annotation passed
                // as the source.
                copy.Children = Children.CopyFor(docReader, this);
            }

            // Reading these getters may load the handlers lazily from this dictionary; assigning
            // them binds them to the copy's context and writes their configs into the copy's
            // dictionary.
            if (DownState != null)

                copy.DownState = DownState;

            if (NormalState != null)

                copy.NormalState = NormalState;

            copy.id = id;

            return copy;
        }

        // The context is set first so handler propagation and child attachment below all see it.
        this.docReader = docReader;

        if (downState != null)

            downState.Propagate(docReader);

        if (normalState != null)

            normalState.Propagate(docReader);

        if (pageDict[ResourceStrings.DecodeString("", 59292)] is PdfArray)
        {

            // Reading Children builds the collection from the existing array; FormField children
            // are also passed to RegisterFont on the context.
            for (int i = 0; i < Children.Count; i++)
            {

                Children[i].Attach(docReader);

                if (Children[i] is FormField)

                    this.docReader.RegisterFont(Children[i] as FormField);
            }
        }

        return this;
    }

    private void InsertSaveState(PdfArray arr)
    {

        // A standalone stream of q and a carriage return, placed first, saves the graphics state
        // before any existing content runs.
        MemoryStream ms = new MemoryStream(2);

        ms.WriteByte((byte)'q');
        ms.WriteByte((byte)'\r');

        PdfStream stream = new PdfStream(new PdfDictionary2(), ms);

        arr.InsertAt(0, stream);
    }

    private void AppendCanvasStream(PdfArray arr)
    {

        MemoryStream ms = new MemoryStream();

        // Q restores the state saved by InsertSaveState, so state left by earlier streams does not
        // reach later drawing; the canvas is created on this same memory stream.
        ms.WriteByte((byte)'Q');
        ms.WriteByte((byte)'\r');
        ms.WriteByte((byte)'q');
        ms.WriteByte((byte)'\r');
        ms.WriteByte((byte)'Q');

        PdfStream stream = new PdfStream(new PdfDictionary2(), ms);

        arr.Add(stream);

        renderer = new PdfCanvas(ms, Resources, Bounds);
        renderer.ContentAdded += new ChangeHandler(OnContentAdded);
    }

    private void OnContentAdded(object sender, ChangeArgs e)
    {

        // Stores the name carried by the event and sets the enabled flag, creating the options
        // dictionary on first use.
        Options.Value = e.Name;
        Options.IsEnabled = true;
    }

    private void SetWidthImpl(float width)
    {

        // Left and top come from the combined Bounds, so the origin stays put and only the right
        // edge moves.
        RectangleF temp = Bounds;

        PdfArray mediaBox = pageDict[ResourceStrings.DecodeString("", 61244)] as PdfArray;

        // The first entry is rewritten only when it already exists, while the second is always
        // written.
        if (mediaBox != null)

            pageDict.Set(ResourceStrings.DecodeString("", 61244), GetNewRect(temp.Left, temp.Top, width, temp.Height));

        pageDict.Set(ResourceStrings.DecodeString("", 63247), GetNewRect(temp.Left, temp.Top, width, temp.Height));

        if (renderer != null)

            renderer.SetPageBounds(Bounds);
    }

    private void SetHeightImpl(float height)
    {

        // Keeps the bottom edge fixed: with Bounds (0,0,612,792), Bottom is 792, and height 500
        // writes [0, 292, 612, 792].
        RectangleF temp = Bounds;

        PdfArray mediaBox = pageDict[ResourceStrings.DecodeString("", 61486)] as PdfArray;

        if (mediaBox != null)

            pageDict.Set(ResourceStrings.DecodeString("", 61486), GetNewRect(temp.Left, temp.Bottom - height, temp.Width, height));

        pageDict.Set(ResourceStrings.DecodeString("", 57921), GetNewRect(temp.Left, temp.Bottom - height, temp.Width, height));

        if (renderer != null)

            renderer.SetPageBounds(Bounds);
    }

    private static RectangleF GetRect(PdfArray arr)
    {
        if (arr == null)

            return RectangleF.Empty;

        try
        {

            // Entries are two opposite corners, so [0, 0, 612, 792] becomes a 612 by 792 rectangle
            // at the origin; a missing or non-number entry makes the reads fail, and the catch
            // returns Empty.
            float x1 = (float)((PdfNumber)arr[0]).GetValue();
            float y1 = (float)((PdfNumber)arr[1]).GetValue();

            float x2 = (float)((PdfNumber)arr[2]).GetValue();
            float y2 = (float)((PdfNumber)arr[3]).GetValue();

            return new RectangleF(x1, y1, x2 - x1, y2 - y1);

        }
        catch
        {

            return RectangleF.Empty;
        }
    }

    /// <summary>
    /// The far corner is origin plus size: (10, 20, 100, 50) becomes [10, 20, 110, 70].
    /// </summary>
    private static PdfArray GetNewRect(float x, float y, float width, float height)
    {
        PdfArray arr = new PdfArray();

        arr.Add(new PdfNumber(x));

        arr.Add(new PdfNumber(y));

        arr.Add(new PdfNumber(x + width));

        arr.Add(new PdfNumber(y + height));

        return arr;
    }

    private static PdfArray GetNewRect(RectangleF rect)
    {
        PdfArray arr = new PdfArray();

        arr.Add(new PdfNumber(rect.X));

        arr.Add(new PdfNumber(rect.Y));

        arr.Add(new PdfNumber(rect.Right));

        arr.Add(new PdfNumber(rect.Bottom));

        return arr;
    }

    private void InitUserUnitColl(String name)
    {

        // Used by the getters: builds a handler only when both the container dictionary and its
        // named entry are dictionaries.
        PdfDictionary2 mainDict = pageDict[ResourceStrings.DecodeString("", 62564)] as PdfDictionary2;

        if (mainDict != null)
        {

            PdfDictionary2 dict = mainDict[name] as PdfDictionary2;

            if (dict != null)

                InitMainHandler(ActionBase.Create(dict, docReader), name);
        }
    }

    private void InitUserUnitColl(ActionBase tester, String name)
    {
        ActionBase temp = tester;

        if (temp != null)
        {

            ActionBase handler = tester.Bind(docReader);

            InitMainHandler(handler, name);

            // Creates the container dictionary on first use so the config has somewhere to go.
            if (!(pageDict[ResourceStrings.DecodeString("", 58564)] is PdfDictionary2))
            {

                pageDict.Set(ResourceStrings.DecodeString("", 58564), new PdfDictionary2());
            }

            (pageDict[ResourceStrings.DecodeString("", 58564)] as PdfDictionary2).Set(name, handler.GetConfig());
        }
        else
        {

            InitMainHandler(null, name);

            PdfDictionary2 dict = pageDict[ResourceStrings.DecodeString("", 58564)] as PdfDictionary2;

            if (dict != null)
            {

                dict.Remove(name);

                // An emptied container is removed so no empty entry is left behind.
                if (dict.Count == 0)
                {

                    pageDict.Remove(ResourceStrings.DecodeString("", 58564));
                }
            }
        }
    }

    private void InitMainHandler(ActionBase handler, String name)
    {

        // A name matching neither constant leaves both fields unchanged.
        if (name == ResourceStrings.DecodeString("", 60026))
        {

            normalState = handler;
        }
        else if (name == ResourceStrings.DecodeString("", 57723))
        {
            downState = handler;
        }
    }

    private static float ComputeRect(float r, float r1)
    {

        // Same sign picks the larger value and mixed signs pick the non-negative one: (3, 7) gives
        // 7, (-4, -2) gives -2, (-5, 10) gives 10.
        if ((r >= 0 && r1 >= 0) || (r < 0 && r1 < 0))

            return Math.Max(r, r1);

        if (r < 0)

            return r1;

        return r;
    }

    private void InitRsrcsField()
    {

        PdfDictionary2 resDict = pageDict[ResourceStrings.DecodeString("", 60921)] as PdfDictionary2;

        if (resDict == null)
        {

            rsrcs = new FileOptions();

            pageDict.Set(ResourceStrings.DecodeString("", 60921), rsrcs.Root);
        }
        else
        {

            rsrcs = new FileOptions(resDict);
        }
    }
   
    private void InitContentsField()
    {

        // An array gets a save-state stream in front and a canvas stream appended; a single stream
        // is wrapped in a new array the same way; with no usable entry a new array holds one
        // stream of q, carriage return and Q, on which the canvas is created.
        PdfObject obj = pageDict[ResourceStrings.DecodeString("", 61161)];

        PdfArray existing = obj as PdfArray;

        if (existing != null)
        {

            InsertSaveState(existing);

            AppendCanvasStream(existing);

            return;
        }

        if (obj is PdfStream)
        {

            PdfArray arr = new PdfArray();

            InsertSaveState(arr);

            arr.Add(obj);

            AppendCanvasStream(arr);

            pageDict.Set(ResourceStrings.DecodeString("", 61161), arr);

            return;
        }

        PdfArray newArr = new PdfArray();

        PdfStream stream = new PdfStream();

        MemoryStream ms = stream.GetContentStream();

        ms.WriteByte((byte)'q');
        ms.WriteByte((byte)'\r');
        ms.WriteByte((byte)'Q');

        newArr.Add(stream);

        pageDict.Set(ResourceStrings.DecodeString("", 61161), newArr);

        renderer = new PdfCanvas(ms, Resources, Bounds);
        renderer.ContentAdded += new ChangeHandler(OnContentAdded);
    }

    private void InitChildren()
    {

        PdfArray arr = pageDict[ResourceStrings.DecodeString("", 60841)] as PdfArray;

        if (arr != null)
        {

            // An existing array is wrapped as it is; otherwise an empty collection is created and
            // its container stored, so reading Children can add an entry.
            children = new AnnotationCollection(arr, docReader, this);
        }
        else
        {

            children = new AnnotationCollection(docReader, this);

            pageDict.Set(ResourceStrings.DecodeString("", 60841), children.GetContainer());
        }
    }

    private void InitContent()
    {
        
        PdfStream stream = pageDict[ResourceStrings.DecodeString("", 60499)] as PdfStream;

        if (stream != null)
        {

            content = new PdfImage(stream);
        }
    }

    public void SetBounds(float a, float b, float c, float d)
    {
        AlignBounds(new RectangleF(a, b, c, d));
    }

    [ComVisible(false)]
    public void AlignBounds(RectangleF handler)
    {
        // An empty rectangle is ignored. Rotate0 measures the vertical position back from the
        // default box's Bottom: with default (0,0,612,792), (10, 20, 100, 50) has Bottom 70 and
        // becomes (10, 722, 100, 50). The 90 and 270 cases swap width and height, and an unknown
        // rotation writes the default box itself.
        if (!handler.IsEmpty)
        {

            RectangleF mainHandler, name = DefaultBounds;

            switch (Alignment)
            {

                case PageRotation.Rotate0:

                    mainHandler = new RectangleF(handler.X, name.Bottom - handler.Bottom, handler.Width, handler.Height);
                    break;

                case PageRotation.Rotate90:

                    mainHandler = new RectangleF(handler.Y, name.Right - handler.Right, handler.Height, handler.Width);

                    break;

                case PageRotation.Rotate180:

                    mainHandler = new RectangleF(name.Right - handler.Right, handler.Y, handler.Width, handler.Height);

                    break;

                case PageRotation.Rotate270:

                    mainHandler = new RectangleF(name.Bottom - handler.Bottom, handler.X, handler.Height, handler.Width);

                    break;
                default:

                    mainHandler = name;

                    break;

            }

            pageDict.Set(ResourceStrings.DecodeString("", 57524), GetNewRect(mainHandler));
        }
    }

    private void GetGraphUtilsDictField()
    {
        PdfDictionary2 dict = pageDict[ResourceStrings.DecodeString("", 57745)] as PdfDictionary2;

        // An existing dictionary is wrapped; otherwise a new one is created and stored.
        if (dict != null)
        {

            options = new FieldOptions(dict);
        }
        else
        {

            options = new FieldOptions();

            pageDict.Set(ResourceStrings.DecodeString("", 57745), options.GetStore());
        }
    }

    private void WriteStream(PdfStream stream, byte[] inBuff, Stream outStream)
    {

        PdfStream stmObj = stream;

        if (stmObj == null)
            return;

        // ApplyFilters runs first, then the stream is rewound so earlier reads don't shorten the
        // copy; the caller's buffer is reused for every chunk.
        stmObj.ApplyFilters();

        Stream inStream = stream.GetContentStream();
        inStream.Position = 0;

        int count;

        while ((count = inStream.Read(inBuff, 0, inBuff.Length)) > 0)

            outStream.Write(inBuff, 0, count);
    }
}
