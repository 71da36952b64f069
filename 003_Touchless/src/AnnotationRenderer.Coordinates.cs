/*
 * Works out where each text segment of a rendered page lands and how it is styled, and pulls plain
 * text out of the page's segments. Page Rotation and the FitWidth/FitHeight values feed the
 * OffsetX and OffsetY2 shifts. Those shifts are added to matrix translations before ComputeBounds,
 * ComputeTextOffsetX and the skew helpers turn them into left/top pixel values and box sizes.
 * BuildLayoutText pads cells with spaces by their horizontal gaps. BuildTextWithOptions joins
 * segments and expands ligatures. ParseAnnotations turns a page's /Annots entry into dictionaries,
 * and GetSubpathBounds measures line runs of a GraphicsPath.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

internal partial class AnnotationRenderer : IDisposable
{
	#region Methods

	/// <summary>
	/// Returns the horizontal pixel position of a line's text. The font matrix is scaled by font
	/// size and horizontal scaling, combined with the line and word matrices, and a skew term for
	/// the line's rotation is added.
	/// </summary>
	protected double ComputeTextOffsetX(
		Matrix2 lineMatrix,
		Matrix2 wordMatrix,
		TextSegment segment,
		double originX,
		double lineBottom
		)
	{
		Matrix2 fontMatrix = segment.bicd.agku.afvd();
		var fontSize = segment.bicd.bidl;

		// Type3 fonts sized strictly between 1 and 160 get their diagonal scaled by 100. Any font
		// above 160 gets 1000. A size of exactly 160 leaves the matrix as it is.
		if (fontSize > 1 && fontSize < 160 && segment.bicd.Type == PDFCore.Font.FontType.Type3)
		{
			fontMatrix[0, 0] *= 100;
			fontMatrix[1, 1] *= 100;
		}
		else if (fontSize > 160)
		{
			fontMatrix[0, 0] *= 1000;
			fontMatrix[1, 1] *= 1000;
		}

		// x is scaled by agfu times agfr as a percentage, y by agfu alone; with agfu 12 and agfr
		// 50, x grows by 6 and y by 12.
		fontMatrix[0, 0] *= (segment.bicb.agfu * (segment.bicb.agfr / 100d));
		fontMatrix[1, 1] *= segment.bicb.agfu;

		// The product takes its linear part from the font matrix. The translation is then set back
		// to the line's (and below, the word's) own position.
		var lineText = fontMatrix * lineMatrix.afvd(); lineText[2, 0] = (lineMatrix[2, 0]) * 1; lineText[2, 1] = (lineMatrix[2, 1]) * 1;
		var wordText = fontMatrix * wordMatrix; wordText[2, 0] = (wordMatrix[2, 0]) * 1; wordText[2, 1] = (wordMatrix[2, 1]) * 1;

		var scaledSize = GetScaledFontSize(segment);
		var deltaX = (wordText[2, 0] - lineText[2, 0]) * ScaleX;
		var deltaY = (wordText[2, 1] - lineText[2, 1]) * agwe;

		// Straight-line distance between word and line origins in scaled units; deltaX 3 and
		// deltaY 4 give 5.
		var distance = Math.Sqrt(Math.Pow(deltaX, 2) + Math.Pow(deltaY, 2));
		var skew = ComputeSkewOffsetY(lineText.bibd, distance, scaledSize);

		return (ScaleX * (lineText[2, 0] - originX) + skew);
	}

	/// <summary>
	/// Same rotated page extent as BuildPositionStyle, but the two results come back as out values
	/// instead of a CSS string.
	/// </summary>
	protected void ComputeRotatedOrigin(Matrix2 wordMatrix, TextSegment segment, Matrix2 lineMatrix, out double top, out double left)
	{
		Matrix2 word = wordMatrix.afvd();
		Matrix2 line = lineMatrix.afvd();

		line[2, 0] = line[2, 0] + OffsetX; line[2, 1] = line[2, 1] + OffsetY2;
		word[2, 0] = word[2, 0] + OffsetX; word[2, 1] = word[2, 1] + OffsetY2;
		var glyphs = segment.agct();
		// Glyph start and end matrices get the same OffsetX/OffsetY2 shift as the line and word
		// matrices.
		var start = glyphs.bich; start[2, 0] = start[2, 0] + OffsetX; start[2, 1] = start[2, 1] + OffsetY2;
		var end = glyphs.bicg; end[2, 0] = end[2, 0] + OffsetX; end[2, 1] = end[2, 1] + OffsetY2;

		var angle = PdfHelpers.aezt(Rotation);
		var width = agum - aguk;
		var height = agun - agul;
		var startY = 0d;
		var startX = 0d;

		double rotatedWidth;
		double rotatedHeight;

		// Size of the page box turned by the page angle; when sin is 1 and cos is 0, width and
		// height swap.
		rotatedWidth = height * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
		rotatedHeight = startY + (width * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle)));

		// Both origins passed on are zero, so positions are measured from the rotated box's edge.
		left = ComputeTextOffsetX(line, word, glyphs, startY, rotatedWidth);
		top = ComputeGlyphOffset(line, word, glyphs, startX, rotatedHeight);
	}

	protected virtual string BuildPositionStyle(Matrix2 wordMatrix, TextSegment segment, Matrix2 lineMatrix)
	{
		// A missing word or line matrix yields an empty style instead of a position.
		if (wordMatrix == null || lineMatrix == null)
			return "";

		var word = wordMatrix.afvd();
		var line = lineMatrix.afvd();

		word[2, 0] = word[2, 0] + OffsetX; word[2, 1] = word[2, 1] + OffsetY2;
		line[2, 0] = line[2, 0] + OffsetX; line[2, 1] = line[2, 1] + OffsetY2;
		var glyphs = segment.agct();
		var start = glyphs.bich;
		start[2, 0] = start[2, 0] + OffsetX; start[2, 1] = start[2, 1] + OffsetY2;
		var end = glyphs.bicg;
		end[2, 0] = end[2, 0] + OffsetX; end[2, 1] = end[2, 1] + OffsetY2;

		var angle = PdfHelpers.aezt(Rotation);
		var width = agum - aguk;
		var height = agun - agul;
		var startY = 0d;
		var startX = 0d;

		var rotatedWidth = height * Math.Abs(Math.Sin(angle)) + width * Math.Abs(Math.Cos(angle));
		var rotatedHeight = width * Math.Abs(Math.Sin(angle)) + height * Math.Abs(Math.Cos(angle));

		// Invariant culture keeps a '.' decimal separator in the CSS on any locale; F1 turns 12.34
		// into "12.3".
		return string.Format(CultureInfo.InvariantCulture,
			"left:{0:F1}px;top:{1:F1}px;", ComputeTextOffsetX(line, word, glyphs, startY, rotatedWidth), ComputeGlyphOffset(line, word, glyphs, startX, rotatedHeight));
	}

	protected string BuildColorStyle(TextSegment segment)
	{
		var style = string.Empty;
		var color = segment.agfa();
		// Pure black adds no color rule, so only non-black text gets a color declaration.
		if (color.R != 0 || color.G != 0 || color.B != 0)
		{
			style = string.Format("color:#{0:X2}{1:X2}{2:X2};", color.R, color.G, color.B);
		}

		// Any alpha below 255 adds an opacity between 0 and 1; alpha 128 gives "opacity:0.50;".
		if (segment.bicc.aftp.A != 255)
		{
			style += string.Format(CultureInfo.InvariantCulture, "opacity:{0:F};", segment.bicc.aftp.A / 255f);
		}

		return style;
	}

	protected string FormatFontSize(TextSegment segment)
	{
		return GetRoundedFontSize(segment).ToString();
	}

	/// <summary>
	/// Math.Round here rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
	/// </summary>
	protected int GetRoundedFontSize(TextSegment segment)
	{
		return (int)Math.Round(GetScaledFontSize(segment), 0);
	}

	/// <summary>
	/// Each flag on the segment or its font adds one FontStyle bit; with none set the result is
	/// Regular.
	/// </summary>
	protected System.Drawing.FontStyle GetFontStyle(TextSegment segment)
	{
		var style = FontStyle.Regular;

		if (segment.bicd.bidh)
		{
			style |= FontStyle.Bold;
		}

		if (segment.bicd.bidi)
		{
			style |= FontStyle.Italic;
		}

		if (segment.bice)
		{
			style |= FontStyle.Underline;
		}

		if (segment.bicf)
		{
			style |= FontStyle.Strikeout;
		}

		return style;
	}

	protected string BuildHexColor(TextSegment segment)
	{
		var color = "#";

		// An agfo of 1 or 5 selects the aftq color, any other value the aftp color; R 255, G 0, B
		// 16 gives "#FF0010".
		if (segment.bicb.agfo == 1d || segment.bicb.agfo == 5d)
		{
			color += segment.bicc.aftq.R.ToString("X2") + segment.bicc.aftq.G.ToString("X2") +
				segment.bicc.aftq.B.ToString("X2");
		}
		else
		{
			color += segment.bicc.aftp.R.ToString("X2") + segment.bicc.aftp.G.ToString("X2") +
				segment.bicc.aftp.B.ToString("X2");
		}

		return color;
	}

	public System.Drawing.Color GetTextColor(RenderCellInfo cell)
	{
		return cell.Source.agfa();
	}

	public System.Drawing.Color GetBaseColor(RenderCellInfo cell)
	{
		return cell.Source.agbz;
	}

	/// <summary>
	/// Wraps ComputeBounds in scaled mode and discards the box width and height.
	/// </summary>
	protected void GetTextOrigin(Matrix2 matrix, out double top, out double left)
	{
		double width = 0d;
		double height = 0d;
		ComputeBounds(matrix, out top, out left, out width, out height, false);
	}

	/// <summary>
	/// Turns a text matrix into a top/left corner and box size. In raw mode sizes stay in matrix
	/// units and the vertical axis is not flipped. Otherwise sizes are scaled by agwe and ScaleX
	/// and the result is in output pixels.
	/// </summary>
	protected void ComputeBounds(Matrix2 matrix, out double top, out double left, out double boxWidth, out double boxHeight, bool raw)
	{
		// The page fit offsets are added to the translation before anything is measured.
		matrix[2, 0] = matrix[2, 0] + OffsetX;
		matrix[2, 1] = matrix[2, 1] + OffsetY2;

		var height = raw ? matrix.bibc : PdfHelpers.afad(matrix.bibc * agwe);
		var width = raw ? matrix.bibb : PdfHelpers.afad(matrix.bibb * ScaleX);

		var rotation = matrix.bibd;

		var radians = rotation * Math.PI / 180;
		// mirrored means a negative x scale with no shear and a positive y scale.
		var mirrored = matrix[0, 0] < 0 && matrix[0, 1] == 0 && matrix[1, 0] == 0 && matrix[1, 1] > 0;
		// flipped covers three sign patterns of the matrix: a plain negative y scale, and two
		// sheared forms.
		var flipped = matrix[1, 1] < 0 && matrix[1, 0] == 0 && matrix[0, 1] == 0 && matrix[0, 0] > 0 ||
				matrix[0, 0] < 0 && matrix[0, 1] > 0 && matrix[1, 0] < 0 && matrix[1, 1] > 0 ||
				matrix[0, 0] > 0 && matrix[0, 1] < 0 && matrix[1, 0] < 0 && matrix[1, 1] < 0;

		var shiftLeft = 0d;
		// By default the box is moved up by its own height, so the translation is treated as the
		// box's bottom edge.
		var shiftTop = -1 * height;

		if (rotation == 0)
		{
			if (mirrored)
			{
				shiftLeft -= width;
			}

			if (flipped)
			{
				shiftTop = 0;
			}

			boxHeight = height;
			boxWidth = width;
		}
		else if (rotation >= 0 && rotation <= 90)
		{
			shiftTop = -1 * height * Math.Cos(radians);
			boxHeight = PdfHelpers.afad(((width * PdfHelpers.aezv(rotation)) + (height * PdfHelpers.aezw(rotation))));
			boxWidth = PdfHelpers.afad(((height * PdfHelpers.aezv(rotation)) + (width * PdfHelpers.aezw(rotation))));
		}
		else if (rotation < 0 && rotation >= -90)
		{
			shiftLeft += height * Math.Sin(radians);
			shiftTop = -1 * (height * Math.Cos(radians)) + width * Math.Sin(radians);

			if (flipped)
			{
				shiftLeft -= width * Math.Cos(radians);
			}

			boxHeight = PdfHelpers.afad(((width * PdfHelpers.aezv(-1 * rotation)) + (height * PdfHelpers.aezw(-1 * rotation))));
			boxWidth = PdfHelpers.afad(((width * PdfHelpers.aezw(-1 * rotation)) + (height * PdfHelpers.aezv(-1 * rotation))));
		}
		else if (rotation < -90 && rotation >= -180)
		{
			var angle = (180 + rotation) * Math.PI / 180;

			shiftTop = -1 * (width * Math.Sin(angle));
			shiftLeft = -1 * (width * Math.Cos(angle)) - height * Math.Sin(angle);

			if (flipped)
			{
				shiftLeft += width * Math.Cos(angle) + height * Math.Sin(angle);
			}

			if (mirrored)
			{
				shiftTop += height * Math.Cos(angle) - width * Math.Sin(angle);
			}

			boxHeight = PdfHelpers.afad(((width * PdfHelpers.aezv(rotation + 180)) + (height * PdfHelpers.aezw(rotation + 180))));
			boxWidth = PdfHelpers.afad(((width * PdfHelpers.aezw(rotation + 180)) + (height * PdfHelpers.aezv(rotation + 180))));
		}
		else
		{
			var angle = (270 + rotation) * Math.PI / 180;

			shiftLeft = -1 * (width * Math.Sin(angle));
			shiftTop = 0;

			boxHeight = PdfHelpers.afad(((width * PdfHelpers.aezw(rotation + 270)) + (height * PdfHelpers.aezv(rotation + 270))));
			boxWidth = PdfHelpers.afad(((width * PdfHelpers.aezv(rotation + 270)) + (height * PdfHelpers.aezw(rotation + 270))));
		}

		// Values agul and aguk turned by the page Rotation with absolute sin and cos; at Rotation
		// 0 clipTop is agul and clipLeft is aguk.
		var clipTop = (Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * aguk);
		var clipLeft = (Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * aguk);

		if (!raw)
		{
			// The y axis is inverted against RotatedHeight. With agwe 1, RotatedHeight 800, y 700,
			// clipTop 0, Ratio2 0 and height 10, top is 800 - 700 - 10 = 90.
			top = PdfHelpers.afad(agwe * (RotatedHeight - (matrix[2, 1] - clipTop)) + shiftTop + Ratio2);
			left = PdfHelpers.afad(ScaleX * (matrix[2, 0] - clipLeft) + shiftLeft);
		}
		else
		{
			// In raw mode the axis is not inverted, so shiftTop is subtracted instead of added.
			top = matrix[2, 1] - clipTop - shiftTop;
			left = matrix[2, 0] - clipLeft + shiftLeft;
		}
	}

	/// <summary>
	/// Vertical shift from FitHeight and FitWidth for the current page Rotation. A value of -1 in
	/// either counts as 0.
	/// </summary>
	protected double OffsetY2
	{
		get
		{
			var offsetX = (FitHeight == -1 ? 0 : FitHeight);

			if (Rotation == 0)
			{
				return (+offsetX) - 0;
			}
			else if (Rotation <= 90)
			{
				var offsetY = (FitWidth == -1 ? 0 : FitWidth);
				var angle = PdfHelpers.aezt(Rotation);

				return (offsetX * Math.Cos(angle) + offsetY * Math.Sin(angle));
			}
			else if (Rotation <= 180)
			{
				var offsetY = (FitWidth == -1 ? 0 : FitWidth);
				var angle = PdfHelpers.aezt(Rotation);

				return -1 * (offsetX * Math.Cos(angle) - offsetY * Math.Sin(angle));
			}
			else if (Rotation <= 270)
			{
				var offsetY = (FitWidth == -1 ? 0 : FitWidth);
				var angle = PdfHelpers.aezt(Rotation);

				return -1 * (offsetX * Math.Cos(angle) + offsetY * Math.Sin(angle));
			}
			else
			{
				var offsetY = (FitWidth == -1 ? 0 : FitWidth);
				var angle = PdfHelpers.aezt(Rotation);

				return offsetX * Math.Cos(angle) - offsetY * Math.Sin(angle);
			}
		}
	}

	/// <summary>
	/// Horizontal counterpart of OffsetY2. At Rotation 0 it is the negated FitWidth; other ranges
	/// mix both fit values by the rotation angle.
	/// </summary>
	protected double OffsetX
	{
		get
		{
			var offsetX = (FitWidth == -1 ? 0 : FitWidth);

			if (Rotation == 0)
			{
				return -(offsetX + 0);
			}
			else if (Rotation <= 90)
			{
				var offsetY = (FitHeight == -1 ? 0 : FitHeight);
				var angle = PdfHelpers.aezt(Rotation);

				return -1 * (offsetX * Math.Cos(angle) + offsetY * Math.Sin(angle));
			}
			else if (Rotation <= 180)
			{
				var offsetY = (FitHeight == -1 ? 0 : FitHeight);
				var angle = PdfHelpers.aezt(Rotation);

				return offsetX * Math.Cos(angle) - offsetY * Math.Sin(angle);
			}
			else if (Rotation <= 270)
			{
				var offsetY = (FitHeight == -1 ? 0 : FitHeight);
				var angle = PdfHelpers.aezt(Rotation);

				return offsetX * Math.Cos(angle) + offsetY * Math.Sin(angle);
			}
			else
			{
				var offsetY = (FitHeight == -1 ? 0 : FitHeight);
				var angle = PdfHelpers.aezt(Rotation);

				return -1 * (offsetX * Math.Cos(angle) - offsetY * Math.Sin(angle));
			}
		}
	}

	/// <summary>
	/// Extra offset for rotated text. Rotations from 0 to 90 add nothing, -90 to 0 use the font
	/// size, and -180 to -90 mix distance and size. Any other value goes through the last branch
	/// with a 1.5π angle shift.
	/// </summary>
	protected double ComputeSkewOffsetY(int rotation, double distance, double size)
	{
		var angle = PdfHelpers.aezt(rotation);

		if (rotation >= 0 && rotation <= 90)
		{
			return 0;
		}
		else if (rotation < 0 && rotation >= -90)
		{
			return size * Math.Sin(angle);
		}
		else if (rotation < -90 && rotation >= -180)
		{
			angle += Math.PI;

			return -1 * (distance * Math.Cos(angle)) - size * Math.Sin(angle);
		}
		else
		{
			angle += (1.5 * Math.PI);

			return -1 * (distance * Math.Sin(angle));
		}
	}

	/// <summary>
	/// Any rotation above 90 or below -180 falls through every branch and yields 0.
	/// </summary>
	protected double ComputeSkewOffsetX(int rotation, double distance, double size)
	{
		var angle = PdfHelpers.aezt(rotation);

		if (rotation == 0)
		{
			return -1 * size;
		}
		else if (rotation > 0 && rotation <= 90)
		{
			return -1 * (size * Math.Cos(angle));
		}
		else if (rotation < 0 && rotation >= -90)
		{
			return distance * Math.Sin(angle) - size * Math.Cos(angle);
		}
		else if (rotation < -90 && rotation >= -180)
		{
			angle += Math.PI;

			return -1 * distance * Math.Sin(angle);
		}

		return 0;
	}

	/// <summary>
	/// Builds layout-preserving text, one output line per table index. Cells are laid out left to
	/// right, and the space between them is stood in for by spaces sized by a character width.
	/// </summary>
	protected string BuildLayoutText()
	{
		var result = new StringBuilder();
		var axisAligned = IsAxisAligned();
		// Position 1 is reported, then the table data is extracted before TableCount is read, then
		// position 95 is reported.
		SetPosition(1);
		ExtractTableData(false);
		SetPosition(95);
		var charWidth = 4d;
		var tableCount = TableCount;
		RenderCellInfo previousFirst = null;
		RenderCellInfo first = null;
		RenderCellInfo previousLast = null;

		for (var i = 0; i < tableCount; i++)
		{
			var line = new StringBuilder();

			var last = null as RenderCellInfo;
			var rowCount = GetRowCount(i);

			for (var row = 0; row < rowCount; row++)
			{
				var text = new StringBuilder();
				var cell = GetItem(i, row);

				// Null cells and cells whose source has biby set are left out.
				if (cell == null || cell.Source.biby)
				{
					continue;
				}

				// For text not aligned to the axes, and with aguf unset, a cell whose start point
				// is outside the agug–agui and ClipTop–ClipBottom box is dropped.
				if (!axisAligned && !aguf &&
			  ((cell.Source.bich[2, 0] < agug) || (cell.Source.bich[2, 0] > agui) || (cell.Source.bich[2, 1] < ClipTop) || (cell.Source.bich[2, 1] > ClipBottom)))
				{
					continue;
				}

				if (!axisAligned && aguf)
				{
					text.Append(GetFullLineText(cell, true, true));
				}
				else
				{
					text.Append(GetFullLineText(cell, true, false));
				}

				// Empty text is dropped unless the source has bici set.
				if (text.Length == 0 && !cell.Source.bici)
				{
					continue;
				}

				var cleaned = PdfHelpers.aezj(text.ToString());
				text = null; text = new StringBuilder(cleaned);

				var spaces = 0;

				// The first cell of each line sets the character width and is indented from agug.
				// With bhxk 40, agug 10 and width 6 it gets 5 spaces.
				if (last == null)
				{
					charWidth = cell.Source.ageg();

					spaces = (int)Math.Round(((cell.LayoutCell.bhxk - agug) / charWidth));
				}
				else
				{
					// Later cells are spaced by the gap from the previous cell's bhxl to this
					// cell's bhxk.
					spaces = (int)Math.Round(Math.Abs((cell.LayoutCell.bhxk) - last.LayoutCell.bhxl) / charWidth);
				}

				// Adjoining text with no rounded gap still gets one space when neither side ends
				// in a space, so words do not run together.
				if (spaces == 0 && line.Length > 0 && text.Length > 0 && line[line.Length - 1] != ' ' && text[text.Length - 1] != ' ')
				{
					spaces = 1;
				}

				if (spaces > 0)
				{
					text.Insert(0, "".PadLeft(spaces));
				}

				PdfHelpers.afed(text);
				line.Append(text);

				if (first == null)
				{
					first = cell;
				}

				last = cell;
			}

			var blankLines = 0;

			// With agtt set, blank lines come from agfb between this line's first cell and the
			// previous one. It is divided by IndentWidth, taken as at least 1, and floored, so 30
			// over 12 gives 2.
			if (agtt && previousFirst != null && first != null)
			{
				blankLines = (int)Math.Floor((float)first.Source.agfb(previousFirst.Source) / (float)Math.Max(1, IndentWidth));

				for (int ik = 0; ik < blankLines; ik++)
				{
					result.AppendLine();
				}
			}

			var sameStyle = false;

			if (previousLast != null && first != null)
			{
				sameStyle = first.Source.ageq(previousLast.Source, true);
			}
			else
			{
				sameStyle = false;
			}

			previousFirst = first;
			first = null;
			previousLast = last;

			var lineText = line.ToString();

			// With no blank lines, afeg joins the line to the result, using PreserveSpaces only
			// when first matches the previous line's last cell by ageq. Otherwise the line starts
			// after a line break.
			if (blankLines == 0)
			{
				PdfHelpers.afeg(ref result, lineText, false, PreserveSpaces & sameStyle, true, Delimiters, false, false);
			}
			else
			{
				result.AppendLine();
				result.Append(lineText);
			}
		}

		SetPosition(99);

		// Trailing whitespace from the last lines is cut off.
		return result.ToString().TrimEnd();
	}

	protected string BuildText(List<TextSegment> segments)
	{
		return BuildTextWithOptions(segments, false);
	}

	/// <summary>
	/// Joins segments into one string. When recordWords is set, each word's index, glyph index, gap
	/// and join flag are passed to AppendWord.
	/// </summary>
	protected string BuildTextWithOptions(List<TextSegment> segments, bool recordWords)
	{
		var axisAligned = IsAxisAligned();
		TextSegment previous = null;
		TextSegment segment = null;
		var result = new StringBuilder();
		var left = agug;
		var right = agui;
		var top = ClipTop;
		var bottom = ClipBottom;

		for (var index = 0; index < segments.Count; index++)
		{
			segment = segments[index];

			if (segment.biby)
			{
				continue;
			}

			// Unless bici or FixedColumns is set, a segment of only spaces (or empty) adds one
			// space after earlier text. previous is not updated for it, so a run of such segments
			// adds one space each.
			if (!segment.bici && !FixedColumns)
			{
				var blank = true;

				foreach (var ch in segment.bibn)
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
					{
						result.Append(' ');
					}

					continue;
				}
			}

			if (!axisAligned && !aguf &&
				((segment.bich[2, 0] < left) || (segment.bich[2, 0] > right) || (segment.bich[2, 1] < top) || (segment.bich[2, 1] > bottom)))
			{
				continue;
			}

			// When bicw is set and the font has no /Encoding entry, each character is mapped
			// through agog before use.
			if (segment.bicd.bicw && segment.bicd.bhvy["/Encoding"] == null)
			{
				var mapped = new StringBuilder();

				foreach (var ch in segment.bibn)
				{
					mapped.Append(segment.bicd.agog(ch));
				}

				segment.bibn = mapped.ToString();
			}

			// In this path ExtractMatchingGlyphs may replace the segment through ref. Words are
			// recorded before trimming; the other path records after appending, with glyph index
			// 0.
			if (!axisAligned && aguf)
			{
				var glyphIndex = -1;
				var matched = false;
				var word = ExtractMatchingGlyphs(ref segment, false, out glyphIndex, out matched);

				if (segment.bici)
				{
					word = segment.ages(word);
				}

				if (EscapeOutput)
				{
					word = PdfHelpers.afep(word);
				}

				var gap = segment.agfc(previous, agut);
				var joined = segment.agdb(previous);

				if (recordWords)
				{
					AppendWord(word, index, glyphIndex, gap, joined);
				}

				if (agud)
				{
					word = word.Trim();
				}

				// Segments are joined tightly only when Hidden2 is set, a previous segment exists,
				// afbv does not match its text with '.', and SegmentsConnect holds.
				var connected = Hidden2 && previous != null && !PdfHelpers.afbv(previous.bibn, '.', true) && SegmentsConnect(segment, previous);
				PdfHelpers.afef(ref result, word, connected, PreserveSpaces, Delimiters, !joined, (gap > 0));
			}
			else
			{
				var word = segment.bibn;

				if (segment.bici)
				{
					word = segment.ages(word);
				}

				// Unless ForceRefresh is set, plain segments take their text from agen instead of
				// bibn; segments with bici keep the ages result.
				if (agud && !segment.bici)
				{
					if (ForceRefresh)
					{
						word = word.Trim();
					}
					else
					{
						word = segment.agen().Trim();
					}
				}
				else if (!ForceRefresh && !segment.bici)
				{
					word = segment.agen();
				}

				if (EscapeOutput && !segment.bici)
				{
					word = PdfHelpers.afep(word);
				}

				var gap = segment.agfc(previous, agut);
				var joined = segment.agdb(previous);
				var connected = Hidden2 && previous != null && !PdfHelpers.afbv(previous.bibn, '.', true) && SegmentsConnect(segment, previous);
				PdfHelpers.afef(ref result, word, connected, PreserveSpaces, Delimiters, !joined, (gap > 0));

				if (recordWords)
				{
					AppendWord(word, index, 0, gap, joined);
				}
			}

			previous = segment;
		}

		// Unicode ligature characters U+FB00 to U+FB04 are spelled out as ff, fi, fl, ffi and ffl.
		result.Replace("\uFB02", "fl");
		result.Replace("\uFB01", "fi");
		result.Replace("\uFB00", "ff");
		result.Replace("\uFB03", "ffi");
		result.Replace("\uFB04", "ffl");

		// Text not aligned to the axes is trimmed of spaces and line breaks at both ends.
		if (!axisAligned)
		{
			return result.ToString().Trim(' ', '\r', '\n');
		}

		return result.ToString();
	}

	/// <summary>
	/// Reads a page's /Annots value into annotation dictionaries; a missing entry gives an empty
	/// array. The loop ends with a break, so it runs at most once.
	/// </summary>
	internal static PdfDictionary[] ParseAnnotations(PdfDocument papper, PdfDictionary page)
	{
		var result = new List<PdfDictionary>();
		var contents = page["/Annots"];

		while (contents != null)
		{
			var annotFind = contents;

			// A value not starting with '[' is taken as a reference. Its first token is resolved
			// as an object number; a found object wraps the text in brackets, otherwise the
			// resolved text is used.
			if (!PdfHelpers.afaw(annotFind, '['))
			{
				var annotIndex = PdfHelpers.aezd(annotFind.Split(new[] { ' ', '\n' })[0]);

				PdfDictionary annotObj = null;
				var annotRef = papper.ResolveObjectText(annotIndex, out annotObj);

				if (annotObj != null)
				{
					annotFind = ("[" + annotFind + "]");
				}
				else
				{
					annotFind = annotRef;
				}
			}

			annotFind = PdfHelpers.afcs(annotFind).Trim();
			annotFind = PdfHelpers.aezk(annotFind);
			
			// When afdy accepts the cleaned text, the whole of it becomes a single dictionary.
			if (PdfHelpers.afdy(annotFind))
			{
				PdfDictionary annot = new PdfDictionary(annotFind);
				result.Add(annot);
			}
			else
			{
				annotFind = PdfHelpers.aezj(annotFind);

				// Text starting with "<<" is handed to aezb, and that result is returned without
				// the list built so far.
				if (annotFind.Length > 2 && annotFind[0] == '<' && annotFind[1] == '<')
				{
					return PdfHelpers.aezb(annotFind, papper);
				}
				string annot;

				annotFind = PdfHelpers.afdl(annotFind, out annot);

				// Inline dictionaries are pulled out one by one until afdl returns null.
				while (annot != null)
				{
					result.Add(new PdfDictionary(annot));
					annotFind = PdfHelpers.afdl(annotFind, out annot);
				}

				string[] annots = PdfHelpers.aezr(annotFind);

				if (annots.Length > 2)
				{
					// Remaining tokens are read three at a time, like PDF "number generation R"
					// references. The first token names the object to load, and it is stored under
					// /MyAdictId.
					for (int ik = 0; ik < annots.Length; ik += 3)
					{
						PdfDictionary annotObject;
						
						annotObject = papper.GetObject(PdfHelpers.aezd(annots[ik]));
						 
						annotObject.Add("/MyAdictId", annots[ik]);

						result.Add(annotObject);
					}
				}
			}
			break;
		}

		return result.ToArray();
	}

	protected string BuildFontSizeStyle(TextSegment segment)
	{
		var size = GetScaledFontSize(segment);

		return "font-size:" + ((int)Math.Round(size, 0)).ToString() + "px;";
	}

	/// <summary>
	/// agfd times FontScale; 10 times 1.25 gives 12.5, which BuildFontSizeStyle rounds to
	/// "font-size:12px;".
	/// </summary>
	protected double GetScaledFontSize(TextSegment segment)
	{
		return segment.agfd() * FontScale;
	}

	public string EscapeUrl(string url)
	{
		var result = new StringBuilder();

		// Characters matching NonAsciiPattern are copied as is. Any other character becomes '%'
		// and its UTF-16 code in upper-case hex: a space gives "%20", and a code above 0xFF gives
		// four digits.
		foreach (var i in url)
		{
			if (NonAsciiPattern.IsMatch(i.ToString()))
			{
				result.Append(i);
			}
			else
			{
				result.Append("%");
				result.Append(string.Format("{0:x2}", (int)i).ToUpper());
			}
		}

		return result.ToString();
	}

	/// <summary>
	/// Returns bounds for the first line run of each subpath. A failure other than cancellation
	/// restarts the work once; null comes back after two failures.
	/// </summary>
	internal System.Drawing.RectangleF[] GetSubpathBounds(System.Drawing.Drawing2D.GraphicsPath graphicsPath)
	{
		for (var ik = 0; ik < 2; ik++)
		{
			try
			{
				var rectangles = new List<RectangleF>();
				var path = new GraphicsPathIterator(graphicsPath);

				path.Rewind();

				var counter = 0;

				while (true)
				{
					// Cancellation is checked on the first subpath and every hundredth after it.
					if (counter++ % 100 == 0)
					{
						CheckCancellation();
					}

					int startIndex, endIndex;
					bool isClosed;

					if (path.NextSubpath(out startIndex, out endIndex, out isClosed) == 0)
					{
						break;
					}

					byte type = 0; int pstart, plength;

					if (path.NextPathType(out type, out pstart, out plength) == 0)
					{
						break;
					}

					// Path type 1 in GDI+ is a straight line, so subpaths that start with other
					// point types are skipped.
					if (type != 1)
					{
						continue;
					}

					var pathPoints = new PointF[path.Count];
					var pathTypes = new byte[path.Count];

					// Only the num points copied for this run are kept, so the bounds cover that
					// run alone.
					var num = path.CopyData(ref pathPoints, ref pathTypes, pstart, plength);

					var linePathPoints = new PointF[num];
					var linePathTypes = new byte[num];

					for (var my = 0; my < num; my++)
					{
						linePathPoints[my] = pathPoints[my];
						linePathTypes[my] = pathTypes[my];
					}

					using (var linePath = new GraphicsPath(linePathPoints, linePathTypes))
					{
						rectangles.Add(linePath.GetBounds());
					}
				}

				var bounds = rectangles.ToArray();

				return bounds;
			}
			catch (Exception ex)
			{
				if (ex is CancelledException)
					throw;

				continue;
			}
		}

		return null;
	}

	/// <summary>
	/// Passes straight through to RenderPath with its flag set to false.
	/// </summary>
	protected System.Drawing.RectangleF[] GetRegionBounds(ref TextSegment segment, ref System.Drawing.Graphics graphics,
		Bitmap pageImageInCurrentDPI = null)
	{
		return RenderPath(ref segment, ref graphics, false, pageImageInCurrentDPI);
	}

	#endregion Methods
}
