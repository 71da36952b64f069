/*
 * Interprets PDF page content operators one at a time and turns them into drawable segments:
 * ProcessCommand is the entry point, and it routes each command to a graphics, color or text
 * handler. Path operators build up a TextSegment in CurrentStream until a paint, end-path or cm
 * operator returns it. The show-text operators decode string bytes into glyphs, widths and
 * positioning adjustments. All handlers read and update the same shared state: the current
 * transformation matrix, GraphicsState, TextState, the q/Q stack, the text matrices and the
 * current font. That shared state makes the order of calls matter; a path must be built before it
 * is painted, and a W clip only takes effect on the next paint or path operator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using PDFCore.Font;

internal class ContentInterpreter
{
	/// <summary>
	/// Returns currentMatrix.Clone() rather than the field itself, so the caller does not hold the
	/// interpreter's own Matrix2 instance.
	/// </summary>
	public Matrix2 GetCurrentMatrix()
	{
		return currentMatrix.Clone();
	}

	/// <summary>
	/// Stores a clone of the argument, so the caller's Matrix2 instance is not the one that cm
	/// later updates.
	/// </summary>
	public void SetCurrentMatrix(Matrix2 matrix)
	{
		currentMatrix = matrix.Clone();
	}

	/// <summary>
	/// Starts a text object. Both the text matrix and the line offset get fresh Matrix2 instances,
	/// so glyph advances from the previous BT block do not carry over.
	/// </summary>
	public void BeginText()
	{
		Trace("BT");
		TextMatrix = new Matrix2();
		textLineMatrix = new Matrix2();
	}

	/// <summary>
	/// Text-specific state (font size, spacing, leading, rise, render mode). It is snapshotted by q
	/// and restored field by field by Q.
	/// </summary>
	public TextLayout TextState = new TextLayout();

	public GraphicsState GraphicsState = new GraphicsState();

	/// <summary>
	/// Selects the angle-based translation formula in ConcatMatrix instead of transforming the
	/// offset through the current matrix.
	/// </summary>
	public bool IsRotated;

	/// <summary>
	/// The bounds fields are passed to PathBuilder.BuildPath for every clip path. Scaled by
	/// scaleX/scaleY, they also form the page rectangle that an even-odd clip is compared against.
	/// </summary>
	public double BoundsMinX;

	public double BoundsMinY;

	public double BoundsMaxX;

	public double BoundsMaxY;

	private bool splitLigatures = true;

	private double pageWidth;

	private double scaleX;

	private double scaleY;

	private double pageHeight;

	private double rotationCenterX;

	private double rotationCenterY;

	private int rotation;

	private PdfDocument document;

	/// <summary>
	/// Stack for q/Q. SaveState pushes a snapshot onto it and RestoreState pops the last one; Q on
	/// an empty stack changes nothing.
	/// </summary>
	private List<SavedState> savedStates = new List<SavedState>();

	/// <summary>
	/// The current transformation matrix. ConcatMatrix rewrites it, and every new path or text
	/// segment captures a clone of it.
	/// </summary>
	private Matrix2 currentMatrix = new Matrix2();

	/// <summary>
	/// The path under construction. It is null between paths. Move, line, curve and rectangle
	/// operators append to it, and paint or end-path operators return a clone and reset it to null.
	/// </summary>
	internal TextSegment CurrentStream;

	public static bool TraceEnabled;

	public bool RenderEnabled = true;

	public Hashtable ExtGStates;

	public Hashtable Shadings;

	public Hashtable Patterns;

	public const double LightWeight = 0.44999998807907104;

	public const double BoldWeight = 0.3100000023841858;

	/// <summary>
	/// Each of these five fields holds the single character produced by reading its two bytes as
	/// big-endian UTF-16. AppendGlyph drops a space glyph that directly follows any of them.
	/// </summary>
	private char ligatureFl = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 2 })[0];

	private char ligatureFi = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 1 })[0];

	private char ligatureFf = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 0 })[0];

	private char ligatureFfi = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 3 })[0];

	private char ligatureFfl = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 4 })[0];

	/// <summary>
	/// Render matrix as it was when the current show-text operation began, moved by any TJ
	/// adjustment that appears before the first glyph. It becomes the start position of the
	/// returned segment.
	/// </summary>
	private Matrix2 textStartMatrix;

	/// <summary>
	/// Render matrix that advances by each glyph's width as glyphs are appended.
	/// </summary>
	private Matrix2 textRenderMatrix;

	/// <summary>
	/// Accumulated horizontal offset within the current text line. It is reset by BT, Tm, Td and
	/// cm, and added to the render matrix at the start of each show-text operation.
	/// </summary>
	private Matrix2 textLineMatrix;

	internal Matrix2 TextMatrix;

	/// <summary>
	/// These flags are set when W or W* arrive with no path open. The next fill or stroke turns its
	/// own path into the clip and then clears both flags.
	/// </summary>
	private bool pendingWindingClip;

	private bool pendingEvenOddClip;

	/// <summary>
	/// Only the curve operators check this flag; while it is true, curves are not added to the
	/// current path.
	/// </summary>
	internal bool IgnoreText;

	/// <summary>
	/// When true, a multi-character glyph whose first character is a right-to-left letter is
	/// appended in reverse order.
	/// </summary>
	internal bool RightToLeft;

	private Dictionary<string, PdfFont> fonts;

	private PdfFont currentFont;

	private UniqueSet<EntryKind> colorCommands;

	private UniqueSet<EntryKind> graphicsCommands;

	/// <summary>
	/// The font table is copied into a new Dictionary, so Tf lookups use that copy. currentFont
	/// starts as a new PdfFont built from fontName and keeps that value until a Tf names a key
	/// found in the table.
	/// </summary>
	public ContentInterpreter(ref PdfDocument document, string fontName, Dictionary<string, PdfFont> fonts, int rotation, double rotationCenterX, double rotationCenterY, double pageHeight, double pageWidth, double minX, double maxX, double minY, double maxY, double scaleX, double scaleY, bool splitLigatures)
	{
		this.splitLigatures = splitLigatures;
		this.scaleX = scaleX;
		this.scaleY = scaleY;
		this.pageHeight = pageHeight;
		BoundsMinX = minX;
		BoundsMaxX = maxX;
		BoundsMinY = minY;
		BoundsMaxY = maxY;
		this.pageWidth = pageWidth;
		this.document = document;
		this.rotationCenterY = rotationCenterY;
		this.rotationCenterX = rotationCenterX;
		this.rotation = rotation;
		if (fonts != null && fonts.Count > 0)
		{
			this.fonts = new Dictionary<string, PdfFont>(fonts);
		}
		else
		{
			this.fonts = new Dictionary<string, PdfFont>();
		}
		currentFont = new PdfFont(fontName);
		colorCommands = CreateColorCommands();
		graphicsCommands = CreateGraphicsCommands();
	}

	/// <summary>
	/// Operator kinds that ProcessCommand sends to ProcessColorCommand.
	/// </summary>
	private UniqueSet<EntryKind> CreateColorCommands()
	{
		return new UniqueSet<EntryKind>
		{
			EntryKind.FillColor,
			EntryKind.StrokeColor,
			EntryKind.FillColorN,
			EntryKind.StrokeColorN,
			EntryKind.FillRgb,
			EntryKind.StrokeRgb,
			EntryKind.FillGray,
			EntryKind.StrokeGray,
			EntryKind.FillCmyk,
			EntryKind.StrokeCmyk
		};
	}

	/// <summary>
	/// Operator kinds that ProcessCommand sends to ProcessGraphicsCommand unless skipGraphics is
	/// set.
	/// </summary>
	private UniqueSet<EntryKind> CreateGraphicsCommands()
	{
		return new UniqueSet<EntryKind>
		{
			EntryKind.InlineImage,
			EntryKind.XObject,
			EntryKind.DashPattern,
			EntryKind.Shading,
			EntryKind.LineTo,
			EntryKind.Rectangle,
			EntryKind.CurveTo,
			EntryKind.CurveToV,
			EntryKind.CurveToY,
			EntryKind.ClosePath,
			EntryKind.Clip,
			EntryKind.ClipEvenOdd,
			EntryKind.EndPath,
			EntryKind.CloseFillStrokeEvenOdd,
			EntryKind.CloseFillStroke,
			EntryKind.FillStrokeEvenOdd,
			EntryKind.FillStroke,
			EntryKind.FillEvenOdd,
			EntryKind.Fill,
			EntryKind.LineJoin,
			EntryKind.LineCap,
			EntryKind.Flatness,
			EntryKind.MoveTo,
			EntryKind.CloseStroke,
			EntryKind.Stroke,
			EntryKind.ExtGState,
			EntryKind.MiterLimit,
			EntryKind.LineWidth
		};
	}

	/// <summary>
	/// Dispatches one command. Graphics kinds go to ProcessGraphicsCommand. Color kinds update the
	/// color state and return null. Everything else, including graphics kinds when skipGraphics is
	/// true, goes to ProcessTextCommand, whose switch ignores graphics kinds and returns null for
	/// them. The return value is a finished segment, or null when nothing was painted or shown.
	/// </summary>
	public TextSegment ProcessCommand(ContentCommand command, bool textFlag, bool skipGraphics)
	{
		bool isColor = colorCommands.Contains(command.Type);
		if (isColor)
		{
			ContentCommand colorCommand = command;
			string spaced = command.Text.Replace("/", " /");
			colorCommand.Text = spaced;
		}
		switch (command.Type)
		{
		case EntryKind.ShowText:
			break;
		default:
			// Tj, TJ and any text ending in a quote character keep their raw text, because their
			// string operands are parsed later. All other operands pass through CleanOperands
			// first. Text must be non-empty, since its last character is read.
			if (command.Type != EntryKind.ShowTextArray && command.Text[command.Text.Length - 1] != '\'' && command.Text[command.Text.Length - 1] != '"')
			{
				command.Text = PdfHelpers.CleanOperands(command.Text);
			}
			break;
		case EntryKind.ShowTextArray:
			break;
		}
		// With skipGraphics set, graphics operators change no state at all; the text handler
		// leaves them untouched.
		if (!skipGraphics && graphicsCommands.Contains(command.Type))
		{
			return ProcessGraphicsCommand(command);
		}
		if (!colorCommands.Contains(command.Type))
		{
			return ProcessTextCommand(command, textFlag);
		}
		ProcessColorCommand(command);
		return null;
	}

	private TextSegment ProcessGraphicsCommand(ContentCommand command)
	{
		TextSegment result = null;
		switch (command.Type)
		{
		// Parses "[array] phase d". For example, "[3 0 2] 1 d" becomes the span "3 0 2" and phase
		// 1. A zero entry is merged into the one before it, along with the entry after it, giving
		// [5]. The phase is then appended as the last element, giving [5, 1].
		case EntryKind.DashPattern:
		{
			Trace(command.Text);
			int start = command.Text.IndexOf("[", StringComparison.Ordinal);
			if (start == -1)
			{
				break;
			}
			string dash = command.Text.Substring(start).Trim();
			// Drops the trailing operator (the last two characters, such as " d") so that only the
			// bracketed array and the phase remain.
			dash = dash.Substring(0, dash.Length - 2).Trim();
			int end = dash.IndexOf("]", StringComparison.Ordinal);
			double phase = PdfHelpers.ParseFloat(dash.Substring(end + 1).Trim());
			dash = dash.Substring(1, end - 1).Trim();
			string[] parts = (dash.Length > 0) ? dash.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
			List<float> pattern = new List<float>(parts.Length + 1);
			for (int i = 0; i < parts.Length; i++)
			{
				float value = PdfHelpers.ParseFloat(parts[i]);
				// A zero-length entry is removed. If it is the first entry, a 0.01 placeholder is
				// added so the following value has an entry to join. For example, "[0 4] 0 d"
				// yields [4.01, 0].
				if (value == 0f)
				{
					if (i == 0)
					{
						pattern.Add(0.01f);
					}
					if (i < parts.Length - 1)
					{
						i++;
						value = PdfHelpers.ParseFloat(parts[i]);
						pattern[pattern.Count - 1] += value;
					}
				}
				else
				{
					pattern.Add(value);
				}
			}
			pattern.Add((float)phase);
			GraphicsState.DashPattern = pattern.ToArray();
			break;
		}
		// The shading name is the token before "sh". Shadings maps that name either to an object
		// number or to an inline "<<...>>" dictionary; any other entry raises PdfException.
		case EntryKind.Shading:
		{
			string[] parts = command.Text.Split(' ');
			int objectNumber = 0;
			string shadingEntry = (string)Shadings[parts[parts.Length - 2]];
			ShadingPattern shading;
			if (PdfHelpers.TryParseInt(shadingEntry, out objectNumber))
			{
				shading = new ShadingPattern(objectNumber, ref document);
			}
			else
			{
				if (!PdfHelpers.StartsWith(shadingEntry, "<<") || !PdfHelpers.EndsWith(shadingEntry, ">>"))
				{
					throw new PdfException("invalid shader map");
				}
				shading = new ShadingPattern(new PdfStream(0L, 0, new PdfDictionary(shadingEntry), null), ref document);
			}
			// A shading is returned right away as its own Fill segment and is not added to the
			// current path.
			result = new TextSegment(currentMatrix.Clone(), GraphicsState.Clone(), TextState.Clone(), "shading", PdfHelpers.DrawFlags.Fill, shading);
			TextState.Changed = false;
			break;
		}
		// The first path operator creates the segment with the current matrix and state clones.
		// Later operators append their text, and every operator ends with CRLF, so PathBuilder
		// receives one operator per line.
		case EntryKind.MoveTo:
		case EntryKind.LineTo:
			Trace(command.Text);
			if (CurrentStream == null)
			{
				CurrentStream = new TextSegment(currentMatrix.Clone(), GraphicsState.Clone(), TextState.Clone(), command.Text, PdfHelpers.DrawFlags.Path);
				CurrentStream.Append("\r\n");
			}
			else
			{
				CurrentStream.Append(command.Text);
				CurrentStream.Append("\r\n");
			}
			break;
		case EntryKind.CurveTo:
		case EntryKind.CurveToV:
		case EntryKind.CurveToY:
			// Curves are dropped entirely while IgnoreText is true, although move and line
			// operators are still recorded.
			if (!IgnoreText)
			{
				Trace(command.Text);
				if (CurrentStream == null)
				{
					CurrentStream = new TextSegment(currentMatrix.Clone(), GraphicsState.Clone(), TextState.Clone(), command.Text, PdfHelpers.DrawFlags.Path);
					CurrentStream.Append("\r\n");
				}
				else
				{
					CurrentStream.Append(command.Text);
					CurrentStream.Append("\r\n");
				}
			}
			break;
		// Expands "x y w h re" into m, three l operators and h, so the path text only needs move,
		// line and close operators. A zero width or height becomes 0.05 so the rectangle keeps an
		// area. For example, "10 20 0 5 re" gives corners (10,20), (10.05,20), (10.05,25) and
		// (10,25).
		case EntryKind.Rectangle:
		{
			string[] array = command.Text.Split(' ');
			// If there are fewer than five tokens, the original text is appended unchanged.
			if (array.Length >= 5)
			{
				double num = PdfHelpers.ParseFloat(array[array.Length - 5]);
				double num2 = PdfHelpers.ParseFloat(array[array.Length - 4]);
				double num3 = PdfHelpers.ParseFloat(array[array.Length - 3]);
				double num4 = PdfHelpers.ParseFloat(array[array.Length - 2]);
				if (num3 == 0.0)
				{
					num3 = 0.05000000074505806;
				}
				if (num4 == 0.0)
				{
					num4 = 0.05000000074505806;
				}
				command.Text = string.Join(string.Empty, num.ToString(CultureInfo.InvariantCulture) + " " + num2.ToString(CultureInfo.InvariantCulture) + " m\r\n" + (num + num3).ToString(CultureInfo.InvariantCulture) + " " + num2.ToString(CultureInfo.InvariantCulture) + " l\r\n" + (num + num3).ToString(CultureInfo.InvariantCulture) + " " + (num2 + num4).ToString(CultureInfo.InvariantCulture) + " l\r\n" + num.ToString(CultureInfo.InvariantCulture) + " " + (num2 + num4).ToString(CultureInfo.InvariantCulture) + " l\r\n h\r\n");
			}
			Trace(command.Text);
			if (CurrentStream == null)
			{
				CurrentStream = new TextSegment(currentMatrix.Clone(), GraphicsState.Clone(), TextState.Clone(), command.Text, PdfHelpers.DrawFlags.Path);
				CurrentStream.Append("\r\n");
			}
			else
			{
				CurrentStream.Append(command.Text);
				CurrentStream.Append("\r\n");
			}
			break;
		}
		case EntryKind.ClosePath:
			Trace(command.Text);
			// Adds a close operator only when the path does not already end with one, so h after
			// re or after another h is not doubled.
			if (CurrentStream != null && !PdfHelpers.HasSuffix(CurrentStream.PathData, "h\r\n"))
			{
				CurrentStream.Append("h\r\n");
			}
			break;
		// End-path with a non-empty path returns it with the Path flag and clears it. It does not
		// consume a pending W/W* flag; only fill and stroke do that.
		case EntryKind.EndPath:
			Trace(command.Text);
			if (CurrentStream != null && CurrentStream.Length > 0)
			{
				CurrentStream.GraphicsState = GraphicsState.Clone();
				CurrentStream.TextState = TextState.Clone();
				CurrentStream.Flags = PdfHelpers.DrawFlags.Path;
				result = CurrentStream.Clone();
				CurrentStream = null;
				TextState.Changed = false;
				return result;
			}
			break;
		case EntryKind.Fill:
		case EntryKind.FillEvenOdd:
		case EntryKind.FillStroke:
		case EntryKind.FillStrokeEvenOdd:
		case EntryKind.CloseFillStroke:
		case EntryKind.CloseFillStrokeEvenOdd:
			Trace(command.Text);
			if (CurrentStream != null)
			{
				// A W or W* that arrived before this path existed is applied now. The same path
				// becomes a clip path with nonzero (Winding) or even-odd (Alternate) fill, and
				// then it is also painted.
				if (pendingWindingClip || pendingEvenOddClip)
				{
					GlyphPath clipPath = PathBuilder.BuildPath(ref CurrentStream, BoundsMinX, BoundsMaxX, BoundsMinY, BoundsMaxY, scaleX, scaleY, pageHeight, rotation, pageWidth);
					if (pendingWindingClip)
					{
						clipPath.Path.FillMode = FillMode.Winding;
					}
					else
					{
						clipPath.Path.FillMode = FillMode.Alternate;
					}
					GraphicsState.ClipPaths.Add(clipPath.Path);
					pendingWindingClip = (pendingEvenOddClip = false);
				}
				if (!PdfHelpers.HasSuffix(CurrentStream.PathData, "h\r\n"))
				{
					CurrentStream.Append("h\r\n");
				}
				CurrentStream.GraphicsState = GraphicsState.Clone();
				CurrentStream.TextState = TextState.Clone();
				// Chooses the flags from the operator. For example, f gives Fill, f* gives
				// EvenOddFill, and B* gives EvenOddFill plus Stroke; only f and f* leave out
				// Stroke.
				if (command.Type == EntryKind.CloseFillStrokeEvenOdd || command.Type == EntryKind.FillStrokeEvenOdd || command.Type == EntryKind.FillEvenOdd)
				{
					CurrentStream.Flags = PdfHelpers.DrawFlags.EvenOddFill;
				}
				else
				{
					CurrentStream.Flags = PdfHelpers.DrawFlags.Fill;
				}
				if (command.Type != EntryKind.FillEvenOdd && command.Type != EntryKind.Fill)
				{
					CurrentStream.Flags |= PdfHelpers.DrawFlags.Stroke;
				}
				result = CurrentStream.Clone();
				CurrentStream = null;
				TextState.Changed = false;
				return result;
			}
			break;
		case EntryKind.Stroke:
		case EntryKind.CloseStroke:
			Trace(command.Text);
			if (CurrentStream != null)
			{
				if (pendingWindingClip || pendingEvenOddClip)
				{
					GlyphPath clipPath = PathBuilder.BuildPath(ref CurrentStream, BoundsMinX, BoundsMaxX, BoundsMinY, BoundsMaxY, scaleX, scaleY, pageHeight, rotation, pageWidth);
					if (pendingWindingClip)
					{
						clipPath.Path.FillMode = FillMode.Winding;
					}
					else
					{
						clipPath.Path.FillMode = FillMode.Alternate;
					}
					GraphicsState.ClipPaths.Add(clipPath.Path);
					pendingWindingClip = (pendingEvenOddClip = false);
				}
				// S strokes the path as it stands, while s closes it first. Unlike fill, this case
				// returns null when no path is open.
				if (!PdfHelpers.HasSuffix(CurrentStream.PathData, "h\r\n") && command.Type != EntryKind.Stroke)
				{
					CurrentStream.Append("h\r\n");
				}
				CurrentStream.GraphicsState = GraphicsState.Clone();
				CurrentStream.TextState = TextState.Clone();
				CurrentStream.Flags = PdfHelpers.DrawFlags.Stroke;
				result = CurrentStream.Clone();
				CurrentStream = null;
				TextState.Changed = false;
				return result;
			}
			return null;
		// With a path open, W turns the path into a nonzero clip right away but leaves
		// CurrentStream in place, so a following n or paint operator still returns the path. With
		// no path open, W only sets the pending flag.
		case EntryKind.Clip:
		{
			if (CurrentStream == null)
			{
				pendingWindingClip = true;
				break;
			}
			GlyphPath clipPath = PathBuilder.BuildPath(ref CurrentStream, BoundsMinX, BoundsMaxX, BoundsMinY, BoundsMaxY, scaleX, scaleY, pageHeight, rotation, pageWidth);
			GraphicsPath path = clipPath.Path;
			path.FillMode = FillMode.Winding;
			GraphicsState.ClipPaths.Add(path);
			clipPath.Detach();
			clipPath.Dispose();
			break;
		}
		case EntryKind.ClipEvenOdd:
		{
			// Unlike W, W* discards the current path after building the clip, so a following n
			// returns nothing.
			if (CurrentStream == null)
			{
				pendingEvenOddClip = true;
				break;
			}
			Trace(command.Text);
			GlyphPath clipPath = PathBuilder.BuildPath(ref CurrentStream, BoundsMinX, BoundsMaxX, BoundsMinY, BoundsMaxY, scaleX, scaleY, pageHeight, rotation, pageWidth);
			clipPath.Path.FillMode = FillMode.Alternate;
			RectangleF bounds = clipPath.Path.GetBounds();
			// The page rectangle in scaled units. A four-point clip whose bounds contain this
			// rectangle, or lie within one unit of it on every edge, is not added, since such a
			// clip removes nothing from the page.
			RectangleF rect = new RectangleF((float)(BoundsMinX * scaleX), (float)(BoundsMinY * scaleY), (float)((BoundsMaxX - BoundsMinX) * scaleX), (float)((BoundsMaxY - BoundsMinY) * scaleY));
			if (!bounds.IsEmpty && (clipPath.Path.PathPoints.Length != 4 || (!bounds.Contains(rect) && (!(Math.Abs(bounds.X - rect.X) < 1.0) || !(Math.Abs(bounds.Y - rect.Y) < 1.0) || !(Math.Abs(bounds.Width - rect.Width) < 1.0) || !(Math.Abs(bounds.Height - rect.Height) < 1.0)))))
			{
				GraphicsState.ClipPaths.Add(clipPath.Path);
			}
			CurrentStream = null;
			break;
		}
		// For these single-operand operators, the value is the token before the operator name.
		case EntryKind.LineJoin:
		{
			string[] parts = command.Text.Split(' ');
			GraphicsState.LineJoin = PdfHelpers.ParseInt(parts[parts.Length - 2]);
			break;
		}
		case EntryKind.LineCap:
		{
			string[] parts = command.Text.Split(' ');
			GraphicsState.LineCap = PdfHelpers.ParseInt(parts[parts.Length - 2]);
			break;
		}
		case EntryKind.Flatness:
		{
			string[] parts = command.Text.Split(' ');
			GraphicsState.Flatness = PdfHelpers.ParseFloat(parts[parts.Length - 2]);
			break;
		}
		case EntryKind.ExtGState:
		{
			string[] parts = command.Text.Split(' ');
			// Looks up the named entry in ExtGStates and applies it to GraphicsState; the name is
			// the token before "gs".
			ContentStreamProcessor.ApplyNamedGraphicsState(ref GraphicsState, ref ExtGStates, ref document, parts[parts.Length - 2]);
			break;
		}
		case EntryKind.MiterLimit:
		{
			string[] parts = command.Text.Split(' ');
			double previous = GraphicsState.MiterLimit;
			// If the operand cannot be parsed, the previous miter limit is kept instead of the
			// exception propagating.
			try
			{
				GraphicsState.MiterLimit = PdfHelpers.ParseFloat(parts[parts.Length - 2]);
			}
			catch
			{
				GraphicsState.MiterLimit = previous;
			}
			break;
		}
		case EntryKind.LineWidth:
		{
			string[] parts = command.Text.Split(' ');
			if (parts.Length >= 2)
			{
				GraphicsState.LineWidth = PdfHelpers.ParseFloat(parts[parts.Length - 2]);
			}
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Stroke-side kinds update the stroke color and stroke color space, and fill-side kinds update
	/// the fill ones. ParseColor writes the color through the ref argument and returns the color
	/// space to keep.
	/// </summary>
	private void ProcessColorCommand(ContentCommand command)
	{
		if (command.Type == EntryKind.StrokeColor || command.Type == EntryKind.StrokeColorN || command.Type == EntryKind.StrokeRgb || command.Type == EntryKind.StrokeGray || command.Type == EntryKind.StrokeCmyk)
		{
			GraphicsState.StrokeColorSpace = ParseColor(command.Text, GraphicsState.StrokeColorSpace, GraphicsState.StrokeAlpha, ref GraphicsState.StrokeColor);
		}
		else if (command.Type == EntryKind.FillColor || command.Type == EntryKind.FillColorN || command.Type == EntryKind.FillRgb || command.Type == EntryKind.FillGray || command.Type == EntryKind.FillCmyk)
		{
			GraphicsState.FillColorSpace = ParseColor(command.Text, GraphicsState.FillColorSpace, GraphicsState.FillAlpha, ref GraphicsState.FillColor);
		}
	}

	/// <summary>
	/// Converts color operands to an ARGB Color, using alpha in the range 0 to 1. The rg, k and g
	/// operators force their device space; sc and scn keep the current one. The returned string is
	/// the color space that stays active. On the two Pattern paths, color is left unchanged.
	/// </summary>
	private string ParseColor(string operands, string colorSpace, double alpha, ref Color color)
	{
		string[] parts = operands.Split(' ');
		int red = 0;
		int green = 0;
		int blue = 0;
		int alphaValue = 0;
		if (PdfHelpers.StartsWith(colorSpace, "/DeviceN") && ((!PdfHelpers.EndsWithOperator(operands.ToLower(), "k") && !PdfHelpers.EndsWithOperator(operands.ToLower(), "g")) || colorSpace.IndexOf("", StringComparison.Ordinal) <= -1))
		{
			// DeviceN branch: every token except the last (the operator) is parsed as a component,
			// and the components are converted with the space's own tint transform. A null result
			// becomes black at the current alpha.
			DeviceNColorSpace deviceN = new DeviceNColorSpace(colorSpace, document);
			string[] components = PdfHelpers.SplitOperands(operands);
			double[] values = new double[components.Length - 1];
			for (int j = 0; j < values.Length; j++)
			{
				values[j] = PdfHelpers.ParseDouble(components[j]);
			}
			byte[] rgb = deviceN.ToRgb(values);
			alphaValue = (int)(255.0 * alpha);
			for (; alphaValue > 255; alphaValue /= 255)
			{
			}
			if (rgb == null)
			{
				color = Color.FromArgb(alphaValue, 0, 0, 0);
			}
			else
			{
				color = Color.FromArgb(alphaValue, rgb[0], rgb[1], rgb[2]);
			}
			return colorSpace;
		}
		// Testing "rg" first means an operator that could also satisfy the later "g" test is
		// treated as RGB. Lowercasing first makes RG, K and G match too.
		if (PdfHelpers.EndsWithOperator(operands.ToLower(), "rg"))
		{
			colorSpace = "/DeviceRGB";
		}
		else if (PdfHelpers.EndsWithOperator(operands.ToLower(), "k"))
		{
			colorSpace = "/DeviceCMYK";
		}
		else if (PdfHelpers.EndsWithOperator(operands.ToLower(), "g"))
		{
			colorSpace = "/DeviceGray";
		}
		// A name operand, as in "/P0 scn", is looked up in Patterns. Its value is appended to the
		// color space after a space and returned, and an unknown name raises PdfException.
		if (PdfHelpers.StartsWith(colorSpace, "/Pattern"))
		{
			if (PdfHelpers.StartsWithChar(parts[parts.Length - 2], '/'))
			{
				string patternName = parts[parts.Length - 2];
				foreach (DictionaryEntry item in Patterns)
				{
					if ((string)item.Key == patternName)
					{
						if (!PdfHelpers.EndsWith(colorSpace, " "))
						{
							colorSpace += " ";
						}
						colorSpace += (string)item.Value;
						return colorSpace;
					}
				}
				throw new PdfException("cannot find named pattern in context");
			}
			if (colorSpace.IndexOf("/DeviceRGB", StringComparison.Ordinal) > -1)
			{
				if (parts.Length - 5 >= 0)
				{
					red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 5]) * 255f);
					green = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 4]) * 255f);
					blue = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
				}
				else if (parts.Length == 4)
				{
					red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 4]) * 255f);
					green = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
					blue = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f);
				}
			}
			else if (colorSpace.IndexOf("/DeviceGray", StringComparison.Ordinal) > -1)
			{
				red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
				green = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
				blue = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
			}
			else if (colorSpace.IndexOf("/DeviceCMYK", StringComparison.Ordinal) > -1)
			{
				try
				{
					byte cyan = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 6]) * 255f);
					byte magenta = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 5]) * 255f);
					byte yellow = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 4]) * 255f);
					byte black = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
					byte[] rgb = document.CmykConverter.ToRgb(cyan, magenta, yellow, black);
					red = rgb[0];
					green = rgb[1];
					blue = rgb[2];
				}
				catch
				{
					red = (green = (blue = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f)));
				}
			}
			// The returned space is "/Pattern/" followed by the Patterns entry for the second-last
			// token. Because a null entry adds nothing, an unknown name gives just "/Pattern/".
			return "/Pattern/" + Patterns[parts[parts.Length - 2]]?.ToString();
		}
		switch (colorSpace)
		{
		// Components are the three tokens before the operator, scaled by 255 and truncated. For
		// example, "1 0.5 0 rg" gives (255, 127, 0). With fewer tokens, the single value is used
		// as gray; a parse failure falls back to that gray, or to black.
		case "/DeviceRGB":
			try
			{
				if (parts.Length - 4 >= 0)
				{
					red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 4]) * 255f);
					green = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
					blue = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f);
				}
				else
				{
					green = (blue = (red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f)));
				}
			}
			catch
			{
				if (parts.Length > 1)
				{
					blue = (green = (red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f)));
				}
				else
				{
					blue = (green = (red = 0));
				}
			}
			break;
		// For example, "0.5 g" gives 127 for every channel, because 127.5 is truncated.
		case "/DeviceGray":
			if (parts.Length >= 2)
			{
				green = (blue = (red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f)));
			}
			break;
		// The four tokens before the operator are scaled into bytes and converted by the
		// document's CmykConverter. If any step throws, the last operand is used as a gray level
		// instead.
		case "/DeviceCMYK":
		{
			byte cyan = 0;
			byte magenta = 0;
			byte yellow = 0;
			byte black = 0;
			try
			{
				cyan = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 5]) * 255f);
				magenta = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 4]) * 255f);
				yellow = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 3]) * 255f);
				black = (byte)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f);
				byte[] rgb = document.CmykConverter.ToRgb(cyan, magenta, yellow, black);
				red = rgb[0];
				green = rgb[1];
				blue = rgb[2];
			}
			catch
			{
				blue = (green = (red = (int)(PdfHelpers.ParseFloat(parts[parts.Length - 2]) * 255f)));
			}
			break;
		}
		default:
			// For any other space, only Separation is handled. The tint (the token before the
			// operator) goes through the space's ToRgb; other unknown spaces keep black.
			if (PdfHelpers.StartsWith(colorSpace, "/Separation"))
			{
				SeparationColorSpace separation = new SeparationColorSpace(colorSpace, document);
				double tint = PdfHelpers.ParseFloat(parts[parts.Length - 2]);
				int[] rgb = separation.ToRgb(tint);
				red = rgb[0];
				green = rgb[1];
				blue = rgb[2];
			}
			break;
		}
		red = Math.Abs(red);
		green = Math.Abs(green);
		blue = Math.Abs(blue);
		for (; red > 255; red /= 255)
		{
		}
		for (; green > 255; green /= 255)
		{
		}
		for (; blue > 255; blue /= 255)
		{
		}
		// Alpha is rounded half away from zero. For example, alpha 0.5 gives 127.5, which becomes
		// 128.
		for (alphaValue = (int)Math.Round(255.0 * alpha, MidpointRounding.AwayFromZero); alphaValue > 255; alphaValue /= 255)
		{
		}
		color = Color.FromArgb(alphaValue, red, green, blue);
		return colorSpace;
	}

	/// <summary>
	/// Tries to turn the bytes in codeBytes into one glyph. On success it appends the glyph's text,
	/// its advance (widths), its bare width (glyphWidths) and its raw bytes, advances the text
	/// matrices and clears codeBytes. On failure it returns false and leaves codeBytes as they are,
	/// so the caller's next byte joins them and a multi-byte code is tried again.
	/// </summary>
	private bool AppendGlyph(ref List<byte> codeBytes, ref List<double> widths, ref StringBuilder text, ref List<byte> rawBytes, ref byte lastByte, ref double horizontalScale, ref double verticalScale, ref List<double> glyphWidths)
	{
		ByteBuffer glyph = currentFont.LookupByte(lastByte);
		byte[] code = codeBytes.ToArray();
		uint codeValue;
		if (code.Length > 1)
		{
			// The first two bytes form a big-endian code. For example, bytes 0x30 0x42 give
			// 0x3042, which is 12354. A single byte is used as it is.
			codeValue = (uint)((code[0] << 8) + code[1]);
		}
		else
		{
			codeValue = code[0];
		}
		ushort shortCode = (ushort)codeValue;
		string encoding = currentFont.Dictionary["/Encoding"];
		// KSC encodings are mapped through KscToUnicode. The reversed BitConverter bytes put the
		// result in big-endian order on little-endian machines. Codes below 128 are kept as they
		// are, and other unmapped codes give no glyph.
		if (encoding != null && PdfHelpers.IndexOf(encoding, "/KSC") == 0)
		{
			if (IntegerMap.KscToUnicode.ContainsKey((int)shortCode))
			{
				code = BitConverter.GetBytes((ushort)IntegerMap.KscToUnicode[(int)shortCode]);
				Array.Reverse(code);
				glyph = new ByteBuffer(code, 1);
			}
			else if (shortCode < 128)
			{
				glyph = new ByteBuffer(code, 1);
			}
			else
			{
				glyph = null;
			}
		}
		else if (currentFont.Type == FontType.CIDFontType0 || currentFont.Type == FontType.CIDFontType2 || (currentFont.Type == FontType.Type0 && currentFont.DescendantFont != null && (currentFont.DescendantFont.Type == FontType.CIDFontType2 || currentFont.DescendantFont.Type == FontType.CIDFontType0)))
		{
			// For CID-keyed fonts, a byte lookup that failed falls back to a CID lookup and then
			// to the CID-system lookup. A single-byte CMap re-resolves the byte as a CID. An odd
			// byte count that found a two-byte glyph without Unicode data is rejected, so the next
			// byte can be paired with it.
			if (glyph == null)
			{
				glyph = currentFont.LookupCid(code);
				if (glyph == null && currentFont.CidToGidMap != null)
				{
					glyph = currentFont.LookupCidSystem(code);
				}
			}
			else if (currentFont.CMap != null && glyph.Data.Length == 1 && currentFont.CMap.BytesPerCode == 1)
			{
				glyph = currentFont.LookupCid(glyph.Data);
			}
			else if (codeBytes.Count % 2 != 0 && glyph.Data.Length == 2 && (currentFont.UnicodeMap == null || currentFont.CidSystemInfo == null))
			{
				glyph = null;
			}
		}
		// With neither a ToUnicode map nor a CMap, text comes from built-in tables. Identity-H
		// with an embedded descendant uses the Japan1 table for Adobe-Japan1 fonts and the
		// identity table otherwise, and only for two-byte codes inside the table. UTF-16 or UCS-2
		// encodings use the code bytes themselves.
		if (currentFont.UnicodeMap == null && (currentFont.CMap == null || currentFont.CMap.Count == 0))
		{
			if (encoding == "/Identity-H" && currentFont.DescendantFont.IsEmbedded)
			{
				PdfDictionary systemInfo = new PdfDictionary(currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
				if (systemInfo["/Registry"] == "(Adobe)" && systemInfo["/Ordering"] == "(Japan1)" && code.Length == 2)
				{
					if (shortCode < Placeholder.Japan1ToUnicode.Length)
					{
						code = BitConverter.GetBytes((ushort)Placeholder.Japan1ToUnicode[(int)shortCode]);
						Array.Reverse(code);
						glyph = new ByteBuffer(code, 1);
					}
				}
				else if (code.Length == 2 && shortCode < Placeholder.IdentityToUnicode.Length)
				{
					code = BitConverter.GetBytes(Placeholder.IdentityToUnicode[(int)shortCode]);
					Array.Reverse(code);
					glyph = new ByteBuffer(code, 1);
				}
			}
			else if (code.Length > 1 && encoding != null && (encoding.IndexOf("/UniCNS-UTF16", StringComparison.Ordinal) == 0 || encoding.IndexOf("/UniGB-UCS2", StringComparison.Ordinal) == 0))
			{
				glyph = new ByteBuffer(code, 1);
			}
		}
		if (glyph != null)
		{
			TextState.GlyphCount += glyph.CharCount;
			byte[] codeArray = codeBytes.ToArray();
			// Width comes from the code bytes. For Type0 fonts with a CIDFontType0 descendant, the
			// width of the CID-system glyph takes its place when that glyph exists.
			double width = currentFont.GetWidth(codeArray);
			if (currentFont.Type == FontType.Type0 && currentFont.DescendantFont != null && (currentFont.DescendantFont.Type == FontType.CIDFontType2 || currentFont.DescendantFont.Type == FontType.CIDFontType0))
			{
				ByteBuffer cidGlyph = currentFont.LookupCidSystem(code);
				if (cidGlyph != null && currentFont.DescendantFont.Type == FontType.CIDFontType0)
				{
					width = currentFont.GetWidth(cidGlyph.Data);
				}
			}
			// A -1 width from a TrueType font is left unscaled. Otherwise the width is converted
			// from glyph units to text space. For example, 500 units with horizontalScale 1000 and
			// FontSize 12 gives 6; CharSpacing 0.5 then makes the advance 6.5.
			if (width != -1.0 || currentFont.Type != FontType.TrueType)
			{
				width *= TextState.FontSize / horizontalScale;
			}
			double glyphWidth = width;
			width += TextState.CharSpacing;
			string glyphText = "";
			// A glyph that maps to several UTF-16 units is split when splitLigatures is set. The
			// horizontally scaled advance and the bare width are shared equally among the units,
			// so a 4-byte glyph with advance 10 records two entries of 5. Each unit's bytes also
			// replace or extend codeBytes before they go to rawBytes.
			if (glyph.Data.Length / 2 > 1 && splitLigatures)
			{
				width *= TextState.HorizontalScaling / 100.0;
				width /= glyph.Data.Length / 2;
				for (int n = 0; n < glyph.Data.Length / 2; n++)
				{
					byte[] pair = new byte[2]
					{
						glyph.Data[n * 2],
						glyph.Data[n * 2 + 1]
					};
					if (codeBytes.Count > n * 2 + 1)
					{
						codeBytes[n * 2] = pair[0];
						codeBytes[n * 2 + 1] = pair[1];
					}
					else
					{
						codeBytes.AddRange(pair);
					}
					glyphText += Encoding.BigEndianUnicode.GetString(pair);
					if (splitLigatures)
					{
						widths.Add(width * 1.0);
						glyphWidths.Add(glyphWidth / ((double)glyph.Data.Length / 2.0));
					}
				}
				if (RightToLeft && PdfHelpers.IsRightToLeft(glyphText[0]))
				{
					for (int k = glyphText.Length - 1; k >= 0; k--)
					{
						text.Append(glyphText[k]);
					}
				}
				else
				{
					text.Append(glyphText);
				}
				rawBytes.AddRange(codeBytes.ToArray());
				codeBytes.Clear();
			}
			else
			{
				// Picks the text decoding: the code bytes as UTF-16 for an unsplit multi-unit
				// glyph, the glyph data as UTF-16 for two or more bytes (except UniKS-UTF16-H,
				// which uses the code bytes), and UTF-8 for a single byte.
				if (!splitLigatures && glyph.Data.Length > 2)
				{
					glyphText = Encoding.BigEndianUnicode.GetString(codeArray);
				}
				else if (glyph.Data.Length > 1)
				{
					glyphText = ((encoding == null || !(encoding == "/UniKS-UTF16-H")) ? Encoding.BigEndianUnicode.GetString(glyph.Data) : Encoding.BigEndianUnicode.GetString(codeArray));
				}
				else
				{
					glyphText = Encoding.UTF8.GetString(glyph.Data);
				}
				// Word spacing applies only to a glyph that decodes to exactly one space. The 00
				// A0 glyph is turned into a space after this check, so it gets no word spacing.
				if (glyphText == " ")
				{
					width += TextState.WordSpacing;
				}
				if (glyph.Data.Length > 1 && glyph.Data[0] == 0 && glyph.Data[1] == 160)
				{
					glyphText = " ";
				}
				// Tz scaling is applied to the full advance, including character and word spacing,
				// before both the render matrix and the line offset move by it.
				width *= TextState.HorizontalScaling / 100.0;
				textRenderMatrix = textRenderMatrix.TranslateX(width);
				textLineMatrix = textLineMatrix.TranslateX(width);
				char previous = ((text.Length == 0) ? ' ' : text[text.Length - 1]);
				// A space right after one of the five special characters is dropped. Its advance
				// is added to the previous width entry, so widths keeps one entry per character of
				// text. The ref codeBytes is replaced by a new list.
				if (glyphText == " " && (previous == ligatureFl || previous == ligatureFi || previous == ligatureFf || previous == ligatureFfi || previous == ligatureFfl))
				{
					glyphText = "";
					codeBytes = new List<byte>();
					widths[widths.Count - 1] += width;
				}
				else
				{
					widths.Add(width * 1.0);
					glyphWidths.Add(glyphWidth);
				}
				text.Append(glyphText);
				// For raw bytes, UTF-8-ordered fonts keep only the low byte of a 00xx glyph,
				// ZapfDingbats keeps the glyph data, and all other fonts keep the original code
				// bytes.
				if (currentFont.CidSystemInfo != null && currentFont.CidSystemInfo["/Ordering"] == "(UTF-8)" && glyph.Data.Length == 2 && glyph.Data[0] == 0)
				{
					rawBytes.Add(glyph.Data[1]);
				}
				else if (currentFont.BaseFontName == "/ZapfDingbats")
				{
					rawBytes.AddRange(glyph.Data);
				}
				else
				{
					rawBytes.AddRange(codeBytes.ToArray());
				}
				codeBytes.Clear();
			}
		}
		return glyph != null;
	}

	/// <summary>
	/// Handles state, matrix and text-showing operators. Quote-style and line-movement operators
	/// are first rewritten into simpler ones. Tj and TJ strings are then scanned byte by byte
	/// through AppendGlyph, and the method returns a TextSegment with the glyph text, widths,
	/// adjustments and start and end matrices. It returns null when nothing is shown, except that
	/// cm returns any path that was in progress.
	/// </summary>
	private TextSegment ProcessTextCommand(ContentCommand command, bool textFlag)
	{
		string originalText = command.Text;
		Trace(originalText);
		string[] array = command.Text.Split(' ');
		// T* is rewritten as a Td that moves down by the leading. For example, with Leading 14 the
		// text becomes "0 -14 Td".
		if (command.Type == EntryKind.NextLine)
		{
			command = default(StringEntry38);
			command.Text = "0 " + (TextState.Leading * -1.0).ToString(CultureInfo.InvariantCulture) + " Td";
			array = command.Text.Split(' ');
		}
		// TD sets Leading to the negated ty and renames the last token to Td in array, so the Td
		// handling below reads the same numbers.
		if (command.Type == EntryKind.MoveTextSetLeading)
		{
			command = default(StringEntry38);
			TextState.Leading = -1f * PdfHelpers.ParseFloat(array[array.Length - 2]);
			array[array.Length - 1] = "Td";
		}
		switch (command.Type)
		{
		case EntryKind.SaveState:
			// The snapshot keeps the current matrix, clones of both states and the current font,
			// so q can be undone by the matching Q.
			savedStates.Add(new SavedState(currentMatrix.Clone(), TextState.Clone(), GraphicsState.Clone(), currentFont));
			break;
		case EntryKind.RestoreState:
			if (savedStates.Count != 0)
			{
				SavedState saved = savedStates[savedStates.Count - 1];
				currentMatrix = saved.Matrix.Clone();
				// The clip list is rebuilt as a new list from the saved paths. Clips added after
				// this Q then go into a list that is not the snapshot's list.
				GraphicsState.ClipPaths = new List<GraphicsPath>();
				GraphicsState.ClipPaths.AddRange(saved.ClipPaths.ToArray());
				currentFont = saved.Font;
				GraphicsState.OverprintMode = saved.OverprintMode;
				GraphicsState.Smoothness = saved.Smoothness * 1.0;
				GraphicsState.AlphaIsShape = saved.AlphaIsShape;
				GraphicsState.Flatness = saved.Flatness;
				GraphicsState.StrokeAdjust = saved.StrokeAdjust;
				if (saved.BlendMode != null)
				{
					GraphicsState.BlendMode = new string(saved.BlendMode.ToCharArray());
				}
				else
				{
					GraphicsState.BlendMode = null;
				}
				GraphicsState.Overprint = saved.Overprint;
				GraphicsState.OverprintFill = saved.OverprintFill;
				GraphicsState.FillAlpha = saved.FillAlpha;
				GraphicsState.StrokeAlpha = saved.StrokeAlpha;
				GraphicsState.LineCap = saved.LineCap;
				GraphicsState.DashPattern = saved.DashPattern;
				GraphicsState.LineJoin = saved.LineJoin;
				GraphicsState.MiterLimit = saved.MiterLimit;
				GraphicsState.LineWidth = (float)(saved.LineWidth * 1.0);
				GraphicsState.FillColor = Color.FromArgb(saved.FillColor.A, saved.FillColor);
				GraphicsState.StrokeColor = Color.FromArgb(saved.StrokeColor.A, saved.StrokeColor);
				GraphicsState.StrokeColorSpace = saved.StrokeColorSpace;
				GraphicsState.FillColorSpace = saved.FillColorSpace;
				TextState.FontSize = saved.FontSize * 1.0;
				TextState.CharSpacing = saved.CharSpacing * 1.0;
				// Marks the text state as changed so the next segment built from it reflects the
				// restored values.
				TextState.Changed = true;
				TextState.RenderMode = saved.RenderMode * 1.0;
				TextState.HorizontalScaling = saved.HorizontalScaling * 1.0;
				TextState.Leading = saved.Leading * 1.0;
				TextState.Rise = saved.Rise * 1.0;
				TextState.WordSpacing = saved.WordSpacing * 1.0;
				TextState.FillText = saved.FillText;
				savedStates.RemoveAt(savedStates.Count - 1);
			}
			break;
		// Reads "a b c d e f cm" from the last seven tokens. The translation (e, f) is mapped
		// through the old matrix to become the new origin. The old translation is zeroed before
		// the linear parts are multiplied, so only the mapped point ends up as the translation.
		case EntryKind.ConcatMatrix:
			if (array.Length >= 7)
			{
				Matrix2 matrix = new Matrix2();
				matrix[0, 0] = PdfHelpers.ParseFloat(array[array.Length - 7]);
				matrix[0, 1] = PdfHelpers.ParseFloat(array[array.Length - 6]);
				matrix[1, 0] = PdfHelpers.ParseFloat(array[array.Length - 5]);
				matrix[1, 1] = PdfHelpers.ParseFloat(array[array.Length - 4]);
				double tx = PdfHelpers.ParseFloat(array[array.Length - 3]);
				double ty = PdfHelpers.ParseFloat(array[array.Length - 2]);
				double originX = currentMatrix[2, 0] * 1.0;
				double originY = currentMatrix[2, 1] * 1.0;
				double translatedX = 0.0;
				double translatedY = 0.0;
				PdfPoint point = new PdfPoint(tx, ty);
				PdfPoint transformed = currentMatrix.Transform(point);
				translatedX = transformed.X;
				translatedY = transformed.Y;
				currentMatrix[2, 1] = 0.0;
				currentMatrix[2, 0] = 0.0;
				if (IsRotated)
				{
					// Rotated pages place the origin with the matrix angle and scale instead of a
					// full transform; at -90 degrees the vertical offset is negated.
					double offsetX = tx * PdfHelpers.Cos(currentMatrix.Angle) + ty * PdfHelpers.Sin(currentMatrix.Angle);
					double offsetY = ty * PdfHelpers.Cos(currentMatrix.Angle) + tx * PdfHelpers.Sin(currentMatrix.Angle);
					offsetX *= currentMatrix.ScaleX;
					offsetY *= currentMatrix.ScaleY;
					if (currentMatrix.Angle == -90.0)
					{
						offsetY = 0.0 - offsetY;
					}
					currentMatrix = matrix * currentMatrix;
					currentMatrix[2, 0] = originX + offsetX;
					currentMatrix[2, 1] = originY + offsetY;
				}
				else
				{
					currentMatrix = matrix * currentMatrix;
					currentMatrix[2, 0] = translatedX * 1.0;
					currentMatrix[2, 1] = translatedY * 1.0;
				}
				// Tokens before the seven are joined again and passed back through this method
				// with the same command kind; that call acts only if they still form at least
				// seven tokens.
				if (array.Length > 7)
				{
					string remaining = "";
					for (int i = 0; i < array.Length - 7; i++)
					{
						remaining += array[i] + " ";
					}
					command.Text = remaining.Trim();
					ProcessTextCommand(command, textFlag);
				}
				textLineMatrix = new Matrix2();
				// A path in progress is returned as finished, and a new empty path is started
				// under the new matrix, so later path operators use the updated transform.
				if (CurrentStream != null)
				{
					TextSegment finished = CurrentStream.Clone();
					CurrentStream = new TextSegment(currentMatrix.Clone(), GraphicsState.Clone(), TextState.Clone(), "", PdfHelpers.DrawFlags.Path);
					return finished;
				}
				return null;
			}
			return null;
		case EntryKind.RenderMode:
			TextState.RenderMode = PdfHelpers.ParseFloat(array[array.Length - 2]);
			// Only render mode 0 counts as filled text.
			TextState.FillText = PdfHelpers.ParseInt(array[array.Length - 2]) == 0;
			break;
		case EntryKind.CharSpacing:
			TextState.CharSpacing = PdfHelpers.ParseFloat(array[array.Length - 2]);
			break;
		case EntryKind.HorizontalScaling:
			TextState.HorizontalScaling = PdfHelpers.ParseFloat(array[array.Length - 2]);
			break;
		case EntryKind.WordSpacing:
			TextState.WordSpacing = PdfHelpers.ParseFloat(array[array.Length - 2]);
			break;
		case EntryKind.Leading:
			TextState.Leading = PdfHelpers.ParseFloat(array[array.Length - 2]);
			break;
		case EntryKind.Rise:
			TextState.Rise = PdfHelpers.ParseFloat(array[array.Length - 2]);
			break;
		// For "/F1 12 Tf", the key is the third-last token and the size the second-last. An
		// unknown key still updates the size but keeps the previous font.
		case EntryKind.Font:
			if (array.Length >= 3)
			{
				Trace(command.Text);
				string fontKey = array[array.Length - 3];
				TextState.FontSize = PdfHelpers.ParseFloat(array[array.Length - 2]);
				if (fonts != null && fonts.ContainsKey(fontKey))
				{
					currentFont = fonts[fontKey];
				}
			}
			break;
		case EntryKind.TextMatrix:
			if (array.Length >= 7)
			{
				if (TextMatrix == null)
				{
					TextMatrix = new Matrix2();
				}
				TextMatrix[0, 0] = PdfHelpers.ParseFloat(array[array.Length - 7]);
				TextMatrix[0, 1] = PdfHelpers.ParseFloat(array[array.Length - 6]);
				TextMatrix[1, 0] = PdfHelpers.ParseFloat(array[array.Length - 5]);
				TextMatrix[1, 1] = PdfHelpers.ParseFloat(array[array.Length - 4]);
				// Tm replaces all six entries and clears the line offset, so the next show starts
				// exactly at the new matrix.
				TextMatrix[2, 0] = PdfHelpers.ParseFloat(array[array.Length - 3]);
				TextMatrix[2, 1] = PdfHelpers.ParseFloat(array[array.Length - 2]);
				textLineMatrix = new Matrix2();
			}
			break;
		case EntryKind.MoveText:
			if (array.Length >= 3)
			{
				if (TextMatrix == null)
				{
					TextMatrix = new Matrix2();
				}
				// Td moves the origin by (tx, ty) mapped through the linear part of the text
				// matrix. For example, with a = d = 2 and b = c = 0, "10 5 Td" adds 20 to e and 10
				// to f.
				double moveX = PdfHelpers.ParseFloat(array[array.Length - 3]);
				double moveY = PdfHelpers.ParseFloat(array[array.Length - 2]);
				Matrix2 textMatrix = TextMatrix;
				textMatrix[2, 0] = textMatrix[2, 0] + (moveX * TextMatrix[0, 0] + moveY * TextMatrix[1, 0]);
				textMatrix = TextMatrix;
				textMatrix[2, 1] = textMatrix[2, 1] + (moveY * TextMatrix[1, 1] + moveX * TextMatrix[0, 1]);
				textLineMatrix = new Matrix2();
			}
			break;
		case EntryKind.SetSpacingNextLineShowText:
		{
			// Handles aw ac (string) ". For example, 0 1 (Hi there) " sends "0 Tw" and "1 Tc". The
			// tokens from the third on are then joined, the final quote and its trailing space are
			// dropped and ' is appended, giving "(Hi there) '", which is processed as a '
			// operator.
			int openIndex = command.Text.IndexOf('(');
			int closeIndex = command.Text.LastIndexOf(')');
			if (openIndex > 0 && closeIndex > 0)
			{
				array = (command.Text.Substring(0, openIndex) + " " + command.Text.Substring(openIndex, closeIndex - openIndex + 1) + " " + command.Text.Substring(closeIndex + 1)).Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			}
			ContentCommand wordSpacing = default(StringEntry32);
			wordSpacing.Text = array[0] + " Tw";
			ProcessCommand(wordSpacing, textFlag, false);
			ContentCommand charSpacing = default(StringEntry31);
			charSpacing.Text = array[1] + " Tc";
			ProcessCommand(charSpacing, textFlag, false);
			command = default(StringEntry44);
			string showText = "";
			for (int k = 2; k < array.Length; k++)
			{
				showText = showText + array[k] + " ";
			}
			command.Text = showText.Substring(0, showText.Length - 2) + "'";
			return ProcessCommand(command, textFlag, false);
		}
		// A ' operator runs T* and then becomes a Tj. For example, "(Hi there) '" becomes "(Hi
		// there) Tj".
		case EntryKind.NextLineShowText:
		{
			ContentCommand nextLine = default(StringEntry41);
			nextLine.Text = "T*";
			ProcessCommand(nextLine, textFlag, false);
			string quoted = command.Text;
			command = default(StringEntry42);
			command.Text = quoted.Substring(0, quoted.Length - 1) + "Tj";
			break;
		}
		}
		if (command.Type == EntryKind.ShowText || command.Type == EntryKind.ShowTextArray)
		{
			command.Text = NormalizeTextOperand(command.Text);
			StringBuilder text = new StringBuilder();
			List<double> widths = new List<double>();
			List<double> glyphWidths = new List<double>();
			List<double> adjustments = new List<double>();
			TextState.GlyphCount = 0;
			if (TextMatrix == null)
			{
				TextMatrix = new Matrix2();
			}
			if (textLineMatrix == null)
			{
				textLineMatrix = new Matrix2();
			}
			// The render matrix is the text matrix times the current matrix, shifted by the line
			// offset, rotated about the page centre when the page is rotated, and raised by the
			// text rise.
			textRenderMatrix = TextMatrix.Clone() * currentMatrix.Clone();
			textRenderMatrix = textRenderMatrix.Translate(textLineMatrix[2, 0], textLineMatrix[2, 1]);
			if (rotation != 0)
			{
				textRenderMatrix = textRenderMatrix.Rotate(rotationCenterX, rotationCenterY, rotation);
			}
			textRenderMatrix = textRenderMatrix.Translate(0.0, TextState.Rise * 1.0);
			textStartMatrix = textRenderMatrix.Clone();
			// Glyph-space scale from the font matrix, rounded to four digits. For example, 0.001
			// gives 1000; widths, ascent and descent are divided by it.
			double horizontalScale = Math.Round(1.0 / currentFont.FontMatrix[0, 0], 4);
			double verticalScale = Math.Round(1.0 / currentFont.FontMatrix[1, 1], 4);
			TextState.Ascent = currentFont.GetAscent() / verticalScale * TextState.FontSize;
			TextState.Descent = currentFont.GetDescent() / verticalScale * TextState.FontSize;
			TextState.AverageWidth = currentFont.GetAverageWidth() / horizontalScale * TextState.FontSize;
			List<byte> codeBytes = new List<byte>();
			List<byte> rawBytes = new List<byte>();
			bool inLiteral = false;
			bool inHex = false;
			bool afterString = command.Type == EntryKind.ShowTextArray;
			byte current = 0;
			// Fixed at true, so space bytes are always passed on as glyph codes.
			bool keepSpaces = true;
			int length = command.Text.Length;
			for (int position = 0; position < command.Text.Length; position++)
			{
				char c = command.Text[position];
				if (!inHex && !inLiteral && c == '(')
				{
					inLiteral = true;
				}
				else if (!inHex && !inLiteral && c == '<')
				{
					inHex = true;
				}
				else
				{
					if (inHex)
					{
						// Hex strings are read two digits at a time, with one space between the
						// digits allowed. Text that is not hex gives byte 0. '>' discards any
						// leftover partial code and moves on to any spacing numbers that follow.
						if (c == '>')
						{
							codeBytes.Clear();
							inHex = false;
							afterString = true;
						}
						else if (c != ' ' && position < length - 1)
						{
							string hexDigits;
							if (command.Text[position + 1] == ' ')
							{
								hexDigits = c + command.Text[position + 2].ToString();
								position++;
							}
							else
							{
								hexDigits = c + command.Text[position + 1].ToString();
							}
							try
							{
								current = byte.Parse(hexDigits, NumberStyles.AllowHexSpecifier);
								position++;
							}
							catch
							{
								current = 0;
							}
						}
						else if (c == ' ')
						{
							continue;
						}
					}
					else if (inLiteral)
					{
						// Escapes are tried as three octal digits first, then two, then one, and
						// finally as the escaped character itself. For example, "\101" gives 65,
						// "\12x" falls back to "12", which is 10, and "\n" gives the byte for 'n'.
						if (c == '\\')
						{
							try
							{
								string escape = command.Text.Substring(position + 1, 3);
								if (char.IsDigit(escape[0]))
								{
									int octal = Convert.ToInt32(escape, 8);
									if (octal > 255)
									{
										throw new Exception("out of range");
									}
									current = Convert.ToByte(octal);
									position += 3;
								}
								else
								{
									current = Convert.ToByte(escape[0]);
									position++;
								}
							}
							catch
							{
								try
								{
									string twoDigits = command.Text[position + 1].ToString() + command.Text[position + 2];
									current = Convert.ToByte(Convert.ToInt32(twoDigits, 8));
									position += 2;
								}
								catch
								{
									string oneDigit = command.Text[position + 1].ToString();
									try
									{
										current = Convert.ToByte(Convert.ToInt32(oneDigit, 8));
										position++;
									}
									catch
									{
										if (oneDigit.Length == 1)
										{
											current = Convert.ToByte(oneDigit[0]);
											position++;
										}
										else
										{
											throw new Exception("can not decode string (length is too long)" + oneDigit);
										}
									}
								}
							}
						}
						else if (c == ')')
						{
							// At the end of a literal string, one leftover byte is padded with a
							// leading zero and tried as a two-byte code; two or more leftover
							// bytes are tried as they are.
							if (codeBytes.Count == 1)
							{
								codeBytes.Insert(0, 0);
								AppendGlyph(ref codeBytes, ref widths, ref text, ref rawBytes, ref current, ref horizontalScale, ref verticalScale, ref glyphWidths);
							}
							else if (codeBytes.Count > 1)
							{
								AppendGlyph(ref codeBytes, ref widths, ref text, ref rawBytes, ref current, ref horizontalScale, ref verticalScale, ref glyphWidths);
							}
							inLiteral = false;
							codeBytes.Clear();
							afterString = true;
						}
						else
						{
							current = Convert.ToByte(c);
						}
					}
					// After a string ends, text up to the next '(', '<' or ']' is read as TJ
					// spacing. The loop stops on that delimiter, and the delimiter opens the next
					// string, so the outer loop then moves on to the first byte inside it.
					if (afterString)
					{
						string spacing = "";
						for (position++; position < command.Text.Length && command.Text[position] != '(' && command.Text[position] != '<' && command.Text[position] != ']'; position++)
						{
							spacing += command.Text[position];
						}
						if (position < command.Text.Length && (command.Text[position] == '(' || command.Text[position] == '<' || command.Text[position] == ']') && spacing.Length > 0)
						{
							double adjustment = 0.0;
							spacing = spacing.Trim();
							while (spacing.IndexOf("  ", StringComparison.Ordinal) > -1)
							{
								spacing = spacing.Replace("  ", " ");
							}
							if (spacing.Length > 0)
							{
								string[] numbers = spacing.Split(' ');
								foreach (string number in numbers)
								{
									adjustment += PdfHelpers.ParseFloat(number);
								}
								// Adjustments are in thousandths of text space. For example, -250
								// with FontSize 10 and 100% scaling gives -2.5.
								adjustment /= 1000.0;
								adjustment *= TextState.HorizontalScaling / 100.0 * TextState.FontSize;
							}
							// An adjustment before any glyph moves the start position, so -2.5
							// shifts the start right by 2.5. Later adjustments belong to the last
							// glyph so far, and gaps are filled with zeros so adjustments lines up
							// with widths.
							if (widths.Count == 0)
							{
								textStartMatrix = textStartMatrix.TranslateX(0.0 - adjustment);
							}
							else if (adjustments.Count == widths.Count)
							{
								adjustments[adjustments.Count - 1] += adjustment;
							}
							else
							{
								for (int fill = adjustments.Count; fill < widths.Count; fill++)
								{
									adjustments.Add(0.0);
								}
								adjustments[adjustments.Count - 1] = adjustment;
							}
						}
						if (position < command.Text.Length && command.Text[position] == '(')
						{
							inLiteral = true;
						}
						if (position < command.Text.Length && command.Text[position] == '<')
						{
							inHex = true;
						}
						afterString = false;
					}
					else if ((inLiteral || inHex) && (current != 32 || codeBytes.Count != 0 || keepSpaces))
					{
						codeBytes.Add(current);
						AppendGlyph(ref codeBytes, ref widths, ref text, ref rawBytes, ref current, ref horizontalScale, ref verticalScale, ref glyphWidths);
					}
				}
			}
			Trace(text.ToString());
			if (text.Length == 0)
			{
				return null;
			}
			// Counts the raw bytes expected for the text: one per space and two for every other
			// character.
			int expectedBytes = 0;
			for (int charIndex = 0; charIndex < text.Length; charIndex++)
			{
				if (text[charIndex] == ' ')
				{
					expectedBytes++;
				}
				else
				{
					expectedBytes += 2;
				}
			}
			StringBuilder decoded = new StringBuilder();
			bool isSymbolic = currentFont.IsSymbolic;
			// For non-symbolic fonts without a ToUnicode map whose raw bytes cover the text, each
			// non-space character is decoded again from its two raw bytes as UTF-16. Identity-H
			// fonts with an Adobe-Japan1 descendant keep the character already decoded.
			if (currentFont.Dictionary["/ToUnicode"] == null && rawBytes.Count > 0 && rawBytes.Count >= expectedBytes && !isSymbolic)
			{
				int byteIndex = 0;
				for (int decodeIndex = 0; decodeIndex < text.Length; decodeIndex++)
				{
					char decodedChar = text[decodeIndex];
					if (decodedChar != ' ')
					{
						byte[] pair = new byte[2] { rawBytes[byteIndex], rawBytes[byteIndex + 1] };
						if (currentFont.Dictionary["/Encoding"] == "/Identity-H" && currentFont.DescendantFont != null)
						{
							PdfDictionary systemInfo = new PdfDictionary(currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
							decodedChar = ((!(systemInfo["/Registry"] == "(Adobe)") || !(systemInfo["/Ordering"] == "(Japan1)")) ? Encoding.BigEndianUnicode.GetString(pair)[0] : text[decodeIndex]);
						}
						else
						{
							decodedChar = Encoding.BigEndianUnicode.GetString(pair)[0];
						}
						decoded.Append(decodedChar);
						byteIndex += 2;
					}
					else
					{
						decoded.Append(decodedChar);
						byteIndex += 2;
					}
				}
				text = decoded;
			}
			if (adjustments != null)
			{
				for (int fillIndex = adjustments.Count; fillIndex < widths.Count; fillIndex++)
				{
					adjustments.Add(0.0);
				}
			}
			// The summed adjustments move both matrices. For example, a total of -2.5 shifts them
			// right by 2.5, so the next show starts after the kerned run.
			if (adjustments != null && adjustments.Count > 0)
			{
				double totalAdjustment = 0.0;
				for (int sumIndex = 0; sumIndex < adjustments.Count; sumIndex++)
				{
					totalAdjustment += adjustments[sumIndex];
				}
				textLineMatrix = textLineMatrix.TranslateX(0.0 - totalAdjustment);
				textRenderMatrix = textRenderMatrix.TranslateX(0.0 - totalAdjustment);
			}
			TextSegment result = new TextSegment(textStartMatrix, textRenderMatrix, text.ToString(), TextState, GraphicsState, currentFont, widths, glyphWidths, adjustments, rawBytes);
			TextState.Changed = false;
			return result;
		}
		return null;
	}

	/// <summary>
	/// Normalizes Tj and TJ text for the byte scanner. Escaped parentheses inside literal strings
	/// are re-escaped as octal \050 and \051, so the scanner's first ')' always ends the string.
	/// Hex strings are kept with their whitespace removed. The result is "[...]TJ" or "(...)Tj";
	/// other text gives an empty string.
	/// </summary>
	private string NormalizeTextOperand(string operand)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (PdfHelpers.EndsWith(operand, "TJ"))
		{
			// Keeps everything from the first '['. It then drops the bracket, the "TJ" and the
			// closing ']', and prefixes "()" when the array starts with a number so that every
			// spacing value follows a string.
			operand = operand.Substring(PdfHelpers.IndexOf(operand, "["));
			operand = operand.Substring(1, operand.Length - 3).Trim();
			operand = operand.Substring(0, operand.Length - 1).Trim();
			if (!PdfHelpers.StartsWithChar(operand, '(') && !PdfHelpers.StartsWithChar(operand, '<'))
			{
				operand = "()" + operand;
			}
			stringBuilder.Append("[");
			string segment = "";
			string spacing = "";
			bool numbersFailed = false;
			int maxIterations = operand.Length * 2;
			int iterations = 0;
			while (operand.Length > 0)
			{
				if (!numbersFailed && PdfHelpers.StartsWithChar(operand, '<'))
				{
					segment = operand.Substring(0, PdfHelpers.IndexOf(operand, ">") + 1);
					operand = operand.Substring(PdfHelpers.IndexOf(operand, ">") + 1);
					int literalIndex = PdfHelpers.IndexOf(operand, "(");
					int hexIndex = PdfHelpers.IndexOf(operand, "<");
					if (literalIndex == -1 && hexIndex == -1)
					{
						spacing = operand.Trim();
						operand = "";
					}
					else if (literalIndex > -1 && (hexIndex == -1 || literalIndex < hexIndex))
					{
						spacing = operand.Substring(0, PdfHelpers.IndexOf(operand, "("));
						operand = operand.Substring(PdfHelpers.IndexOf(operand, "("));
					}
					else if (hexIndex > -1 && (literalIndex == -1 || hexIndex < literalIndex))
					{
						spacing = operand.Substring(0, PdfHelpers.IndexOf(operand, "<"));
						operand = operand.Substring(PdfHelpers.IndexOf(operand, "<"));
					}
				}
				else
				{
					// A literal runs to the next ')', which may be an escaped one. If the text
					// before the next string fails to parse as numbers, the loop continues with
					// segment kept, so the next pass extends it to the following ')'. For example,
					// "(a\)b) -120 (c)" ends up as the segment "(a\051b)".
					segment += operand.Substring(0, PdfHelpers.IndexOf(operand, ")") + 1);
					operand = operand.Substring(PdfHelpers.IndexOf(operand, ")") + 1);
					int nextLiteral = PdfHelpers.IndexOf(operand, "(");
					int nextHex = PdfHelpers.IndexOf(operand, "<");
					if (nextLiteral == -1 && nextHex == -1)
					{
						spacing = operand.Trim();
						operand = "";
					}
					else if (nextLiteral > -1 && (nextHex == -1 || nextLiteral < nextHex))
					{
						spacing = operand.Substring(0, PdfHelpers.IndexOf(operand, "(")).Trim();
						if (spacing.Length > 0)
						{
							string[] numbers = spacing.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							double sum = 0.0;
							try
							{
								foreach (string value in numbers)
								{
									sum += PdfHelpers.ParseFloat(value);
								}
							}
							catch
							{
								numbersFailed = true;
								if (++iterations > maxIterations)
								{
									stringBuilder.Append(segment).Append(operand);
									break;
								}
								continue;
							}
						}
						numbersFailed = false;
						operand = operand.Substring(PdfHelpers.IndexOf(operand, "("));
					}
					else if (nextHex > -1 && (nextLiteral == -1 || nextHex < nextLiteral))
					{
						spacing = operand.Substring(0, PdfHelpers.IndexOf(operand, "<")).Trim();
						if (spacing.Length > 0)
						{
							string[] numbers = spacing.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							double sum = 0.0;
							try
							{
								foreach (string value in numbers)
								{
									sum += PdfHelpers.ParseFloat(value);
								}
							}
							catch
							{
								numbersFailed = true;
								if (++iterations > maxIterations)
								{
									stringBuilder.Append(segment).Append(operand);
									break;
								}
								continue;
							}
						}
						numbersFailed = false;
						operand = operand.Substring(PdfHelpers.IndexOf(operand, "<"));
					}
					// Strips the outer parentheses, unescapes any escaped parentheses and escapes
					// every parenthesis again as octal.
					segment = segment.Substring(1, segment.Length - 2);
					segment = segment.Replace("\\(", "(").Replace("\\)", ")");
					segment = segment.Replace("(", "\\050").Replace(")", "\\051");
					segment = "(" + segment + ")";
				}
				stringBuilder.Append(segment).Append(spacing);
				segment = "";
				spacing = "";
				iterations++;
				// Limits the loop to twice the operand length. The unparsed rest is then copied as
				// it is, so text that never resolves into strings and numbers cannot loop forever.
				if (iterations > maxIterations)
				{
					stringBuilder.Append(operand);
					break;
				}
			}
			stringBuilder.Append("]TJ");
		}
		else if (PdfHelpers.EndsWith(operand, "Tj"))
		{
			// For Tj, a literal is taken from its first '(' and re-escaped the same way as in TJ.
			// A hex string is taken from its '<' and has spaces and line breaks removed.
			operand = operand.Substring(0, operand.Length - 2).Trim();
			if (PdfHelpers.EndsWithChar(operand, ')'))
			{
				int openIndex = PdfHelpers.IndexOf(operand, "(");
				if (openIndex > -1)
				{
					operand = operand.Substring(openIndex);
				}
				operand = operand.Substring(1, operand.Length - 2);
				operand = operand.Replace("\\(", "(").Replace("\\)", ")");
				operand = operand.Replace("(", "\\050").Replace(")", "\\051");
				stringBuilder.Length = 0;
				stringBuilder.Append("(").Append(operand).Append(")Tj");
			}
			else
			{
				int hexStart = operand.IndexOf('<');
				if (hexStart > 0)
				{
					operand = operand.Substring(hexStart);
				}
				operand = operand.Replace(" ", "").Replace("\r", "").Replace("\n", "");
				stringBuilder.Length = 0;
				stringBuilder.Append(operand).Append("Tj");
			}
		}
		return stringBuilder.ToString();
	}

	private static void Trace(string message)
	{
	}
}
