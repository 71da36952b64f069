/*
 * Holds the page-setup values for one export: margins, scale, orientation, print flags and the
 * left, center and right parts of the header and footer, with defaults set in the constructor.
 * Public properties store values in private fields, and the explicit OptionsBase members forward
 * to those properties, so each interface name and its paired property share one field. StyleFlags
 * packs several of those fields into one 16-bit word. Header and Footer convert between a single
 * marker-delimited string and three parts through ComposeSections and SplitSections. The
 * Orientation and Zoom setters also change layoutSettings and isStandardScale, which StyleFlags
 * reads, so the flag word depends on which values were assigned earlier.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

internal class ExportOptions : OptionsBase
{
    ColorIndex    paperSize;
    ushort zoom;
    short angle;
    ushort leftOffset;
    ushort topOffset;
    SheetOption alignment;
    PageOrientation orientation;
    EmbeddedBinaryPart layoutSettings;
    /// <summary>
    /// Starts true. The Zoom setter clears it for any value other than 100, and only the internal
    /// IsStandardScale setter can set it back. StyleFlags reads it for bit 4.
    /// </summary>
    bool isStandardScale = true;
    bool isBold = false;
    bool isUnderlined = false;
    bool isFilled = false;
    bool isCompressed = false;
    bool isShaded = false;
    LineStyle3 borderStyle;
    ushort width;
    ushort height;
    double paddingLeft;
    double paddingRight;
    ushort lineWeight;
    double marginTop;
    double marginLeft;
    double marginRight;
    double marginBottom;
    bool autoFit;
    bool showGridlines;
    string titleLeft;
    string titleCenter;
    string titleRight;
    string footerLeft;
    string footerCenter;
    string footerRight;

    bool showHeader;
    public bool ShowHeader { get { return showHeader; } set { showHeader = value; } }
    bool showFooter;
    public bool ShowFooter { get { return showFooter; } set { showFooter = value; } }

    bool isReadOnly;
    public bool IsReadOnly { get { return isReadOnly; } set { isReadOnly = value; } }

    /// <summary>
    /// Sets the defaults; every field not assigned here keeps its language default (false, zero or
    /// null), apart from the initialised flags above.
    /// </summary>
    public ExportOptions()
    {
        marginLeft = 50.4;
        marginRight = 50.4;
        marginBottom = 54;
        marginTop = 54;
        paddingLeft = 21.6;
        paddingRight = 21.6;

        width = 300;
        height = 300;
        alignment = default(SheetOption);
        orientation = PageOrientation.Portrait;
        paperSize = ColorIndex.A4;
        zoom = 100;
        borderStyle = default(LineStyle3);
    }

    public ColorIndex PaperSize { get { return paperSize; } set { paperSize = value; } }

    /// <summary>
    /// Clamps the stored value to 10..400, but tests the unclamped input against 100. For example,
    /// 5 stores 10 and clears isStandardScale. Setting 100 stores 100 but does not restore the
    /// flag.
    /// </summary>
    public ushort Zoom { get { return zoom; } set { zoom = value < 10 ? (ushort)10 : (value > 400 ? (ushort)400 : value); if (value != 100) { isStandardScale = false; } } }


    public short Angle { get { return angle; } set { angle = value; } }
    public bool IsCompressed { get { return isCompressed; } set { isCompressed = value; } }


    public ushort LeftOffset { get { return leftOffset; } set { leftOffset = value; } }
    public ushort TopOffset { get { return topOffset; } set { topOffset = value; } }
    public SheetOption Alignment { get { return alignment; } set { alignment = value; } }
    public PageOrientation Orientation
    {
        get { return orientation; }
        set
        {
            // Assigning the default orientation while no layout part exists creates one. Once a
            // layout part exists, every assignment writes 1 into it for Portrait and 2 for
            // anything else.
            if (value == default(PageOrientation) && layoutSettings == null)
            {
                layoutSettings = new EmbeddedBinaryPart();
            }
            orientation = value;
            if (layoutSettings != null) { layoutSettings.Orientation = (short)(value == PageOrientation.Portrait ? 1 : 2); }
        }
    }
    public bool IsBold { get { return isBold; } set { isBold = value; } }
    public bool IsUnderlined { get { return isUnderlined; } set { isUnderlined = value; } }
    public CellErrorsMode FillMode
    {
        // isFilled false gives NoComments whatever isShaded holds. Filled plus shaded gives
        // SheetEnd, and filled alone gives InPlace.
        get { return isFilled ? isShaded ? CellErrorsMode.SheetEnd : CellErrorsMode.InPlace : CellErrorsMode.NoComments; }
        set
        {
            // Each recognised mode sets both backing flags together. Any other value leaves both
            // unchanged.
            if (value == CellErrorsMode.NoComments)
            {
                isFilled = false;
                isShaded = false;
            }
            else if (value == CellErrorsMode.SheetEnd)
            {
                isFilled = true;
                isShaded = true;
            }
            else if (value == CellErrorsMode.InPlace)
            {
                isFilled = true;
                isShaded = false;
            }
        }
    }
    public bool IsFilled { get { return isFilled; } set { isFilled = value; } }
    internal bool IsShaded { get { return isShaded; } set { isShaded = value; } }

    public LineStyle3 BorderStyle { get { return borderStyle; } set { borderStyle = value; } }
    public ushort Width { get { return width; } set { width = value; } }
    public ushort Height { get { return height; } set { height = value; } }
    public double PaddingLeft { get { return paddingLeft; } set { paddingLeft = value; } }
    public double PaddingRight { get { return paddingRight; } set { paddingRight = value; } }
    public ushort LineWeight { get { return lineWeight; } set { lineWeight = value; } }
    internal bool IsStandardScale { get { return isStandardScale; } set { isStandardScale = value; } }

    /// <summary>
    /// Packs the fields into one word. The alignment byte goes in the low bits, then portrait sets
    /// 2, standard scale sets 4, bold 8, underline 16, filled 32, compressed 128 and shaded 512.
    /// The border style is shifted into bits 10 and up.
    /// </summary>
    internal ushort StyleFlags
    {
        get
        {
            ushort flags = (byte)alignment;
            if (orientation == PageOrientation.Portrait) flags |= 2;

            // Bit 4 needs isStandardScale and also no layout data. An existing LayoutSettings with
            // a non-empty Data array suppresses it even at zoom 100.
            if (isStandardScale && (LayoutSettings == null || LayoutSettings.Data.Length == 0)) flags |= 4;
            if (isBold) flags |= 8;
            if (isUnderlined) flags |= 16;
            if (isFilled) flags |= 32;
            if (isCompressed) flags |= 128;

            if (isShaded) flags |= 512;

            // Example: alignment 0, portrait, standard scale without layout data, bold, and a
            // border style whose byte value is 1 give 2|4|8|1024 = 1038.
            flags = (ushort)(flags | (byte)borderStyle << 10);

            return flags;
        }
    }

    public double MarginTop { get { return marginTop; } set { marginTop = value; } }
    public double MarginLeft { get { return marginLeft; } set { marginLeft = value; } }
    public double MarginRight { get { return marginRight; } set { marginRight = value; } }
    public double MarginBottom { get { return marginBottom; } set { marginBottom = value; } }
    public bool AutoFit { get { return autoFit; } set { autoFit = value; } }
    public bool ShowGridlines { get { return showGridlines; } set { showGridlines = value; } }
    internal EmbeddedBinaryPart LayoutSettings { get { return layoutSettings; } set { layoutSettings = value; } }

    public string TitleLeft { get { return titleLeft; } set { titleLeft = value; } }
    public string TitleCenter { get { return titleCenter; } set { titleCenter = value; } }
    public string TitleRight { get { return titleRight; } set { titleRight = value; } }
    public string FooterLeft { get { return footerLeft; } set { footerLeft = value; } }
    public string FooterCenter { get { return footerCenter; } set { footerCenter = value; } }
    public string FooterRight { get { return footerRight; } set { footerRight = value; } }

    // The page setup's interface names over the SETUP, WSBOOL, margin and print-flag fields above.
    bool OptionsBase.CenterHorizontally { get { return AutoFit; } set { AutoFit = value; } }
    double OptionsBase.FooterMargin { get { return PaddingRight; } set { PaddingRight = value; } }
    bool OptionsBase.BlackAndWhite { get { return IsBold; } set { IsBold = value; } }
    bool OptionsBase.Draft { get { return IsUnderlined; } set { IsUnderlined = value; } }
    /// <summary>
    /// The cast between ushort and short wraps, so a page number above 32767 is stored as a
    /// negative Angle and read back unchanged.
    /// </summary>
    ushort OptionsBase.FirstPageNumber { get { return (ushort)Angle; } set { Angle = (short)value; } }
    bool OptionsBase.UseFirstPageNumber { get { return IsCompressed; } set { IsCompressed = value; } }
    /// <summary>
    /// Goes through the Zoom setter, so interface writes are clamped to 10..400 and can clear
    /// isStandardScale.
    /// </summary>
    short OptionsBase.Scale { get { return (short)Zoom; } set { Zoom = (ushort)value; } }
    bool OptionsBase.FitToPage { get { return IsReadOnly; } set { IsReadOnly = value; } }
    ushort OptionsBase.FitToPagesWide { get { return LeftOffset; } set { LeftOffset = value; } }
    ushort OptionsBase.FitToPagesTall { get { return TopOffset; } set { TopOffset = value; } }
    double OptionsBase.HeaderMargin { get { return PaddingLeft; } set { PaddingLeft = value; } }
    double OptionsBase.LeftMargin { get { return MarginLeft; } set { MarginLeft = value; } }
    double OptionsBase.RightMargin { get { return MarginRight; } set { MarginRight = value; } }
    SheetOption OptionsBase.Order { get { return Alignment; } set { Alignment = value; } }
    CellErrorsMode OptionsBase.PrintComments { get { return FillMode; } set { FillMode = value; } }
    LineStyle3 OptionsBase.PrintErrors { get { return BorderStyle; } set { BorderStyle = value; } }
    bool OptionsBase.PrintGridlines { get { return ShowHeader; } set { ShowHeader = value; } }
    bool OptionsBase.PrintHeadings { get { return ShowFooter; } set { ShowFooter = value; } }
    ushort OptionsBase.PrintQuality { get { return Width; } set { Width = value; } }
    ushort OptionsBase.VerticalResolution { get { return Height; } set { Height = value; } }
    double OptionsBase.TopMargin { get { return MarginBottom; } set { MarginBottom = value; } }
    double OptionsBase.BottomMargin { get { return MarginTop; } set { MarginTop = value; } }
    bool OptionsBase.CenterVertically { get { return ShowGridlines; } set { ShowGridlines = value; } }
    ushort OptionsBase.Copies { get { return LineWeight; } set { LineWeight = value; } }

    /// <summary>
    /// Reading joins the three title parts into one string. Writing splits the string straight into
    /// the backing fields, and any part without a marker becomes empty.
    /// </summary>
    internal string Header { get { return ComposeSections(TitleLeft, TitleCenter, TitleRight); } set { SplitSections(value, out titleLeft, out titleCenter, out titleRight); } }
    internal string Footer { get { return ComposeSections(FooterLeft, FooterCenter, FooterRight); } set { SplitSections(value, out footerLeft, out footerCenter, out footerRight); } }

    /// <summary>
    /// Appends a fixed marker before each non-null, non-empty part, always in left, center, right
    /// order, whatever order the parts arrived in.
    /// </summary>
    string ComposeSections(string left, string center, string right)
    {
        StringBuilder builder = new StringBuilder();

        if (left != null && left != string.Empty)
        {
            builder.Append(ResourceStrings.DecodeString("", 63724));
            builder.Append(left);
        }
        if (center != null && center != string.Empty)
        {
            builder.Append(ResourceStrings.DecodeString("", 63017));
            builder.Append(center);
        }
        if (right != null && right != string.Empty)
        {
            builder.Append(ResourceStrings.DecodeString("", 59345));
            builder.Append(right);
        }

        // If every part is null or empty, the result is an empty string rather than null.
        if (builder.Length > 0) return builder.ToString();

        return string.Empty;
    }


    /// <summary>
    /// All three outputs are set to empty first, so a null or empty input, or a missing marker,
    /// yields empty strings and never null.
    /// </summary>
    void SplitSections(string text, out string left, out string center, out string right)
    {
        left = string.Empty;
        center = string.Empty;
        right = string.Empty;
        if (text == null || text == string.Empty) return;
        int leftIndex = -1;
        int centerIndex = -1;
        int rightIndex = -1;
        // Each pattern records only its first match, so a second marker of the same kind stays
        // inside the preceding part's text.
        Match match = Regex.Match(text, ResourceStrings.DecodeString("", 62837));
        if (match.Success)
        {
            leftIndex = match.Index;
        }
        match = Regex.Match(text, ResourceStrings.DecodeString("", 62500));
        if (match.Success)
        {
            centerIndex = match.Index;
        }
        else
        {
            // The fallback patterns match one character before the marker, hence the +1, which
            // moves the index onto the marker itself.
            match = Regex.Match(text, ResourceStrings.DecodeString("", 61604));
            if (match.Success)
            {
                centerIndex = match.Index + 1;
            }
        }

        match = Regex.Match(text, ResourceStrings.DecodeString("", 63410));
        if (match.Success)
        {
            rightIndex = match.Index;
        }
        else
        {
            match = Regex.Match(text, ResourceStrings.DecodeString("", 59003));
            if (match.Success)
            {
                rightIndex = match.Index + 1;
            }
        }

        // Each part ends at the nearest other marker that follows it, or at the end of the text.
        // Example: left marker at 0, center at 5, none for right. Then left gets end 5 and center
        // gets end text.Length.
        if (leftIndex > -1)
        {
            int end = text.Length;
            if (leftIndex < centerIndex)
                end = (rightIndex > leftIndex && rightIndex < centerIndex) ? rightIndex : centerIndex;
            else if (leftIndex < rightIndex)
                end = rightIndex;
            // The +2 skips the two-character marker. With leftIndex 0 and end 5, this takes
            // Substring(2, 3).
            left = text.Substring(leftIndex + 2, end - leftIndex - 2);
        }

        if (centerIndex > -1)
        {
            int end = text.Length;
            if (centerIndex < rightIndex)
                end = (leftIndex > centerIndex && leftIndex < rightIndex) ? leftIndex : rightIndex;
            else if (centerIndex < leftIndex)
                end = leftIndex;
            center = text.Substring(centerIndex + 2, end - centerIndex - 2);
        }

        if (rightIndex > -1)
        {
            int end = text.Length;
            if (rightIndex < centerIndex)
                end = (leftIndex > rightIndex && leftIndex < centerIndex) ? leftIndex : centerIndex;
            else if (rightIndex < leftIndex)
                end = leftIndex;
            right = text.Substring(rightIndex + 2, end - rightIndex - 2);
        }
    }
}
