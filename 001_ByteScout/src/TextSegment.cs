/*
 * Models one positioned item taken from a PDF page. It can be a glyph run with per-character
 * advances, a font and start/end matrices; a text item tied to a stored art object, or to none; an
 * image; or a form control. The text lives in a StringBuilder that must stay index-aligned with
 * Advances, so each text edit trims Advances alike and clears the width caches. Scale and
 * space-width queries feed OverlapsWith, which in turn drives CompareTo ordering, gap counting and
 * IsMergeable.
 */
using PDFCore.Font;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class TextSegment : IComparable
{
	/// <summary>
	/// Kind of form control, if any; IsControl and FormatControlText branch on it, and GetRawWidth
	/// switches to average advance for Step.ImageText.
	/// </summary>
	internal Step ControlKind;

	internal ImageFlags2 Group;

	/// <summary>
	/// Checked state for check boxes and radio buttons: 1 gives a marked prefix, 0 an empty one,
	/// and any other value no prefix at all.
	/// </summary>
	internal int CheckState;

	/// <summary>
	/// Option rows for list-like controls; GetFieldValue reads column 0 of the row picked by the
	/// first selected index.
	/// </summary>
	internal string[][] Options;

	/// <summary>
	/// Selected option positions, looked up by ContainsIndex and GetFieldValue.
	/// </summary>
	internal int[] SelectedIndices;

	private const double ToleranceFactor = 0.0010000000474974513;

	public ShadingBrushFactory ShadingFactory;

	public Bitmap Picture;

	public bool IsImage;

	public StreamObject FixedArt;

	/// <summary>
	/// Set only by the art-linked and floating constructors; glyph-run segments leave it false,
	/// which is what lets the leading and trailing width queries do real work.
	/// </summary>
	private bool isText;

	private bool hasFixedArt;

	internal int Order;

	private GradientOptions style;

	private GraphicsStyle scheme;

	private Matrix2 startMatrix;

	private Matrix2 endMatrix;

	internal float Level;

	private StringBuilder builder;

	private List<CellPlacement> segments = new List<CellPlacement>();

	private PdfFont font;

	public List<double> Advances;

	public List<double> Offsets;

	public List<double> Displacements;

	public List<byte> Codes;

	private bool isSpaced;

	private bool isLocked;

	internal string FieldName = "";

	internal string FieldText = "";

	private PdfUtil.ItemFlags orientation = PdfUtil.ItemFlags.Horizontal;

	/// <summary>
	/// Index of the stored art object: -1 marks a floating segment, and int.MaxValue is used when
	/// the art object is held directly in FixedArt.
	/// </summary>
	private int objectIndex = -1;

	/// <summary>
	/// The cached* fields use negative values as "not computed yet"; ResetCache restores them
	/// whenever the text changes.
	/// </summary>
	private double cachedLeadingWidth = -1.0;

	private double cachedVerticalGap = -1.0;

	private int cachedFirstSpace = -1;

	private double cachedTrailingWidth = -1.0;

	private int cachedLastSpace = -1;

	/// <summary>
	/// Tolerances are percentages: callers multiply them by 0.01, so 20 gives 0.2 and 30 gives 0.3
	/// units in the tolerant comparisons.
	/// </summary>
	public double HorizontalTolerance = 20.0;

	public double VerticalTolerance = 30.0;

	/// <summary>
	/// Percent of shared extent above which OverlapsWith reports two segments as overlapping.
	/// </summary>
	public int OverlapPercent = 50;

	private double cachedRawWidth = -1.0;

	public object Tag;

	private double cachedScale = -1.0;

	public Color FillColor = Color.White;

	public TextSegment(Matrix2 start, StreamObject art, string text, GradientOptions textStyle, GraphicsStyle colors)
	{
		scheme = colors;
		style = textStyle;
		isText = true;
		// int.MaxValue keeps this segment from looking floating (index -1) while its art comes
		// from FixedArt.
		objectIndex = int.MaxValue;
		HasFixedArt = true;
		startMatrix = start.Clone();
		Text = text;
		FixedArt = art;
	}

	public TextSegment(Matrix2 start, int artIndex, string text, GradientOptions textStyle, GraphicsStyle colors)
	{
		scheme = colors;
		style = textStyle;
		isText = true;
		objectIndex = artIndex;
		startMatrix = start.Clone();
		Text = text;
	}

	/// <summary>
	/// Glyph-run constructor: scheme, style and the matrices are cloned, and advances and codes are
	/// copied, but offsets keep the caller's list. Displacements start at one zero per advance.
	/// </summary>
	public TextSegment(Matrix2 start, Matrix2 end, string text, GradientOptions textStyle, GraphicsStyle colors, PdfFont pdfFont, List<double> advances, List<double> offsets, List<byte> codes)
	{
		scheme = colors.Clone();
		startMatrix = start.Clone();
		endMatrix = end.Clone();
		Text = text;
		Advances = new List<double>();
		Advances.AddRange(advances.ToArray());
		Offsets = offsets;
		Displacements = new List<double>();
		for (int i = 0; i < advances.Count; i++)
		{
			Displacements.Add(0.0);
		}
		Codes = new List<byte>();
		Codes.AddRange(codes.ToArray());
		font = pdfFont;
		style = textStyle.Clone();
	}

	public TextSegment(Matrix2 start, Matrix2 end, string text, GradientOptions textStyle, GraphicsStyle colors, PdfFont pdfFont, List<double> advances, List<double> offsets, List<double> displacements, List<byte> codes)
		: this(start, end, text, textStyle, colors, pdfFont, advances, offsets, codes)
	{
		// A null displacements list keeps the zero-filled list built by the chained constructor.
		if (displacements != null)
		{
			Displacements = new List<double>();
			Displacements.AddRange(displacements.ToArray());
		}
	}

	public TextSegment(Matrix2 start, GraphicsStyle colors, GradientOptions textStyle, string text, PdfUtil.ItemFlags flags)
	{
		startMatrix = start.Clone();
		scheme = colors.Clone();
		Text = text;
		style = textStyle.Clone();
		isText = true;
		// Index -1 makes IsFloating true and sends Duplicate down its floating branch.
		index = -1;
		orientation = flags;
	}

	public TextSegment(Matrix2 start, GraphicsStyle colors, GradientOptions textStyle, string text, PdfUtil.ItemFlags flags, ShadingBrushFactory shadingFactory)
	{
		ShadingFactory = shadingFactory;
		startMatrix = start.Clone();
		scheme = colors.Clone();
		Text = text;
		style = textStyle.Clone();
		isText = true;
		index = -1;
		orientation = flags;
	}

	public TextSegment(Matrix2 start, Bitmap image)
	{
		startMatrix = start.Clone();
		IsImage = true;
		// The bitmap is copied, so later changes to the caller's image do not reach this segment.
		Picture = new Bitmap(image);
	}

	public override string ToString()
	{
		string text = Text;
		return text + ", Start.X = " + StartMatrix.X.ToString() + ", Start.Y =  " + StartMatrix.Y.ToString();
	}

	public List<CellPlacement> Segments
	{
		get
		{
			return segments;
		}
		set
		{
			segments = value;
		}
	}

	/// <summary>
	/// True when value appears anywhere in SelectedIndices.
	/// </summary>
	internal bool ContainsIndex(int value)
	{
		return PdfUtil.IndexOf(value, SelectedIndices) > -1;
	}

	public bool HasFixedArt
	{
		get
		{
			return hasFixedArt;
		}
		set
		{
			hasFixedArt = value;
		}
	}

	public string Text
	{
		get
		{
			// A segment that never received text reports an empty string rather than null.
			if (builder != null)
			{
				return builder.ToString();
			}
			return string.Empty;
		}
		set
		{
			// Replacing the text invalidates every cached width and space count; Advances is left
			// as it is and must be kept in step by the caller.
			builder = new StringBuilder(value);
			ResetCache();
		}
	}

	public int Length
	{
		get
		{
			if (builder != null)
			{
				return builder.Length;
			}
			return 0;
		}
	}

	public void AppendText(string value)
	{
		// Builder is created lazily, so appending to a segment without text works.
		if (builder == null)
		{
			builder = new StringBuilder();
		}
		builder.Append(value);
		ResetCache();
	}

	/// <summary>
	/// cachedScale is not cleared here; it is only set by GetScale or SetCachedScale.
	/// </summary>
	private void ResetCache()
	{
		cachedLeadingWidth = -1.0;
		cachedFirstSpace = -1;
		cachedTrailingWidth = -1.0;
		cachedLastSpace = -1;
		cachedRawWidth = -1.0;
		cachedVerticalGap = -1.0;
	}

	public void TrimStart(int start)
	{
		// Keeps everything from start to the end, for example start 2 on "abcde" gives "cde".
		Slice(start, Length - start);
	}

	public void Slice(int start, int length)
	{
		if (builder == null)
		{
			builder = new StringBuilder();
		}
		// Both text and Advances are narrowed to the same window. For "abcdef" with Slice(1, 3),
		// the text becomes "bcd"; Advances first loses the 2 entries from index 4, then the 1
		// entry at index 0.
		builder = new StringBuilder(builder.ToString(), start, length, 0);
		Advances.RemoveRange(start + length, Advances.Count - length - start);
		Advances.RemoveRange(0, start);
		ResetCache();
	}

	public void TrimLeadingSpaces()
	{
		if (builder == null)
		{
			builder = new StringBuilder();
			return;
		}
		int count = 0;
		// Counts spaces from the front; the same count is removed from Advances so the indexes
		// stay aligned.
		for (int i = 0; i < builder.Length && builder[i] == ' '; i++)
		{
			count++;
		}
		if (count > 0)
		{
			builder.Remove(0, count);
			Advances.RemoveRange(0, count);
			// With the leading spaces gone, the leading space width is known to be zero.
			cachedLeadingWidth = 0.0;
		}
	}

	public void TrimTrailingSpaces()
	{
		if (builder == null)
		{
			builder = new StringBuilder();
			return;
		}
		int count = 0;
		// Walks backward from the last character to count trailing spaces.
		for (int i = builder.Length - 1; i >= 0 && builder[i] == ' '; i--)
		{
			count++;
		}
		if (count > 0)
		{
			builder.Remove(builder.Length - count, count);
			Advances.RemoveRange(Advances.Count - count, count);
			ResetCache();
		}
	}

	public void TrimSpaces()
	{
		TrimLeadingSpaces();
		TrimTrailingSpaces();
	}

	public StringBuilder Builder
	{
		get
		{
			if (builder == null)
			{
				builder = new StringBuilder();
			}
			return builder;
		}
	}

	public double GetScaledAdvance(int position)
	{
		// Advance in text space scaled by style factors. For example, advance 0.5, ZoomX 10,
		// ScaleY 0 and Quality 100 give (5 + 0) × 100 / 100 = 5.
		return (Advances[position] * style.ZoomX + style.ScaleY) * style.Quality / 100.0;
	}

	public double ScaledAscent
	{
		get
		{
			return style.Offset * font.Transform.Width * startMatrix.Width;
		}
	}

	public double ScaledDescent
	{
		get
		{
			return style.ScaleY * font.Transform.Width * startMatrix.Width;
		}
	}

	/// <summary>
	/// The copy is built by the constructor that matches the segment's kind, and Order is carried
	/// over in every branch.
	/// </summary>
	public TextSegment Duplicate()
	{
		if (IsImage)
		{
			return new TextSegment(startMatrix, new Bitmap(Picture)) { Order = Order };
		}
		// Floating text; the literal "shading" marks a segment whose ShadingFactory must travel
		// with the copy.
		if (IsText && index == -1)
		{
			string text = Text;
			if (text == "shading")
			{
				return new TextSegment(startMatrix, scheme.Clone(), style.Clone(), text, orientation, ShadingFactory) { Order = Order };
			}
			return new TextSegment(startMatrix, scheme.Clone(), style.Clone(), text, orientation) { Order = Order };
		}
		if (IsText && HasFixedArt)
		{
			return new TextSegment(startMatrix, objectIndex, Text, style.Clone(), scheme.Clone()) { FixedArt = FixedArt, HasFixedArt = true, Order = Order };
		}
		if (IsText)
		{
			return new TextSegment(startMatrix, objectIndex, Text, style.Clone(), scheme.Clone()) { Order = Order };
		}
		// Glyph run or control: the constructor clones style and scheme, while Segments is shared
		// by reference. Options is cloned only at the outer level, so its inner arrays are shared.
		TextSegment copy = new TextSegment(startMatrix, endMatrix, Text, style, scheme, font, Advances, Offsets, Codes);
		copy.ControlKind = ControlKind;
		copy.FieldName = FieldName;
		copy.CheckState = CheckState;
		copy.FieldText = FieldText;
		copy.Order = Order;
		copy.Segments = Segments;
		if (SelectedIndices != null)
		{
			copy.SelectedIndices = (int[])SelectedIndices.Clone();
		}
		if (Options != null)
		{
			copy.Options = (string[][])Options.Clone();
		}
		copy.Level = Level;
		// The current scale is copied into the cache so the copy does not recompute it.
		copy.SetCachedScale(GetScale());
		copy.IsSpaced = IsSpaced;
		copy.IsLocked = IsLocked;
		copy.FillColor = FillColor;
		return copy;
	}

	public bool IsNearby(TextSegment other)
	{
		// Matrices count as nearby when their heights differ by less than 0.1 and their widths by
		// less than 0.5.
		return Math.Abs(startMatrix.Height - other.startMatrix.Height) < 0.10000000149011612 && Math.Abs(startMatrix.Width - other.startMatrix.Width) < 0.5;
	}

	public bool HasSameQuadrant(TextSegment other)
	{
		return other.Quadrant == Quadrant;
	}

	internal bool HasQuadrant
	{
		get
		{
			// A non-zero Rotation counts as having a quadrant; a null matrix counts as having
			// none.
			return StartMatrix != null && StartMatrix.Rotation != 0;
		}
	}

	internal bool IsVerticalText
	{
		get
		{
			// Angle expressed in quarter turns: 90° or -90° give 1 and 270° gives 3, both
			// vertical; 180° gives 2, which is not.
			double ratio = Math.Abs(StartMatrix.Angle / 90.0);
			if (ratio > 0.800000011920929 && ratio < 1.2999999523162842)
			{
				return true;
			}
			return ratio > 2.799999952316284 && ratio < 3.299999952316284;
		}
	}

	internal bool IsUpsideDown
	{
		get
		{
			// Negative angles are moved into 0–360 first, so -90° becomes 270°, ratio 3, and
			// counts here.
			double angle = StartMatrix.Angle;
			if (StartMatrix.Angle < 0.0)
			{
				angle = StartMatrix.Angle + 360.0;
			}
			double ratio = Math.Abs(angle / 90.0);
			return ratio > 2.799999952316284 && ratio < 3.299999952316284;
		}
	}

	internal int Quadrant
	{
		get
		{
			if (StartMatrix == null)
			{
				return 0;
			}
			return StartMatrix.Rotation;
		}
	}

	internal double Angle
	{
		get
		{
			if (StartMatrix == null)
			{
				return 0.0;
			}
			return StartMatrix.Angle;
		}
	}

	public bool OverlapsWith(TextSegment other)
	{
		// Both segments need start and end matrices; a missing one means no overlap.
		if (other == null || other.startMatrix == null || other.endMatrix == null || startMatrix == null || endMatrix == null)
		{
			return false;
		}
		double startY = StartMatrix.Y;
		double endY = EndMatrix.Y;
		double startX = StartMatrix.X;
		double endX = EndMatrix.X;
		double otherStartY = other.StartMatrix.Y;
		double otherEndY = other.EndMatrix.Y;
		double otherStartX = other.StartMatrix.X;
		double otherEndX = other.EndMatrix.X;
		bool vertical = IsVerticalText;
		bool otherVertical = other.IsVerticalText;
		// Each segment's extent is adjusted before comparing. When its start and end are not
		// aligned, the far edge across the text direction grows by the font scale. Along the text
		// direction, leading and trailing space widths are cut off.
		if (vertical)
		{
			if (!IsAlignedWithNext)
			{
				endX += GetScale();
			}
			startY += GetLeadingWidth();
			endY -= GetTrailingWidth();
		}
		else
		{
			if (!IsAlignedWithNext)
			{
				endY += GetScale();
			}
			startX += GetLeadingWidth();
			endX -= GetTrailingWidth();
		}
		if (otherVertical)
		{
			if (!other.IsAlignedWithNext)
			{
				otherEndX += other.GetScale();
			}
			otherStartY += other.GetLeadingWidth();
			otherEndY -= other.GetTrailingWidth();
		}
		else
		{
			if (!other.IsAlignedWithNext)
			{
				otherEndY += other.GetScale();
			}
			otherStartX += other.GetLeadingWidth();
			otherEndX -= other.GetTrailingWidth();
		}
		// Overlap in the cross-text direction must exceed OverlapPercent, which is 50 by default.
		bool overlaps = PdfUtil.RangeOverlap(startY, endY, otherStartY, otherEndY, false) > OverlapPercent;
		// These shares are the fractions of this segment's height covered from each side. For
		// example, an extent of 10 with endY - otherStartY = 5 gives upperShare 0.5.
		double upperShare = (endY - otherStartY) / (endY - startY);
		double lowerShare = (otherEndY - startY) / (endY - startY);
		// Small text (under 60% of the other's height, fewer than 4 characters, and horizontally
		// within the other's raw width) counts as overlapping when either share lies strictly
		// between 0.3 and 1.
		if (StartMatrix.Height / other.StartMatrix.Height < 0.6 && Text.Length < 4 && Math.Abs(startX - otherEndX) < other.GetRawWidth())
		{
			if ((upperShare > 0.3 && upperShare < 1.0) || (lowerShare > 0.3 && lowerShare < 1.0))
			{
				overlaps = true;
			}
		}
		// For two vertical segments that still do not overlap, further inclusive RangeOverlap
		// tests against the same percent are tried.
		if (!overlaps && IsVerticalText && other.IsVerticalText)
		{
			overlaps = PdfUtil.RangeOverlap(startY, endY, otherStartY, otherEndX, true) >= OverlapPercent;
			if (!overlaps)
			{
				overlaps = PdfUtil.RangeOverlap(startX, endY, otherStartY, otherEndY, true) >= OverlapPercent;
			}
		}
		return overlaps;
	}

	/// <summary>
	/// Checks run in order: matrices present, then the optional font, size and color tests, then no
	/// overlap, then 0 or 1 gap, and finally not both texts ending in ':'.
	/// </summary>
	internal bool IsMergeable(TextSegment other, bool sameFont, bool sameSize, bool sameColor)
	{
		if (other == null || other.startMatrix == null || other.endMatrix == null || startMatrix == null || endMatrix == null)
		{
			return false;
		}
		if (sameFont && !HasSameFontFile(other))
		{
			return false;
		}
		if (sameSize && !IsSameSizeNear(other))
		{
			return false;
		}
		if (sameColor && !HasSameColor(other))
		{
			return false;
		}
		if (OverlapsWith(other))
		{
			return false;
		}
		int gaps = GetGapCount(other);
		if (gaps > 1 || gaps < 0)
		{
			return false;
		}
		if (PdfUtil.EndsWithText(other.Text, ":") && PdfUtil.EndsWithText(Text, ":"))
		{
			return false;
		}
		return true;
	}

	public PdfUtil.ItemFlags Orientation
	{
		get
		{
			return orientation;
		}
		set
		{
			orientation = value;
		}
	}

	public bool IsText
	{
		get
		{
			return isText;
		}
	}

	public bool IsFloating
	{
		get
		{
			// Floating means a text segment with no art index, the state set by the index -1
			// constructors.
			return isText && objectIndex == -1;
		}
	}

	public int index
	{
		get
		{
			return objectIndex;
		}
		set
		{
			objectIndex = value;
		}
	}

	/// <summary>
	/// Object number of the art held in FixedArt; a segment without it has its document index
	/// (index) instead.
	/// </summary>
	public int ObjectNumber
	{
		get
		{
			return FixedArt != null ? (int)FixedArt.ObjectNumber : objectIndex;
		}
	}

	public GradientOptions Style
	{
		get
		{
			return style;
		}
		set
		{
			style = value;
		}
	}

	public GraphicsStyle Scheme
	{
		get
		{
			return scheme;
		}
		set
		{
			scheme = value;
		}
	}

	public PdfFont Font
	{
		get
		{
			return font;
		}
	}

	public bool IsSpaced
	{
		get
		{
			return isSpaced;
		}
		set
		{
			isSpaced = value;
		}
	}

	public bool IsLocked
	{
		get
		{
			return isLocked;
		}
		set
		{
			isLocked = value;
		}
	}

	public Matrix2 EndMatrix
	{
		get
		{
			return endMatrix;
		}
		set
		{
			endMatrix = value;
		}
	}

	public Matrix2 StartMatrix
	{
		get
		{
			return startMatrix;
		}
		set
		{
			startMatrix = value;
		}
	}

	public StreamObject GetArt(PdfDocument document)
	{
		// Held art wins; otherwise the stream is fetched from the document by index.
		if (hasFixedArt)
		{
			return FixedArt;
		}
		return document.GetStreamByNumber(index);
	}

	public int CompareTo(object obj)
	{
		// Both segments' start points are first shifted past their leading spaces, along X for
		// horizontal text and along Y for vertical text.
		TextSegment other = (TextSegment)obj;
		double num = StartMatrix.X;
		double num2 = StartMatrix.Y;
		double num3 = other.StartMatrix.X;
		double num4 = other.StartMatrix.Y;
		if (IsVerticalText)
		{
			if (!PdfUtil.IsBlank(Text))
			{
				num2 -= GetScaledLeadingWidth();
			}
		}
		else if (!PdfUtil.IsBlank(Text))
		{
			num += GetScaledLeadingWidth();
		}
		if (other.IsVerticalText)
		{
			if (!PdfUtil.IsBlank(other.Text))
			{
				num4 -= other.GetScaledLeadingWidth();
			}
		}
		else if (!PdfUtil.IsBlank(other.Text))
		{
			num3 += other.GetScaledLeadingWidth();
		}
		// Rows are compared on Y with the vertical tolerance unless the segments overlap. The
		// arguments are passed other first, so Y order runs opposite to the X order used below to
		// break ties.
		if (!OverlapsWith(other) && PdfUtil.CompareWithTolerance(num4, num2, VerticalTolerance * 0.01) != 0)
		{
			return (int)PdfUtil.CompareWithTolerance(num4, num2, VerticalTolerance * 0.01);
		}
		return (int)PdfUtil.CompareWithTolerance(num, num3, 0.0);
	}

	public double GetScaledLeadingWidth()
	{
		return GetLeadingWidth() * StartMatrix.Width;
	}

	public double GetLeadingWidth()
	{
		// Only glyph-run segments have measurable leading space; text items and images report
		// zero.
		if (IsText)
		{
			return 0.0;
		}
		if (IsImage)
		{
			return 0.0;
		}
		if (cachedLeadingWidth > -1.0)
		{
			return cachedLeadingWidth;
		}
		double num = 0.0;
		bool isStandardUnembedded = Font.IsStandardUnembedded;
		double num2 = 0.0;
		// For a standard unembedded font, glyphs with a near-zero advance are counted at
		// Style.Limit instead.
		if (isStandardUnembedded)
		{
			num2 = Style.Limit;
		}
		if (PdfUtil.EndsWith(Builder, ' '))
		{
			// The leading-space count comes from FindFirstSpace, and the width sums the first that
			// many advances.
			int num3 = FindFirstSpace();
			for (int i = 0; i < num3; i++)
			{
				double num4 = Advances[i];
				if (isStandardUnembedded && num4 < float.Epsilon)
				{
					num += num2;
				}
				else
				{
					num += num4;
				}
			}
		}
		cachedLeadingWidth = num;
		return cachedLeadingWidth;
	}

	internal double GetLeftLimit()
	{
		double num = Style.Width;
		// Length, in page space, of a move by Style.Width along the start matrix's vertical axis.
		return StartMatrix.DistanceTo(StartMatrix.Translate(0.0, num));
	}

	internal double GetRightLimit()
	{
		double num = Style.ZoomY;
		return StartMatrix.DistanceTo(StartMatrix.Translate(0.0, num));
	}

	internal double GetAverageAdvance()
	{
		double num = 0.0;
		int num2 = 0;
		foreach (double item in Advances)
		{
			// double.MinValue and zero advances are skipped. For advances [0.5, 0, 0.7], the
			// average is 0.6, then multiplied by the start matrix width.
			if (item != double.MinValue && item != 0.0)
			{
				num += item;
				num2++;
			}
		}
		if (num2 == 0)
		{
			return 0.0;
		}
		// Returns 0 when no usable advance exists, which avoids dividing by zero.
		return num / num2 * startMatrix.Width;
	}

	internal double GetMinNonZeroAdvance()
	{
		double num = double.MaxValue;
		foreach (double item in Advances)
		{
			if (item != double.MinValue && item != 0.0 && item < num)
			{
				num = item;
			}
		}
		// Returns 0 when every advance was skipped.
		if (num == double.MaxValue)
		{
			return 0.0;
		}
		return num;
	}

	internal double GetScaledWidth()
	{
		return GetRawWidth() * startMatrix.Width;
	}

	internal double GetRawWidth()
	{
		// When the control kind is Step.ImageText, the width is the scaled average of non-zero
		// advances. Otherwise it is Style.Limit, made positive when both it and ZoomX are negative.
		if (cachedRawWidth < 0.0)
		{
			double num = Style.Limit;
			if (ControlKind == Step.ImageText)
			{
				num = GetAverageAdvance();
			}
			else if (num < 0.0 && Style.ZoomX < 0.0)
			{
				num *= -1.0;
			}
			// A negative width is not cached, because the test above treats any negative cache
			// value as empty, so it is recomputed on each call.
			cachedRawWidth = num;
		}
		return cachedRawWidth;
	}

	internal double GetMinimumWidth()
	{
		// Never less than 4, even for empty or zero-advance runs.
		return Math.Max(4.0, GetAverageAdvance());
	}

	public double GetScaledTrailingWidth()
	{
		return GetTrailingWidth() * StartMatrix.Width;
	}

	public double GetTrailingWidth()
	{
		if (IsText)
		{
			return 0.0;
		}
		if (IsImage)
		{
			return 0.0;
		}
		if (cachedTrailingWidth > -1.0)
		{
			return cachedTrailingWidth;
		}
		double num = 0.0;
		bool isStandardUnembedded = Font.IsStandardUnembedded;
		double num2 = 0.0;
		if (isStandardUnembedded)
		{
			// For a standard unembedded font, a near-zero advance counts as the font's space
			// width.
			num2 = Font.SpaceWidth;
		}
		if (PdfUtil.EndsWith(Builder, ' '))
		{
			// Sums the last N advances, where N is the trailing-space count, indexed back from the
			// text end, which requires Advances to be as long as the text.
			int num3 = FindLastSpace();
			int num4 = Builder.Length - 1;
			for (int i = 0; i < num3; i++)
			{
				double num5 = Advances[num4 - i];
				if (isStandardUnembedded && num5 < float.Epsilon)
				{
					num += num2;
				}
				else
				{
					num += num5;
				}
			}
		}
		cachedTrailingWidth = num;
		return cachedTrailingWidth;
	}

	internal int FindLastSpace()
	{
		if (cachedLastSpace == -1)
		{
			// The count is cached; -1 is the only "not computed" marker, and a count of 0 is also
			// stored.
			cachedLastSpace = PdfUtil.CountTrailing(Builder, ' ');
		}
		return cachedLastSpace;
	}

	internal int FindFirstSpace()
	{
		if (cachedFirstSpace == -1)
		{
			cachedFirstSpace = PdfUtil.CountLeading(Builder, ' ');
		}
		return cachedFirstSpace;
	}

	public double GetClampedFontSize()
	{
		double val = font.AverageWidth;
		double val2 = GetScaledWidth();
		// Smaller of the font's average width and the segment's scaled width.
		return Math.Min(val, val2);
	}

	public double GetTolerance()
	{
		return 0.0010000000474974513 * GetClampedFontSize();
	}

	public string GetSignificantText()
	{
		StringBuilder stringBuilder = new StringBuilder();
		double num = GetTolerance();
		for (int i = 0; i < Advances.Count; i++)
		{
			// Keeps only characters whose advance exceeds 0.001 × the clamped size, so zero-width
			// glyphs drop out; Advances and the text must share indexes.
			if (Math.Abs(Advances[i]) > num)
			{
				stringBuilder.Append(Builder[i]);
			}
		}
		return stringBuilder.ToString();
	}

	internal void SetCachedScale(double value)
	{
		cachedScale = value;
	}

	internal double GetScale()
	{
		if (cachedScale > -1.0)
		{
			return cachedScale;
		}
		// 12 is the fallback scale when there is no style.
		double num = 12.0;
		if (Style != null)
		{
			double num2 = Style.ZoomX * Style.Quality / 100.0;
			if (Font != null)
			{
				Matrix2 matrix = Font.Transform;
				if (matrix == null)
				{
					// A font without a transform returns -1 without caching, so the next call
					// tries again.
					return -1.0;
				}
				matrix = matrix.Clone();
				// Type3 fonts with average width above 1 are scaled by their ascent; other fonts
				// with average width above 160 are taken to be in thousandths and scaled by 1000.
				if (Font.Kind == FontType.Type3 && Font.AverageWidth > 1.0)
				{
					double num3 = Font.GetFontAscent();
					matrix[0, 0] *= num3;
					matrix[1, 1] *= num3;
				}
				else if (Font.AverageWidth > 160.0)
				{
					matrix[0, 0] *= 1000.0;
					matrix[1, 1] *= 1000.0;
				}
				// X is scaled by ZoomX × Quality/100 and Y by ZoomX, then the start matrix is
				// applied; the resulting height is the scale, with 0 replaced by 1. For example,
				// ZoomX 10 and Quality 100 give an X factor of 10.
				matrix[0, 0] *= num2;
				matrix[1, 1] *= Style.ZoomX;
				matrix *= StartMatrix;
				double num4 = matrix.Height;
				if (num4 == 0.0)
				{
					num4 = 1.0;
				}
				cachedScale = num4;
				return num4;
			}
		}
		cachedScale = num;
		return num;
	}

	internal bool IsSameAppearance(TextSegment obj, bool compareColor = true)
	{
		return IsSameFontAndPlace(obj) && (!compareColor || HasSameColor(obj));
	}

	internal bool IsControl
	{
		get
		{
			if (ControlKind != Step.TextBox && ControlKind != Step.CheckBox && ControlKind != Step.ComboBox)
			{
				if (ControlKind != Step.RadioButton && ControlKind != Step.ListBox)
				{
					return ControlKind == Step.PushButton;
				}
				return true;
			}
			return true;
		}
	}

	/// <summary>
	/// Wraps text with a marker for the control kind: "[X] "/"[_] " for check boxes, "(*) "/"( ) "
	/// for radio buttons, braces for combo boxes and brackets for list boxes. A push button yields
	/// an empty string, and a non-control throws ControlException.
	/// </summary>
	internal string FormatControlText(string innerText)
	{
		if (!IsControl)
		{
			throw new ControlException("the object is not a control so can not get text representation");
		}
		StringBuilder stringBuilder = new StringBuilder();
		if (ControlKind == Step.TextBox)
		{
			stringBuilder.Append(innerText);
		}
		else if (ControlKind == Step.CheckBox)
		{
			if (CheckState == 1)
			{
				stringBuilder.Append("[X] ");
			}
			else if (CheckState == 0)
			{
				stringBuilder.Append("[_] ");
			}
			stringBuilder.Append(innerText);
		}
		else if (ControlKind == Step.RadioButton)
		{
			if (CheckState == 1)
			{
				stringBuilder.Append("(*) ");
			}
			else if (CheckState == 0)
			{
				stringBuilder.Append("( ) ");
			}
			stringBuilder.Append(innerText);
		}
		else if (ControlKind == Step.ComboBox)
		{
			stringBuilder.Append('{');
			stringBuilder.Append(innerText);
			stringBuilder.Append('}');
		}
		if (ControlKind == Step.ListBox)
		{
			stringBuilder.Append('[');
			stringBuilder.Append(innerText);
			stringBuilder.Append(']');
		}
		return stringBuilder.ToString();
	}

	internal bool IsSameSizeNear(TextSegment obj)
	{
		// Same ZoomX and nearby matrix sizes count as the same size.
		if (obj != null && obj.Style.ZoomX == Style.ZoomX)
		{
			return IsNearby(obj);
		}
		return false;
	}

	internal bool IsSameFontAndPlace(TextSegment obj)
	{
		// Fonts are matched by their Comment value.
		if (obj != null && obj.Font.Comment == Font.Comment)
		{
			return IsSameSizeNear(obj);
		}
		return false;
	}

	internal bool HasSameFontFile(TextSegment other)
	{
		if (other != null)
		{
			return other.Font.Comment == Font.Comment;
		}
		return false;
	}

	internal bool HasSameColor(TextSegment obj)
	{
		// Compares only the R, G and B of the scheme fill color; alpha is ignored.
		if (obj != null && obj.Scheme.FillColor.R == Scheme.FillColor.R && obj.Scheme.FillColor.G == Scheme.FillColor.G)
		{
			return obj.Scheme.FillColor.B == Scheme.FillColor.B;
		}
		return false;
	}

	internal bool HasColor(Color clr)
	{
		if (clr.R == Scheme.FillColor.R && clr.G == Scheme.FillColor.G)
		{
			return clr.B == Scheme.FillColor.B;
		}
		return false;
	}

	internal bool HasSameFillColor(TextSegment obj)
	{
		if (obj != null && obj.FillColor.R == FillColor.R && obj.FillColor.G == FillColor.G)
		{
			return obj.FillColor.B == FillColor.B;
		}
		return false;
	}

	internal bool HasFillColor(Color clr)
	{
		if (clr.R == FillColor.R && clr.G == FillColor.G)
		{
			return clr.B == FillColor.B;
		}
		return false;
	}

	internal Color GetDisplayColor()
	{
		Color color = Color.Black;
		// Style ScaleX of 5 or 1 selects the stroke color; otherwise the fill color is used, and
		// black when there is no scheme.
		if (Style != null && (Style.ScaleX == 5.0 || Style.ScaleX == 1.0))
		{
			color = Scheme.StrokeColor;
		}
		else if (Scheme != null)
		{
			color = Scheme.FillColor;
		}
		return color;
	}

	internal int GetGapCount(TextSegment other)
	{
		// Counts whole font-scale steps between the other's end and this start, on Y for
		// horizontal text and on X for vertical text. For example, (100 - 76) / 12 floors to 2,
		// which IsMergeable rejects. Overlapping segments, or segments in a different quadrant,
		// give 0.
		if (other != null && !OverlapsWith(other) && HasSameQuadrant(other))
		{
			double num2 = other.EndMatrix.Y;
			double num3 = StartMatrix.Y;
			if (IsVerticalText)
			{
				num2 = other.EndMatrix.X;
				num3 = StartMatrix.X;
			}
			return (int)Math.Floor((num2 - num3) / Math.Max(GetScale(), other.GetScale()));
		}
		return 0;
	}

	internal int GetSpaceCount(TextSegment other, double factor)
	{
		if (other != null && OverlapsWith(other))
		{
			double num = StartMatrix.X;
			double num2 = other.endMatrix.X;
			if (IsVerticalText && other.IsVerticalText)
			{
				num = StartMatrix.Y;
				num2 = other.EndMatrix.Y;
			}
			double num3 = GetScaledWidth();
			// int.MinValue signals a non-positive scaled width, where no space count can be
			// formed.
			int result = int.MinValue;
			if (num3 > 0.0)
			{
				// Gap between this leading edge and the other's trailing edge, in units of scaled
				// width × factor, rounded away from zero and clamped at 0. For example, 110 - 100
				// with width 5 and factor 1 gives 2.
				result = (int)Math.Round((num + GetScaledLeadingWidth() - (num2 - other.GetScaledTrailingWidth())) / (GetScaledWidth() * factor), MidpointRounding.AwayFromZero);
				if (result < 0)
				{
					result = 0;
				}
			}
			return result;
		}
		return 0;
	}

	internal double GetEffectiveSize()
	{
		if (Style == null)
		{
			return 12.0;
		}
		double num = Style.ZoomX * Style.Quality / 100.0;
		if (Font == null)
		{
			return num;
		}
		Matrix2 matrix = Font.Transform;
		if (matrix == null)
		{
			return num;
		}
		matrix = matrix.Clone();
		// Unlike GetScale, Type3 fonts here need an average width between 1 and 160 and are scaled
		// by a fixed 100.
		if (Font.AverageWidth > 1.0 && Font.AverageWidth < 160.0 && Font.Kind == FontType.Type3)
		{
			matrix[0, 0] *= 100.0;
			matrix[1, 1] *= 100.0;
		}
		else if (Font.AverageWidth > 160.0)
		{
			matrix[0, 0] *= 1000.0;
			matrix[1, 1] *= 1000.0;
		}
		matrix[0, 0] *= num;
		matrix[1, 1] *= Style.ZoomX;
		matrix *= StartMatrix;
		double scaleX = matrix.Width;
		double scaleY = matrix.Height;
		// A zero axis is ignored by treating it as MaxValue; if both are zero, the result becomes
		// 1.
		if (scaleX == 0.0)
		{
			scaleX = double.MaxValue;
		}
		if (scaleY == 0.0)
		{
			scaleY = double.MaxValue;
		}
		if (scaleX == scaleY && scaleY == double.MaxValue)
		{
			scaleX = 1.0;
		}
		return Math.Min(scaleX, scaleY);
	}

	internal bool IsLeadingOf(TextSegment other)
	{
		if (IsVerticalText)
		{
			double num = EndMatrix.Y - GetScaledTrailingWidth();
			double num2 = other.EndMatrix.Y - other.GetScaledTrailingWidth();
			return num < num2;
		}
		double num3 = EndMatrix.X - GetScaledTrailingWidth();
		double num4 = other.EndMatrix.X - other.GetScaledTrailingWidth();
		return num3 > num4;
	}

	internal bool IsTrailingOf(TextSegment other)
	{
		if (IsVerticalText)
		{
			double num = EndMatrix.Y + GetScaledTrailingWidth();
			double num2 = other.StartMatrix.Y - other.GetScaledLeadingWidth();
			return num > num2;
		}
		double num3 = EndMatrix.X - GetScaledTrailingWidth();
		double num4 = other.StartMatrix.X + other.GetScaledLeadingWidth();
		return num3 < num4;
	}

	internal bool IsAboveOf(TextSegment other)
	{
		if (IsVerticalText)
		{
			double num = StartMatrix.Y - GetScaledLeadingWidth();
			double num2 = other.StartMatrix.Y - other.GetScaledLeadingWidth();
			return num > num2;
		}
		double num3 = StartMatrix.X + GetScaledTrailingWidth();
		double num4 = other.StartMatrix.X + other.GetScaledLeadingWidth();
		return num3 < num4;
	}

	internal bool IsAlignedWithNext
	{
		get
		{
			// For vertical text the two tolerances swap roles. The result is true only when start
			// and end differ on both Y and X beyond tolerance.
			double num = HorizontalTolerance;
			double num2 = VerticalTolerance;
			if (IsVerticalText)
			{
				PdfUtil.Swap(ref num, ref num2);
			}
			if (PdfUtil.CompareWithTolerance(startMatrix.Y, endMatrix.Y, num2 * 0.01) != 0)
			{
				return PdfUtil.CompareWithTolerance(startMatrix.X, endMatrix.X, num * 0.01) != 0;
			}
			return false;
		}
	}

	internal bool HasSameAngleAndPosition(TextSegment other)
	{
		// Positions are compared after rounding to integers, while angles must match exactly.
		int num = PdfUtil.RoundToInt(StartMatrix.X);
		int num2 = PdfUtil.RoundToInt(other.StartMatrix.X);
		if (num == num2 && PdfUtil.RoundToInt(StartMatrix.Y) == PdfUtil.RoundToInt(other.StartMatrix.Y))
		{
			return StartMatrix.Angle == other.StartMatrix.Angle;
		}
		return false;
	}

	internal bool IsSameTextRun(TextSegment other)
	{
		// Positions must agree within 0.6 and angles within 0.006, text must be equal, and
		// appearance is compared without color, along with the control status.
		if (PdfUtil.CompareWithTolerance(StartMatrix.X, other.StartMatrix.X, 0.6) == 0 && PdfUtil.CompareWithTolerance(StartMatrix.Y, other.StartMatrix.Y, 0.6) == 0 && Text == other.Text && PdfUtil.CompareWithTolerance(EndMatrix.X, other.EndMatrix.X, 0.6) == 0 && PdfUtil.CompareWithTolerance(EndMatrix.Y, other.EndMatrix.Y, 0.6) == 0 && PdfUtil.CompareWithTolerance(Angle, other.Angle, 0.006) == 0 && IsSameAppearance(other, compareColor: false))
		{
			return IsControl == other.IsControl;
		}
		return false;
	}

	internal string GetFieldValue()
	{
		// The first selected index picks an option row, and its first column is the value; an
		// empty selection or an out-of-range index gives "".
		if (SelectedIndices != null && SelectedIndices.Length != 0)
		{
			int num = SelectedIndices[0];
			if (num < Options.Length)
			{
				return Options[num][0];
			}
		}
		return "";
	}

	internal double GetVerticalGap()
	{
		// Any value above about -0.01 counts as cached, and ResetCache's -1 forces a recompute.
		if (cachedVerticalGap <= -0.0099999997764825821)
		{
			Matrix2 matrix = StartMatrix;
			foreach (double item in Advances)
			{
				// Each advance is applied to the matrix, and the result is the X distance moved
				// from the start.
				matrix.Advance(item);
			}
			cachedVerticalGap = matrix.X - StartMatrix.X;
		}
		return cachedVerticalGap;
	}
}
