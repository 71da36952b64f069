/*
 * Builds a PDF page content stream by turning drawing calls (shapes, paths, text, tables, images
 * and forms) into content operators written into one MemoryStream. Resources used by those
 * operators are registered through the shared FileOptions object. Callers work in a top-left,
 * y-down space: each constructor writes an initial matrix that moves the origin to the top of the
 * page, and every coordinate is then written with its y negated. The fill, stroke and text-style
 * properties write only the differences from the current tracked state, and SaveState/RestoreState
 * keep a stack of tracked states in step with the stream's save/restore operators. Every write
 * goes through WriteOperator in call order, so the order of calls is the order of the content.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class PdfCanvas
{
	/// <summary>
	/// Tracked graphics state (fill, stroke, text style and pattern). The Current* setters compare
	/// new values against it so that only changed parameters are written.
	/// </summary>
	private ShapeItem currentState;

	public float Width
	{
		get
		{
			return this.pageBounds.Right - this.pageBounds.Left;
		}
	}

	public float Height
	{
		get
		{
			return this.pageBounds.Bottom - this.pageBounds.Top;
		}
	}

	/// <summary>
	/// Setting this writes a RenderingIntent operator built from the new value's string form;
	/// reading it returns only the tracked value and writes nothing.
	/// </summary>
	public ColorValue2 FillColor
	{
		get
		{
			return this.currentState.Style;
		}
		set
		{
			this.currentState.Style = value;
			this.WriteOperator(new RenderingIntent(AnnotationConverters.UnitToString(this.currentState.Style)));
		}
	}

	public Glyph3 FillPattern
	{
		get
		{
			return this.currentState.Kind;
		}
		set
		{
			this.currentState.Kind = value;
			// Builds a one-entry dictionary, resolves it through the resources as an ExtGState
			// entry, and emits an operator that selects the returned resource name.
			PdfDictionary2 dictionary = new PdfDictionary2();
			dictionary.Set(ResourceStrings.DecodeString("", 61250), new PdfName(AnnotationConverters.GlyphToString(this.currentState.Kind)));
			string text = this.resources.Resolve(ResourceKind.ExtGState, dictionary);
			this.WriteOperator(new GraphicsStateName(text));
		}
	}

	/// <summary>
	/// The setter first writes the difference between the tracked fill and the new one, then stores
	/// the result of Duplicate() rather than the caller's instance. Every fill-based draw method
	/// sets this before it writes path or text operators.
	/// </summary>
	private ShapeBase CurrentFill
	{
		get
		{
			return this.currentState.Placement;
		}
		set
		{
			this.currentState.Placement.WriteDelta(value, this.contentStream, this.resources);
			this.currentState.Placement = (value.Duplicate() as ShapeBase);
		}
	}

	/// <summary>
	/// Works the same way as CurrentFill for stroke parameters. Methods that both fill and stroke
	/// set this first, so stroke changes come before fill changes in the stream.
	/// </summary>
	private ShapeBase2 CurrentStroke
	{
		get
		{
			return this.currentState.Shape;
		}
		set
		{
			this.currentState.Shape.WriteChanges(value, this.contentStream, this.resources);
			this.currentState.Shape = (value.Duplicate() as ShapeBase2);
		}
	}

	internal FileOptions Resources
	{
		get
		{
			return this.resources;
		}
	}

	internal MemoryStream ContentStream
	{
		get
		{
			return this.contentStream;
		}
	}

	/// <summary>
	/// Used by WriteTextLines. It writes only the differences from the tracked text style and
	/// stores a clone, so the later per-line reads of CurrentStyle see the value that was just
	/// applied.
	/// </summary>
	private StyleSettings CurrentStyle
	{
		get
		{
			return this.currentState.Alignment;
		}
		set
		{
			this.currentState.Alignment.WriteDifferences(value, this.contentStream, this.resources);
			this.currentState.Alignment = (value.Clone() as StyleSettings);
		}
	}

	private readonly MemoryStream contentStream;

	private readonly FileOptions resources;

	/// <summary>
	/// One entry per SaveState that is still open. RestoreState pops from the end, and
	/// RollbackContent uses its count to decide how many byte pairs to append.
	/// </summary>
	private List<ShapeItem> stateStack;

	/// <summary>
	/// Width and Height are derived from this, and RollbackContent rebuilds the page transform from
	/// it. SetPageBounds changes it without writing anything.
	/// </summary>
	private RectangleF pageBounds;

	private ChangeHandler contentAdded;

	/// <summary>
	/// Subscription is lock-free: each loop swaps in the combined or removed delegate only if the
	/// field still holds the value that was read. If another thread changed it in between, the loop
	/// retries with the new value.
	/// </summary>
	internal event ChangeHandler ContentAdded
	{
		add
		{
			ChangeHandler current = this.contentAdded;
			ChangeHandler previous;
			do
			{
				previous = current;
				current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref this.contentAdded, (ChangeHandler)Delegate.Combine(previous, value), previous);
			}
			while (current != previous);
		}
		remove
		{
			ChangeHandler current = this.contentAdded;
			ChangeHandler previous;
			do
			{
				previous = current;
				current = System.Threading.Interlocked.CompareExchange<ChangeHandler>(ref this.contentAdded, (ChangeHandler)Delegate.Remove(previous, value), previous);
			}
			while (current != previous);
		}
	}

	/// <summary>
	/// Offsets the origin by the page's left edge and moves it to its bottom edge (Top + Height). A
	/// user point (10, 20) on a page with Top 0 and Height 842 is written as (10, -20), which lands
	/// at y = 822 from the page's bottom.
	/// </summary>
	internal PdfCanvas(MemoryStream contentStream, FileOptions resources, RectangleF pageBounds)
	{
		this.contentStream = contentStream;
		this.resources = resources;
		this.currentState = new ShapeItem();
		this.stateStack = new List<ShapeItem>();
		this.WriteOperator(new ConcatMatrix(1f, 0f, 0f, 1f, pageBounds.Left, pageBounds.Top + pageBounds.Height));
		this.pageBounds = pageBounds;
	}

	/// <summary>
	/// Owns a fresh stream and resource set, with the origin moved up by the full height.
	/// </summary>
	internal PdfCanvas(float width, float height)
	{
		this.contentStream = new MemoryStream();
		this.resources = new FileOptions();
		this.currentState = new ShapeItem();
		this.stateStack = new List<ShapeItem>();
		this.WriteOperator(new ConcatMatrix(1f, 0f, 0f, 1f, 0f, height));
		this.pageBounds = new RectangleF(0f, 0f, width, height);
	}

	internal PdfCanvas(MemoryStream contentStream, FileOptions resources, float width, float height)
	{
		this.contentStream = contentStream;
		this.resources = resources;
		this.currentState = new ShapeItem();
		this.stateStack = new List<ShapeItem>();
		this.WriteOperator(new ConcatMatrix(1f, 0f, 0f, 1f, 0f, height));
		this.pageBounds = new RectangleF(0f, 0f, width, height);
	}

	internal void DrawImageAt(MetafileInfo metafile, float x, float y)
	{
		this.PlaceImage(metafile.Canvas, x, y);
	}

	internal void DrawImageScaled(MetafileInfo metafile, float x, float y, float width, float height)
	{
		this.PlaceImageScaled(metafile.Canvas, x, y, width, height);
	}

	[ComVisible(false)]
	internal void DrawImageInRect(MetafileInfo metafile, RectangleF rect)
	{
		this.PlaceImageScaled(metafile.Canvas, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Draws, in order: header cell fills and text, each body cell's fill and text, and finally,
	/// when table.FillColor is set, the border grid on top. Total height is the header RowHeight
	/// plus each row's RowHeight.
	/// </summary>
	public void DrawTable(Table table, float x, float y)
	{
		float totalWidth = 0f;
		ColumnCollection2 columns = table.Columns;
		for (int i = 0; i < columns.Count; i++)
		{
			totalWidth += columns[i].Width;
		}
		RowCollection2 rows = table.Rows;
		float totalHeight = table.RowHeight;
		for (int j = 0; j < rows.Count; j++)
		{
			totalHeight += rows[j].RowHeight;
		}
		float offsetX = 0f;
		float offsetY = table.RowHeight;
		ColorModel borderColor = null;
		if (table.FillColor != null)
		{
			borderColor = table.FillColor;
		}
		offsetX = 0f;
		for (int i = 0; i < columns.Count; i++)
		{
			// For the header, the fill comes from the column's BorderColor and falls back to
			// table.TextColor. If neither is set, the cell gets text but no background.
			SolidFillShape headerFill = null;
			if (columns[i].BorderColor != null)
			{
				headerFill = new SolidFillShape(columns[i].BorderColor);
			}
			else if (table.TextColor != null)
			{
				headerFill = new SolidFillShape(table.TextColor);
			}
			RectangleF cell = new RectangleF(x + offsetX, y, columns[i].Width, table.RowHeight);
			if (headerFill != null)
			{
				this.FillRectBounds(headerFill, cell);
			}
			// Shrinks the text box by 2 units on each side horizontally, so a 50-wide column lays
			// out text in 46 units.
			cell.Inflate(-2f, 0f);
			this.ShowFormattedTextInRect(columns[i].Header, columns[i].Font, new SolidFillShape(columns[i].Color), cell, columns[i].Alignment);
			offsetX += columns[i].Width;
		}
		offsetY = table.RowHeight;
		for (int j = 0; j < rows.Count; j++)
		{
			offsetX = 0f;
			for (int i = 0; i < columns.Count; i++)
			{
				CellFormat3 cellFormat = rows[j][columns[i].Key];
				RectangleF cell = new RectangleF(x + offsetX, y + offsetY, columns[i].Width, rows[j].RowHeight);
				// Cell fill precedence is: the cell's BackColor, then the column's BorderColor,
				// then the row's BorderColor, then table.TextColor. The first non-null value wins.
				SolidFillShape cellFill = null;
				if (cellFormat.BackColor != null)
				{
					cellFill = new SolidFillShape(cellFormat.BackColor);
				}
				else if (columns[i].BorderColor != null)
				{
					cellFill = new SolidFillShape(columns[i].BorderColor);
				}
				else if (rows[j].BorderColor != null)
				{
					cellFill = new SolidFillShape(rows[j].BorderColor);
				}
				else if (table.TextColor != null)
				{
					cellFill = new SolidFillShape(table.TextColor);
				}
				if (cellFill != null)
				{
					this.FillRectBounds(cellFill, cell);
				}
				cell.Inflate(-2f, 0f);
				this.ShowFormattedTextInRect(cellFormat.Text, cellFormat.Font, new SolidFillShape(cellFormat.BorderColor), cell, cellFormat.Alignment);
				offsetX += columns[i].Width;
			}
			offsetY += rows[j].RowHeight;
		}
		// The grid is drawn only when table.FillColor is non-null. CellPadding is used as the pen
		// width.
		if (borderColor == null)
		{
			return;
		}
		PathShape2 pen = new PathShape2(borderColor, table.CellPadding);
		// A Dashed border uses a single dash length of 3 with phase 0, giving equal dashes and
		// gaps.
		if (table.Border == BorderStyle2.Dashed)
		{
			pen.Fill = new DashPattern(new float[]
			{
				3f
			}, 0f);
		}
		// Outer frame, then the line under the header. Vertical lines are drawn only between
		// columns: widths 50, 60 and 70 give lines at x+50 and x+110 inside a 180-wide frame.
		this.StrokeRectBounds(pen, new RectangleF(x, y, totalWidth, totalHeight));
		this.StrokeLine(pen, x, y + table.RowHeight, x + totalWidth, y + table.RowHeight);
		offsetX = 0f;
		for (int i = 0; i < columns.Count - 1; i++)
		{
			offsetX += columns[i].Width;
			this.StrokeLine(pen, x + offsetX, y, x + offsetX, y + totalHeight);
		}
		offsetY = table.RowHeight;
		for (int j = 0; j < rows.Count - 1; j++)
		{
			offsetY += rows[j].RowHeight;
			this.StrokeLine(pen, x, y + offsetY, x + totalWidth, y + offsetY);
		}
	}

	public void DrawForm(PdfImage image, float x, float y)
	{
		this.DrawFormScaled(image, x, y, image.Width, image.Height);
	}

	/// <summary>
	/// Brackets the drawing in raw save/restore operators, so the transform does not leak. The
	/// stateStack is not pushed here.
	/// </summary>
	public void DrawFormScaled(PdfImage image, float x, float y, float width, float height)
	{
		this.WriteOperator(new SaveState());
		// The origin moves to the box's bottom-left corner in the flipped space (hence y +
		// height). The scale by width and height then maps the image's unit square onto the box.
		this.Translate(x, y + height);
		this.Scale(width, height);
		image.WriteStream(this.contentStream, this.resources);
		// Images with alpha raise ContentAdded with a fixed name, and only if there are
		// subscribers.
		if (image.HasAlpha)
		{
			if (this.contentAdded != null)
			{
				this.contentAdded(this, new ChangeArgs(new PdfName(ResourceStrings.DecodeString("", 61175))));
			}
		}
		this.WriteOperator(new RestoreState());
	}

	/// <summary>
	/// Drawn at natural size. After translating to the template's bottom edge, ClipToRect(0, -h, w,
	/// h) writes a rectangle from 0 to h above that point, which clips to exactly the template's
	/// area.
	/// </summary>
	public void PlaceImage(PageTemplate template, float x, float y)
	{
		this.WriteOperator(new SaveState());
		this.Translate(x, y + template.Height);
		this.ClipToRect(0f, -template.Height, template.Width, template.Height);
		template.Save(this.contentStream, this.resources);
		this.WriteOperator(new RestoreState());
	}

	public void PlaceImageScaled(PageTemplate template, float x, float y, float width, float height)
	{
		this.WriteOperator(new SaveState());
		this.Translate(x, y + height);
		// The scale is the target size over the template size: a 200-wide template drawn 100 wide
		// gives 0.5.
		this.Scale(width / template.Width, height / template.Height);
		this.ClipToRect(0f, -height, template.Width, template.Height);
		template.Save(this.contentStream, this.resources);
		this.WriteOperator(new RestoreState());
	}

	/// <summary>
	/// Pushes a copy of the tracked state and writes a save operator, so the stack depth follows
	/// the stream's nesting.
	/// </summary>
	public void SaveState()
	{
		this.stateStack.Add(this.currentState.Clone() as ShapeItem);
		this.WriteOperator(new SaveState());
	}

	public void RestoreState()
	{
		// With nothing pushed, the call writes nothing and changes nothing, so extra restores are
		// ignored rather than unbalancing the stream.
		if (this.stateStack.Count == 0)
		{
			return;
		}
		this.currentState = this.stateStack[this.stateStack.Count - 1];
		this.stateStack.Remove(this.currentState);
		this.WriteOperator(new RestoreState());
	}

	public void Skew(float angleX, float angleY)
	{
		// Degrees are turned into radians and negated to match the flipped y axis. For example,
		// Skew(0, -15) gives angleY = 0.2618 rad and c = tan ≈ 0.268.
		angleX *= -0.017453292f;
		angleY *= -0.017453292f;
		this.WriteOperator(new ConcatMatrix(1f, (float)Math.Tan((double)angleX), (float)Math.Tan((double)angleY), 1f, 0f, 0f));
	}

	public void Rotate(float angle)
	{
		// The angle becomes negative radians: Rotate(90) gives -1.5708, which yields the matrix
		// (0, -1, 1, 0, 0, 0).
		angle *= -0.017453292f;
		this.WriteOperator(new ConcatMatrix((float)Math.Cos((double)angle), (float)Math.Sin((double)angle), -(float)Math.Sin((double)angle), (float)Math.Cos((double)angle), 0f, 0f));
	}

	public void Scale(float scaleX, float scaleY)
	{
		this.WriteOperator(new ConcatMatrix(scaleX, 0f, 0f, scaleY, 0f, 0f));
	}

	public void Translate(float x, float y)
	{
		// The y offset is negated like every other coordinate, so Translate(10, 20) writes e = 10
		// and f = -20.
		this.WriteOperator(new ConcatMatrix(1f, 0f, 0f, 1f, x, -y));
	}

	/// <summary>
	/// Lays the text out with no width limit, so only explicit breaks split lines. Width is the
	/// widest measured line. Height is the last line's origin Y plus one scaled line height: a last
	/// origin at 28 with line height 14 and scale 1 gives 42.
	/// </summary>
	public SizeF MeasureText(string text, PdfFont2 font)
	{
		StyleSettings style = new StyleSettings();
		TextLayout layout = new TextLayout(text, font, new SizeF(float.MaxValue, float.MaxValue), style);
		float maxWidth = 0f;
		foreach (string line in layout.Lines)
		{
			maxWidth = Math.Max(maxWidth, font.MeasureWidth(line));
		}
		float lineHeight = font.GetLineHeight();
		PointF[] origins = layout.GetLineOrigins();
		// GetLineOrigins is indexed at Length - 1, so this assumes the layout returns at least one
		// origin.
		return new SizeF(maxWidth, origins[origins.Length - 1].Y + lineHeight * style.Scale);
	}

	public float MeasureTextHeight(string text, PdfFont2 font, float width)
	{
		return this.MeasureTextHeightWithFormat(text, font, width, new StyleSettings());
	}

	/// <summary>
	/// Same height rule as MeasureText, but lines wrap at the given width and the caller's style
	/// scale applies.
	/// </summary>
	public float MeasureTextHeightWithFormat(string text, PdfFont2 font, float width, StyleSettings style)
	{
		TextLayout layout = new TextLayout(text, font, new SizeF(width, float.MaxValue), style);
		float lineHeight = font.GetLineHeight();
		PointF[] origins = layout.GetLineOrigins();
		return origins[origins.Length - 1].Y + lineHeight * style.Scale;
	}

	/// <summary>
	/// The point-based text methods use DrawTextAt, and the InRect/InBox methods use DrawTextInBox,
	/// which also clips to the box. Each variant first sets the fill and/or stroke that its paint
	/// mode needs.
	/// </summary>
	public void ShowText(string text, PdfFont2 font, ShapeBase fill, float x, float y)
	{
		this.CurrentFill = fill;
		this.DrawTextAt(text, font, PaintMode.Fill, x, y, StyleSettings.Default);
	}

	public void StrokeText(string text, PdfFont2 font, ShapeBase2 stroke, float x, float y)
	{
		this.CurrentStroke = stroke;
		this.DrawTextAt(text, font, PaintMode.Stroke, x, y, StyleSettings.Default);
	}

	/// <summary>
	/// Stroke is set before fill, so the stroke changes precede the fill changes in the stream.
	/// </summary>
	public void FillAndStrokeText(string text, PdfFont2 font, ShapeBase fill, ShapeBase2 stroke, float x, float y)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.DrawTextAt(text, font, PaintMode.FillStroke, x, y, StyleSettings.Default);
	}

	[ComVisible(false)]
	public void ShowTextInRect(string text, PdfFont2 font, ShapeBase fill, RectangleF rect)
	{
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.Fill, rect.Left, rect.Top, rect.Width, rect.Height, StyleSettings.Default);
	}

	[ComVisible(false)]
	public void StrokeTextInRect(string text, PdfFont2 font, ShapeBase2 stroke, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.DrawTextInBox(text, font, PaintMode.Stroke, rect.Left, rect.Top, rect.Width, rect.Height, StyleSettings.Default);
	}

	[ComVisible(false)]
	public void FillAndStrokeTextInRect(string text, PdfFont2 font, ShapeBase fill, ShapeBase2 stroke, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.FillStroke, rect.Left, rect.Top, rect.Width, rect.Height, StyleSettings.Default);
	}

	public void ShowFormattedText(string text, PdfFont2 font, ShapeBase fill, float x, float y, StyleSettings style)
	{
		this.CurrentFill = fill;
		this.DrawTextAt(text, font, PaintMode.Fill, x, y, style);
	}

	public void StrokeFormattedText(string text, PdfFont2 font, ShapeBase2 stroke, float x, float y, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.DrawTextAt(text, font, PaintMode.Stroke, x, y, style);
	}

	public void FillAndStrokeFormattedText(string text, PdfFont2 font, ShapeBase fill, ShapeBase2 stroke, float x, float y, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.DrawTextAt(text, font, PaintMode.FillStroke, x, y, style);
	}

	[ComVisible(false)]
	public void ShowFormattedTextInRect(string text, PdfFont2 font, ShapeBase fill, RectangleF rect, StyleSettings style)
	{
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.Fill, rect.Left, rect.Top, rect.Width, rect.Height, style);
	}

	[ComVisible(false)]
	public void StrokeFormattedTextInRect(string text, PdfFont2 font, ShapeBase2 stroke, RectangleF rect, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.DrawTextInBox(text, font, PaintMode.Stroke, rect.Left, rect.Top, rect.Width, rect.Height, style);
	}

	[ComVisible(false)]
	public void FillAndStrokeFormattedTextInRect(string text, PdfFont2 font, ShapeBase fill, ShapeBase2 stroke, RectangleF rect, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.FillStroke, rect.Left, rect.Top, rect.Width, rect.Height, style);
	}

	/// <summary>
	/// Same as ShowFormattedTextInRect but with the box given as separate numbers.
	/// </summary>
	public void ShowTextInBox(string text, PdfFont2 font, ShapeBase fill, float x, float y, float width, float height, StyleSettings style)
	{
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.Fill, x, y, width, height, style);
	}

	public void StrokeTextInBox(string text, PdfFont2 font, ShapeBase2 stroke, float x, float y, float width, float height, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.DrawTextInBox(text, font, PaintMode.Stroke, x, y, width, height, style);
	}

	public void FillAndStrokeTextInBox(string text, PdfFont2 font, ShapeBase fill, ShapeBase2 stroke, float x, float y, float width, float height, StyleSettings style)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.DrawTextInBox(text, font, PaintMode.FillStroke, x, y, width, height, style);
	}

	/// <summary>
	/// Each shape method follows the same sequence: set the paint state, append the path, then
	/// write one painting operator that consumes the path.
	/// </summary>
	public void StrokeLine(ShapeBase2 stroke, float x1, float y1, float x2, float y2)
	{
		this.CurrentStroke = stroke;
		this.AppendMoveTo(x1, y1);
		this.AppendLineTo(x2, y2);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeLineBetween(ShapeBase2 stroke, PointF start, PointF end)
	{
		this.StrokeLine(stroke, start.X, start.Y, end.X, end.Y);
	}

	public void StrokeRect(ShapeBase2 stroke, float x, float y, float width, float height)
	{
		this.CurrentStroke = stroke;
		this.AppendRectangle(x, y, width, height);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeRectBounds(ShapeBase2 stroke, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.AppendRectangleBounds(rect);
		this.StrokeCurrentPath();
	}

	public void FillRect(ShapeBase fill, float x, float y, float width, float height)
	{
		this.CurrentFill = fill;
		this.AppendRectangle(x, y, width, height);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillRectBounds(ShapeBase fill, RectangleF rect)
	{
		this.CurrentFill = fill;
		this.AppendRectangleBounds(rect);
		this.FillCurrentPath();
	}

	/// <summary>
	/// Stroke state is written first, then fill, then the rectangle path with a combined
	/// fill-and-stroke operator.
	/// </summary>
	public void FillAndStrokeRect(ShapeBase2 stroke, ShapeBase fill, float x, float y, float width, float height)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendRectangle(x, y, width, height);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeRectBounds(ShapeBase2 stroke, ShapeBase fill, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendRectangleBounds(rect);
		this.FillAndStrokeCurrentPath();
	}

	public void StrokeBezier(ShapeBase2 stroke, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
	{
		this.CurrentStroke = stroke;
		this.AppendMoveTo(x1, y1);
		this.AppendCurve(x2, y2, x3, y3, x4, y4);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeBezierPoints(ShapeBase2 stroke, PointF start, PointF control1, PointF control2, PointF end)
	{
		this.CurrentStroke = stroke;
		this.AppendMoveTo(start.X, start.Y);
		this.AppendCurvePoints(control1, control2, end);
		this.StrokeCurrentPath();
	}

	public void StrokeEllipse(ShapeBase2 stroke, float x, float y, float width, float height)
	{
		this.CurrentStroke = stroke;
		this.AppendEllipse(x, y, width, height);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeEllipseBounds(ShapeBase2 stroke, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.AppendEllipseBounds(rect);
		this.StrokeCurrentPath();
	}

	public void FillEllipse(ShapeBase fill, float x, float y, float width, float height)
	{
		this.CurrentFill = fill;
		this.AppendEllipse(x, y, width, height);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillEllipseBounds(ShapeBase fill, RectangleF rect)
	{
		this.CurrentFill = fill;
		this.AppendEllipseBounds(rect);
		this.FillCurrentPath();
	}

	public void FillAndStrokeEllipse(ShapeBase2 stroke, ShapeBase fill, float x, float y, float width, float height)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendEllipse(x, y, width, height);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeEllipseBounds(ShapeBase2 stroke, ShapeBase fill, RectangleF rect)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendEllipseBounds(rect);
		this.FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// A circle is a full 0–360 elliptical arc with equal radii centred on (x, y).
	/// </summary>
	public void StrokeCircle(ShapeBase2 stroke, float x, float y, float radius)
	{
		this.CurrentStroke = stroke;
		this.AppendCircle(x, y, radius);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeCircleAt(ShapeBase2 stroke, PointF center, float radius)
	{
		this.CurrentStroke = stroke;
		this.AppendCircleAt(center, radius);
		this.StrokeCurrentPath();
	}

	public void FillCircle(ShapeBase fill, float x, float y, float radius)
	{
		this.CurrentFill = fill;
		this.AppendCircle(x, y, radius);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillCircleAt(ShapeBase fill, PointF center, float radius)
	{
		this.CurrentFill = fill;
		this.AppendCircleAt(center, radius);
		this.FillCurrentPath();
	}

	public void FillAndStrokeCircle(ShapeBase2 stroke, ShapeBase fill, float x, float y, float radius)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendCircle(x, y, radius);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeCircleAt(ShapeBase2 stroke, ShapeBase fill, PointF center, float radius)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendCircleAt(center, radius);
		this.FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// These use the pie segment operator (AppendPie), while the StrokeEllipticArc methods use the
	/// plain arc operator.
	/// </summary>
	public void StrokeArc(ShapeBase2 stroke, float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		this.AppendPie(x, y, radiusX, radiusY, startAngle, endAngle);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeArcInRect(ShapeBase2 stroke, RectangleF rect, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		// The SizeF only carries the start angle (Width) and end angle (Height); it is not a size.
		this.AppendPieInRect(rect, new SizeF(startAngle, endAngle));
		this.StrokeCurrentPath();
	}

	public void FillArc(ShapeBase fill, float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.CurrentFill = fill;
		this.AppendPie(x, y, radiusX, radiusY, startAngle, endAngle);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillArcInRect(ShapeBase fill, RectangleF rect, float startAngle, float endAngle)
	{
		this.CurrentFill = fill;
		this.AppendPieInRect(rect, new SizeF(startAngle, endAngle));
		this.FillCurrentPath();
	}

	public void FillAndStrokeArc(ShapeBase2 stroke, ShapeBase fill, float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendPie(x, y, radiusX, radiusY, startAngle, endAngle);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeArcInRect(ShapeBase2 stroke, ShapeBase fill, RectangleF rect, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendPieInRect(rect, new SizeF(startAngle, endAngle));
		this.FillAndStrokeCurrentPath();
	}

	public void StrokeEllipticArc(ShapeBase2 stroke, float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		this.AppendArc(x, y, radiusX, radiusY, startAngle, endAngle);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeEllipticArcInRect(ShapeBase2 stroke, RectangleF rect, float startAngle, float endAngle)
	{
		this.CurrentStroke = stroke;
		this.AppendArcInRect(rect, new SizeF(startAngle, endAngle));
		this.StrokeCurrentPath();
	}

	public void StrokeRoundedRect(ShapeBase2 stroke, float x, float y, float width, float height, float radius)
	{
		this.CurrentStroke = stroke;
		this.AppendRoundedRect(x, y, width, height, radius);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokeRoundedRectInRect(ShapeBase2 stroke, RectangleF rect, float radius)
	{
		this.CurrentStroke = stroke;
		this.AppendRoundedRectInRect(rect, radius);
		this.StrokeCurrentPath();
	}

	public void FillRoundedRect(ShapeBase fill, float x, float y, float width, float height, float radius)
	{
		this.CurrentFill = fill;
		this.AppendRoundedRect(x, y, width, height, radius);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillRoundedRectInRect(ShapeBase fill, RectangleF rect, float radius)
	{
		this.CurrentFill = fill;
		this.AppendRoundedRectInRect(rect, radius);
		this.FillCurrentPath();
	}

	public void FillAndStrokeRoundedRect(ShapeBase2 stroke, ShapeBase fill, float x, float y, float width, float height, float radius)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendRoundedRect(x, y, width, height, radius);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokeRoundedRectInRect(ShapeBase2 stroke, ShapeBase fill, RectangleF rect, float radius)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendRoundedRectInRect(rect, radius);
		this.FillAndStrokeCurrentPath();
	}

	/// <summary>
	/// Writes the builder's segments unchanged, so they must already be in the stream's flipped
	/// coordinates, because this method negates nothing.
	/// </summary>
	public void StrokePath(ShapeBase2 stroke, PathBuilder path)
	{
		this.CurrentStroke = stroke;
		IContentOperator[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			this.WriteOperator(segments[i]);
		}
		this.StrokeCurrentPath();
	}

	public void FillPath(ShapeBase fill, PathBuilder path)
	{
		this.CurrentFill = fill;
		IContentOperator[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			IContentOperator segment = segments[i];
			this.WriteOperator(segment);
		}
		// The fill rule comes from the path. A FillMode that is neither EvenOdd nor NonZero writes
		// the segments with no painting operator.
		if (path.FillMode == FillMode3.EvenOdd)
		{
			this.FillCurrentPathEvenOdd();
			return;
		}
		if (path.FillMode == FillMode3.NonZero)
		{
			this.FillCurrentPath();
		}
	}

	public void FillAndStrokePath(ShapeBase2 stroke, ShapeBase fill, PathBuilder path)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		IContentOperator[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			this.WriteOperator(segments[i]);
		}
		if (path.FillMode == FillMode3.EvenOdd)
		{
			this.FillAndStrokeCurrentPathEvenOdd();
			return;
		}
		if (path.FillMode == FillMode3.NonZero)
		{
			this.FillAndStrokeCurrentPath();
		}
	}

	/// <summary>
	/// Despite its name, this uses the path as a clip: the segments are written, then a clip
	/// operator for the path's fill rule, then an end-path operator. Nothing is painted, and the
	/// clip lasts until the enclosing restore.
	/// </summary>
	public void WritePath(PathBuilder path)
	{
		IContentOperator[] segments = path.Segments;
		for (int i = 0; i < segments.Length; i++)
		{
			IContentOperator segment = segments[i];
			this.WriteOperator(segment);
		}
		if (path.FillMode == FillMode3.EvenOdd)
		{
			this.ClipEvenOddPath();
		}
		else if (path.FillMode == FillMode3.NonZero)
		{
			this.ClipNonZeroPath();
		}
		this.EndCurrentPath();
	}

	/// <summary>
	/// Polyline methods always close the figure through AppendPolygon, so the last point is joined
	/// back to the first.
	/// </summary>
	public void StrokePolyline(ShapeBase2 stroke, PointPath points)
	{
		this.CurrentStroke = stroke;
		this.AppendPolygon(points.ToArray(), points.Count);
		this.StrokeCurrentPath();
	}

	[ComVisible(false)]
	public void StrokePolylinePoints(ShapeBase2 stroke, PointF[] points)
	{
		this.CurrentStroke = stroke;
		this.AppendPolygon(points, points.Length);
		this.StrokeCurrentPath();
	}

	public void FillPolyline(ShapeBase fill, PointPath points)
	{
		this.CurrentFill = fill;
		this.AppendPolygon(points.ToArray(), points.Count);
		this.FillCurrentPath();
	}

	[ComVisible(false)]
	public void FillPolylinePoints(ShapeBase fill, PointF[] points)
	{
		this.CurrentFill = fill;
		this.AppendPolygon(points, points.Length);
		this.FillCurrentPath();
	}

	public void FillAndStrokePolyline(ShapeBase2 stroke, ShapeBase fill, PointPath points)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendPolygon(points.ToArray(), points.Count);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void FillAndStrokePolylinePoints(ShapeBase2 stroke, ShapeBase fill, PointF[] points)
	{
		this.CurrentStroke = stroke;
		this.CurrentFill = fill;
		this.AppendPolygon(points, points.Length);
		this.FillAndStrokeCurrentPath();
	}

	[ComVisible(false)]
	public void ClipToBounds(RectangleF rect)
	{
		this.ClipToRect(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	/// <summary>
	/// Opens a marked-content section tied to the layer's property bag, registered as a Properties
	/// resource. It must be closed with EndMarkedContent.
	/// </summary>
	public void ShowXObject(Layer2 layer)
	{
		string text = this.resources.Resolve(ResourceKind.Properties, layer.GetPropertyBag());
		this.WriteOperator(new BeginMarkedContentWithPropertiesOperator(ResourceStrings.DecodeString("", 57770), new PdfName(text)));
	}

	public void EndMarkedContent()
	{
		this.WriteOperator(new EndMarkedContentOperator());
	}

	internal void ConcatMatrix(float a, float b, float c, float d, float e, float f)
	{
		this.WriteOperator(new ConcatMatrix(a, b, c, d, e, f));
	}

	/// <summary>
	/// Clips with the non-zero rule and ends the path without painting. Negative width or height
	/// throws in AppendRectangle.
	/// </summary>
	public void ClipToRect(float x, float y, float width, float height)
	{
		this.AppendRectangle(x, y, width, height);
		this.ClipNonZeroPath();
		this.EndCurrentPath();
	}

	internal void SetPageBounds(RectangleF pageBounds)
	{
		this.pageBounds = pageBounds;
	}

	/// <summary>
	/// Seeks to the end of the stream, so earlier content stays and new bytes are appended. It
	/// writes one fixed byte pair per open stack entry plus one more (two entries give three
	/// pairs), resets the tracked state and stack, and rewrites the page transform.
	/// </summary>
	internal void RollbackContent()
	{
		long position = this.contentStream.Length;
		this.contentStream.Position = position;
		int i = 0;
		while (i <= this.stateStack.Count)
		{
			this.contentStream.WriteByte(13);
			this.contentStream.WriteByte(81);
			i++;
		}
		this.stateStack.Clear();
		this.currentState = new ShapeItem();
		this.currentState = new ShapeItem();
		this.stateStack = new List<ShapeItem>();
		this.WriteOperator(new ConcatMatrix(1f, 0f, 0f, 1f, this.pageBounds.Left, this.pageBounds.Top + this.pageBounds.Height));
	}

	/// <summary>
	/// Writes a raw restore first, then the marked-content begin, then SaveState, which pushes the
	/// tracked state. EndMarkedLayer undoes this in the reverse order.
	/// </summary>
	internal void BeginMarkedContent()
	{
		this.WriteOperator(new RestoreState());
		this.WriteOperator(new BeginMarkedContentOperator(ResourceStrings.DecodeString("", 61487)));
		this.SaveState();
	}

	/// <summary>
	/// Pops the tracked state, ends the marked content, then writes a raw save that is not pushed
	/// on stateStack. This matches the raw restore that BeginMarkedContent starts with.
	/// </summary>
	internal void EndMarkedLayer()
	{
		this.RestoreState();
		this.WriteOperator(new EndMarkedContentOperator());
		this.WriteOperator(new SaveState());
	}

	/// <summary>
	/// Only the first count points are used, so an array longer than count is allowed. Three points
	/// give a move, two lines and a close. Zero or one point writes nothing, and the painting
	/// operator that follows then has no new path.
	/// </summary>
	private void AppendPolygon(PointF[] points, int count)
	{
		if (count <= 1)
		{
			return;
		}
		this.AppendMoveTo(points[0].X, points[0].Y);
		for (int i = 1; i < count; i++)
		{
			this.AppendLineTo(points[i].X, points[i].Y);
		}
		this.CloseCurrentPath();
	}

	/// <summary>
	/// Every path helper negates y here. This pairs with the constructor's origin shift to give the
	/// y-down user space.
	/// </summary>
	private void AppendMoveTo(float x, float y)
	{
		this.WriteOperator(new MoveTo(x, -y));
	}

	private void AppendLineTo(float x, float y)
	{
		this.WriteOperator(new LineTo(x, -y));
	}

	/// <summary>
	/// Zero width or height is accepted; only negative values throw.
	/// </summary>
	private void AppendRectangle(float x, float y, float width, float height)
	{
		if (width < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61983));
		}
		if (height < 0f)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 58952));
		}
		// PDF rectangles start at their lower-left corner, so a box at y = 20 with height 30 is
		// written from -50 upwards to -20.
		this.WriteOperator(new Rectangle2(x, -(y + height), width, height));
	}

	private void AppendRectangleBounds(RectangleF rect)
	{
		this.AppendRectangle(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private void AppendCurve(float x1, float y1, float x2, float y2, float x3, float y3)
	{
		this.WriteOperator(new CurveTo(x1, -y1, x2, -y2, x3, -y3));
	}

	private void AppendCurvePoints(PointF control1, PointF control2, PointF end)
	{
		this.AppendCurve(control1.X, control1.Y, control2.X, control2.Y, end.X, end.Y);
	}

	/// <summary>
	/// Converts the box to a centre and radii: box (10, 20, 40, 30) becomes centre (30, 35) with
	/// radii 20 and 15, swept from 0 to 360.
	/// </summary>
	private void AppendEllipse(float x, float y, float width, float height)
	{
		this.AppendArc(x + width / 2f, y + height / 2f, width / 2f, height / 2f, 0f, 360f);
	}

	private void AppendEllipseBounds(RectangleF rect)
	{
		this.AppendEllipse(rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private void AppendCircle(float x, float y, float radius)
	{
		this.AppendArc(x, y, radius, radius, 0f, 360f);
	}

	private void AppendCircleAt(PointF center, float radius)
	{
		this.AppendCircle(center.X, center.Y, radius);
	}

	/// <summary>
	/// The centre's y and both angles are negated for the flipped axis; the radii are written as
	/// given.
	/// </summary>
	private void AppendPie(float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.WriteOperator(new PieSlice(x, -y, radiusX, radiusY, -startAngle, -endAngle));
	}

	private void AppendPieInRect(RectangleF rect, SizeF angles)
	{
		this.AppendPie(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, angles.Width, angles.Height);
	}

	private void AppendArc(float x, float y, float radiusX, float radiusY, float startAngle, float endAngle)
	{
		this.WriteOperator(new EllipticalArc(x, -y, radiusX, radiusY, -startAngle, -endAngle));
	}

	private void AppendArcInRect(RectangleF rect, SizeF angles)
	{
		this.AppendArc(rect.Left + rect.Width / 2f, rect.Top + rect.Height / 2f, rect.Width / 2f, rect.Height / 2f, angles.Width, angles.Height);
	}

	/// <summary>
	/// Like AppendRectangle, the corner is moved to the lower-left, but there is no check for
	/// negative sizes.
	/// </summary>
	private void AppendRoundedRect(float x, float y, float width, float height, float radius)
	{
		this.WriteOperator(new RoundedRectangle(x, -(y + height), width, height, radius));
	}

	private void AppendRoundedRectInRect(RectangleF rect, float radius)
	{
		this.AppendRoundedRect(rect.Left, rect.Top, rect.Width, rect.Height, radius);
	}

	private void StrokeCurrentPath()
	{
		this.WriteOperator(new Stroke2());
	}

	private void FillCurrentPath()
	{
		this.WriteOperator(new Fill());
	}

	private void FillAndStrokeCurrentPath()
	{
		this.WriteOperator(new FillStroke());
	}

	private void FillCurrentPathEvenOdd()
	{
		this.WriteOperator(new FillEvenOdd());
	}

	private void FillAndStrokeCurrentPathEvenOdd()
	{
		this.WriteOperator(new FillStrokeEvenOdd());
	}

	private void CloseCurrentPath()
	{
		this.WriteOperator(new ClosePath());
	}

	private void EndCurrentPath()
	{
		this.WriteOperator(new EndPath());
	}

	private void ClipNonZeroPath()
	{
		this.WriteOperator(new ClipNonZero());
	}

	private void ClipEvenOddPath()
	{
		this.WriteOperator(new ClipEvenOdd());
	}

	/// <summary>
	/// The single funnel for output: each operator writes itself into the shared content stream at
	/// its current position.
	/// </summary>
	internal void WriteOperator(IContentOperator contentOperator)
	{
		contentOperator.DecodeFromStream(this.contentStream);
	}

	/// <summary>
	/// Returns the shear angle in degrees that WriteTextLines uses for its per-line offsets, or 0
	/// when no skew is applied. Its SaveState is matched by EndFontEmulation's RestoreState, which
	/// tests the same condition.
	/// </summary>
	private float BeginFontEmulation(PdfFont2 font, PaintMode mode, float x, float y)
	{
		float result = 0f;
		EmbeddedFont backend = font.Backend as EmbeddedFont;
		if (backend != null && ((!backend.IsEmbeddable && font.IsEmbeddable) || (!backend.IsSubsettable && font.IsSubsettable)))
		{
			this.SaveState();
		}
		// When the backend is not subsettable but the font is, a 15-degree skew is applied about
		// (x, y): translate there, skew, translate back.
		if (font.Backend is EmbeddedFont && !(font.Backend as EmbeddedFont).IsSubsettable && font.IsSubsettable)
		{
			result = 15f;
			this.Translate(x, y);
			this.Skew(0f, -result);
			this.Translate(-x, -y);
		}
		return result;
	}

	private void EndFontEmulation(PdfFont2 font)
	{
		EmbeddedFont backend = font.Backend as EmbeddedFont;
		if (backend != null && ((!backend.IsEmbeddable && font.IsEmbeddable) || (!backend.IsSubsettable && font.IsSubsettable)))
		{
			this.RestoreState();
		}
	}

	/// <summary>
	/// Writes one text object: font resource, render mode, text style, leading, then each line.
	/// After the text object it closes the font emulation, writes stroke settings for stroke mode,
	/// and draws the decoration bars outside the skew.
	/// </summary>
	private void WriteTextLines(string text, PdfFont2 font, PaintMode mode, float x, float y, float skew, TextLayout layout, StyleSettings style)
	{
		this.WriteOperator(new BeginText());
		// When the backend is not embeddable but the font is, a line width of 2.5% of the font
		// size is set (0.3 for size 12). Fill-only mode is raised to FillStroke, so glyph outlines
		// are stroked as well.
		if (font.Backend is EmbeddedFont && !(font.Backend as EmbeddedFont).IsEmbeddable && font.IsEmbeddable)
		{
			this.WriteOperator(new LineWidth(font.Size * 0.025f));
			if (mode != PaintMode.Stroke)
			{
				mode = PaintMode.FillStroke;
			}
		}
		font.WriteFontResource(this.contentStream, this.resources);
		this.WriteOperator(new SetTextRenderMode((int)mode));
		// The style must be applied before the leading, because the leading reads
		// CurrentStyle.Scale.
		this.CurrentStyle = style;
		float lineHeight = font.GetLineHeight();
		this.WriteOperator(new SetTextLeading(lineHeight * this.CurrentStyle.Scale));
		font.Backend.RegisterText(text);
		string[] lines = layout.Lines;
		PointF[] origins = layout.GetLineOrigins();
		// The text position is set at the first line's layout offset. Each line, including the
		// first, is then reached by a NextLine that moves down one leading.
		y += origins[0].Y;
		this.WriteOperator(new MoveTextPosition(x, -y));
		float lineX = 0f;
		float previousX = 0f;
		for (int i = 0; i < layout.LineCount; i++)
		{
			this.WriteOperator(new NextLine());
			lineX = origins[i].X;
			// For emulated skew, each line gets a horizontal shift of (i + 1) times the line
			// height times tan(skew). At 15° and a line height of 10, that factor is about 2.68.
			if (skew != 0f)
			{
				this.WriteOperator(new MoveTextPosition((i + 1) * font.GetLineHeight() * (float)Math.Tan((double)(skew * 3.1415926535897931 / 180.0)), 0f));
			}
			// Text-position moves are relative to the start of the current line, so only the
			// change from the previous line's x is written. Origins at x 0, 20 and 5 give moves of
			// none, 20 and -15.
			if (lineX - previousX != 0f)
			{
				this.WriteOperator(new MoveTextPosition(lineX - previousX, 0f));
			}
			object[] parts = layout.GetLineParts(i);
			this.WriteOperator(new ShowTextArray(parts));
			previousX = origins[i].X;
		}
		this.WriteOperator(new EndText());
		// The emulation restore comes after the text object ends, so the skew and the width change
		// apply only to the glyphs.
		this.EndFontEmulation(font);
		if (mode == PaintMode.Stroke)
		{
			this.CurrentStroke.WriteStroke(this.contentStream, this.resources);
		}
		// The y passed already includes origins[0].Y, so each line's decoration baseline works out
		// to the original y plus that line's origin Y plus one line height.
		for (int j = 0; j < layout.LineCount; j++)
		{
			this.DrawTextDecorations(lines[j], font, y + origins[j].Y - origins[0].Y + lineHeight, x + origins[j].X, this.CurrentStyle);
		}
	}

	/// <summary>
	/// Null or empty text writes nothing at all, not even the paint state changes. The layout is
	/// unbounded, so lines break only on the text's own breaks.
	/// </summary>
	private void DrawTextAt(string text, PdfFont2 font, PaintMode mode, float x, float y, StyleSettings style)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		float skew = this.BeginFontEmulation(font, mode, x, y);
		TextLayout layout = new TextLayout(text, font, style);
		this.WriteTextLines(text, font, mode, x, y, skew, layout, style);
	}

	/// <summary>
	/// Opens a tracked save and clips to the box before the text is written, then restores, which
	/// removes the clip. The emulation's inner save/restore nests inside this pair.
	/// </summary>
	private void DrawTextInBox(string text, PdfFont2 font, PaintMode mode, float x, float y, float width, float height, StyleSettings style)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		this.SaveState();
		PathBuilder clip = new PathBuilder(FillMode3.NonZero);
		clip.AddRectangle(x, y, width, height);
		this.WritePath(clip);
		float skew = this.BeginFontEmulation(font, mode, x, y);
		TextLayout layout = new TextLayout(text, font, new SizeF(width, height), style);
		this.WriteTextLines(text, font, mode, x, y, skew, layout, style);
		this.RestoreState();
	}

	/// <summary>
	/// Draws bars only for Bold and/or Italic fonts, using the current fill. Each bar is 5% of the
	/// font size thick and spans the computed line width.
	/// </summary>
	private void DrawTextDecorations(string line, PdfFont2 font, float y, float x, StyleSettings style)
	{
		int spaceCount = TextLayout.CountSpaces(line);
		// Adds per-character and per-space spacing, then scales by a percentage. Measured width
		// 50, 6 characters, Left 1, 1 space, Top 2 and Width 100 give (50 + 5 + 2) × 1 = 57.
		float width = (font.MeasureWidth(line) + style.Left * (line.Length - 1) + style.Top * spaceCount) * style.Width / 100f;
		if (font.Bold)
		{
			// This bar sits half a line height below the given y, raised by 15% of the font size
			// and shifted by style.Height.
			this.AppendRectangle(x, y + font.GetLineHeight() / 2f - font.Size * 0.15f - style.Height, width, font.Size * 0.05f);
			this.FillCurrentPath();
		}
		if (font.Italic)
		{
			// This bar sits at the given y, raised by 15% of the font size and shifted by
			// style.Height.
			this.AppendRectangle(x, y - font.Size * 0.15f - style.Height, width, font.Size * 0.05f);
			this.FillCurrentPath();
		}
	}
}
