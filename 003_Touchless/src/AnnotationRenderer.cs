/*
 * Holds the settings and page geometry used to pull text and annotation content out of one PDF
 * page, form object or image document, and filters the resulting text segments. A constructor
 * fixes the media box, walking up /Parent dictionaries when needed, and normalizes it so left <=
 * right and bottom <= top. It then reads the rotation and derives the scale factors and
 * boundaries. The scale properties share state: ScaleX, VerticalScale, FontScale, TargetWidth and
 * ScaleY are rewritten together through AverageScale, which Dpi and Landscape feed from
 * Resolution. Toggling CropEnabled re-reads the crop or media box, narrowing the Clip bounds or
 * widening the Media bounds. ApplyFilters edits or rejects segments in place, and GetFormFieldText
 * turns choice-field widgets into text lines, including their appearance streams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

internal partial class AnnotationRenderer : IDisposable
{
    private bool stampEnabled;
    public CancelCallback Callback;
    private double position;
    private bool CompactSpacing;
    public LineStyle LineStyle;
    public ClipMode ClipMode;
    public bool Visible;
    public int MaxLineWidth;
    public ArrayList Warnings;
    public float Zoom;
    public string Title2;
    public string Author;
    public bool SkipEmpty;
    public bool Trim2;
    public string Header;
    private LineStyle previousLineStyle;
    private float previousFontSize;
    public bool Strict;
    private double marginLeft;
    private double marginBottom;
    private double marginRight;
    private double marginTop;
    private List<TextSegment> pendingSegments;
    protected bool prepared;

    internal const IntersectMode DefaultIntersectMode = IntersectMode.None;

    internal const LayoutMode DefaultLayoutMode = LayoutMode.Default;

    internal const BreakMode DefaultBreakMode = BreakMode.None;

    internal const SnapDirection DefaultSnapDirection = SnapDirection.Both;

    internal const int DefaultCodePage = 28591;

    internal const bool UseOcrCache = false;

    internal const bool DEFAULT_CORRECT_LOW_QUALITY_SCANS_ARG = false;

    internal const bool DEFAULT_IGNORE_ALTERNATE_FONTS_ARG = false;

    internal const bool DEFAULT_PDFPIG_ARG = true;

    internal const bool StripControl = true;

    internal const bool DEFAULT_REDUCE_BORDER_INTERCEPTS_ARG = false;

    internal const int DEFAULT_COMPRESSION_LEVEL = 8;

    public const float DEFAULT_RENDER_DPI = 1f;

    internal IntersectMode Alignment;

    internal bool AlignToGrid;

    public bool EscapeOutput;

    private ColorTransform primaryFont;
    private ColorTransform secondaryFont;
    private ColorTransform fallbackFont;
    protected internal AnnotationKind CurrentKind;

    public bool TrimLeading;

    public bool TrimTrailing;

    internal const int MaxDepth = 50;

    public bool MergeLines;

    public bool DetectColumns;

    protected internal double ClipLeft;

    protected internal double ClipTop;

    public double MediaLeft;

    public double MediaBottom;

    public double MediaRight;

    public double MediaTop;

    private bool flipped;

    protected double bboxLeft;

    protected double bboxBottom;

    protected double bboxRight;

    protected double bboxTop;

    public LayoutMode Mode;

    internal bool SkipMarked;

    internal bool AllowPartialWords;

    internal bool SplitWords;

    internal bool SortLines;

    internal bool KeepOrder;

    internal BreakMode Clustering;

    internal const AlignmentMode DefaultLayer = AlignmentMode.Left;

    internal AlignmentMode alignmentMode;

    protected bool UseTransform;

    private double pendingIndent;

    protected int PageNumber;

    protected PdfDocument Document;

    protected PdfDictionary FallbackDictionary;

    protected PdfDictionary[] Annotations3;

    public List<TextSegment> Output;

    internal int PageIndex;

    protected bool Filled;

    protected PdfHelpers.ImageType Kind;

    protected double Ratio;

    /// <summary>
    /// Scratch array for the crop box found by UpdateCropBox; it is null or holds left, bottom,
    /// right, top, after any rotation swap when four numbers were found.
    /// </summary>
    private double[] ClipBounds;

    public bool StripSubsetPrefix;
    public bool KeepShortWords;
    internal bool InvertColors;

    private double cachedWidth;

    private double cachedHeight;

    protected List<TextSegment> Annotations;

    protected List<TextSegment> Previous;

    private List<TextSegment> deferredSegments;

    private List<TextSegment> Finished;

    protected List<TextSegment> Cached;

    private bool CachedFlagC;

    private bool CachedFlagD;

    protected List<RenderCellInfo> Items;

    private List<List<DoubleRect>> boxGroups;

    internal int Rows;

    internal int Lines;

    internal bool Merged;

    internal const double HalfRatio = 0.5;

    private List<CellRow> cellRows;

    internal List<DoubleRect> Annotations2;

    internal List<DoubleRect> Boxes;

    internal List<DoubleRect> Columns;

    internal List<DoubleRect> Gaps;

    internal List<DoubleRect> Breaks;

    internal List<DoubleRect> Marks;

    public bool CaseSensitive;

    public RegexOptions RegexOptions;

    private bool useRegex;

    internal bool WholeWords;

    private Regex matchRegex;

    internal const string QuoteChars = ".\"\'“”";

    internal const char QuoteChar = '.';

    private StringBuilder outputBuilder;

    private List<TextSpan> lineBreaks;

    private StringBuilder lineBuilder;

    internal bool HasMatch;

    private string lastMatch;

    /// <summary>
    /// Exposes CompactSpacing under another name, so reading or writing one changes the other.
    /// </summary>
    public bool Hidden
    {
        get { return CompactSpacing; }

        set { CompactSpacing = value; }
    }

    /// <summary>
    /// Empties and drops the result lists so their items can be collected even if the renderer
    /// stays referenced. Each list is null-checked first, so a second call finds them all null and
    /// returns without error.
    /// </summary>
    public virtual void Dispose()
    {
        if (Output != null)
        {
            Output.Clear();
        }

        if (Items != null)
        {
            Items.Clear();
        }

        if (Previous != null)
        {
            Previous.Clear();
        }

        if (Cached != null)
        {
            Cached.Clear();
        }

        if (Annotations != null)
        {
            Annotations.Clear();
        }

        if (boxGroups != null)
        {
            boxGroups.Clear();
        }

        if (Boundaries != null)
        {
            Boundaries.Clear();
        }

        Output = null;
        Items = null;
        Previous = null;
        Cached = null;
        Annotations = null;
        boxGroups = null;

        if (cellRows != null)
        {
            cellRows.Clear();
            cellRows = null;
        }

        if (Boundaries != null)
        {
            Boundaries.Clear();
            Boundaries = null;
        }

        if (pendingSegments == null)
        {
            return;
        }

        pendingSegments.Clear();
        pendingSegments = null;
    }

    public ColorTransform PrimaryFont
    {
        get { return primaryFont; }

        set { primaryFont = value; }
    }

    public ColorTransform SecondaryFont
    {
        get { return secondaryFont; }

        set { secondaryFont = value; }
    }

    public ColorTransform FallbackFont
    {
        get { return fallbackFont; }

        set { fallbackFont = value; }
    }

    /// <summary>
    /// Writes both the full path and the bare name onto the Document object, not onto this
    /// renderer; for example "C:\in\report.pdf" gives FileName "report".
    /// </summary>
    public void SetFilePath(string value)
    {
        Document.FilePath = value;
        Document.FileName = Path.GetFileNameWithoutExtension(value);
    }

    /// <summary>
    /// Setting the resolution immediately recomputes AverageScale as Resolution divided by
    /// RotatedWidth. That rescales ScaleX, VerticalScale, FontScale and any set fit sizes; for
    /// example, 1024 over a width of 512 gives a scale of 2.
    /// </summary>
    public double Dpi
    {
        get { return Resolution; }

        set
        {
            Resolution = value;
            AverageScale = Resolution/RotatedWidth;
        }
    }

    /// <summary>
    /// Reads as the mean of the three scale factors, so 2, 2 and 1 give 5/3. Writing sets all three
    /// to the one value.
    /// </summary>
    public double AverageScale
    {
        get { return (ScaleX + VerticalScale + FontScale)/3d; }

        set
        {
            // -1 marks TargetWidth as unset, so only the scale changes. Otherwise the fit width is
            // multiplied by the old ScaleX and divided by the new one, which keeps
            // TargetWidth*ScaleX constant: 200 at scale 2 (product 400) becomes 100 at scale 4.
            if (TargetWidth == -1d)
            {
                ScaleX = value;
            }
            else
            {
                TargetWidth = TargetWidth*ScaleX;
                ScaleX = value;
                TargetWidth /= ScaleX;
            }

            // Same rescaling for the fit height, with ScaleY as the stored value, VerticalScale as
            // its factor and -1 as the unset marker.
            if (ScaleY == -1d)
            {
                VerticalScale = value;
            }
            else
            {
                ScaleY *= VerticalScale;
                VerticalScale = value;
                ScaleY /= VerticalScale;
            }

            FontScale = value;
        }
    }

    /// <summary>
    /// Stores the requested width divided by ScaleX, and the getter returns that stored value
    /// unchanged; 600 at ScaleX 2 is kept as 300. Any negative value resets it to the -1 marker
    /// that AverageScale checks.
    /// </summary>
    public double FitWidth
    {
        get { return TargetWidth; }

        set
        {
            if (value < 0)
            {
                TargetWidth = -1;
            }
            else
                TargetWidth = value/ScaleX;
        }
    }

    /// <summary>
    /// Mirrors FitWidth against VerticalScale; negative values reset ScaleY to the -1 marker.
    /// </summary>
    public double FitHeight
    {
        get { return ScaleY; }

        set
        {
            if (value < 0)
            {
                ScaleY = -1;
            }
            else
                ScaleY = value/VerticalScale;
        }
    }

    /// <summary>
    /// Stores the UseTransform flag and then recomputes AverageScale from Resolution and
    /// RotatedWidth, so the scale factors are refreshed on every assignment, even one that does not
    /// change the flag.
    /// </summary>
    public bool Landscape
    {
        get { return UseTransform; }

        set
        {
            UseTransform = value;
            AverageScale = Resolution/RotatedWidth;
        }
    }

    public double Ratio2
    {
        get { return Ratio; }

        set { Ratio = value; }
    }

    public bool Searchable2
    {
        get { return Searchable; }

        set { Searchable = value; }
    }

    /// <summary>
    /// UpdateCropBox runs only when the value actually changes, so assigning the current value
    /// again leaves the Clip and Media bounds untouched.
    /// </summary>
    public bool CropEnabled
    {
        get { return cropEnabled; }

        set
        {
            bool a = value, b = cropEnabled;
            if (a != b)
            {
                cropEnabled = value;
                UpdateCropBox();
            }
        }
    }

    /// <summary>
    /// When cropping is on, looks for a crop box on the page dictionary or through its /Parent
    /// object. It rotates the box for a pendingIndent of 90 or 270 and intersects it into the Clip
    /// bounds. If no usable four-number box that differs from the media box turns up, cropping is
    /// switched off again. When cropping is off, it re-reads the media box and widens the Media
    /// bounds to take in the Clip bounds.
    /// </summary>
    private void UpdateCropBox()
    {
        if (cropEnabled)
        {
            // Cleared first so a box from an earlier call is never reused when the lookup fails.
            ClipBounds = null;

            string pageCropBox = Page["/CropBox"];

            if (pageCropBox == null)
            {
                if (FallbackDictionary["/Parent"] != null)
                {
                    // The /Parent value is an indirect reference such as "12 0 R", and its first
                    // token is the object number.
                    int d = PdfHelpers.ParseInt(FallbackDictionary["/Parent"].Split(new[] {' ', '\n'})[0]);
                    var e = Document.GetObject(d);

                    if (e["/CropBox"] != null)
                    {
                        string f = Document.ResolveIndirect(e["/CropBox"]);
                        ClipBounds = PdfHelpers.ParseDoubleArray(f);

                        // Fewer than three numbers counts as no crop box; a three-number box
                        // survives here but is dropped by the length-four test further down.
                        if (ClipBounds.Length < 3)
                            ClipBounds = null;
                    }
                }
            }
            else
            {
                var g = FallbackDictionary["/CropBox"];
                // An inline array is parsed directly and must hold exactly four numbers.
                if (PdfHelpers.StartsWith(g, '[') && PdfHelpers.EndsWith(g, ']'))
                {
                    ClipBounds = PdfHelpers.ParseDoubleArray(g);

                    if (ClipBounds.Length != 4)
                    {
                        ClipBounds = null;
                    }
                }

                // Not an inline array, or a malformed one: it is resolved as a dictionary first,
                // else as an indirect value, and an empty entry leaves no crop box.
                if (ClipBounds == null)
                {
                    var h = Document.ResolveDictionary(g);
                    if (h != null)
                    {
                        ClipBounds = h[""] != null ? PdfHelpers.ParseDoubleArray(h[""]) : null;
                    }
                    else if (!String.IsNullOrEmpty(g))
                    {
                        g = Document.ResolveIndirect(g);
                        ClipBounds = PdfHelpers.ParseDoubleArray(g);
                    }
                    else
                    {
                        ClipBounds = null;
                    }
                }
            }

            // A crop box equal to the media box adds nothing, so that case falls through to
            // disabling cropping.
            if (ClipBounds != null && ClipBounds.Length == 4)
            {
                if (ClipBounds[0] != MediaLeft || ClipBounds[1] != MediaBottom || ClipBounds[2] != MediaRight || ClipBounds[3] != MediaTop)
                {
                    // For 90, the box [a, b, c, d] becomes [b, MediaRight - c, d, MediaRight - a];
                    // with MediaRight 612, [10, 20, 600, 780] gives [20, 12, 780, 602].
                    if (pendingIndent == 90d)
                    {
                        var k = ClipBounds[0];
                        ClipBounds[0] = ClipBounds[1];
                        ClipBounds[1] = MediaRight - ClipBounds[2];
                        ClipBounds[2] = ClipBounds[3];
                        ClipBounds[3] = MediaRight - k;
                    }
                    else if (pendingIndent == 270d)
                    {
                        // For 270, [a, b, c, d] becomes [MediaTop - d, a, MediaTop - b, c]; with
                        // MediaTop 792, [10, 20, 600, 780] gives [12, 10, 772, 600]. k and l keep
                        // the originals that are overwritten before they are read.
                        var k = ClipBounds[0];
                        var l = ClipBounds[1];
                        ClipBounds[0] = MediaTop - ClipBounds[3];
                        ClipBounds[1] = k;
                        k = ClipBounds[2];
                        ClipBounds[2] = MediaTop - l;
                        ClipBounds[3] = k;
                    }

                    // Intersects the box with the current clip: lower edges take the larger value
                    // and upper edges the smaller. ClipRight and ClipBottom start at
                    // double.MaxValue, so on first use they simply take the crop values.
                    ClipLeft = Math.Max(ClipBounds[0], ClipLeft);
                    ClipTop = Math.Max(ClipBounds[1], ClipTop);
                    ClipRight = Math.Min(ClipBounds[2], ClipRight);
                    ClipBottom = Math.Min(ClipBounds[3], ClipBottom);
                    // ExtractImages is set to true whenever a crop box is applied to the clip.
                    ExtractImages = true;
                    // ClipTop must not exceed ClipBottom; the swap below restores that order when
                    // the values came out reversed.
                    if (ClipTop <= ClipBottom) return;

                    double m = ClipTop;
                    ClipTop = ClipBottom;
                    ClipBottom = m;
                    return;
                }
            }

            // No distinct four-number crop box was found, so the flag is reset directly, without
            // going through the CropEnabled setter.
            cropEnabled = false;
            return;
        }

        // Cropping is off here, so the media box is read from the page or, failing that, from the
        // /Parent dictionary.
        double[] n = null;

        var o = Page["/MediaBox"];

        if (String.IsNullOrEmpty(o))
        {
            var p = FallbackDictionary["/Parent"];
            if (!String.IsNullOrEmpty(p))
            {
                var q = Document.ResolveDictionary(p);

                if (q != null)
                {
                    string s = q["/MediaBox"];

                    if (!String.IsNullOrEmpty(s))
                    {
                        s = Document.ResolveIndirect(s);
                        n = PdfHelpers.ParseDoubleArray(s);
                    }
                }
            }
        }
        else
        {
            o = Document.ResolveIndirect(o);
            n = PdfHelpers.ParseDoubleArray(o);
        }

        // Nothing changes when no four-number box is found or when it matches the current Media
        // bounds.
        if (n == null || n.Length != 4 || (n[0] == MediaLeft && n[1] == MediaBottom && n[2] == MediaRight && n[3] == MediaTop))
        {
            return;
        }

        // The Media bounds become the union of the new box with the Clip bounds: lower edges take
        // the smaller value and upper edges the larger.
        MediaLeft = Math.Min(n[0], ClipLeft);
        MediaBottom = Math.Min(n[1], ClipTop);
        MediaRight = Math.Max(n[2], ClipRight);
        MediaTop = Math.Max(n[3], ClipBottom);
    }

    internal double LeftBound2
    {
        get { return LeftBound; }

        set { LeftBound = value; }
    }

    internal double TopBound
    {
        get { return topBound; }

        set { topBound = value; }
    }

    /// <summary>
    /// Checked in list order by ApplyFilters; text filters edit segments, while field filters
    /// include or exclude them.
    /// </summary>
    public List<TypedItem> Filters = new List<TypedItem>();

    public string Contents = "./ocrdata";

    public string Title = "eng";

    public float LineWidth = 300f;

    public bool Enabled = true;

    private string workFolder = "";

    private string workFile = "";

    public bool SkipSpaces = true;

    protected int lastIndex = -1;

    internal int TabSize = 8;

    internal List<TextLine> TextLines = new List<TextLine>();

    public double OffsetX = 20;

    public double OffsetY = 30;

    public int Threshold = 49;

    public double Spacing = 1;

    public int Quality = 50;

    internal readonly string trailingPunctuation = "'''\"!?.:;)]}>-_/\\";

    internal readonly string italicFontPattern = "'''\"([{<-_$";

    public bool IncludeText = true;

    public bool IncludeImages = true;

    public bool IncludeAnnotations = true;

    protected bool ShowText = true;

    protected bool ShowLinks = true;

    protected bool ShowFreeText = true;

    protected bool ShowSignatures = true;

    protected bool ShowLines = true;

    protected bool ShowSquares = true;

    protected bool ShowCircles = true;

    protected bool ShowHighlights = true;

    protected bool ShowUnderlines = true;

    protected bool ShowStrikeouts = true;

    protected bool ShowStamps = true;

    protected bool ShowInk = true;

    protected bool ShowPopups = true;

    protected bool ShowFileAttachments = true;

    protected bool ShowSounds = true;

    protected bool IncludeFieldTitles = true;

    protected bool IncludeFieldValues = true;

    protected bool IncludeAppearance = true;

    public bool Ascending = true;

    public bool GroupLines = true;

    public bool GroupWords = true;

    public bool ExpandStamps = true;

    public bool FixedColumns = true;

    public bool KeepLayout = true;

    internal bool UseTabs = true;

    internal int IndentWidth = 3;

    public bool ForceRefresh = true;

    private bool Searchable = true;

    public bool KeepStamps = true;

    public bool DetectTables = true;

    public bool DetectHeaders = true;

    public bool DetectLists = true;

    protected bool DetectFooters = true;

    public bool DetectLinks = true;

    /// <summary>
    /// Start at double.MaxValue so the first Math.Min in UpdateCropBox takes the crop box edge.
    /// </summary>
    protected internal double ClipRight = double.MaxValue;

    protected internal double ClipBottom = double.MaxValue;

    public double LineSpacing = 1;

    internal bool MergeSpans = true;

    internal bool forceSplit = true;

    internal string LineSeparator = "\n";

    protected double widthScale = 0.5199999809265137;

    protected double heightScale = 0.3100000023841858;

    protected string DefaultFontName = "?";

    public bool PreserveSpaces = true;

    public bool NeedsRebuild = true;

    public Color HighlightColor = Color.White;

    protected List<int> PositiveCodes = new List<int>();

    protected List<int> NegativeCodes = new List<int>();

    /// <summary>
    /// Divided by RotatedWidth to give AverageScale whenever Dpi, Landscape or the page constructor
    /// sets the scale.
    /// </summary>
    protected double Resolution = 1024;

    public bool ExtractImages = true;

    /// <summary>
    /// -1 here and in ScaleY means no fit width or height is set; AverageScale and the Fit setters
    /// test for this value.
    /// </summary>
    public double TargetWidth = -1;

    public double ScaleY = -1;

    public double ScaleX = 1;

    public double VerticalScale = 1;

    protected double FontScale = 1;

    private bool cropEnabled = true;

    public Hashtable FontNameCache = new Hashtable();

    /// <summary>
    /// NaN until assigned, so any comparison with it is false until a real bound is stored.
    /// </summary>
    private double LeftBound = double.NaN;

    private double topBound = double.NaN;

    private bool IncludeFormFields = true;

    private bool IncludeNotes = true;

    private bool IncludeWidgets = true;

    internal int CodePage = 28591;

    private bool CachedFlagA = true;

    private bool CachedFlagB = true;

    private Regex NonAsciiPattern = new Regex("[0-9A-Za-z-_.!~*\'()]");

    public int MaxDecimals = 3;

    public int MinDecimals = 3;

    protected int SelectedIndex = -1;

    public List<double> Boundaries = new List<double>();

    public List<double> Offsets = new List<double>();

    private DoubleRect lastBox = new DoubleRect();

    private int matchEnd = -1;

    private string searchText = string.Empty;

    public MatchMode MatchMode = MatchMode.Contains;

    internal int MinMatchLength = 1;

    internal string Delimiters = ".\"\'“”";

    /// <summary>
    /// Leaves every field at its initializer value; no page or document geometry is read.
    /// </summary>
    protected AnnotationRenderer()
    {
    }

    /// <summary>
    /// Looks up the page dictionary by object number and runs the main constructor, then records
    /// the number, overwriting whatever PageNumber that constructor stored.
    /// </summary>
    protected AnnotationRenderer(int pageNumber, PdfDocument document) : this(document.GetObject(pageNumber), document)
    {
        PageNumber = pageNumber;
    }

    /// <summary>
    /// Sets up page geometry in a fixed order: media box, orientation fix-up, rotation, then the
    /// scales from Resolution and RotatedWidth, and finally UpdateBoundaries.
    /// </summary>
    protected AnnotationRenderer(PdfDictionary page, PdfDocument document)
    {
        Document = document;

        if (document.Kind == DocumentKind.Image)
        {
            // Image pages have no media box, so the pixel size is turned into points at 72 per
            // inch; 2550 pixels at 300 dpi gives 612. MediaLeft and MediaBottom keep their default
            // of 0.
            float horizontalDpi, verticalDpi;
            Size size = document.GetPageSize(out horizontalDpi, out verticalDpi);
            MediaRight = size.Width/horizontalDpi*72f;
            MediaTop = size.Height/verticalDpi*72f;
            pendingIndent = 0d;
        }
        else
        {
            // Set to -1 here; the object-number overload replaces it with the real number
            // afterwards.
            PageNumber = -1;
            FallbackDictionary = page;
            Annotations3 = ParseAnnotations(document, Page);

            if (page["/BBox"] != null)
            {
                string box = page["/BBox"];
                // Strips the surrounding brackets and collapses runs of spaces until none remain,
                // so the split gives the four numbers; "[0  0 612 792]" becomes "0 0 612 792".
                box = box.Substring(1, box.Length - 2).Trim();
                while (box.IndexOf("  ") > -1)
                {
                    box = PdfHelpers.CollapseSpaces(box);
                }

                string[] values = box.Split(new[] {' '});
                bboxLeft = PdfHelpers.ParseFloat(values[0]);
                bboxBottom = PdfHelpers.ParseFloat(values[1]);
                bboxRight = PdfHelpers.ParseFloat(values[2]);
                bboxTop = PdfHelpers.ParseFloat(values[3]);
            }

            string mediaBox = page["/MediaBox"];
            // /MediaBox is inheritable, so a missing entry is looked up through successive /Parent
            // objects until one has it or the chain ends; page is reassigned only for this walk.
            while (mediaBox == null)
            {
                if (page["/Parent"] == null)
                {
                    break;
                }

                int parentNumber = PdfHelpers.ParseInt(page["/Parent"].Split(new[] {' ', '\n'})[0]);
                PdfDictionary parent = document.GetObject(parentNumber);
                mediaBox = parent["/MediaBox"];
                page = parent;
            }

            mediaBox = document.ResolveIndirect(mediaBox);

            if (!String.IsNullOrEmpty(mediaBox))
            {
                float[] bounds = PdfHelpers.ParseFloatArray(mediaBox);
                MediaLeft = bounds[0];
                MediaBottom = bounds[1];
                MediaRight = bounds[2];
                MediaTop = bounds[3];
            }
            else
            {
                // With no media box anywhere, the page defaults to 595 by 842 points, the A4 size.
                MediaLeft = 0d;
                MediaBottom = 0d;
                MediaRight = 595d;
                MediaTop = 842d;
            }

            // Bounds are normalized so bottom <= top and left <= right; only the vertical swap is
            // recorded in flipped.
            if (MediaBottom > MediaTop)
            {
                double swap = MediaBottom;
                MediaBottom = MediaTop;
                MediaTop = swap;
                flipped = true;
            }

            if (MediaLeft > MediaRight)
            {
                double swap = MediaLeft;
                MediaLeft = MediaRight;
                MediaRight = swap;
            }

            if (FallbackDictionary["/Rotate"] != null)
            {
                string rotate = null;
                int rotateObject = -1;
                // /Rotate can be a direct number or a reference to an object whose stream data
                // holds the number as text.
                if (PdfHelpers.TryParseReference(FallbackDictionary["/Rotate"], out rotateObject))
                {
                    rotate = PdfHelpers.BytesToString(document.GetStreamByNumber(rotateObject).Data).Trim();
                }
                else
                {
                    rotate = FallbackDictionary["/Rotate"];
                }

                if (rotate != null)
                {
                    // Rounded to whole degrees, so "89.6" gives 90. Any nonzero value sets
                    // Landscape, whose setter also recomputes the scale.
                    Rotation = (int) Math.Round(PdfHelpers.ParseFloat(rotate), 0);
                    Landscape = Rotation != 0;
                }
            }
            else if (document.hasRotation)
            {
                // Without a page entry, a rotation set on the document applies.
                Rotation = document.Rotation;
                Landscape = Rotation != 0;
            }
        }

        PdfHelpers.NormalizeRotation(Rotation);
        // Recomputed here so the scales reflect the final media box and rotation even when the
        // Landscape setter never ran.
        AverageScale = Resolution/RotatedWidth;
        UpdateBoundaries();
    }

    /// <summary>
    /// Sets up rendering of one object's own content, using its /BBox as the media box. /Contents
    /// is overwritten with a reference to the object itself, so its own stream is read as the
    /// content.
    /// </summary>
    private AnnotationRenderer(int objectNumber, PdfDocument document, double scaleX, double scaleY, double[] matrix)
    {
        FallbackDictionary = document.GetObject(objectNumber);
        FallbackDictionary["/Contents"] = "[ " + objectNumber.ToString() + " 0 R ]";
        PageNumber = objectNumber;
        Document = document;
        IncludeText = true;
        PageIndex = -1;

        string box = FallbackDictionary["/BBox"];
        box = document.ResolveIndirect(box);
        double[] bounds = PdfHelpers.ParseDoubleArray(box);
        // Min and max keep the bounds ordered whichever corners /BBox lists first.
        MediaLeft = Math.Min(bounds[0], bounds[2]);
        MediaBottom = Math.Min(bounds[1], bounds[3]);
        MediaTop = Math.Max(bounds[1], bounds[3]);
        MediaRight = Math.Max(bounds[0], bounds[2]);
        UpdateBoundaries();
        // The given scales are assigned after UpdateBoundaries and bypass AverageScale, so
        // FontScale and the fit sizes keep their defaults.
        ScaleX = scaleX;
        VerticalScale = scaleY;
    }

    public void AddFilter(TypedItem filter)
    {
        Filters.Add(filter);
    }

    public void ClearFilters()
    {
        Filters.Clear();
    }

    /// <summary>
    /// Runs each filter in list order against one segment and returns false when the segment should
    /// be dropped. Text filters rewrite segment.Text and CharPositions in place, so later filters
    /// see the edited text, and those edits remain even if a later filter rejects the segment.
    /// Exclude field filters reject at once; include field filters reject only when at least one
    /// exists and none matched.
    /// </summary>
    public bool ApplyFilters(TextSegment segment)
    {
        // With no filters, every segment is kept unchanged.
        if (Filters.Count == 0)
        {
            return true;
        }

        int requiredCount = 0;
        bool anyMatched = false;

        foreach (TypedItem item in Filters)
        {
            if (item.Type == ItemKind.Regex)
            {
                RegexFilter filter = (RegexFilter) item;
                StringBuilder text = null;
                List<double> positions = null;

                if (filter.IsRegex)
                {
                    // The regex is built on first use and cached on the filter itself;
                    // case-insensitive filters also use culture-invariant matching.
                    if (filter.CompiledRegex == null)
                    {
                        filter.CompiledRegex = new Regex(filter.Pattern,
                            filter.CaseSensitive
                                ? RegexOptions.None
                                : RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                    }

                    MatchCollection matches = filter.CompiledRegex.Matches(segment.Text);
                    if (matches.Count > 0)
                    {
                        text = new StringBuilder(segment.Text);
                        positions = segment.CharPositions != null ? new List<double>(segment.CharPositions) : null;

                        // Matches are applied from last to first so an edit never shifts the index
                        // of a match not yet handled. CharPositions is kept at one entry per
                        // character throughout.
                        for (int i = matches.Count - 1; i >= 0; i--)
                        {
                            Match match = matches[i];
                            if (!match.Success) continue;

                            // A null or empty replacement deletes the match together with its
                            // positions.
                            if (string.IsNullOrEmpty(filter.Replacement))
                            {
                                text.Remove(match.Index, match.Length);
                                if (positions != null)
                                {
                                    positions.RemoveRange(match.Index, match.Length);
                                }
                            }
                            else
                            {
                                text.Replace(match.Value, filter.Replacement, match.Index, match.Length);
                                if (positions != null)
                                {
                                    // A longer replacement gets extra positions copied from the
                                    // last matched character: "ab" at index 3 replaced by "xyz"
                                    // inserts one copy of positions[4] at index 5. A shorter one
                                    // drops the surplus positions after the replacement's length.
                                    if (match.Value.Length < filter.Replacement.Length)
                                    {
                                        double[] padding = new double[filter.Replacement.Length - match.Value.Length];
                                        PdfHelpers.Fill(padding, positions[match.Index + match.Value.Length - 1]);
                                        positions.InsertRange(match.Index + match.Value.Length, padding);
                                    }
                                    else if (match.Value.Length > filter.Replacement.Length)
                                    {
                                        positions.RemoveRange(match.Index + filter.Replacement.Length,
                                            match.Value.Length - filter.Replacement.Length);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    int index = 0;
                    List<int> found = new List<int>();
                    // Plain patterns find non-overlapping hits, since the search resumes after
                    // each one: "aa" is found in "aaaa" at 0 and 2, and in "aaa" only at 0. An
                    // empty pattern finds nothing.
                    while (!string.IsNullOrEmpty(filter.Pattern) &&
                           (index = segment.Text.IndexOf(filter.Pattern, index,
                               filter.CaseSensitive
                                   ? StringComparison.InvariantCulture
                                   : StringComparison.InvariantCultureIgnoreCase)) != -1)
                    {
                        found.Add(index);
                        index += filter.Pattern.Length;
                    }

                    if (found.Count > 0)
                    {
                        text = new StringBuilder(segment.Text);
                        positions = segment.CharPositions != null ? new List<double>(segment.CharPositions) : null;

                        // Same backward editing and position bookkeeping as the regex branch,
                        // using the pattern's length for every hit.
                        for (int i = found.Count - 1; i >= 0; i--)
                        {
                            if (string.IsNullOrEmpty(filter.Replacement))
                            {
                                text.Remove(found[i], filter.Pattern.Length);
                                if (positions != null)
                                {
                                    positions.RemoveRange(found[i], filter.Pattern.Length);
                                }
                            }
                            else
                            {
                                text.Replace(segment.Text.Substring(found[i], filter.Pattern.Length), filter.Replacement,
                                    found[i], filter.Pattern.Length);
                                if (positions != null)
                                {
                                    if (filter.Pattern.Length < filter.Replacement.Length)
                                    {
                                        double[] padding = new double[filter.Replacement.Length - filter.Pattern.Length];
                                        PdfHelpers.Fill(padding, positions[found[i] + filter.Pattern.Length - 1]);
                                        positions.InsertRange(found[i] + filter.Pattern.Length, padding);
                                    }
                                    else if (filter.Pattern.Length > filter.Replacement.Length)
                                    {
                                        positions.RemoveRange(found[i] + filter.Replacement.Length,
                                            filter.Pattern.Length - filter.Replacement.Length);
                                    }
                                }
                            }
                        }
                    }
                }

                if (text != null)
                {
                    // A filter that leaves no text at all drops the segment.
                    if (text.Length == 0)
                    {
                        return false;
                    }

                    segment.Text = text.ToString();
                    if (positions != null)
                    {
                        segment.CharPositions = positions;
                    }
                }
            }
            else if (item.Type == ItemKind.Field)
            {
                FieldFilter fieldFilter = (FieldFilter) item;

                // Mode 0 is an exclude filter; any other mode is an include filter counted in
                // requiredCount.
                if (fieldFilter.Mode == 0)
                {
                    // The checks for the criteria that are set are chained with AND. A filter with
                    // no criteria set excludes nothing.
                    bool excluded = fieldFilter.FontSize > -1 || !fieldFilter.Color.IsEmpty ||
                                    !string.IsNullOrEmpty(fieldFilter.FontName);
                    if (fieldFilter.FontSize > -1)
                    {
                        // The font size is compared after GetRoundedFontSize; this first check
                        // assigns its result, and the later checks AND into it.
                        excluded = GetRoundedFontSize(segment) == fieldFilter.FontSize;
                    }

                    if (!fieldFilter.Color.IsEmpty)
                    {
                        excluded = excluded && segment.GetColor() == fieldFilter.Color;
                    }

                    if (!string.IsNullOrEmpty(fieldFilter.FontName))
                    {
                        excluded = excluded && ResolveFontName(segment.Font) == fieldFilter.FontName;
                    }

                    if (!excluded)
                    {
                        continue;
                    }

                    // Every set criterion matched, so the segment is excluded whatever the other
                    // filters would decide.
                    return false;
                }

                requiredCount++;

                // As with exclusion, every criterion that is set must match.
                bool matched = fieldFilter.FontSize > -1 || !fieldFilter.Color.IsEmpty ||
                               !string.IsNullOrEmpty(fieldFilter.FontName);
                if (fieldFilter.FontSize > -1)
                {
                    matched = GetRoundedFontSize(segment) == fieldFilter.FontSize;
                }

                if (!fieldFilter.Color.IsEmpty)
                {
                    matched = matched && segment.GetColor() == fieldFilter.Color;
                }

                if (!string.IsNullOrEmpty(fieldFilter.FontName))
                {
                    matched = matched && ResolveFontName(segment.Font) == fieldFilter.FontName;
                }

                // One matching include filter is enough: include filters for sizes 12 and 14 keep
                // a 14-point segment.
                anyMatched |= matched;
            }
        }

        // Reached only when no exclude filter hit; if include filters are present, at least one of
        // them must have matched.
        if (requiredCount > 0 && !anyMatched)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds text for each choice (/FT /Ch) widget annotation. Each gets a "[ComboBox title]"
    /// header, then the current value or the options picked by /I, then the option list and the
    /// appearance text. Other annotation types add nothing themselves.
    /// </summary>
    protected virtual string GetFormFieldText()
    {
        StringBuilder a = new StringBuilder();
        if (Annotations3 == null) return "";
        foreach (PdfDictionary b in Annotations3)
        {
            if (b.IsType("/Widget"))
            {
                if (b["/FT"] == "/Ch")
                {
                    List<string> c = new List<string>();
                    if (b["/Opt"] != null)
                    {
                        string d = b["/Opt"];
                        // /Opt may be an inline array or an indirect reference; a reference is
                        // replaced by the formatted text of the object whose number is its first
                        // token.
                        if (!PdfHelpers.StartsWith(d, '['))
                            d = Document.FormatReference(
                                PdfHelpers.ParseInt(d.Split(new[] {' ', '\n'})[0]));

                        // Collects the contents of each (...) string in the array. A backslash is
                        // copied together with the next character, so an escaped ")" does not end
                        // the string, and the escapes are left for DecodeText.
                        bool inString = false;

                        StringBuilder ch = new StringBuilder();
                        for (int i = 0; i < d.Length; i++)
                        {
                            char val = d[i];

                            if (!inString && val == '(')
                            {
                                inString = true;
                                continue;
                            }

                            if (!inString) continue;

                            if (val == ')')
                            {
                                c.Add(ch.ToString());
                                ch.Length = 0;
                                inString = false;
                                continue;
                            }

                            if (val == '\\')
                            {
                                ch.Append(val);
                                ch.Append(d[i + 1]);
                                i++;
                            }
                            else
                            {
                                ch.Append(val);
                            }
                        }
                    }

                    string[] opt = new string[c.Count];
                    for (int i = 0; i < c.Count; i++)
                    {
                        // Parentheses are put back so DecodeText receives each option as a PDF
                        // literal string.
                        opt[i] = Document.DecodeText("(" + c[i] + ")");
                    }

                    // The "[ComboBox" header is written when any of the three include flags is on,
                    // even if the title itself is skipped, which gives "[ComboBox]".
                    bool hasHeader = IncludeFieldValues || IncludeFieldTitles || IncludeAppearance;

                    if (hasHeader)
                        a.Append("[ComboBox");

                    if (IncludeFieldTitles && b["/T"] != null)
                    {
                        a.Append(" ");
                        a.Append(Document.DecodeText(b["/T"]));
                    }

                    if (hasHeader)
                        a.Append("]");

                    if (IncludeFieldValues && b["/V"] != null)
                    {
                        a.Append(" ");
                        a.Append(Document.DecodeText(b["/V"]));
                    }

                    // /I holds option indexes that are used only when /V is absent and are read
                    // from zero; with options (Red) (Green) and /I [1], this appends " Green".
                    if (IncludeFieldValues && b["/V"] == null && b["/I"] != null)
                    {
                        string index = b["/I"];
                        if (!PdfHelpers.StartsWith(index, '['))
                            index = Document.FormatReference(
                                PdfHelpers.ParseInt(index.Split(new[] {' ', '\n'})[0]));
                        // Drops the brackets, then splits on spaces with empty entries removed.
                        index = index.Substring(1, index.Length - 2).Trim();
                        string[] indexes = index.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string num in indexes)
                        {
                            a.Append(" ");
                            a.Append(opt[PdfHelpers.ParseInt(num)]);
                        }
                    }

                    // The full option list follows, one option per line, controlled by the title
                    // flag rather than the value flag.
                    if (IncludeFieldTitles)
                    {
                        foreach (string opt1 in opt)
                        {
                            a.AppendLine();
                            a.Append(opt1);
                        }
                    }

                    if (IncludeAppearance && b["/AP"] != null)
                    {
                        a.AppendLine();
                        a.Append(GetAppearanceText(b["/AP"]));
                    }
                }
            }

            // Runs after every annotation, widget or not, so each entry's text ends with a line
            // break.
            if (a.Length > 0 && !PdfHelpers.EndsWithNewLine(a))
            {
                a.AppendLine();
            }
        }

        return a.ToString();
    }

    /// <summary>
    /// Reads the text of an appearance dictionary reference, passing an empty second argument.
    /// </summary>
    protected string GetAppearanceText(string a)
    {
        return GetAppearanceTextFor(a, "");
    }

    /// <summary>
    /// Resolves the appearance dictionary and appends the text of each entry in turn, one line per
    /// entry. An empty id or an unresolvable dictionary yields an empty string. The second argument
    /// is upper-cased before use, so it must not be null.
    /// </summary>
    protected string GetAppearanceTextFor(string textEntityId, string a)
    {
        if (String.IsNullOrEmpty(textEntityId))
            return "";

        a = a.ToUpper();

        StringBuilder b = new StringBuilder();

        PdfDictionary c = null;
        c = Document.ResolveDictionary(textEntityId);

        if (c == null)
            return "";

        foreach (DictionaryEntry d in c)
        {
            string e = c[(string) d.Key];
            List<List<TextSegment>> f = BuildAppearanceGroups(e, a);

            bool h = false;
            foreach (List<TextSegment> g in f)
            {
                // Walks backwards so RemoveAt does not skip the element after a removed one.
                // Segments whose text is "8" in a symbolic font named /ZaDb are left out of the
                // text.
                for (int i = g.Count - 1; i >= 0; i--)
                {
                    TextSegment j = g[i];
                    if (j.Text == "8" && j.Font.IsSymbolic && j.Font.Name == "/ZaDb")
                    {
                        g.RemoveAt(i);
                    }
                }

                string ch = BuildText(g);
                b.Append(ch);

                if (ch.Length > 0 && (string) d.Key == "/N" || (string) d.Key == "/D")
                {
                    h = true;
                    break;
                }
            }

            // Once h is set, the remaining appearance entries are not read.
            if (h) break;

            if (b.Length > 0 && !PdfHelpers.EndsWithNewLine(b))
            {
                b.AppendLine();
            }
        }

        return b.ToString();
    }

    /// <summary>
    /// Uses only the /N entry of the appearance dictionary and returns the first segment group
    /// built from it. It returns null when the dictionary, the entry or every group is missing.
    /// </summary>
    protected List<TextSegment> FindAppearanceStream(string textEntityId, string a)
    {
        PdfDictionary appearance = Document.ResolveDictionary(textEntityId);

        if (appearance == null)
        {
            return null;
        }

        if (appearance["/N"] == null)
        {
            return null;
        }

        a = a.ToUpper();
        string name = appearance["/N"];
        List<List<TextSegment>> o = BuildAppearanceGroups(name, a);

        if (o != null && o.Count > 0)
        {
            return o[0];
        }

        return null;
    }
}
