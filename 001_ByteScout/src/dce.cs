/*
 * Holds the data used to lay out extracted text and to describe text and image filters. TextBlock
 * gathers TextSpan records (boxed runs of text with font and style data) in insertion order, and
 * works out its bounds and joined text from them on every access. BlockLayout nests helpers: cell
 * and column lists, a comparer that orders segments by Y and then X within a tolerance, and a
 * tolerance matcher. Pattern and style elements tell themselves apart through Kind. Each
 * IChainable option wraps one parameter, reports it through GetItems and copies itself through
 * Advance; FilterStep pairs a filter type with one such option.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using PDFCore.Converter;
using ImageProcessingFilterType = PDFCore.Converter.ImageProcessingFilterType;

internal partial class BlockLayout : IDisposable
{
    internal partial struct AnnotationInfo
    {
        /// <summary>
        /// The getter carries the Persist attribute; both accessors pass the bounds field through
        /// unchanged.
        /// </summary>
        public RectangleF Bounds
        {
            [Persist]
            get
            {
                return this.bounds;
            }
            set
            {
                this.bounds = value;
            }
        }
    }
    internal class Cell
    {
        internal int Index;
        public Cell(int index, BlockLayout layout)
        {
            this.Index = index;
        }
    }
    /// <summary>
    /// Nothing in Column sets IsSorted, so adding or removing cells leaves the flag as it was.
    /// </summary>
    internal class Column : List<Cell>
    {
        internal bool IsSorted;
        public Column()
        {
        }
        public Column(int capacity) : base(capacity)
        {
        }
        public Column(IEnumerable<Cell> cells) : base(cells)
        {
        }
    }
    /// <summary>
    /// The cancel flag is passed by reference so that a handler can set it and the caller can read
    /// it back after the call.
    /// </summary>
    public delegate void ProgressHandler(double progress, ref bool cancel);
    /// <summary>
    /// LayoutKind.Auto lets the runtime choose the order of the two list fields in memory.
    /// </summary>
    [StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct ColumnData
    {
        public List<KeyValuePair<int, int>> Pairs;
        public List<int> Lines;
    }
    [Serializable]
    private sealed class SortComparers
    {
        /// <summary>
        /// The static constructor creates this single shared instance before any static member is
        /// used.
        /// </summary>
        public static readonly BlockLayout.SortComparers Instance;

        public static Comparison<KeyValuePair<TextSegment, int>> SortComparison;

        static SortComparers()
        {
            BlockLayout.SortComparers.Instance = new BlockLayout.SortComparers();
        }

        public SortComparers()
        {
        }

        /// <summary>
        /// Orders segments by StartMatrix.Y first and uses X only to break a tie, with a tolerance
        /// of 1.0 for each axis. Each sign from CompareWithTolerance maps to 1 or -1, and only a
        /// Zero result on Y falls through to X. The int Value of each pair is never read, so two
        /// segments that tie on both axes return 0 whatever their values.
        /// </summary>
        internal int Compare(KeyValuePair<TextSegment, int> first, KeyValuePair<TextSegment, int> second)
        {
            Sign2 sign = PdfUtil.CompareWithTolerance(first.Key.StartMatrix.Y, second.Key.StartMatrix.Y, 1.0);
            if (sign == Sign2.Positive)
            {
                return 1;
            }
            if (sign == Sign2.Negative)
            {
                return -1;
            }
            sign = PdfUtil.CompareWithTolerance(first.Key.StartMatrix.X, second.Key.StartMatrix.X, 1.0);
            if (sign == Sign2.Positive)
            {
                return 1;
            }
            if (sign == Sign2.Negative)
            {
                return -1;
            }
            return 0;
        }
    }
    private sealed class ValueHolder
    {
        public double Target;

        public ValueHolder()
        {
        }

        /// <summary>
        /// True only when CompareWithTolerance reports Zero for Target and value at a tolerance of
        /// 5.0, which is wider than the 1.0 the segment comparer uses.
        /// </summary>
        internal bool Matches(double value)
        {
            return PdfUtil.CompareWithTolerance(this.Target, value, 5.0) == Sign2.Zero;
        }
    }
}

/// <summary>
/// Start, End and Parent start at -1, which no zero-based index takes, while Number starts at 0.
/// </summary>
internal class IndexState
{
    public int Number;

    public int Start = -1;

    public int End = -1;

    public int Parent = -1;

    public IndexState()
    {
    }
}

internal class TextBlock : IComparable<TextBlock>
{
    public bool IsSpaced;

    public bool IsRtl;

    /// <summary>
    /// Scans every span for the smallest Left; with no spans it returns double.MaxValue.
    /// </summary>
    public double MinX
    {
        get
        {
            double num = double.MaxValue;
            foreach (TextSpan current in this.Spans)
            {
                if (num > current.Left)
                {
                    num = current.Left;
                }
            }
            return num;
        }
    }

    public double MinY
    {
        get
        {
            double num = double.MaxValue;
            foreach (TextSpan current in this.Spans)
            {
                if (num > current.Top)
                {
                    num = current.Top;
                }
            }
            return num;
        }
    }

    /// <summary>
    /// With no spans this returns double.MinValue, so on an empty block Width works out to MinValue
    /// minus MaxValue, which overflows to negative infinity.
    /// </summary>
    public double MaxX
    {
        get
        {
            double num = double.MinValue;
            foreach (TextSpan current in this.Spans)
            {
                if (num < current.Right)
                {
                    num = current.Right;
                }
            }
            return num;
        }
    }

    public double MaxY
    {
        get
        {
            double num = double.MinValue;
            foreach (TextSpan current in this.Spans)
            {
                if (num < current.Bottom)
                {
                    num = current.Bottom;
                }
            }
            return num;
        }
    }

    /// <summary>
    /// Each call scans the spans twice. Example: spans spanning Left 10 to Right 40 and Left 45 to
    /// Right 90 give 90 - 10 = 80.
    /// </summary>
    public double Width
    {
        get
        {
            return this.MaxX - this.MinX;
        }
    }

    public double Height
    {
        get
        {
            return this.MaxY - this.MinY;
        }
    }

    /// <summary>
    /// Each of the four arguments is a separate pass over Spans.
    /// </summary>
    public BoundingBox QuadBounds
    {
        get
        {
            return new BoundingBox(this.MinX, this.MinY, this.MaxX, this.MaxY);
        }
    }

    public RectangleF RectangleBounds
    {
        get
        {
            // The double extremes are narrowed to float, so very precise coordinates lose digits
            // here.
            return new RectangleF((float)this.MinX, (float)this.MinY, (float)this.Width, (float)this.Height);
        }
    }

    /// <summary>
    /// Appends each span's Content in list order. For a right-to-left block the text inside each
    /// span is reversed, but the order of the spans is not. The break flag given to AppendText is
    /// true only when the block is spaced and that span is breakable, and any Emphasis above zero
    /// counts as emphasised.
    /// </summary>
    public string Text
    {
        get
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (TextSpan current in this.Spans)
            {
                string text = current.Content;
                if (this.IsRtl)
                {
                    text = PdfUtil.ReverseText(text);
                }
                PdfUtil.AppendText(ref stringBuilder, text, this.IsSpaced && current.IsBreakable, this.AllowBreaks, this.Punctuation, current.IsWordStart, current.Emphasis > 0);
            }
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Passed on unchanged to PdfUtil.AppendText each time Text is built.
    /// </summary>
    public bool AllowBreaks = true;

    /// <summary>
    /// The set of characters handed to AppendText with every span while Text is built.
    /// </summary>
    internal string Punctuation = ".\"'“”";

    /// <summary>
    /// Order matters: both Text and MatchesSpans walk this list by position.
    /// </summary>
    internal List<TextSpan> Spans = new List<TextSpan>();

    /// <summary>
    /// Copies every argument into a new TextSpan and appends it. The marks list is stored as a
    /// reference, so later changes to that list show through the span.
    /// </summary>
    public void AddSpan(string text, double left, double top, double right, double bottom, double fontSize, bool isWordStart, bool isBreakable, int emphasis, bool isBold, bool isItalic, string fontName, int order, Color color, List<CellPlacement> marks, string language, double spacing, int groupId)
    {
        TextSpan span = new TextSpan();
        span.Left = left;
        span.Top = top;
        span.Right = right;
        span.Bottom = bottom;
        span.FontSize = fontSize;
        span.Content = text;
        span.IsWordStart = isWordStart;
        span.IsBreakable = isBreakable;
        span.Emphasis = emphasis;
        span.IsBold = isBold;
        span.IsItalic = isItalic;
        span.FontName = fontName;
        span.Order = order;
        span.Color = color;
        span.Marks = marks;
        span.Language = language;
        span.Spacing = spacing;
        span.GroupId = groupId;
        this.Spans.Add(span);
    }

    /// <summary>
    /// False for null or for a different span count. Otherwise it compares spans pair by pair in
    /// order, so the same spans in another order do not match. Only box and font size are compared,
    /// through EqualsLayout; text, colour and font name are ignored.
    /// </summary>
    public bool MatchesSpans(TextBlock other)
    {
        if (other == null)
        {
            return false;
        }
        int count = this.Spans.Count;
        int count2 = other.Spans.Count;
        if (count != count2)
        {
            return false;
        }
        for (int i = 0; i < this.Spans.Count; i++)
        {
            if (!this.Spans[i].EqualsLayout(other.Spans[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gives only an equality answer: 0 when the spans match and -1 otherwise, whichever block is
    /// the receiver, so a.CompareTo(b) and b.CompareTo(a) can both be -1.
    /// </summary>
    public int CompareTo(TextBlock that)
    {
        if (this.MatchesSpans(that))
        {
            return 0;
        }
        return -1;
    }
}

internal class TextSpan : IComparable<TextSpan>
{
    public double Left;

    public double Top;

    public double Right;

    public double Bottom;

    public double FontSize;

    /// <summary>
    /// New spans count as word starts unless the caller says otherwise.
    /// </summary>
    public bool IsWordStart = true;

    public bool IsBreakable;

    public int Emphasis;

    public string Content;

    public List<CellPlacement> Marks;

    public bool IsBold;

    public bool IsItalic;

    public string FontName = "";

    /// <summary>
    /// Order and GroupId default to -1 until a caller assigns them, as AddSpan always does.
    /// </summary>
    public int Order = -1;

    public Color Color = Color.Black;

    public string Language = "";

    public double Spacing;

    public int GroupId = -1;

    public double Width
    {
        get
        {
            return this.Right - this.Left;
        }
    }

    public double Height
    {
        get
        {
            return this.Bottom - this.Top;
        }
    }

    /// <summary>
    /// Uses exact floating-point equality on the four edges and FontSize. Example: Left 10.0
    /// against 10.0000001 is already a mismatch.
    /// </summary>
    public bool EqualsLayout(TextSpan other)
    {
        if (other == null)
        {
            return false;
        }
        if (this.Left != other.Left)
        {
            return false;
        }
        if (this.Top != other.Top)
        {
            return false;
        }
        if (this.Right != other.Right)
        {
            return false;
        }
        if (this.Bottom != other.Bottom)
        {
            return false;
        }
        return this.FontSize == other.FontSize;
    }

    /// <summary>
    /// Like TextBlock.CompareTo, it returns only 0 for a layout match or -1, never a positive
    /// value.
    /// </summary>
    public int CompareTo(TextSpan that)
    {
        if (this.EqualsLayout(that))
        {
            return 0;
        }
        return -1;
    }
}

/// <summary>
/// Kind tells the subclasses apart: Pattern for PatternElement and Style for StyleElement.
/// </summary>
internal abstract class ElementBase
{
    public abstract ReadMode Kind
    {
        get;
    }
}

internal class PatternElement : ElementBase
{
    public override ReadMode Kind
    {
        get
        {
            return ReadMode.Pattern;
        }
    }

    /// <summary>
    /// Neither constructor sets this, so it stays null until something assigns it.
    /// </summary>
    internal Regex CompiledRegex;

    public string Pattern;

    public string Replacement;

    public bool IsRegex;

    public bool CaseSensitive;

    public PatternElement()
    {
    }

    // The flags come in the order of the filter API (AddPatternFilter, AddReplaceFilter): case
    // sensitivity, then whether the pattern is a regular expression.
    public PatternElement(string pattern, bool caseSensitive, bool isRegex)
    {
        this.Pattern = pattern;
        // A null Replacement marks a match-only element; the four-argument constructor below is
        // the one that supplies a replacement.
        this.Replacement = null;
        this.IsRegex = isRegex;
        this.CaseSensitive = caseSensitive;
    }

    public PatternElement(string pattern, string replacement, bool caseSensitive, bool isRegex)
    {
        this.Pattern = pattern;
        this.Replacement = replacement;
        this.IsRegex = isRegex;
        this.CaseSensitive = caseSensitive;
    }
}

internal class StyleElement : ElementBase
{
    public override ReadMode Kind
    {
        get
        {
            return ReadMode.Style;
        }
    }

    /// <summary>
    /// Defaults are Size -1, Color.Empty and an empty font name, while Align takes the enum's
    /// default value.
    /// </summary>
    public int Size = -1;

    public Color Color = Color.Empty;

    public string FontName = string.Empty;

    public AlignMode Align;

    public StyleElement()
    {
    }

    public StyleElement(int size, Color color, string fontName, AlignMode align)
    {
        this.Size = size;
        this.Color = color;
        this.FontName = fontName;
        this.Align = align;
    }
}

internal class Dimensions
{
    public double Width;

    public double Height;
}

internal class RepeatCountOption : IChainable
{
    public int Count
    {
        get
        {
            return this.count;
        }
        set
        {
            this.count = value;
        }
    }

    public RepeatCountOption()
    {
    }

    public RepeatCountOption(int count)
    {
        this.Count = count;
    }

    /// <summary>
    /// Reports Count only when it differs from the default of 3. Example: Count 5 gives a one-item
    /// array holding 5, and Count 3 gives an empty array.
    /// </summary>
    public object[] GetItems()
    {
        if (this.Count != 3)
        {
            return new object[]
            {
                this.Count
            };
        }
        return new object[0];
    }

    /// <summary>
    /// Returns a fresh option with the same Count rather than this instance, so changes to the copy
    /// do not reach the original.
    /// </summary>
    public IChainable Advance()
    {
        return new RepeatCountOption(this.Count);
    }

    /// <summary>
    /// This default of 3 is the value GetItems leaves out.
    /// </summary>
    private int count = 3;
}

internal class DoubleOption : IChainable
{
    public double Value {
        get {
            return this.value;
        }
        set {
            this.value = value;
        }
    }

    private double value;

    public DoubleOption(double value)
    {
        this.Value = value;
    }

    /// <summary>
    /// Unlike the count and epsilon options, this one always reports its value, whatever it is.
    /// </summary>
    public object[] GetItems()
    {
        return new object[]
            {
                this.Value
            };
    }
    
    public IChainable Advance()
    {
        return new DoubleOption(this.Value);
    }
}

internal class IntOption : IChainable
{
    public int Offset
    {
        get
        {
            return this.offset;
        }
        set
        {
            this.offset = value;
        }
    }

    public IntOption(int offset)
    {
        this.Offset = offset;
    }

    public object[] GetItems()
    {
        return new object[]
        {
            this.Offset
        };
    }

    /// <summary>
    /// Copies only Offset into a new instance.
    /// </summary>
    public IChainable Advance()
    {
        return new IntOption(this.Offset);
    }

    private int offset;
}

internal class EpsilonOption : IChainable
{
    public const double DefaultEpsilon = 0.4;

    public double Epsilon
    {
        get
        {
            return this.epsilon;
        }
        set
        {
            this.epsilon = value;
        }
    }

    private double epsilon = 0.4;

    public EpsilonOption()
    {
    }

    public EpsilonOption(double epsilon)
    {
        this.Epsilon = epsilon;
    }

    public object[] GetItems()
    {
        // double.Epsilon is the smallest positive double, so nearly any difference from 0.4 makes
        // the value reported. Example: 0.5 gives one item holding 0.5, and 0.4 gives an empty
        // array. The literal 0.4 here must stay equal to DefaultEpsilon.
        if (Math.Abs(this.Epsilon - 0.4) > double.Epsilon)
        {
            return new object[]
            {
                this.Epsilon
            };
        }
        return new object[0];
    }

    public IChainable Advance()
    {
        return new EpsilonOption(this.Epsilon);
    }
}

internal class InterpolatedScaleOption : IChainable
{
    public double Scale
    {
        get
        {
            return this.scale;
        }
        set
        {
            this.scale = value;
        }
    }

    public InterpolationMode Interpolation
    {
        get
        {
            return this.interpolation;
        }
        set
        {
            this.interpolation = value;
        }
    }

    private double scale;

    private InterpolationMode interpolation = InterpolationMode.HighQualityBicubic;

    public InterpolatedScaleOption(double scale)
    {
        this.Scale = scale;
    }

    /// <summary>
    /// Only Scale is reported; Interpolation is not among the items.
    /// </summary>
    public object[] GetItems()
    {
        return new object[]
        {
            this.Scale
        };
    }

    /// <summary>
    /// Interpolation is copied along with Scale so the new option keeps the chosen mode.
    /// </summary>
    public IChainable Advance()
    {
        return new InterpolatedScaleOption(this.Scale)
        {
            Interpolation = this.Interpolation
        };
    }
}

internal class InterpolatedIntOption : IChainable
{
    public int Steps
    {
        get
        {
            return this.steps;
        }
        set
        {
            this.steps = value;
        }
    }

    public InterpolationMode Interpolation
    {
        get
        {
            return this.interpolation;
        }
        set
        {
            this.interpolation = value;
        }
    }

    private int steps;

    /// <summary>
    /// Starts as HighQualityBicubic; Advance carries any change forward, but GetItems never reports
    /// it.
    /// </summary>
    private InterpolationMode interpolation = InterpolationMode.HighQualityBicubic;

    public InterpolatedIntOption(int steps)
    {
        this.Steps = steps;
    }

    public object[] GetItems()
    {
        return new object[]
        {
            this.Steps
        };
    }

    public IChainable Advance()
    {
        return new InterpolatedIntOption(this.Steps)
        {
            Interpolation = this.Interpolation
        };
    }
}

internal class FilterStep
{
    public ImageProcessingFilterType FilterType
    {
        get
        {
            return this.filterType;
        }
        set
        {
            this.filterType = value;
        }
    }

    public IChainable Option
    {
        get
        {
            return this.option;
        }
        set
        {
            this.option = value;
        }
    }

    /// <summary>
    /// The option can be any IChainable, and neither value is checked against the other or for
    /// null.
    /// </summary>
    public FilterStep(ImageProcessingFilterType filterType, IChainable option)
    {
        this.FilterType = filterType;
        this.Option = option;
    }

    private ImageProcessingFilterType filterType;

    private IChainable option;
}
