/*
 * Turns text segments and glyph matrices into page-space draw positions, style strings and plain
 * text, and reads a page's annotation dictionaries. ComputePosition and BuildPositionStyle shift
 * the start and end matrices by OffsetX and OffsetY2 and size the page box for Rotation2. They
 * then pass these to ComputeLeft and ComputeTop, which scale the font matrix and add the quadrant
 * corrections from RotationOffsetX and RotationOffsetY. BuildMarkup walks the laid-out items line
 * by line and pads them with spaces by their box gaps, while JoinTextRuns concatenates segments
 * with clipping, joining and ligature expansion. All of these share the partial class's scale,
 * clip and box state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using PDFCore.Font;

internal partial class BlockLayout : IDisposable
{
	#region Get Draw Coordinates

	/// <summary>
	/// Get top position of a text segment between two matrices
	/// </summary>
	protected double ComputeTop(Matrix2 start, Matrix2 end, TextSegment segment, double offset, double extent)
	{
		Matrix2 fontMatrix = segment.Font.Transform.Clone();

		// Diagonal scaling is chosen by AverageWidth. A Type3 font with AverageWidth strictly
		// between 1 and 160 is scaled by 100. Any font above 160, Type3 included, is scaled by
		// 1000. A width of exactly 160, a width of at most 1, and non-Type3 fonts below 160 keep
		// their matrix.
		if (segment.Font.AverageWidth > 1d && segment.Font.AverageWidth < 160d && segment.Font.Kind == FontType.Type3)
		{
			fontMatrix[0, 0] = fontMatrix[0, 0] * 100d;
			fontMatrix[1, 1] = fontMatrix[1, 1] * 100d;
		}
		else if (segment.Font.AverageWidth > 160d)
		{
			fontMatrix[0, 0] = fontMatrix[0, 0] * 1000d;
			fontMatrix[1, 1] = fontMatrix[1, 1] * 1000d;
		}

		// Horizontal scale takes ZoomX times Quality as a percentage, vertical takes ZoomX only;
		// with ZoomX 2 and Quality 50, [0,0] is multiplied by 1 and [1,1] by 2.
		fontMatrix[0, 0] = fontMatrix[0, 0] * (segment.Style.ZoomX * (segment.Style.Quality / 100d));
		fontMatrix[1, 1] = fontMatrix[1, 1] * segment.Style.ZoomX;

		// The product supplies only the linear part: the translation row is reset to the original
		// origins, so dx and dy below equal the raw start-to-end displacement times ScaleX and
		// ScaleY.
		Matrix2 startGlyph = fontMatrix * start.Clone();
		startGlyph[2, 0] = start[2, 0];
		startGlyph[2, 1] = start[2, 1];

		Matrix2 endGlyph = fontMatrix * end;
		endGlyph[2, 0] = end[2, 0];
		endGlyph[2, 1] = end[2, 1];

		double fontSize = GetScaledFontSize(segment);
		double dx = (endGlyph[2, 0] - startGlyph[2, 0]) * ScaleX;
		double dy = (endGlyph[2, 1] - startGlyph[2, 1]) * ScaleY;
		// The Euclidean run length feeds the rotation correction; dx 3 and dy 4 give 5.
		double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
		double rotationOffset = RotationOffsetY(startGlyph.Rotation, length, fontSize);

		// The offsets cancel, so this is ScaleY × (extent − y), which flips the y axis. With
		// extent 792, y 700, ScaleY 1, PageScale 0, rotation 0 and font size 12, the result is 92
		// − 12 = 80.
		return ScaleY * (extent - offset - (start[2, 1] - offset)) + PageScale + rotationOffset;
	}

	/// <summary>
	/// Get left position of a text segment between two matrices
	/// </summary>
	protected double ComputeLeft(Matrix2 start, Matrix2 end, TextSegment segment, double offset, double extent)
	{
		Matrix2 fontMatrix = segment.Font.Transform.Clone();

		if (segment.Font.AverageWidth > 1d && segment.Font.AverageWidth < 160d && segment.Font.Kind == FontType.Type3)
		{
			fontMatrix[0, 0] = fontMatrix[0, 0] * 100d;
			fontMatrix[1, 1] = fontMatrix[1, 1] * 100d;
		}
		else if (segment.Font.AverageWidth > 160d)
		{
			fontMatrix[0, 0] = fontMatrix[0, 0] * 1000d;
			fontMatrix[1, 1] = fontMatrix[1, 1] * 1000d;
		}

		fontMatrix[0, 0] = fontMatrix[0, 0] * (segment.Style.ZoomX * (segment.Style.Quality / 100d));
		fontMatrix[1, 1] = fontMatrix[1, 1] * segment.Style.ZoomX;

		Matrix2 startGlyph = fontMatrix * start.Clone();
		startGlyph[2, 0] = start[2, 0];
		startGlyph[2, 1] = start[2, 1];

		Matrix2 endGlyph = fontMatrix * end;
		endGlyph[2, 0] = end[2, 0];
		endGlyph[2, 1] = end[2, 1];

		double fontSize = GetScaledFontSize(segment);
		double dx = (endGlyph[2, 0] - startGlyph[2, 0]) * ScaleX;
		double dy = (endGlyph[2, 1] - startGlyph[2, 1]) * ScaleY;
		double length = Math.Sqrt(Math.Pow(dx, 2d) + Math.Pow(dy, 2d));
		double rotationOffset = RotationOffsetX(startGlyph.Rotation, length, fontSize);

		// With x 100, offset 0 and ScaleX 1.5 the left edge is 150; RotationOffsetX adds nothing
		// for rotations 0 to 90.
		return ScaleX * (start[2, 0] - offset) + rotationOffset;
	}

	/// <summary>
	/// Get draw coordinates of a text segment, corrected for the page offsets and rotation
	/// </summary>
	protected void ComputePosition(Matrix2 endMatrix, TextSegment segment, Matrix2 startMatrix, out double top, out double left)
	{
		Matrix2 end = endMatrix.Clone();
		Matrix2 start = startMatrix.Clone();

		// Offsets go into clones and into a Duplicate of the segment rather than into the
		// arguments.
		end[2, 0] = end[2, 0] + OffsetX;
		end[2, 1] = end[2, 1] + OffsetY2;
		start[2, 0] = start[2, 0] + OffsetX;
		start[2, 1] = start[2, 1] + OffsetY2;

		TextSegment shifted = segment.Duplicate();
		shifted.StartMatrix[2, 0] = shifted.StartMatrix[2, 0] + OffsetX;
		shifted.StartMatrix[2, 1] = shifted.StartMatrix[2, 1] + OffsetY2;
		shifted.EndMatrix[2, 0] = shifted.EndMatrix[2, 0] + OffsetX;
		shifted.EndMatrix[2, 1] = shifted.EndMatrix[2, 1] + OffsetY2;

		double angle = PdfUtil.ToRadians(Rotation2);
		double width = BoxRight - BoxLeft;
		double height = BoxBottom - BoxHeight;
		double offsetLeft = 0d;
		double offsetTop = 0d;
		// These are the bounding sizes of the box rotated by Rotation2. At 90 degrees with width
		// 612 and height 792, extentLeft is 792 and extentTop is 612, so ComputeTop flips against
		// the rotated height.
		double extentLeft = height * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
		double extentTop = width * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle));

		left = ComputeLeft(start, end, shifted, offsetLeft, extentLeft);
		top = ComputeTop(start, end, shifted, offsetTop, extentTop);
	}

	#endregion

	#region Styles

	/// <summary>
	/// Builds the "left/top" style of a text segment
	/// </summary>
	protected virtual string BuildPositionStyle(Matrix2 endMatrix, TextSegment segment, Matrix2 startMatrix)
	{
		// Without both matrices no position can be derived, so no style is emitted.
		if (endMatrix == null || startMatrix == null)
			return "";

		Matrix2 end = endMatrix.Clone();
		Matrix2 start = startMatrix.Clone();

		// This repeats ComputePosition's shift and extent steps one for one; a change to either
		// copy is not picked up by the other.
		end[2, 0] = end[2, 0] + OffsetX;
		end[2, 1] = end[2, 1] + OffsetY2;
		start[2, 0] = start[2, 0] + OffsetX;
		start[2, 1] = start[2, 1] + OffsetY2;

		TextSegment shifted = segment.Duplicate();
		shifted.StartMatrix[2, 0] = shifted.StartMatrix[2, 0] + OffsetX;
		shifted.StartMatrix[2, 1] = shifted.StartMatrix[2, 1] + OffsetY2;
		shifted.EndMatrix[2, 0] = shifted.EndMatrix[2, 0] + OffsetX;
		shifted.EndMatrix[2, 1] = shifted.EndMatrix[2, 1] + OffsetY2;

		double angle = PdfUtil.ToRadians(Rotation2);
		double width = BoxRight - BoxLeft;
		double height = BoxBottom - BoxHeight;
		double offsetLeft = 0d;
		double offsetTop = 0d;
		double extentLeft = height * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
		double extentTop = width * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle));

		// The invariant culture keeps '.' as the decimal separator: left 150 and top 80 give
		// "left:150.0px;top:80.0px;".
		return string.Format(CultureInfo.InvariantCulture, "left:{0:F1}px;top:{1:F1}px;",
			ComputeLeft(start, end, shifted, offsetLeft, extentLeft),
			ComputeTop(start, end, shifted, offsetTop, extentTop));
	}

	/// <summary>
	/// Builds the "color/opacity" style of a text segment
	/// </summary>
	protected string BuildColorStyle(TextSegment segment)
	{
		string style = string.Empty;
		Color color = segment.GetDisplayColor();

		// Pure black emits no color rule; otherwise two uppercase hex digits per channel, so R
		// 255, G 0, B 16 gives "color:#FF0010;".
		if (color.R != 0 || color.G != 0 || color.B != 0)
			style = string.Format("color:#{0:X2}{1:X2}{2:X2};", color.R, color.G, color.B);

		// Opacity comes from the fill alpha, not from the display color; alpha 128 gives
		// "opacity:0.50;", and alpha 255 adds nothing.
		if (segment.Scheme.FillColor.A != 255)
			style += string.Format(CultureInfo.InvariantCulture, "opacity:{0:F};", segment.Scheme.FillColor.A / 255f);

		return style;
	}

	protected string GetFontSizeText(TextSegment segment)
	{
		return GetFontSize(segment).ToString();
	}

	protected int GetFontSize(TextSegment segment)
	{
		// Math.Round uses banker's rounding here, so 12.5 becomes 12 and 13.5 becomes 14.
		return (int)Math.Round(GetScaledFontSize(segment), 0);
	}

	protected FontStyle GetFontStyle(TextSegment segment)
	{
		// Flags accumulate; IsSpaced maps to Underline and IsLocked to Strikeout, as coded.
		FontStyle style = FontStyle.Regular;

		if (segment.Font.IsBold)
			style |= FontStyle.Bold;
		if (segment.Font.IsItalic)
			style |= FontStyle.Italic;
		if (segment.IsSpaced)
			style |= FontStyle.Underline;
		if (segment.IsLocked)
			style |= FontStyle.Strikeout;

		return style;
	}

	/// <summary>
	/// Gets the hex color of a segment, using the stroke color for stroked text
	/// </summary>
	protected string GetColorHex(TextSegment segment)
	{
		string hex = "#";

		// A Style.ScaleX of exactly 1 or 5 selects the stroke color and any other value the fill
		// color, for example ScaleX 2 gives the fill color.
		if (segment.Style.ScaleX == 1d || segment.Style.ScaleX == 5d)
			hex = hex + segment.Scheme.StrokeColor.R.ToString("X2") + segment.Scheme.StrokeColor.G.ToString("X2") + segment.Scheme.StrokeColor.B.ToString("X2");
		else
			hex = hex + segment.Scheme.FillColor.R.ToString("X2") + segment.Scheme.FillColor.G.ToString("X2") + segment.Scheme.FillColor.B.ToString("X2");

		return hex;
	}

	public Color GetItemColor(CellRenderItem item)
	{
		return item.Segment.GetDisplayColor();
	}

	public Color GetItemFillColor(CellRenderItem item)
	{
		return item.Segment.FillColor;
	}

	#endregion

	#region Glyph bounds

	protected void ComputeGlyphOrigin(Matrix2 matrix, out double top, out double left)
	{
		// Width and height are computed and discarded; only the origin is returned.
		double width;
		double height;
		ComputeGlyphBounds(matrix, out top, out left, out width, out height, false);
	}

	/// <summary>
	/// Computes position and size of a glyph, taking its rotation and flipping into account
	/// </summary>
	protected void ComputeGlyphBounds(Matrix2 matrix, out double top, out double left, out double width, out double height, bool raw)
	{
		// The offsets are written into the caller's matrix itself, so passing the same matrix
		// twice shifts it twice.
		matrix[2, 0] = matrix[2, 0] + OffsetX;
		matrix[2, 1] = matrix[2, 1] + OffsetY2;

		// In raw mode sizes stay in unscaled, unrounded page units.
		double glyphHeight = raw ? matrix.Height : PdfUtil.RoundValue(matrix.Height * ScaleY);
		double glyphWidth = raw ? matrix.Width : PdfUtil.RoundValue(matrix.Width * ScaleX);
		int rotation = matrix.Rotation;
		double angle = rotation * 3.141592653589793 / 180d;

		// Mirrored means negative x scale without shear and positive y scale. Flipped is a
		// y-negated unrotated matrix or one of two rotated sign patterns.
		bool mirrored = matrix[0, 0] < 0d && matrix[0, 1] == 0d && matrix[1, 0] == 0d && matrix[1, 1] > 0d;
		bool flipped =
			(matrix[1, 1] < 0d && matrix[1, 0] == 0d && matrix[0, 1] == 0d && matrix[0, 0] > 0d) ||
			(matrix[0, 0] < 0d && matrix[0, 1] > 0d && matrix[1, 0] < 0d && matrix[1, 1] > 0d) ||
			(matrix[0, 0] > 0d && matrix[0, 1] < 0d && matrix[1, 0] < 0d && matrix[1, 1] < 0d);

		double shiftX = 0d;
		// By default the top sits one glyph height from the matrix origin.
		double shiftY = -1d * glyphHeight;

		if (rotation == 0)
		{
			// Unrotated: a mirrored glyph extends left of its origin, so left moves back by its
			// width; a flipped glyph drops the height shift.
			if (mirrored)
				shiftX -= glyphWidth;
			if (flipped)
				shiftY = 0d;
			height = glyphHeight;
			width = glyphWidth;
		}
		else if (rotation >= 0 && rotation <= 90)
		{
			// Rotations 1 to 90 use the rotated bounding box. At 90 with glyph width 10 and height
			// 4, height becomes 10, width 4, and shiftY is about 0.
			shiftY = -1d * glyphHeight * Math.Cos(angle);
			height = PdfUtil.RoundValue(glyphWidth * PdfUtil.SinDegrees(rotation) + glyphHeight * PdfUtil.CosDegrees(rotation));
			width = PdfUtil.RoundValue(glyphHeight * PdfUtil.SinDegrees(rotation) + glyphWidth * PdfUtil.CosDegrees(rotation));
		}
		else if (rotation < 0 && rotation >= -90)
		{
			// At −90 with glyph width 10 and height 4, shiftX is −4, shiftY is −10, height is 10
			// and width is 4.
			shiftX = glyphHeight * Math.Sin(angle);
			shiftY = -1d * glyphHeight * Math.Cos(angle) + glyphWidth * Math.Sin(angle);
			if (flipped)
				shiftX -= glyphWidth * Math.Cos(angle);
			height = PdfUtil.RoundValue(glyphWidth * PdfUtil.SinDegrees(-1 * rotation) + glyphHeight * PdfUtil.CosDegrees(-1 * rotation));
			width = PdfUtil.RoundValue(glyphWidth * PdfUtil.CosDegrees(-1 * rotation) + glyphHeight * PdfUtil.SinDegrees(-1 * rotation));
		}
		else if (rotation < -90 && rotation >= -180)
		{
			// The angle is taken relative to a half turn; at −180, halfTurn is 0, so shiftY is 0,
			// shiftX is −width, and the box keeps its unrotated size.
			double halfTurn = (180f + rotation) * 3.141592653589793 / 180d;
			shiftY = -1d * glyphWidth * Math.Sin(halfTurn);
			shiftX = -1d * glyphWidth * Math.Cos(halfTurn) - glyphHeight * Math.Sin(halfTurn);
			if (flipped)
				shiftX += glyphWidth * Math.Cos(halfTurn) + glyphHeight * Math.Sin(halfTurn);
			if (mirrored)
				shiftY += glyphHeight * Math.Cos(halfTurn) - glyphWidth * Math.Sin(halfTurn);
			height = PdfUtil.RoundValue(glyphWidth * PdfUtil.SinDegrees(rotation + 180) + glyphHeight * PdfUtil.CosDegrees(rotation + 180));
			width = PdfUtil.RoundValue(glyphWidth * PdfUtil.CosDegrees(rotation + 180) + glyphHeight * PdfUtil.SinDegrees(rotation + 180));
		}
		else
		{
			// Every rotation above 90 or below −180 lands here. At 180 the angle is 450 degrees,
			// whose sine is 1, so shiftX is −width and the box keeps its size.
			double threeQuarterTurn = (270f + rotation) * 3.141592653589793 / 180d;
			shiftX = -1d * glyphWidth * Math.Sin(threeQuarterTurn);
			shiftY = 0d;
			height = PdfUtil.RoundValue(glyphWidth * PdfUtil.CosDegrees(rotation + 270) + glyphHeight * PdfUtil.SinDegrees(rotation + 270));
			width = PdfUtil.RoundValue(glyphWidth * PdfUtil.SinDegrees(rotation + 270) + glyphHeight * PdfUtil.CosDegrees(rotation + 270));
		}

		// This is the page origin for the rotated box: at Rotation2 0 it is BoxHeight and BoxLeft,
		// and at 90 the two values swap roles.
		double pageTop = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
		double pageLeft = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;

		if (raw)
		{
			// Raw mode subtracts shiftY because it keeps page y pointing up, while the scaled
			// branch adds it after flipping y against RotatedHeight.
			top = matrix[2, 1] - pageTop - shiftY;
			left = matrix[2, 0] - pageLeft + shiftX;
			return;
		}

		top = PdfUtil.RoundValue(ScaleY * (RotatedHeight - (matrix[2, 1] - pageTop)) + shiftY + PageScale);
		left = PdfUtil.RoundValue(ScaleX * (matrix[2, 0] - pageLeft) + shiftX);
	}

	#endregion

	#region Offsets

	protected double OffsetY2
	{
		get
		{
			// A ratio of exactly −1 counts as 0. A Rotation2 below 0 falls into the first branch
			// because it is at most 90.
			double height = HeightRatio == -1d ? 0d : HeightRatio;

			if (Rotation2 == 0)
				return height;

			double width = WidthRatio == -1d ? 0d : WidthRatio;
			double angle = PdfUtil.ToRadians(Rotation2);

			// Each quadrant rotates the width and height pair. At 90 with HeightRatio 5 and
			// WidthRatio 3 this yields 3, while OffsetX yields −5.
			if (Rotation2 <= 90)
				return height * Math.Cos(angle) + width * Math.Sin(angle);
			if (Rotation2 <= 180)
				return -1d * (height * Math.Cos(angle) - width * Math.Sin(angle));
			if (Rotation2 <= 270)
				return -1d * (height * Math.Cos(angle) + width * Math.Sin(angle));
			return height * Math.Cos(angle) - width * Math.Sin(angle);
		}
	}

	protected double OffsetX
	{
		get
		{
			// This is the x counterpart of OffsetY2, with the same −1 rule and quadrant split; at
			// rotation 0 it is just −WidthRatio.
			double width = WidthRatio == -1d ? 0d : WidthRatio;

			if (Rotation2 == 0)
				return -1d * width;

			double height = HeightRatio == -1d ? 0d : HeightRatio;
			double angle = PdfUtil.ToRadians(Rotation2);

			if (Rotation2 <= 90)
				return -1d * (width * Math.Cos(angle) + height * Math.Sin(angle));
			if (Rotation2 <= 180)
				return width * Math.Cos(angle) - height * Math.Sin(angle);
			if (Rotation2 <= 270)
				return width * Math.Cos(angle) + height * Math.Sin(angle);
			return -1d * (width * Math.Cos(angle) - height * Math.Sin(angle));
		}
	}

	protected double RotationOffsetX(int rotation, double length, double size)
	{
		double angle = PdfUtil.ToRadians(rotation);

		// Rotations 0 to 90 need no x correction. At −90 with size 12 the result is −12.
		if (rotation >= 0 && rotation <= 90)
			return 0d;

		if (rotation < 0 && rotation >= -90)
			return size * Math.Sin(angle);

		if (rotation < -90 && rotation >= -180)
		{
			// At −180 the angle becomes 0, giving −length, which moves left by the full run.
			angle += Math.PI;
			return -1d * length * Math.Cos(angle) - size * Math.Sin(angle);
		}

		// Adds 270 degrees in radians, matching the rotation + 270 branch of ComputeGlyphBounds,
		// for rotations above 90 or below −180.
		angle += 4.71238898038469;
		return -1d * length * Math.Sin(angle);
	}

	protected double RotationOffsetY(int rotation, double length, double size)
	{
		double angle = PdfUtil.ToRadians(rotation);

		// Unrotated text moves up by one font size, which is where ComputeTop's −12 in its example
		// comes from.
		if (rotation == 0)
			return -1d * size;

		if (rotation > 0 && rotation <= 90)
			return -1d * (size * Math.Cos(angle));

		// At −90 this gives −length, since the cosine term vanishes; rotations above 90 or below
		// −180 get no correction.
		if (rotation < 0 && rotation >= -90)
			return length * Math.Sin(angle) - size * Math.Cos(angle);

		if (rotation < -90 && rotation >= -180)
		{
			angle += Math.PI;
			return -1d * length * Math.Sin(angle);
		}

		return 0d;
	}

	#endregion

	#region Text output

	/// <summary>
	/// Builds the text of all rows, padding the items of a row with spaces by their distance
	/// </summary>
	protected string BuildMarkup()
	{
		StringBuilder result = new StringBuilder();
		// A layout covering the full page skips clip tests.
		bool raw = CoversFullPage();

		// SetPosition is called with 1 before ComputeLayout(false), with 95 after it, and with 99
		// at the end; the loop reads ColumnCount only after the layout runs.
		SetPosition(1d);
		ComputeLayout(false);
		SetPosition(95d);

		double charWidth = 4d;
		int columnCount = ColumnCount;
		CellRenderItem previousFirst = null;
		CellRenderItem currentFirst = null;
		CellRenderItem previousLast = null;

		// Each outer index produces one output line built from its items in inner-index order.
		for (int i = 0; i < columnCount; i++)
		{
			StringBuilder line = new StringBuilder();
			CellRenderItem last = null;
			int rowCount = GetRowCount(i);

			for (int j = 0; j < rowCount; j++)
			{
				StringBuilder part = new StringBuilder();
				CellRenderItem item = FindNode(i, j);

				if (item == null || item.Segment.IsText)
					continue;

				// Clipping tests only the start origin; an origin lying exactly on a clip bound is
				// kept.
				if (!raw && !KeepAllText &&
					(item.Segment.StartMatrix[2, 0] < ClipLeft || item.Segment.StartMatrix[2, 0] > ClipRight ||
					 item.Segment.StartMatrix[2, 1] < ClipTop || item.Segment.StartMatrix[2, 1] > ClipBottom))
					continue;

				if (!raw && KeepAllText)
					part.Append(BuildLineText(item, true, true));
				else
					part.Append(BuildLineText(item, true, false));

				// Empty text drops an item unless it is a control item, which still counts as
				// first or last of its line.
				if (part.Length == 0 && !item.Segment.IsControl)
					continue;

				part = new StringBuilder(PdfUtil.NormalizeSpaces(part.ToString()));

				int spaces;
				// The first item is spaced from ClipLeft and later ones from the previous right
				// edge, measured in the first item's minimum width. With ClipLeft 50, Left 90 and
				// width 5, the result is 8 spaces.
				if (last == null)
				{
					charWidth = item.Segment.GetMinimumWidth();
					spaces = (int)Math.Round((item.SourceBox.Left - ClipLeft) / charWidth);
				}
				else
				{
					spaces = (int)Math.Round(Math.Abs(item.SourceBox.Left - last.SourceBox.Right) / charWidth);
				}

				// When rounding yields no spaces, one is forced if the line's last character and
				// the new part's last character are both non-space.
				if (spaces == 0 && line.Length > 0 && part.Length > 0 && line[line.Length - 1] != ' ' && part[part.Length - 1] != ' ')
					spaces = 1;

				if (spaces > 0)
					part.Insert(0, "".PadLeft(spaces));

				PdfUtil.CleanUp(part);
				line.Append(part);

				if (currentFirst == null)
					currentFirst = item;

				last = item;
			}

			int emptyLines = 0;
			// Blank lines come from the gap between this line's first item and the previous line's
			// first item, divided by LineSpacing (at least 1) and floored; a gap of 7 with spacing
			// 3 gives 2.
			if (DetectParagraphs && previousFirst != null && currentFirst != null)
			{
				emptyLines = (int)Math.Floor((double)(currentFirst.Segment.GetGapCount(previousFirst.Segment) / (float)Math.Max(1, LineSpacing)));
				for (int k = 0; k < emptyLines; k++)
					result.AppendLine();
			}

			bool sameAppearance = false;
			// This compares this line's first item with the previous line's last. The & operator
			// evaluates both booleans.
			if (previousLast != null && currentFirst != null)
				sameAppearance = currentFirst.Segment.IsSameAppearance(previousLast.Segment, true);

			// A line with no kept items leaves both carried items null, so the next line gets no
			// paragraph gap and no appearance match.
			previousFirst = currentFirst;
			currentFirst = null;
			previousLast = last;

			string lineText = line.ToString();
			// Lines preceded by blank lines bypass AppendBlock and are added as plain text after a
			// line break.
			if (emptyLines == 0)
				PdfUtil.AppendBlock(ref result, lineText, false, EmitSpans & sameAppearance, true, ClassPrefix, false, false);
			else
				result.AppendLine().Append(lineText);
		}

		SetPosition(99d);

		return result.ToString().TrimEnd();
	}

	protected string JoinText(List<TextSegment> segments)
	{
		return JoinTextRuns(segments, false);
	}

	/// <summary>
	/// Joins text segments into one string and expands ligatures
	/// </summary>
	protected string JoinTextRuns(List<TextSegment> segments, bool record)
	{
		bool raw = CoversFullPage();
		TextSegment previous = null;
		TextSegment current = null;
		StringBuilder text = new StringBuilder();
		double left = ClipLeft;
		double right = ClipRight;
		double top = ClipTop;
		double bottom = ClipBottom;

		for (int i = 0; i < segments.Count; i++)
		{
			current = segments[i];

			if (current.IsText)
				continue;

			// Unless PreserveOrder is set, an empty or all-space non-control segment becomes one
			// space, or nothing at the start. It does not become previous.
			if (!current.IsControl && !PreserveOrder)
			{
				bool blank = true;
				foreach (char ch in current.Text)
				{
					if (ch != ' ')
					{
						blank = false;
						break;
					}
				}

				if (blank)
				{
					if (previous != null)
						text.Append(' ');
					continue;
				}
			}

			if (!raw && !KeepAllText &&
				(current.StartMatrix[2, 0] < left || current.StartMatrix[2, 0] > right ||
				 current.StartMatrix[2, 1] < top || current.StartMatrix[2, 1] > bottom))
				continue;

			// Symbolic fonts without an /Encoding entry have each character mapped through
			// MapChar, and the result is written back into current.Text.
			if (current.Font.IsSymbolic && current.Font.Dictionary["/Encoding"] == null)
			{
				StringBuilder mapped = new StringBuilder();
				foreach (char ch in current.Text)
					mapped.Append(current.Font.MapChar(ch));
				current.Text = mapped.ToString();
			}

			if (!raw && KeepAllText)
			{
				int offset;
				bool clipped;
				// ClipSegment takes current by ref, so later steps and previous use whatever
				// segment it leaves there.
				string clippedText = ClipSegment(ref current, false, out offset, out clipped);

				if (current.IsControl)
					clippedText = current.FormatControlText(clippedText);

				if (useCompression)
					clippedText = PdfUtil.CompressWhitespace(clippedText);

				int spaceCount = current.GetSpaceCount(previous, GapFactor);
				bool overlaps = current.OverlapsWith(previous);

				// In this branch the clipped text is recorded before trimming; the other branch
				// records the untrimmed current.Text with offset 0 after appending.
				if (record)
					AddFragment(clippedText, i, offset, spaceCount, overlaps);

				if (TrimOutput)
					clippedText = clippedText.Trim();

				// Joining needs Enabled, a previous segment whose text doesn't end with '.', and
				// CanJoin's approval.
				bool join = Enabled && previous != null && !PdfUtil.EndsWithChar(previous.Text, '.', true) && CanJoin(current, previous);
				PdfUtil.AppendText(ref text, clippedText, join, EmitSpans, ClassPrefix, !overlaps, spaceCount > 0);
			}
			else
			{
				string segmentText = current.Text;

				if (current.IsControl)
					segmentText = current.FormatControlText(segmentText);

				// With TrimOutput and AllowSplit the whole text is trimmed, and without AllowSplit
				// the trimmed significant text is used. Without TrimOutput and without AllowSplit
				// the significant text is used untrimmed. Control segments are only formatted.
				if (TrimOutput && !current.IsControl)
				{
					if (AllowSplit)
						segmentText = segmentText.Trim();
					else
						segmentText = current.GetSignificantText().Trim();
				}
				else if (!AllowSplit && !current.IsControl)
				{
					segmentText = current.GetSignificantText();
				}

				if (useCompression && !current.IsControl)
					segmentText = PdfUtil.CompressWhitespace(segmentText);

				int spaceCount = current.GetSpaceCount(previous, GapFactor);
				bool overlaps = current.OverlapsWith(previous);
				bool join = Enabled && previous != null && !PdfUtil.EndsWithChar(previous.Text, '.', true) && CanJoin(current, previous);
				PdfUtil.AppendText(ref text, segmentText, join, EmitSpans, ClassPrefix, !overlaps, spaceCount > 0);

				if (record)
					AddFragment(current.Text, i, 0, spaceCount, overlaps);
			}

			previous = current;
		}

		// Ligatures are expanded after joining: U+FB00 to U+FB04 become ff, fi, fl, ffi and ffl.
		text.Replace("\uFB02", "fl");
		text.Replace("\uFB01", "fi");
		text.Replace("\uFB00", "ff");
		text.Replace("\uFB03", "ffi");
		text.Replace("\uFB04", "ffl");

		// Only a clipped layout trims spaces and line breaks from both ends.
		if (!raw)
			return text.ToString().Trim(' ', '\r', '\n');

		return text.ToString();
	}

	#endregion

	#region Annotations

	/// <summary>
	/// Reads the annotation dictionaries of a page
	/// </summary>
	internal static PdfDictionary[] LoadAnnotations(PdfDocument document, PdfDictionary page)
	{
		List<PdfDictionary> annotations = new List<PdfDictionary>();
		string value = page["/Annots"];

		// A page without /Annots yields an empty array.
		if (value == null)
			return annotations.ToArray();

		// A value not starting with '[' is read as a reference. If it resolves to a dictionary,
		// "12 0 R" becomes "[12 0 R]"; otherwise the object's text, such as an array, replaces it.
		if (!PdfUtil.StartsWithChar(value, '['))
		{
			int objectNumber = PdfUtil.ParseInt(value.Split(' ', '\n')[0]);
			PdfDictionary dictionary = null;
			string content = document.ResolveObjectText(objectNumber, out dictionary);

			if (dictionary != null)
				value = "[" + value + "]";
			else
				value = content;
		}

		value = PdfUtil.StripArrayBrackets(value).Trim();
		value = PdfUtil.RemoveComments(value);

		// After brackets and comments are stripped, a lone dictionary is the only annotation.
		if (PdfUtil.IsDictionary(value))
		{
			annotations.Add(new PdfDictionary(value));
			return annotations.ToArray();
		}

		value = PdfUtil.NormalizeSpaces(value);

		// Text opening with "<<" goes to ParseDictionaries, which reads inline dictionaries first
		// and references second.
		if (value.Length > 2 && value[0] == '<' && value[1] == '<')
			return ParseDictionaries(value, document);

		string inline;
		// Inline dictionaries anywhere in the text are pulled out first, and the remainder is read
		// as number, generation, R triples.
		value = PdfUtil.ExtractDictionary(value, out inline);
		while (inline != null)
		{
			annotations.Add(new PdfDictionary(inline));
			value = PdfUtil.ExtractDictionary(value, out inline);
		}

		string[] tokens = PdfUtil.SplitTokens(value);
		// With fewer than three tokens no reference is looked up, so only inline annotations are
		// returned.
		if (tokens.Length <= 2)
			return annotations.ToArray();

		// Each referenced object is tagged with "/MyAdictId" holding its object number text.
		// Unlike ParseDictionaries, a trailing group shorter than three tokens still has its first
		// token looked up.
		for (int i = 0; i < tokens.Length; i += 3)
		{
			PdfDictionary annotation = document.GetObject(PdfUtil.ParseInt(tokens[i]));
			annotation.Add("/MyAdictId", tokens[i]);
			annotations.Add(annotation);
		}

		return annotations.ToArray();
	}

	/// <summary>
	/// Reads an annotation array given as text: its inline dictionaries ("&lt;&lt; ... &gt;&gt;")
	/// in order, then the objects of its "number generation R" references.
	/// </summary>
	private static PdfDictionary[] ParseDictionaries(string text, PdfDocument document)
	{
		List<PdfDictionary> dictionaries = new List<PdfDictionary>();
		string inline;
		text = PdfUtil.ExtractDictionary(text, out inline);
		while (inline != null)
		{
			dictionaries.Add(new PdfDictionary(inline));
			text = PdfUtil.ExtractDictionary(text, out inline);
		}
		string[] tokens = PdfUtil.SplitTokens(text);
		// Only complete triples are read: the tokens "5 0 R 7 0" fetch object 5 alone.
		for (int i = 0; i + 2 < tokens.Length; i += 3)
		{
			// As in LoadAnnotations, each looked-up dictionary keeps its object number.
			PdfDictionary dictionary = document.GetObject(PdfUtil.ParseInt(tokens[i]));
			dictionary.Add("/MyAdictId", tokens[i]);
			dictionaries.Add(dictionary);
		}
		return dictionaries.ToArray();
	}

	#endregion

	protected string BuildFontSizeStyle(TextSegment segment)
	{
		double size = GetScaledFontSize(segment);
		// This rounds like GetFontSize, so a size of 12.4 gives "font-size:12px;".
		return "font-size:" + ((int)Math.Round(size, 0)).ToString() + "px;";
	}

	protected double GetScaledFontSize(TextSegment segment)
	{
		// Position, size and style methods all take the font size from here, so FontScale affects
		// each of them.
		return segment.GetEffectiveSize() * FontScale;
	}

	/// <summary>
	/// Replaces every character not matched by the allowed characters with its "%XX" code
	/// </summary>
	public string PercentEncode(string value)
	{
		StringBuilder encoded = new StringBuilder();

		// Each UTF-16 unit is tested on its own against allowedChars. A space gives "%20" and
		// U+20AC gives "%20AC", since codes above FF take more than two digits.
		foreach (char ch in value)
		{
			if (allowedChars.IsMatch(ch.ToString()))
			{
				encoded.Append(ch);
			}
			else
			{
				encoded.Append("%");
				encoded.Append(string.Format("{0:x2}", (int)ch).ToUpper());
			}
		}

		return encoded.ToString();
	}
}
