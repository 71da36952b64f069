/*
 * Draws a page's fill, stroke and shading paths through GDI+ and reads table layout from grouped
 * text boxes. RenderPath either paints onto the supplied Graphics or, with getRectangles set, only
 * collects the areas it would cover. Font-name helpers build CSS fragments and cache resolved
 * family names in FontNameCache. The progress methods share the position field and let Callback
 * cancel work by throwing CancelledException. ExtractTableData turns groups of boxes into column
 * Boundaries and a grid in rows, which TableCount and GetRowCount then read, so it must run before
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using PDFCore.Rendering;
//***********************************
internal partial class AnnotationRenderer : IDisposable
{
	/////////////////////////////////////////////////////////////////////
	// Draws a path or shading; with getRectangles only collects the covered areas
	protected RectangleF[] RenderPath(ref TextSegment pattern, ref Graphics renderGraphics, bool getRectangles, Bitmap targetBmp = null)
	{
		// Render hints are applied only when painting; in collect mode Graphics is never drawn on.
		if (!getRectangles)
		{
			ApplyRenderHints(renderGraphics, TextQuality, SmoothingQuality, ImageQuality);
		}
		List<RectangleF> rangesWhereWasActualDrawing = new List<RectangleF>();
		// Shading is filled through the most recent clip path and returns before any glyph path is
		// built.
		bool isShading = (pattern.PaintMode == "shading");
		if (isShading)
		{
			// These are the extents after rotation. At Rotation 0, maxWidth is BeginY and
			// maxHeight is BeginX; at 90 the two swap.
			double maxWidth = Math.Abs(Math.Cos(PdfHelpers.DegToRad(Rotation))) * BeginY + Math.Abs(Math.Sin(PdfHelpers.DegToRad(Rotation))) * BeginX;
			double maxHeight = Math.Abs(Math.Sin(PdfHelpers.DegToRad(Rotation))) * BeginY + Math.Abs(Math.Cos(PdfHelpers.DegToRad(Rotation))) * BeginX;
			GraphicsPath gp = null;
			if (pattern.State.ClipPaths.Count > 0)
			{
				// Only the last clip path on the state stack is used as the shading area; with no
				// clip path nothing is drawn or collected.
				gp = pattern.State.ClipPaths[pattern.State.ClipPaths.Count - 1];
			}
			if (gp != null)
			{
				gp.FillMode = FillMode.Winding;
				// The brush is requested before the mode check, so a null brush returns null even
				// when rectangles were asked for.
				Brush actBrush = pattern.Paint.GetBrush(pattern.Transform, ScaleX, ScaleY, PageHeight, maxHeight, maxWidth, pattern.State.StrokeColor.A);
				if (actBrush == null) return null;
				if (pattern.Paint.ClipPath != null)
				{
					if (getRectangles)
					{
						rangesWhereWasActualDrawing.AddRange(GetPathRectangles(gp));
					}
					else
					{
						try
						{
							// The background brush covers the whole clip area, then the shading
							// brush is drawn only where the paint's own clip path intersects it.
							renderGraphics.FillPath(pattern.Paint.BackgroundBrush, gp);
							Region oldClip = renderGraphics.Clip;
							renderGraphics.SetClip(pattern.Paint.ClipPath, CombineMode.Intersect);
							renderGraphics.FillPath(actBrush, gp);
							// Restoring the saved clip keeps the paint's clip from leaking into
							// later drawing on the same Graphics.
							renderGraphics.Clip = oldClip;
						}
						catch (OverflowException)
						{
						}
					}
				}
				else if (getRectangles)
				{
					rangesWhereWasActualDrawing.AddRange(GetPathRectangles(gp));
				}
				else
				{
					renderGraphics.FillPath(actBrush, gp);
				}
			}
			// A shading with no clip path yields an empty array in collect mode.
			if (getRectangles) return rangesWhereWasActualDrawing.ToArray();
			return null;
		}
		// The path is built in device space from the page window, scale, rotation and vertical
		// shift. Fill and stroke are separate paths on the result.
		GlyphPath glyphPath = PathBuilder.Build(ref pattern, BeginX, EndX, BeginY, EndY, ScaleX, ScaleY, PageHeight, Rotation, VerticalShift);
		Color patternColor = pattern.State.FillColor;
		Color strokeColor = pattern.State.StrokeColor;
		if (InvertColors)
		{
			// XOR with 0xffffff flips the RGB bits and keeps alpha: opaque red 0xFFFF0000 becomes
			// 0xFF00FFFF (cyan).
			patternColor = Color.FromArgb(patternColor.ToArgb() ^ 0xffffff);
			strokeColor = Color.FromArgb(strokeColor.ToArgb() ^ 0xffffff);
		}
		// Either PDF fill rule triggers a fill; the even-odd flag is checked again below to choose
		// the GDI+ fill mode.
		if ((pattern.Flags & PdfHelpers.DrawFlags.FillEvenOdd) == PdfHelpers.DrawFlags.FillEvenOdd
			|| (pattern.Flags & PdfHelpers.DrawFlags.FillNonZero) == PdfHelpers.DrawFlags.FillNonZero)
		{
			if (getRectangles)
			{
				rangesWhereWasActualDrawing.AddRange(GetPathRectangles(glyphPath.Fill));
			}
			else
			{
				Brush fillBrush = null;
				if (PdfHelpers.StartsWith(pattern.State.FillColorSpace, "/Pattern"))
				{
					// "/Pattern" is eight characters, so the rest is the pattern resource name,
					// e.g. "/Pattern/P1" gives "/P1". A remainder of one character or less falls
					// back to a solid brush.
					string patternName = pattern.State.FillColorSpace.Substring(8);
					if (patternName.Length > 1)
					{
						PdfPattern pdfPattern = new PdfPattern(patternName, Document, pattern.Transform, this);
						fillBrush = pdfPattern.CreateBrush(patternColor, strokeColor);
					}
					else
					{
						fillBrush = new SolidBrush(patternColor);
					}
				}
				else
				{
					// A white rectangle inside the clip area with default state is a page background
					if (patternColor.Name == "ffffffff" && pattern.State.IsStroked && pattern.State.StrokeColor.Name == "ff000000"
						&& pattern.State.FillAlpha == 1d && pattern.State.StrokeAlpha == 1d && pattern.State.MaskId == 0
						&& pattern.State.ClipPaths.Count > 0 && glyphPath.Fill.PointCount == 5)
					{
						Rectangle clipBounds = Rectangle.Round(pattern.State.ClipPaths[0].GetBounds());
						Rectangle pathBounds = Rectangle.Round(glyphPath.Fill.GetBounds());
						if (clipBounds == pathBounds || clipBounds.Contains(pathBounds))
						{
							// The background rectangle is skipped entirely: neither fill nor
							// stroke is drawn, and the method returns before the stroke section.
							return null;
						}
					}
					fillBrush = new SolidBrush(patternColor);
				}
				// Even-odd maps to GDI+ Alternate, nonzero to Winding.
				if ((pattern.Flags & PdfHelpers.DrawFlags.FillEvenOdd) == PdfHelpers.DrawFlags.FillEvenOdd)
				{
					glyphPath.Fill.FillMode = FillMode.Alternate;
				}
				else
				{
					glyphPath.Fill.FillMode = FillMode.Winding;
				}
				try
				{
					// Multiply needs the pixels already in the target, so only that path's
					// bounding area is copied, blended and drawn back.
					if (targetBmp != null && pattern.State.BlendMode == PDFBlendModes.Multiply)
					{
						RectangleF bounds = glyphPath.Fill.GetBounds();
						RectangleF area = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
						// Negative origins are clamped to zero and the size shrunk by the same
						// amount, so Clone never reads left of or above the bitmap; an area past
						// the right or bottom edge is trimmed to the bitmap.
						if (bounds.X < 0f)
						{
							area.X = 0f;
							area.Width += bounds.X;
						}
						if (bounds.Y < 0f)
						{
							area.Y = 0f;
							area.Height += bounds.Y;
						}
						// Example: a bitmap 100 wide with area X 80 and width 40 is trimmed to
						// width 20.
						if (area.Right > targetBmp.Width)
						{
							area.Width = targetBmp.Width - area.X;
						}
						if (area.Bottom > targetBmp.Height)
						{
							area.Height = targetBmp.Height - area.Y;
						}
						Bitmap background = targetBmp.Clone(area, targetBmp.PixelFormat);
						Bitmap layer = new Bitmap(background.Width, background.Height);
						Matrix shift = new Matrix();
						shift.Translate(-area.X, -area.Y);
						// Shifting the path by the area origin makes it draw at (0,0) in the
						// layer. This changes glyphPath.Fill itself, which is not used again after
						// this fill.
						glyphPath.Fill.Transform(shift);
						using (Graphics layerGraphics = Graphics.FromImage(layer))
						{
							layerGraphics.FillPath(fillBrush, glyphPath.Fill);
						}
						// The filled layer is multiplied with the copied background and the result
						// is drawn at the area's origin on the page; all three bitmaps are
						// disposed afterwards.
						Bitmap blended = BlendOps.Multiply(layer, background);
						renderGraphics.DrawImage(blended, area.X, area.Y);
						PdfHelpers.DisposeBitmap(ref layer);
						PdfHelpers.DisposeBitmap(ref background);
						PdfHelpers.DisposeBitmap(ref blended);
					}
					else
					{
						renderGraphics.FillPath(fillBrush, glyphPath.Fill);
					}
				}
				catch (OverflowException overflow)
				{
					// A GDI+ overflow while filling is rethrown as RenderException, so the caller
					// sees a rendering failure.
					throw new RenderException("Parsing Error", overflow);
				}
				catch (Exception)
				{
					throw;
				}
				fillBrush.Dispose();
			}
		}
		if ((pattern.Flags & PdfHelpers.DrawFlags.Stroke) == PdfHelpers.DrawFlags.Stroke)
		{
			if (getRectangles)
			{
				rangesWhereWasActualDrawing.AddRange(GetPathRectangles(glyphPath.Stroke));
			}
			else
			{
				// Pen width is the line width times LineWidthScale times the mean of the two
				// transform scales. Example: 2 × 1.5 × (1 + 3) / 2 = 6.
				double penWidth = pattern.State.LineWidth * LineWidthScale * (pattern.Transform.HorizontalScale + pattern.Transform.VerticalScale) / 2d;
				Pen pen = new Pen(strokeColor, (float)penWidth);
				// PDF line caps 0, 1 and 2 (butt, round, projecting square) map to Flat, Round and
				// Square. Other values keep the pen's default caps.
				switch (pattern.State.LineCap)
				{
					case 0:
						pen.StartCap = LineCap.Flat;
						pen.EndCap = LineCap.Flat;
						pen.DashCap = DashCap.Flat;
						break;
					case 1:
						pen.StartCap = LineCap.Round;
						pen.DashCap = DashCap.Round;
						pen.EndCap = LineCap.Round;
						break;
					case 2:
						pen.StartCap = LineCap.Square;
						pen.EndCap = LineCap.Square;
						pen.DashCap = DashCap.Flat;
						break;
				}
				// PDF line joins 0, 1 and 2 are miter, round and bevel. This switch runs after the
				// cap switch, so a bevel join overrides any caps set there with Flat.
				switch (pattern.State.LineJoin)
				{
					case 0:
						// A miter limit of -1 means none was set; otherwise the limit is scaled by
						// the mean of ScaleX and ScaleY.
						if (pattern.State.MiterLimit != -1d)
						{
							pen.LineJoin = LineJoin.MiterClipped;
							pen.MiterLimit = (float)(pattern.State.MiterLimit * (ScaleX + ScaleY) / 2d);
						}
						else
						{
							pen.LineJoin = LineJoin.Miter;
						}
						break;
					case 1:
						pen.LineJoin = LineJoin.Round;
						break;
					case 2:
						pen.LineJoin = LineJoin.Bevel;
						pen.EndCap = LineCap.Flat;
						pen.StartCap = LineCap.Flat;
						break;
				}
				// The last entry of DashArray is treated as the dash phase and the entries before
				// it as dash lengths. An array of fewer than two entries is drawn solid.
				if (pattern.State.DashArray != null && pattern.State.DashArray.Length > 1)
				{
					pen.DashStyle = DashStyle.Custom;
					float[] dashArray = pattern.State.DashArray;
					float[] dashes = new float[dashArray.Length - 1];
					float lineWidth = (float)pattern.State.LineWidth;
					// GDI+ dash lengths are multiples of pen width, so the lengths are divided by
					// the unscaled line width. Widths under 0.6 are replaced by 0.511, which keeps
					// thin lines from getting huge dash units.
					if (lineWidth < 0.6f)
					{
						lineWidth = 0.511f;
					}
					for (int i = 0; i < dashes.Length; i++)
					{
						dashes[i] = dashArray[i] / lineWidth;
					}
					// Example: DashArray [3, 3, 0] with LineWidth 1.5 gives dashes [2, 2] and
					// offset 0.
					pen.DashOffset = dashArray[dashArray.Length - 1] / lineWidth;
					// A zero-length first dash in a two-entry pattern copies the gap, so [0, 4]
					// becomes [4, 4].
					if (dashes[0] == 0f && dashes.Length == 2)
					{
						dashes[0] = dashes[1];
					}
					// An odd pattern is repeated once, following PDF's rule that an odd dash array
					// repeats with dashes and gaps swapped: [2] becomes [2, 2].
					if (dashes.Length % 2 == 1)
					{
						float[] doubled = new float[dashes.Length * 2];
						Array.Copy(dashes, 0, doubled, 0, dashes.Length);
						Array.Copy(dashes, 0, doubled, dashes.Length, dashes.Length);
						dashes = doubled;
					}
					pen.DashPattern = dashes;
				}
				else
				{
					// One very long dash with a tiny gap is set before switching to Solid, which
					// replaces any custom pattern left on the pen.
					pen.DashPattern = new float[] { 1.66e+07f, 0.0001f };
					pen.DashStyle = DashStyle.Solid;
				}
				try
				{
					// Any exception from DrawPath is discarded, and the pen is still disposed in
					// finally.
					renderGraphics.DrawPath(pen, glyphPath.Stroke);
				}
				catch
				{
				}
				finally
				{
					pen.Dispose();
				}
			}
		}
		// The glyph path is disposed on both the paint and collect routes before returning.
		glyphPath.Dispose();
		if (getRectangles)
		{
			return rangesWhereWasActualDrawing.ToArray();
		}
		return null;
	}
	//
	internal double[] ParseBounds(string match)
	{
		int objectNumber;
		// The argument is either an object reference, which is resolved and unescaped, or the
		// numbers themselves. At least four numbers, x y w h, are expected.
		if (PdfHelpers.TryParseReference(match, out objectNumber))
		{
			match = PdfHelpers.Unescape(Document.GetObject(objectNumber).Value).Trim();
		}
		double[] actTm = PdfHelpers.ParseNumbers(match);
		// Position is made relative to the page window's origin, while width and height are only
		// scaled.
		double newTextMatrix_x = actTm[0] - BeginX;
		double newTextMatrix_w = actTm[2] * ScaleX;
		double newTextMatrix_y = actTm[1] - BeginY;
		double newTextMatrix_h = actTm[3] * ScaleY;
		// The point is put into the translation slots of Matrix2 so that rotating about the pivot
		// moves it.
		if (UseTransform)
		{
			Matrix2 transform = new Matrix2();
			transform[2, 0] = newTextMatrix_x;
			transform[2, 1] = newTextMatrix_y;
			transform = transform.Rotate(PivotX, PivotY, Rotation);
			newTextMatrix_x = transform[2, 0];
			newTextMatrix_y = transform[2, 1];
		}
		// The y axis is flipped: PDF counts up from the bottom and GDI+ counts down from the top.
		newTextMatrix_y = PageHeight - newTextMatrix_y;
		int angle = Rotation;
		// Angles above 90 become negative, so 180 becomes -180 and 270 becomes -90 before the
		// offset helpers use them.
		if (angle > 90)
		{
			angle -= 360;
		}
		double offsetX = RotationOffsetX(angle, newTextMatrix_w, newTextMatrix_h);
		double offsetY = RotationOffsetY(angle, newTextMatrix_w, newTextMatrix_h);
		// Example: x 110, BeginX 10, ShiftX 0, ScaleX 2, zero offset gives 200.
		newTextMatrix_x = ScaleX * (newTextMatrix_x + ShiftX) + offsetX;
		newTextMatrix_y = ScaleY * (newTextMatrix_y + ShiftY) + offsetY + VerticalShift;
		return new double[] { newTextMatrix_x, newTextMatrix_y, newTextMatrix_w, newTextMatrix_h };
	}
	//
	public string ResolveFontName(PdfFont font)
	{
		string fontName = font.Name;
		if (fontName != null)
		{
			// The PDF name escape #20 is a space, so "/Times#20New#20Roman" becomes "Times New
			// Roman".
			fontName = fontName.TrimStart(new char[] { '/' });
			fontName = fontName.Replace("#20", " ");
		}
		if (StripSubsetPrefix)
		{
			// A subset tag before '+' is removed: "ABCDEF+Arial" becomes "Arial".
			int plusPos = fontName != null ? fontName.IndexOf('+') : -1;
			if (plusPos != -1)
			{
				fontName = fontName.Substring(plusPos + 1);
			}
		}
		string familyName = null;
		if (fontName != null)
		{
			familyName = (string)FontNameCache[fontName];
		}
		// A cached family name wins in both modes.
		if (familyName != null) return familyName;
		// With subset stripping on, a cache miss returns the stripped name without calling
		// GetFamilyName and without caching it.
		if (StripSubsetPrefix) return fontName;
		familyName = font.GetFamilyName();
		// A null font name is never cached, so each call for such a font asks GetFamilyName again.
		if (fontName != null)
		{
			FontNameCache[fontName] = familyName;
		}
		return familyName;
	}
	//
	public string FontFamilyStyle(PdfFont font)
	{
		// Produces a CSS fragment such as font-family:'Arial'; from the resolved name.
		return "font-family:\'" + ResolveFontName(font) + "\';";
	}
	//
	public string TextDecorationStyle(TextSegment element)
	{
		string format = "";
		if (element.IsUnderlined)
		{
			format = "underline";
		}
		if (element.IsStrikeOut)
		{
			// Returns "" for neither flag, "text-decoration:underline line-through" for both, and
			// "text-decoration: line-through" (with a leading space) for strike-out alone.
			format = format + " line-through";
		}
		if (format.Length > 0)
			format = "text-decoration:" + format;
		return format;
	}
	//
	public static void ApplyRenderHints(Graphics graphics, ColorTransform textQuality, ColorTransform smoothingQuality, ColorTransform imageQuality)
	{
		graphics.CompositingMode = CompositingMode.SourceOver;
		graphics.CompositingQuality = CompositingQuality.HighQuality;
		graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
		// Each setting is high quality when its value is Default and the fast option for any other
		// value.
		graphics.TextRenderingHint = textQuality == ColorTransform.Default ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.SingleBitPerPixel;
		graphics.SmoothingMode = smoothingQuality == ColorTransform.Default ? SmoothingMode.HighQuality : SmoothingMode.HighSpeed;
		graphics.InterpolationMode = imageQuality == ColorTransform.Default ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
	}
	//
	internal void AdvancePosition(double step, double limit)
	{
		// Example: position 95, step 10, limit 100 clamps to 100. The callback can set cancel,
		// which aborts by throwing CancelledException.
		position = position + step;
		if (position > limit)
		{
			position = limit;
		}
		if (Callback != null)
		{
			bool cancel = false;
			Callback(position, ref cancel);
			if (cancel) throw new CancelledException();
		}
	}
	//
	internal void SetPosition(double donePercent)
	{
		// Unlike AdvancePosition, the value is stored without clamping.
		position = donePercent;
		if (Callback != null)
		{
			bool cancel = false;
			Callback(position, ref cancel);
			if (cancel) throw new CancelledException();
		}
	}
	//
	internal void CheckCancellation()
	{
		// Reports the unchanged position so the callback can still cancel between steps.
		if (Callback != null)
		{
			bool cancel = false;
			Callback(position, ref cancel);
			if (cancel) throw new CancelledException();
		}
	}
	//
	public PageLayout ExtractTables(bool reset)
	{
		throw new PdfException("this function can be used with PDFEXTRACTOR define only");
	}
	//
	private bool AreGroupsAligned(int firstIndex, int secondIndex, int factor)
	{
		bool aligned = false;
		List<DoubleRect> firstGroup = groupBoxes[firstIndex];
		List<DoubleRect> secondGroup = groupBoxes[secondIndex];
		// Returns true when any box in the first group overlaps any box in the second. The break
		// leaves only the inner loop, and the result stays true once set.
		for (int i = 0; i < firstGroup.Count; i++)
		{
			DoubleRect firstBox = firstGroup[i];
			for (int j = 0; j < secondGroup.Count; j++)
			{
				if (IsOverlapping(firstBox, secondGroup[j], factor))
				{
					aligned = true;
					break;
				}
			}
		}
		return aligned;
	}
	//
	private bool TryMergeGroups(int firstIndex, int secondIndex, int factor)
	{
		throw new PdfException("this function can be used with PDFEXTRACTOR define only");
	}
	//
	private bool IsOverlapping(DoubleRect first, DoubleRect second, int factor)
	{
		// A factor of zero counts every pair as overlapping.
		if (factor == 0) return true;
		// Only the second box's top is compared. Example: first Bottom 100, Height 10, factor 2
		// gives threshold 80, so a second Top of 85 overlaps.
		if (second.Top > first.Bottom - first.Height * factor) return true;
		return false;
	}
	//
	private bool BuildGroups()
	{
		Boundaries.Clear();
		// Each group index comes from CountColumns, and its boxes are read with a running offset
		// into the flat item list.
		int groupCount = CountColumns();
		if (groupCount == 0) return false;
		if (groupBoxes == null)
		{
			groupBoxes = new List<List<DoubleRect>>();
		}
		else
		{
			groupBoxes.Clear();
		}
		int offset = 0;
		for (int i = 0; i < groupCount; i++)
		{
			int itemCount = CountItemsAt(i);
			List<DoubleRect> group = new List<DoubleRect>();
			for (int j = 0; j < itemCount; j++)
			{
				DoubleRect box = GetGroupBox(i, j, offset);
				// A missing box is replaced by an empty DoubleRect so positions within the group
				// still match item order.
				if (box == null)
				{
					box = new DoubleRect();
				}
				group.Add(box);
			}
			groupBoxes.Add(group);
			offset += itemCount;
		}
		int widestIndex = -1;
		int widestCount = 0;
		// The group with the most boxes sets the number of boundaries; ties keep the earliest
		// group.
		for (int i = 0; i < groupBoxes.Count; i++)
		{
			List<DoubleRect> group = groupBoxes[i];
			if (widestCount < group.Count)
			{
				widestIndex = i;
				widestCount = group.Count;
			}
		}
		List<DoubleRect> widest = new List<DoubleRect>();
		if (widestIndex > -1)
		{
			foreach (DoubleRect box in groupBoxes[widestIndex])
			{
				widest.Add(box);
			}
		}
		int columnCount = widest.Count;
		// Each boundary is the smallest Left among the groups that have a box at that position.
		// Example: [[10, 50], [8]] gives [8, 50].
		for (int i = 0; i < columnCount; i++)
		{
			double minLeft = double.MaxValue;
			foreach (List<DoubleRect> group in groupBoxes)
			{
				if (i <= group.Count - 1 && group[i].Left < minLeft)
				{
					minLeft = group[i].Left;
				}
			}
			Boundaries.Add(minLeft);
		}
		return groupBoxes.Count > 0;
	}
	//
	public PageLayout GetTables()
	{
		return ExtractTables(true);
	}
	//
	public PageLayout GetTablesReset()
	{
		return ResetAndExtract(true);
	}
	//
	public PageLayout ResetAndExtract(bool reset)
	{
		SelectedIndex = -1;
		return ExtractTables(reset);
	}
	//
	protected void ExtractRows(bool forTable, List<TextSegment> segments)
	{
		throw new PdfException("this function can be used with PDFEXTRACTOR define only");
	}
	//
	internal List<DoubleRect> CreateCellList()
	{
		return new List<DoubleRect>();
	}
	//
	private double ScaledSize()
	{
		// Example: BaseSize 12 at ScalePercent 150 gives 18.
		return BaseSize * ScalePercent / 100d;
	}
	//
	public bool ExtractTableData(bool skipAlign = false)
	{
		List<List<double>> customBoundaries = null;
		Boundaries.Clear();
		if (NeedsRebuild)
		{
			ResetFragments();
		}
		List<RenderCellInfo> fragments = GetFragments(MergeFragments);
		for (int i = 0; i < fragments.Count; i++)
		{
			RenderCellInfo info = fragments[i];
			DoubleRect cell = info.RenderingCell;
			cell.Tag = info;
			// Progress is reported every 200 fragments, in the 60–80 range: fragment 200 of 1000
			// reports 60 + 0.2 × 100 × 0.2 = 64.
			if (i % 200 == 0)
			{
				SetPosition(60d + (float)i / (float)fragments.Count * 100f * 0.2);
			}
			// Vertical text is trimmed by raising Bottom and lowering Top; horizontal text has its
			// left and right edges trimmed.
			if (info.Source.IsVertical)
			{
				cell.Bottom += info.Source.StartInset();
				cell.Top -= info.Source.EndInset();
			}
			else
			{
				// Right is kept from falling below the new Left. Example: Left 10, Right 20,
				// insets 6 and 8 give left 16, right 12, so Right becomes 16 (zero width).
				double left = cell.Left + info.Source.StartInset();
				double right = cell.Right - info.Source.EndInset();
				cell.Right = Math.Max(left, right);
				cell.Left = left;
			}
		}
		int groupCount = CountColumns();
		if (groupCount == 0) return false;
		List<List<DoubleRect>> groups = new List<List<DoubleRect>>();
		int total = 0;
		for (int i = 0; i < groupCount; i++)
		{
			int itemCount = CountItemsAt(i);
			List<DoubleRect> group = new List<DoubleRect>();
			for (int j = 0; j < itemCount; j++)
			{
				// Boxes are gathered as in BuildGroups, with an empty DoubleRect standing in for a
				// missing one.
				DoubleRect box = GetCellBox(i, j, total) ?? new DoubleRect();
				group.Add(box);
			}
			groups.Add(group);
			total += itemCount;
		}
		// Every item must belong to exactly one group, or extraction stops with an exception.
		if (total != Items.Count)
		{
			throw new Exception(string.Format("#1 check: Objects in tables ({0}) not matching total groups ({1})", total, Items.Count));
		}
		int columnCount = 0;
		List<List<DoubleRect>> copies = null;
		List<int> rowGroups = null;
		// Offsets given ahead of time are used as the boundaries directly, and column detection is
		// skipped.
		if (Offsets.Count > 0)
		{
			Boundaries.AddRange(Offsets);
		}
		else
		{
			// Detection works on clones, so SplitBlocks and inserted fillers change copies only
			// and never the boxes in groups.
			copies = new List<List<DoubleRect>>();
			foreach (List<DoubleRect> group in groups)
			{
				List<DoubleRect> copy = new List<DoubleRect>();
				foreach (DoubleRect box in group)
				{
					copy.Add(box.Clone());
				}
				copies.Add(copy);
			}
			lastBox = PdfHelpers.GetBoundingBox(copies);
			if (Ascending)
			{
				int bestIndex = -1;
				for (int i = 0; i < copies.Count; i++)
				{
					copies[i] = SplitBlocks(copies[i], lastBox);
				}
				// Scanning backwards with a strict comparison makes the highest-indexed row win
				// ties for the most distinct left edges.
				for (int i = copies.Count - 1; i >= 0; i--)
				{
					int distinctCount = CountDistinctLeft(copies[i]);
					if (distinctCount != 0 && distinctCount > columnCount)
					{
						bestIndex = i;
						columnCount = distinctCount;
					}
				}
				double maxRight = double.MinValue;
				double minLeft = double.MaxValue;
				// Among rows with enough cells, a row replaces the pick only if its last counted
				// cell reaches further right and also starts further left than the current record.
				if (columnCount > 0)
				{
					for (int i = 0; i < copies.Count; i++)
					{
						List<DoubleRect> row = copies[i];
						if (row.Count >= columnCount)
						{
							DoubleRect lastCell = row[columnCount - 1];
							if (lastCell.Right > maxRight && lastCell.Left < minLeft)
							{
								bestIndex = i;
								maxRight = lastCell.Right;
								minLeft = lastCell.Left;
							}
						}
					}
				}
				if (columnCount > 0)
				{
					// By-row modes take their boundaries from the chosen row and group similar
					// rows with MatchColumns; other modes ask ComputeBoundaries.
					if (Clustering == BreakMode.ByRows || Clustering == BreakMode.ByRowGroups)
					{
						List<DoubleRect> bestRow = copies[bestIndex];
						for (int i = 0; i < bestRow.Count; i++)
						{
							Boundaries.Add(bestRow[i].Left);
						}
						rowGroups = MatchColumns(copies);
					}
					else
					{
						Boundaries.AddRange(ComputeBoundaries(copies, true, bestIndex));
					}
				}
			}
			else
			{
				// Rows are aligned by inserting fillers. When a cell starts left of the
				// same-position cell in another row and ends before it, or ends inside it within
				// MaxGap, a filler is inserted there. The filler has this cell's horizontal span
				// and the other cell's vertical span, and it shifts the other row's cells right.
				for (int i = 0; i < copies.Count; i++)
				{
					copies[i] = SplitBlocks(copies[i], lastBox);
				}
				for (int i = 0; i < copies.Count; i++)
				{
					List<DoubleRect> row = copies[i];
					for (int col = 0; col < row.Count; col++)
					{
						DoubleRect cell = row[col];
						for (int j = 0; j < copies.Count; j++)
						{
							if (j != i)
							{
								List<DoubleRect> otherRow = copies[j];
								if (otherRow.Count > col)
								{
									DoubleRect otherCell = otherRow[col];
									if (cell.Left < otherCell.Left
										&& (cell.Right < otherCell.Left
											|| (cell.Right > otherCell.Left && cell.Right < otherCell.Right && PdfHelpers.Distance(cell, otherCell) < MaxGap)))
									{
										DoubleRect filler = new DoubleRect(new double[] { cell.Left, otherCell.Top, cell.Right, otherCell.Bottom });
										otherRow.Insert(col, filler);
									}
								}
							}
						}
					}
				}
				// After alignment, boundaries are the smallest Left at each position of the
				// longest row, as in BuildGroups. Copies are cleared only on this route, where
				// rowGroups stays null.
				int widestIndex = -1;
				int widestCount = 0;
				for (int i = 0; i < copies.Count; i++)
				{
					List<DoubleRect> row = copies[i];
					if (widestCount < row.Count)
					{
						widestIndex = i;
						widestCount = row.Count;
					}
				}
				List<DoubleRect> widest = new List<DoubleRect>();
				if (widestIndex > -1)
				{
					foreach (DoubleRect box in copies[widestIndex])
					{
						widest.Add(box);
					}
				}
				columnCount = widest.Count;
				for (int i = 0; i < columnCount; i++)
				{
					double minLeft = double.MaxValue;
					foreach (List<DoubleRect> row in copies)
					{
						if (i <= row.Count - 1 && row[i].Left < minLeft)
						{
							minLeft = row[i].Left;
						}
					}
					Boundaries.Add(minLeft);
				}
				copies.Clear();
				widest.Clear();
			}
			// Sorting before DistinctValues lets equal boundaries sit next to each other.
			Boundaries.Sort();
			Boundaries = DistinctValues(Boundaries);
		}
		// By-row modes size the grid from the widest representative row chosen by MatchColumns;
		// global modes use the boundary count.
		if (Clustering == BreakMode.ByRows || Clustering == BreakMode.ByRowGroups)
		{
			columnCount = 0;
			if (rowGroups != null)
			{
				foreach (int index in rowGroups)
				{
					if (copies[index].Count > columnCount)
					{
						columnCount = copies[index].Count;
					}
				}
			}
		}
		else if (Clustering == BreakMode.Custom)
		{
			columnCount = 0;
			if (customBoundaries != null)
			{
				foreach (List<double> bounds in customBoundaries)
				{
					if (bounds.Count > columnCount)
					{
						columnCount = bounds.Count;
					}
				}
			}
		}
		else
		{
			columnCount = Boundaries.Count;
		}
		int rowCount = groups.Count;
		total = 0;
		int objectCount = 0;
		foreach (List<DoubleRect> group in groups)
		{
			objectCount += group.Count;
		}
		if (objectCount != Items.Count)
		{
			throw new Exception(string.Format("#2 check: Objects in tables ({0}) not matching total groups ({1})", objectCount, Items.Count));
		}
		int rowWidth = 0;
		// With FixedColumns the width follows the detected column count; otherwise it follows the
		// largest group.
		if (FixedColumns)
		{
			rowWidth = columnCount;
		}
		else
		{
			foreach (List<DoubleRect> group in groups)
			{
				if (group.Count > rowWidth)
				{
					rowWidth = group.Count;
				}
			}
		}
		// Every row starts full width with -1 placeholder entries, so cells can be set by index.
		rows = new List<CellRow>(rowCount);
		for (int i = 0; i < rowCount; i++)
		{
			CellRow row = new CellRow(rowWidth);
			for (int j = 0; j < rowWidth; j++)
			{
				row.Add(new CellEntry(-1, this));
			}
			rows.Add(row);
		}
		for (int r = 0; r < rowCount; r++)
		{
			int itemIndex = 0;
			int itemCount = groups[r].Count;
			List<double> columnBounds;
			// Global and None share one boundary list; by-row modes use the left edges of the
			// row's representative copy.
			if (Clustering == BreakMode.Global || Clustering == BreakMode.None)
			{
				columnBounds = Boundaries;
			}
			else if ((Clustering == BreakMode.ByRows || Clustering == BreakMode.ByRowGroups) && rowGroups != null)
			{
				columnBounds = new List<double>();
				foreach (DoubleRect box in copies[rowGroups[r]])
				{
					columnBounds.Add(box.Left);
				}
			}
			else if (Clustering == BreakMode.Custom && customBoundaries != null)
			{
				columnBounds = customBoundaries[r];
			}
			else
			{
				columnBounds = Boundaries;
			}
			int placed = 0;
			for (int c = 0; c < rowWidth; c++)
			{
				// FindCellIndex advances itemIndex as it consumes items. The scan stops once the
				// row's last item has been used.
				int key = FindCellIndex(r, c, total, ref itemIndex, columnBounds);
				rows[r][c].GroupKey = key;
				if (key > -1)
				{
					placed++;
				}
				if (itemIndex > itemCount - 1)
				{
					break;
				}
			}
			// Items that fit no column widen every row by the missing count, keeping the grid
			// rectangular. They are then placed in the new columns starting at the old rowWidth.
			if (placed < itemCount)
			{
				int missing = itemCount - placed;
				foreach (CellRow row in rows)
				{
					for (int i = 0; i < missing; i++)
					{
						row.Add(new CellEntry(-1, this));
					}
				}
				int column = rowWidth;
				for (int i = placed; i < itemCount; i++)
				{
					int key = FindCellIndex(r, rowWidth, total, ref itemIndex, columnBounds);
					if (key != -1)
					{
						rows[r][column++].GroupKey = key;
						placed++;
					}
				}
			}
			total += placed;
		}
		// The placed total must equal the item count, so every item lands in exactly one cell.
		if (total != Items.Count)
		{
			throw new Exception(string.Format("Number of scanned cells for table ({0}) not matching total groups ({1})", total, Items.Count));
		}
		RemoveEmptyRows();
		if (!skipAlign && Mode != LayoutMode.None)
		{
			AlignRows();
		}
		groups.Clear();
		return Boundaries.Count > 0;
	}
	//
	private List<int> MatchColumns(List<List<DoubleRect>> rowBoxes)
	{
		// ScanState is a struct filled in place and passed by ref, so AddMaxIndex's changes to
		// ResultIndices are seen here.
		ScanState state = default(ScanState);
		int groupIndex = 0;
		state.ValuePairs = new List<KeyValuePair<int, int>>();
		Dictionary<double, int> lefts = new Dictionary<double, int>();
		// Adjacent rows are compared by their exact Left values. A row pair where fewer than half
		// of the distinct lefts are shared starts a new group after the current row.
		for (int i = 0; i < rowBoxes.Count - 1; i++)
		{
			lefts.Clear();
			List<DoubleRect> current = rowBoxes[i];
			List<DoubleRect> next = rowBoxes[i + 1];
			foreach (DoubleRect box in current)
			{
				// Lefts of the current row are marked 1; a next-row left that is already present
				// becomes 2, meaning shared.
				lefts[box.Left] = 1;
			}
			int seen;
			foreach (DoubleRect box in next)
			{
				if (lefts.TryGetValue(box.Left, out seen))
				{
					lefts[box.Left] = 2;
				}
				else
				{
					lefts[box.Left] = 1;
				}
			}
			int shared = 0;
			foreach (KeyValuePair<double, int> pair in lefts)
			{
				if (pair.Value == 2)
				{
					shared++;
				}
			}
			state.ValuePairs.Add(new KeyValuePair<int, int>(groupIndex, current.Count));
			// Example: lefts {10, 50} and {10, 50, 90} share 2 of 3, so the rows stay grouped;
			// {10, 50, 90} and {200} share 0 of 4, so a new group starts.
			if ((double)shared / (double)lefts.Count < 0.5)
			{
				groupIndex++;
			}
		}
		// The last row has no successor, so it is recorded here; rowBoxes must not be empty.
		state.ValuePairs.Add(new KeyValuePair<int, int>(groupIndex, rowBoxes[rowBoxes.Count - 1].Count));
		state.ResultIndices = new List<int>();
		int currentKey = 0;
		int start = 0;
		int end = 0;
		// Keys only increase, so each group is one contiguous run. Each run's first and last
		// positions go to AddMaxIndex; a key change on the final entry closes the previous run and
		// then adds a one-entry run.
		for (int i = 0; i < state.ValuePairs.Count; i++)
		{
			KeyValuePair<int, int> pair = state.ValuePairs[i];
			if (pair.Key != currentKey)
			{
				currentKey = pair.Key;
				end = i - 1;
				AddMaxIndex(start, end, ref state);
				start = i;
			}
			if (i == state.ValuePairs.Count - 1)
			{
				AddMaxIndex(start, i, ref state);
			}
		}
		return state.ResultIndices;
	}
	//
	internal int TableCount
	{
		get
		{
			// Counts the rows built by ExtractTableData.
			return rows.Count;
		}
	}
	//
	internal int GetRowCount(int rowIndex)
	{
		// Rows grow together when unplaced items widen the grid, so every row has the same count.
		return rows[rowIndex].Count;
	}
	//
	internal bool HasCell(int rowIndex, int columnIndex)
	{
		throw new PdfException("This function works with PDFEXTRACTOR define only");
	}
	//
	internal bool HasSpan(int rowIndex, int columnIndex, int rowSpan, int columnSpan, int rowCount, int columnCount)
	{
		throw new PdfException("this function should be used with PDFEXTRACTOR define only");
	}
}
