/*
 * Runs a page's content-stream operators one at a time against a running graphics and text state,
 * and returns a TextSegment whenever an operator completes something drawable: a painted path, a
 * shading fill or a run of shown text. ProcessOperation sends each item to path, colour or text
 * handling by its Kind. Path operators pile up in PendingRun until a paint operator or n emits
 * them. Clip operators add outlines to CurrentStyle.Paths, and q/Q save and restore the whole
 * state on stateStack. Text-showing operators are normalised, scanned byte by byte and decoded
 * through DecodeCharacter with the current font. All state lives in fields, so operators must
 * arrive in stream order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;

internal class ContentInterpreter
{
	#region Fields
	/// <summary>
	/// When set, cm shifts the origin by the operand offset rotated and scaled by hand, instead of
	/// taking the offset mapped through the current matrix.
	/// </summary>
	public bool PreserveTextMatrix;

	/// <summary>
	/// Page box edges. They are handed to PathConverter.BuildPath and, multiplied by scaleX and
	/// scaleY, form the page rectangle that an even-odd clip is compared with.
	/// </summary>
	private double left;

	private double bottom;

	private double right;

	private double top;

	/// <summary>
	/// Passed through unchanged to PathConverter.BuildPath, together with pathScale and rotation.
	/// </summary>
	private double pathOffset;

	private double scaleX;

	private double scaleY;

	private double pathScale;

	/// <summary>
	/// Used with rotation, when that is non-zero, to rotate the text render matrix in
	/// ProcessTextOperation.
	/// </summary>
	private double pageWidth;

	private double pageHeight;

	private int rotation;

	private PdfDocument document;

	/// <summary>
	/// Path under construction: the path operators seen so far, one per CRLF-terminated line. Any
	/// paint operator or n turns it into a result and sets it back to null.
	/// </summary>
	internal TextSegment PendingRun;

	public static bool SharedFlag;

	/// <summary>
	/// Looked up by name when a gs operator is applied.
	/// </summary>
	public Hashtable GraphicsStates;

	/// <summary>
	/// Each value is either an object reference or an inline "&lt;&lt;...&gt;&gt;" dictionary; an
	/// sh operator accepts nothing else.
	/// </summary>
	public Hashtable Shadings; //ShadingPattern.  the name of the shading dictionary

	public Hashtable Patterns; //Pattern.  the name and path of the pattern.

	/// <summary>
	/// Snapshot of renderMatrix where a text show begins. TJ adjustments that come before the first
	/// glyph move it.
	/// </summary>
	private Matrix2 startMatrix;

	/// <summary>
	/// Text-space-to-device matrix for the glyph being decoded; DecodeCharacter advances it by each
	/// glyph's width.
	/// </summary>
	private Matrix2 renderMatrix;

	/// <summary>
	/// Offset built up within the current text line. BT, Td, Tm and cm reset it; every decoded
	/// glyph advances it, so the next show operator starts after the previous one.
	/// </summary>
	internal Matrix2 lineMatrix;

	internal Matrix2 TextMatrix;

	/// <summary>
	/// Set by W or W* when no path is pending yet. The next fill or stroke consumes it and turns
	/// its path into a clip outline as well.
	/// </summary>
	private bool pendingWindingClip;

	private bool pendingEvenOddClip;

	/// <summary>
	/// When true, c, v and y operators are dropped and never reach PendingRun.
	/// </summary>
	internal bool IgnoreCurves = false;

	/// <summary>
	/// When true, a glyph that decodes to several characters starting with a right-to-left one is
	/// written in reverse order.
	/// </summary>
	internal bool ReverseRtlText = false;

	// The page reader's settings (images skipped, font metrics skipped, layout kept) handed on to
	// the interpreter; no step of the interpreter reads them yet.
	internal bool SkipImages;

	internal bool SkipMetrics;

	internal bool UseLayout;

	/// <summary>
	/// Fonts by resource name. Tf switches currentFont only when the name is a key here.
	/// </summary>
	private Dictionary<string, PdfFont> fonts;

	private PdfFont currentFont;

	/// <summary>
	/// Operator kinds handled by ProcessColorOperation. Their labels also get a space inserted
	/// before each '/'.
	/// </summary>
	private UniqueSet<ItemKind> colorOperators;

	/// <summary>
	/// Operator kinds handled by ProcessGraphicsOperation, unless ProcessOperation is called with c
	/// set.
	/// </summary>
	private UniqueSet<ItemKind> graphicsOperators;

	public bool TwoByteCodes = true;

	public GradientOptions TextOptions = new GradientOptions();

	public GraphicsStyle CurrentStyle = new GraphicsStyle();

	public const double UpperRatio = 0.44999998807907104;

	public const double LowerRatio = 0.3100000023841858;

	/// <summary>
	/// q/Q snapshots; the last element is the most recent q.
	/// </summary>
	private List<RenderState> stateStack = new List<RenderState>();

	/// <summary>
	/// Current transformation matrix. cm changes it, Q restores it, and it is combined with
	/// TextMatrix for every text show.
	/// </summary>
	private Matrix2 currentMatrix = new Matrix2();
	#endregion

	/// <summary>
	/// Hands out a clone, so the caller's changes do not reach the interpreter's matrix.
	/// </summary>
	public Matrix2 GetCurrentMatrix()
	{
		return this.currentMatrix.Clone();
	}

	public void SetCurrentMatrix(Matrix2 a)
	{
		this.currentMatrix = a.Clone();
	}

	/// <summary>
	/// Called at BT. A fresh text matrix and line matrix mean each text object starts positioned by
	/// its own Tm or Td.
	/// </summary>
	public void BeginText()
	{
		TraceOperation("BT");
		this.TextMatrix = new Matrix2();
		this.lineMatrix = new Matrix2();
	}

	/// <summary>
	/// When true, a glyph that maps to several UTF-16 characters is split into one entry per
	/// character, each with an equal share of the advance.
	/// </summary>
	private bool expandLigatures = true;

	/// <summary>
	/// Single characters built from two big-endian bytes. DecodeCharacter compares the last output
	/// character with them to drop a space that directly follows one of them.
	/// </summary>
	private char ligatureFl = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 2 })[0];

	private char ligatureFi = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 1 })[0];

	private char ligatureFf = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 0 })[0];

	private char ligatureFfi = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 3 })[0];

	private char ligatureFfl = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 4 })[0];

	/// <summary>
	/// Parameters: a document, b name of the initial font, c font map, d page rotation, f and g
	/// page width and height, h path scale, i path offset, k, n, o and p the left, right, bottom
	/// and top edges, q and s the x and y scale, v whether to expand ligatures.
	/// </summary>
	public ContentInterpreter(ref PdfDocument a, string b, Dictionary<string, PdfFont> c, int d, double f, double g, double h, double i, double k, double n, double o, double p, double q, double s, bool v)
	{
		this.expandLigatures = v;
		this.scaleX = q;
		this.scaleY = s;
		this.pathScale = h;
		this.left = k;
		this.right = n;
		this.bottom = o;
		this.top = p;
		this.pathOffset = i;
		this.document = a;
		this.pageHeight = g;
		this.pageWidth = f;
		this.rotation = d;
		// A null or empty map becomes an empty dictionary, so later lookups need no null check. A
		// non-empty map is copied into a new dictionary, so adding to the caller's dictionary
		// later does not change this one.
		if ((c == null || c.Count <= 0))
		{
			this.fonts = new Dictionary<string, PdfFont>();
		}
		else
		{
			this.fonts = new Dictionary<string, PdfFont>(c);
		}
		// Start with a font built from the default name, so text shown before any Tf still has a
		// font.
		this.currentFont = new PdfFont(b);
		this.colorOperators = this.CreateColorOperators();
		this.graphicsOperators = this.CreateGraphicsOperators();
	}

	#region Methods
	private UniqueSet<ItemKind> CreateColorOperators()
	{
		UniqueSet<ItemKind> set = new UniqueSet<ItemKind>();
		set.Add(ItemKind.FillColorSpace);
		set.Add(ItemKind.StrokeColorSpace);
		set.Add(ItemKind.FillColor);
		set.Add(ItemKind.StrokeColor);
		set.Add(ItemKind.FillRgb);
		set.Add(ItemKind.StrokeRgb);
		set.Add(ItemKind.FillGray);
		set.Add(ItemKind.StrokeGray);
		set.Add(ItemKind.FillCmyk);
		set.Add(ItemKind.StrokeCmyk);
		return set;
	}

	private UniqueSet<ItemKind> CreateGraphicsOperators()
	{
		UniqueSet<ItemKind> set = new UniqueSet<ItemKind>();
		set.Add(ItemKind.BeginTextObject);
		set.Add(ItemKind.EndTextObject);
		set.Add(ItemKind.DashPattern);
		set.Add(ItemKind.Shading);
		set.Add(ItemKind.LineTo);
		set.Add(ItemKind.Rectangle);
		set.Add(ItemKind.CurveTo);
		set.Add(ItemKind.CurveToV);
		set.Add(ItemKind.CurveToY);
		set.Add(ItemKind.ClosePath);
		set.Add(ItemKind.Clip);
		set.Add(ItemKind.ClipEvenOdd);
		set.Add(ItemKind.EndPath);
		set.Add(ItemKind.CloseFillStrokeEvenOdd);
		set.Add(ItemKind.CloseFillStroke);
		set.Add(ItemKind.FillStrokeEvenOdd);
		set.Add(ItemKind.FillStroke);
		set.Add(ItemKind.FillEvenOdd);
		set.Add(ItemKind.Fill);
		set.Add(ItemKind.LineJoin);
		set.Add(ItemKind.LineCap);
		set.Add(ItemKind.LineWidth);
		set.Add(ItemKind.MoveTo);
		set.Add(ItemKind.CloseStroke);
		set.Add(ItemKind.Stroke);
		set.Add(ItemKind.GraphicsState);
		set.Add(ItemKind.Flatness);
		set.Add(ItemKind.MiterLimit);
		return set;
	}

	/// <summary>
	/// Dispatch entry: a is the operator item, b is passed on to text handling, and c keeps
	/// graphics operators away from the path code. With c set they reach ProcessTextOperation,
	/// which matches none of them and returns null.
	/// </summary>
	public TextSegment ProcessOperation(ILabeledItem a, bool b, bool c)
	{
		if (this.colorOperators.Contains(a.Kind))
		{
			// Puts a space before each '/' so a colour-space or pattern name comes out as its own
			// token when the label is split on spaces.
			a.Label = a.Label.Replace("/", " /");
		}
		// Text-showing operators and labels ending in a quote skip NormalizeSpaces, so their
		// string operands reach the text scanner as written.
		if (a.Kind != ItemKind.ShowTextArray && a.Kind != ItemKind.ShowText && a.Label[a.Label.Length - 1] != '\'' && a.Label[a.Label.Length - 1] != '"')
		{
			a.Label = PdfUtil.NormalizeSpaces(a.Label);
		}
		if (!c && this.graphicsOperators.Contains(a.Kind))
		{
			return this.ProcessGraphicsOperation(a);
		}
		if (this.colorOperators.Contains(a.Kind))
		{
			this.ProcessColorOperation(a);
			return null;
		}
		return this.ProcessTextOperation(a, b);
	}

	/// <summary>
	/// Handles path building, painting, clipping and line-style operators. It returns a segment
	/// only for sh, n and the paint operators; everything else changes state and returns null.
	/// </summary>
	private TextSegment ProcessGraphicsOperation(ILabeledItem a)
	{
		TextSegment result = null;

		switch (a.Kind)
		{
			// Example: "[3 0 2] 1 d". The trailing " d" is cut, phase 1 is read after ']', and the
			// tokens are 3, 0, 2. The 0 and the 2 after it are merged into the previous entry,
			// giving [5], and the phase is appended, so DashPattern is [5, 1].
			case ItemKind.DashPattern:
				{
					TraceOperation(a.Label);
					int num = a.Label.IndexOf('[');
					if (num == -1)
					{
						break;
					}
					string text = a.Label.Substring(num).Trim();
					text = text.Substring(0, text.Length - 2).Trim();
					int num2 = text.IndexOf("]");
					double num3 = PdfUtil.ParseFloat(text.Substring(num2 + 1).Trim());
					text = text.Substring(1, num2 - 1).Trim();
					string[] array = (text.Length > 0) ? text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
					List<float> list = new List<float>(array.Length + 1);
					for (int i = 0; i < array.Length; i++)
					{
						float num4 = PdfUtil.ParseFloat(array[i]);
						// A zero-length entry is not kept. When it comes first, 0.01 is used in
						// its place. The following value is added to the last kept entry, and the
						// loop index skips past that value. So "[0 4]" gives 4.01 followed by the
						// phase.
						if (num4 == 0f)
						{
							if (i == 0)
							{
								list.Add(0.01f);
							}
							if (i < array.Length - 1)
							{
								i++;
								num4 = PdfUtil.ParseFloat(array[i]);
								list[list.Count - 1] += num4;
							}
						}
						else
						{
							list.Add(num4);
						}
					}
					// The phase always goes last, so DashPattern holds the lengths followed by one
					// extra element.
					list.Add((float)num3);
					this.CurrentStyle.DashPattern = list.ToArray();
					break;
				}
			case ItemKind.Shading:
				{
					// Label such as "/Sh1 sh": the second-to-last token is the key into Shadings.
					string[] parts = a.Label.Split(' ');
					int objectNumber = 0;
					string shading = (string)this.Shadings[parts[parts.Length - 2]];
					ShadingBrushFactory factory;
					if (PdfUtil.TryParseReference(shading, out objectNumber))
					{
						factory = new ShadingBrushFactory(objectNumber, ref this.document);
					}
					else if (PdfUtil.StartsWithText(shading, "<<") && PdfUtil.EndsWithText(shading, ">>"))
					{
						factory = new ShadingBrushFactory(new StreamObject(0L, 0, new PdfDictionary(shading), null), ref this.document);
					}
					else
					{
						throw new ControlException("invalid shader map");
					}
					// The segment is labelled "shading" and flagged as a fill; it carries clones
					// of the current matrix and styles, so later state changes do not alter it.
					result = new TextSegment(this.currentMatrix.Clone(), this.CurrentStyle.Clone(), this.TextOptions.Clone(), "shading", PdfUtil.ItemFlags.Fill, factory);
					this.TextOptions.Reversed = false;
					break;
				}
			// The first operator of a path creates PendingRun with its label as the starting text.
			// Later ones append their label. Either way a CRLF follows, so PendingRun holds one
			// operator per line.
			case ItemKind.MoveTo:
			case ItemKind.LineTo:
				{
					TraceOperation(a.Label);
					if (this.PendingRun == null)
					{
						this.PendingRun = new TextSegment(this.currentMatrix.Clone(), this.CurrentStyle.Clone(), this.TextOptions.Clone(), a.Label, PdfUtil.ItemFlags.Path);
						this.PendingRun.AppendText("\r\n");
						break;
					}
					this.PendingRun.AppendText(a.Label);
					this.PendingRun.AppendText("\r\n");
					break;
				}
			case ItemKind.CurveTo:
			case ItemKind.CurveToV:
			case ItemKind.CurveToY:
				{
					// With curves ignored, the path keeps only its straight segments.
					if (this.IgnoreCurves)
					{
						break;
					}
					TraceOperation(a.Label);
					if (this.PendingRun == null)
					{
						this.PendingRun = new TextSegment(this.currentMatrix.Clone(), this.CurrentStyle.Clone(), this.TextOptions.Clone(), a.Label, PdfUtil.ItemFlags.Path);
						this.PendingRun.AppendText("\r\n");
						break;
					}
					this.PendingRun.AppendText(a.Label);
					this.PendingRun.AppendText("\r\n");
					break;
				}
			case ItemKind.Rectangle:
				{
					// Label "x y w h re", read from the end. A zero width or height is replaced by
					// a small positive value so the rectangle still has area.
					string[] array2 = a.Label.Split(' ');
					double num5 = PdfUtil.ParseFloat(array2[array2.Length - 5]);
					double num6 = PdfUtil.ParseFloat(array2[array2.Length - 4]);
					double width = PdfUtil.ParseFloat(array2[array2.Length - 3]);
					double height = PdfUtil.ParseFloat(array2[array2.Length - 2]);
					if (width == 0.0)
					{
						width = 0.05000000074505806;
					}
					if (height == 0.0)
					{
						height = 0.05000000074505806;
					}
					// The rectangle is rewritten as an m, three l and an h line, so later path
					// handling sees only move/line/close. Example: "10 20 30 40 re" becomes 10 20
					// m, 40 20 l, 40 60 l, 10 60 l, h.
					a.Label = num5.ToString(CultureInfo.InvariantCulture) + " " + num6.ToString(CultureInfo.InvariantCulture) + " m\r\n"
						+ (num5 + width).ToString(CultureInfo.InvariantCulture) + " " + num6.ToString(CultureInfo.InvariantCulture) + " l\r\n"
						+ (num5 + width).ToString(CultureInfo.InvariantCulture) + " " + (num6 + height).ToString(CultureInfo.InvariantCulture) + " l\r\n"
						+ num5.ToString(CultureInfo.InvariantCulture) + " " + (num6 + height).ToString(CultureInfo.InvariantCulture) + " l\r\n h\r\n";
					TraceOperation(a.Label);
					if (this.PendingRun == null)
					{
						this.PendingRun = new TextSegment(this.currentMatrix.Clone(), this.CurrentStyle.Clone(), this.TextOptions.Clone(), a.Label, PdfUtil.ItemFlags.Path);
						this.PendingRun.AppendText("\r\n");
						break;
					}
					this.PendingRun.AppendText(a.Label);
					this.PendingRun.AppendText("\r\n");
					break;
				}
			case ItemKind.ClosePath:
				{
					TraceOperation(a.Label);
					// An h is appended only if the path does not already end with one, so a re
					// followed by h is not closed twice.
					if (this.PendingRun != null && !PdfUtil.EndsWith(this.PendingRun.Builder, "h\r\n"))
					{
						this.PendingRun.AppendText("h\r\n");
					}
					break;
				}
			case ItemKind.Clip:
				{
					// W can come before the path it clips to is complete or even begun. The flag
					// lets the next fill or stroke build the clip instead.
					if (this.PendingRun == null)
					{
						this.pendingWindingClip = true;
						break;
					}
					// The pending path is turned into a GraphicsPath in page coordinates and its
					// outline is added to the clip list with the non-zero winding rule. PendingRun
					// is not cleared here, so the n or paint operator that follows still emits it.
					ShadingPaths paths = PathConverter.BuildPath(ref this.PendingRun, this.left, this.right, this.bottom, this.top, this.scaleX, this.scaleY, this.pathScale, this.rotation, this.pathOffset);
					GraphicsPath outline = paths.OutlinePath;
					outline.FillMode = FillMode.Winding;
					this.CurrentStyle.Paths.Add(outline);
					// Only the outline is kept; the converter's other paths are cleared and the
					// converter disposed.
					paths.ClearPaths();
					paths.Dispose();
					break;
				}
			case ItemKind.ClipEvenOdd:
				{
					if (this.PendingRun == null)
					{
						this.pendingEvenOddClip = true;
						break;
					}
					TraceOperation(a.Label);
					ShadingPaths paths2 = PathConverter.BuildPath(ref this.PendingRun, this.left, this.right, this.bottom, this.top, this.scaleX, this.scaleY, this.pathScale, this.rotation, this.pathOffset);
					paths2.OutlinePath.FillMode = FillMode.Alternate;
					RectangleF bounds = paths2.OutlinePath.GetBounds();
					// The page box in the same scaled units as the outline, e.g. edges 0, 0, 612,
					// 792 at scale 1 give the rectangle (0, 0, 612, 792).
					RectangleF pageBounds = new RectangleF((float)(this.left * this.scaleX), (float)(this.bottom * this.scaleY), (float)((this.right - this.left) * this.scaleX), (float)((this.top - this.bottom) * this.scaleY));
					// A four-point outline that contains the page, or matches it within one unit
					// on x, y, width and height, is not added, since clipping to the whole page
					// restricts nothing. Unlike W, this branch clears PendingRun.
					bool flag = paths2.OutlinePath.PathPoints.Length == 4 && (bounds.Contains(pageBounds) || (Math.Abs(bounds.X - pageBounds.X) < 1.0 && Math.Abs(bounds.Y - pageBounds.Y) < 1.0 && Math.Abs(bounds.Width - pageBounds.Width) < 1.0 && Math.Abs(bounds.Height - pageBounds.Height) < 1.0));
					if (!flag)
					{
						this.CurrentStyle.Paths.Add(paths2.OutlinePath);
					}
					this.PendingRun = null;
					break;
				}
			case ItemKind.EndPath:
				TraceOperation(a.Label);
				// An empty or missing path produces no result. Otherwise the path is emitted as an
				// unpainted Path with the styles in force at n.
				if (this.PendingRun != null && this.PendingRun.Length > 0)
				{
					this.PendingRun.Scheme = this.CurrentStyle.Clone();
					this.PendingRun.Style = this.TextOptions.Clone();
					this.PendingRun.Orientation = PdfUtil.ItemFlags.Path;
					// A duplicate is returned so PendingRun can be set to null without affecting
					// the result.
					result = this.PendingRun.Duplicate();
					this.PendingRun = null;
					this.TextOptions.Reversed = false;
					break;
				}
				break;
			case ItemKind.Fill:
			case ItemKind.FillEvenOdd:
			case ItemKind.FillStroke:
			case ItemKind.FillStrokeEvenOdd:
			case ItemKind.CloseFillStroke:
			case ItemKind.CloseFillStrokeEvenOdd:
				TraceOperation(a.Label);
				if (this.PendingRun == null)
				{
					break;
				}
				// A W or W* seen before the path was complete is applied now. The winding rule
				// wins if both flags are set, and both flags are cleared afterwards.
				if (this.pendingWindingClip || this.pendingEvenOddClip)
				{
					ShadingPaths paths3 = PathConverter.BuildPath(ref this.PendingRun, this.left, this.right, this.bottom, this.top, this.scaleX, this.scaleY, this.pathScale, this.rotation, this.pathOffset);
					if (this.pendingWindingClip)
					{
						paths3.OutlinePath.FillMode = FillMode.Winding;
					}
					else
					{
						paths3.OutlinePath.FillMode = FillMode.Alternate;
					}
					this.CurrentStyle.Paths.Add(paths3.OutlinePath);
					this.pendingEvenOddClip = (this.pendingWindingClip = false);
				}
				// Fills always close the path, so an open subpath is filled as a closed shape.
				if (!PdfUtil.EndsWith(this.PendingRun.Builder, "h\r\n"))
				{
					this.PendingRun.AppendText("h\r\n");
				}
				this.PendingRun.Scheme = this.CurrentStyle.Clone();
				this.PendingRun.Style = this.TextOptions.Clone();
				// f*, B* and b* select the even-odd rule; f, B and b select the plain fill. Every
				// variant except f and f* also gets the Stroke flag, so B, B*, b and b* both fill
				// and stroke.
				if (a.Kind == ItemKind.CloseFillStrokeEvenOdd || a.Kind == ItemKind.FillStrokeEvenOdd || a.Kind == ItemKind.FillEvenOdd)
				{
					this.PendingRun.Orientation = PdfUtil.ItemFlags.EvenOddFill;
				}
				else
				{
					this.PendingRun.Orientation = PdfUtil.ItemFlags.Fill;
				}
				if (a.Kind != ItemKind.FillEvenOdd && a.Kind != ItemKind.Fill)
				{
					this.PendingRun.Orientation |= PdfUtil.ItemFlags.Stroke;
				}
				result = this.PendingRun.Duplicate();
				this.PendingRun = null;
				this.TextOptions.Reversed = false;
				break;
			case ItemKind.Stroke:
			case ItemKind.CloseStroke:
				TraceOperation(a.Label);
				if (this.PendingRun == null)
				{
					return null;
				}
				if (this.pendingWindingClip || this.pendingEvenOddClip)
				{
					ShadingPaths paths4 = PathConverter.BuildPath(ref this.PendingRun, this.left, this.right, this.bottom, this.top, this.scaleX, this.scaleY, this.pathScale, this.rotation, this.pathOffset);
					if (this.pendingWindingClip)
					{
						paths4.OutlinePath.FillMode = FillMode.Winding;
					}
					else
					{
						paths4.OutlinePath.FillMode = FillMode.Alternate;
					}
					this.CurrentStyle.Paths.Add(paths4.OutlinePath);
					this.pendingEvenOddClip = (this.pendingWindingClip = false);
				}
				// s closes the path before stroking; S leaves it open.
				if (!PdfUtil.EndsWith(this.PendingRun.Builder, "h\r\n") && a.Kind != ItemKind.Stroke)
				{
					this.PendingRun.AppendText("h\r\n");
				}
				this.PendingRun.Scheme = this.CurrentStyle.Clone();
				this.PendingRun.Style = this.TextOptions.Clone();
				this.PendingRun.Orientation = PdfUtil.ItemFlags.Stroke;
				result = this.PendingRun.Duplicate();
				this.PendingRun = null;
				this.TextOptions.Reversed = false;
				break;
			case ItemKind.LineJoin:
				{
					// Single-operand operators like "2 j": the operand is the second-to-last
					// token.
					string[] array3 = a.Label.Split(' ');
					this.CurrentStyle.Join = PdfUtil.ParseInt(array3[array3.Length - 2]);
					break;
				}
			case ItemKind.LineCap:
				{
					string[] array4 = a.Label.Split(' ');
					this.CurrentStyle.Cap = PdfUtil.ParseInt(array4[array4.Length - 2]);
					break;
				}
			case ItemKind.LineWidth:
				{
					string[] array5 = a.Label.Split(' ');
					this.CurrentStyle.Weight = PdfUtil.ParseFloat(array5[array5.Length - 2]);
					break;
				}
			case ItemKind.GraphicsState:
				{
					string[] array6 = a.Label.Split(' ');
					PageContentReader.ApplyGraphicsStateByName(ref this.CurrentStyle, ref this.GraphicsStates, ref this.document, array6[array6.Length - 2]);
					break;
				}
			case ItemKind.Flatness:
				{
					string[] array7 = a.Label.Split(' ');
					// If the flatness operand fails to parse, the previous tolerance is put back.
					double tolerance = this.CurrentStyle.Tolerance;
					try
					{
						this.CurrentStyle.Tolerance = PdfUtil.ParseFloat(array7[array7.Length - 2]);
					}
					catch
					{
						this.CurrentStyle.Tolerance = tolerance;
					}
					break;
				}
			case ItemKind.MiterLimit:
				{
					string[] array8 = a.Label.Split(' ');
					// A label with fewer than two tokens has no operand, so the miter limit stays
					// as it was.
					if (array8.Length < 2)
					{
						break;
					}
					this.CurrentStyle.Scale = PdfUtil.ParseFloat(array8[array8.Length - 2]);
					break;
				}
			case ItemKind.BeginTextObject:
			case ItemKind.EndTextObject:
				break;
		}
		return result;
	}

	/// <summary>
	/// Stroke operators update StrokeColor and ColorSpaceName; fill operators update FillColor and
	/// ColorSpace. Each side keeps its own colour space.
	/// </summary>
	private void ProcessColorOperation(ILabeledItem a)
	{
		switch (a.Kind)
		{
			case ItemKind.StrokeColorSpace:
			case ItemKind.StrokeColor:
			case ItemKind.StrokeRgb:
			case ItemKind.StrokeGray:
			case ItemKind.StrokeCmyk:
				this.CurrentStyle.ColorSpaceName = this.ResolveColor(a.Label, this.CurrentStyle.ColorSpaceName, this.CurrentStyle.StrokeAlpha, ref this.CurrentStyle.StrokeColor);
				break;
			case ItemKind.FillColorSpace:
			case ItemKind.FillColor:
			case ItemKind.FillRgb:
			case ItemKind.FillGray:
			case ItemKind.FillCmyk:
				this.CurrentStyle.ColorSpace = this.ResolveColor(a.Label, this.CurrentStyle.ColorSpace, this.CurrentStyle.FillAlpha, ref this.CurrentStyle.FillColor);
				break;
		}
	}

	/// <summary>
	/// Parameters: a operator label, b current colour-space name, c alpha as a fraction, d the
	/// colour to update. Returns the colour-space name to store. Device operators replace it;
	/// pattern names are appended to it.
	/// </summary>
	private string ResolveColor(string a, string b, double c, ref Color d)
	{
		string[] array = a.Split(new char[] { ' ' });
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		int alpha = 0;
		// DeviceN colours: every token but the operator is read as a component and converted
		// through the colour space. A null result gives black.
		if (PdfUtil.StartsWithText(b, "/DeviceN"))
		{
			if ((!PdfUtil.EndsWithText(a.ToLower(), "k") && !PdfUtil.EndsWithText(a.ToLower(), "g")) || b.IndexOf("", StringComparison.Ordinal) <= -1)
			{
				DeviceNColorSpace deviceN = new DeviceNColorSpace(b, this.document);
				string[] array2 = PdfUtil.SplitTokens(a);
				double[] array3 = new double[array2.Length - 1];
				for (int i = 0; i < array3.Length; i++)
				{
					array3[i] = PdfUtil.ParseDouble(array2[i]);
				}
				byte[] rgb = deviceN.ConvertToRgb(array3);
				// Alpha is truncated from the fraction, e.g. 0.5 gives 127. Values above 255 are
				// divided by 255.
				alpha = (int)(255.0 * c);
				if (alpha > 255)
				{
					alpha /= 255;
				}
				if (rgb == null)
				{
					d = Color.FromArgb(alpha, 0, 0, 0);
				}
				else
				{
					d = Color.FromArgb(alpha, rgb[0], rgb[1], rgb[2]);
				}
				return b;
			}
		}

		// rg is tested before g because "rg" also ends in g. The label is lower-cased first, so
		// RG, K and G select the same device spaces as their fill forms.
		if (PdfUtil.EndsWithText(a.ToLower(), "rg"))
		{
			b = "/DeviceRGB";
		}
		else if (PdfUtil.EndsWithText(a.ToLower(), "k"))
		{
			b = "/DeviceCMYK";
		}
		else if (PdfUtil.EndsWithText(a.ToLower(), "g"))
		{
			b = "/DeviceGray";
		}

		if (PdfUtil.StartsWithText(b, "/Pattern"))
		{
			// A name operand such as "/P1 scn" selects a named pattern. Its Patterns entry is
			// appended to the space name after a space and returned. The colour is left unchanged,
			// and an unknown name throws.
			if (PdfUtil.StartsWithChar(array[array.Length - 2], '/'))
			{
				string a2 = array[array.Length - 2];
				foreach (DictionaryEntry dictionaryEntry in this.Patterns)
				{
					if ((string)dictionaryEntry.Key == a2)
					{
						if (!PdfUtil.EndsWithText(b, " "))
						{
							b += " ";
						}
						b += (string)dictionaryEntry.Value;
						return b;
					}
				}
				throw new ControlException("cannot find named pattern in context");
			}
			else
			{
				if (b.IndexOf("/DeviceRGB", StringComparison.Ordinal) > -1)
				{
					if (array.Length - 5 >= 0)
					{
						num = (int)(PdfUtil.ParseFloat(array[array.Length - 5]) * 255f);
						num2 = (int)(PdfUtil.ParseFloat(array[array.Length - 4]) * 255f);
						num3 = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
					}
					else
					{
						if (array.Length == 4)
						{
							num = (int)(PdfUtil.ParseFloat(array[array.Length - 4]) * 255f);
							num2 = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
							num3 = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f);
						}
					}
				}
				else
				{
					if (b.IndexOf("/DeviceGray", StringComparison.Ordinal) > -1)
					{
						num = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
						num2 = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
						num3 = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
					}
					else
					{
						if (b.IndexOf("/DeviceCMYK", StringComparison.Ordinal) > -1)
						{
							try
							{
								byte c2 = (byte)(PdfUtil.ParseFloat(array[array.Length - 6]) * 255f);
								byte m = (byte)(PdfUtil.ParseFloat(array[array.Length - 5]) * 255f);
								byte y = (byte)(PdfUtil.ParseFloat(array[array.Length - 4]) * 255f);
								byte k = (byte)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
								byte[] array4 = this.document.CmykConverter.ConvertPixel(c2, m, y, k);
								num = array4[0];
								num2 = array4[1];
								num3 = array4[2];
							}
							catch
							{
								num3 = (num2 = (num = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f)));
							}
						}
					}
				}
				// For a pattern given with components, the returned name is "/Pattern/" followed
				// by the Patterns entry under the second-to-last token.
				return "/Pattern/" + this.Patterns[array[array.Length - 2]];
			}
		}
		else
		{
			if (b == "/DeviceRGB")
			{
				try
				{
					// Example "0.5 0 1 rg": four tokens, so the components are 127, 0 and 255.
					// With fewer than four tokens the single operand is used as a gray level.
					if (array.Length - 4 >= 0)
					{
						num = (int)(PdfUtil.ParseFloat(array[array.Length - 4]) * 255f);
						num2 = (int)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
						num3 = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f);
					}
					else
					{
						num3 = (num2 = (num = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f)));
					}
				}
				catch
				{
					// If parsing fails, the second-to-last token is used as a gray level, or black
					// when there is only one token.
					if (array.Length > 1)
					{
						num3 = (num2 = (num = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f)));
					}
					else
					{
						num3 = (num2 = (num = 0));
					}
				}
			}
			else
			{
				// "0.2 g" gives 51 for all three channels. A label with a single token leaves
				// black.
				if (b == "/DeviceGray" && array.Length >= 2)
				{
					num3 = (num2 = (num = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f)));
				}
				else
				{
					if (b == "/DeviceCMYK")
					{
						try
						{
							// "c m y k k": four operands go through the document's CMYK converter,
							// and its first three bytes are used as RGB. If conversion fails, the
							// last operand is used as a gray level.
							byte c3 = (byte)(PdfUtil.ParseFloat(array[array.Length - 5]) * 255f);
							byte m = (byte)(PdfUtil.ParseFloat(array[array.Length - 4]) * 255f);
							byte y = (byte)(PdfUtil.ParseFloat(array[array.Length - 3]) * 255f);
							byte k = (byte)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f);
							byte[] array5 = this.document.CmykConverter.ConvertPixel(c3, m, y, k);
							num = array5[0];
							num2 = array5[1];
							num3 = array5[2];
						}
						catch
						{
							num3 = (num2 = (num = (int)(PdfUtil.ParseFloat(array[array.Length - 2]) * 255f)));
						}
					}
					else
					{
						if (PdfUtil.StartsWithText(b, "/Separation"))
						{
							// A Separation colour has one tint operand, evaluated to RGB through
							// the space built from its name.
							LabColorSpace separation = new LabColorSpace(b, this.document);
							double a3 = PdfUtil.ParseFloat(array[array.Length - 2]);
							int[] array6 = separation.EvaluateRgb(a3);
							num = array6[0];
							num2 = array6[1];
							num3 = array6[2];
						}
					}
				}
			}
			// Any other space name leaves the components at 0, so the colour is black with the
			// current alpha. If any component exceeds 255, all three are divided by 255 (integer
			// division).
			num = Math.Abs(num);
			num2 = Math.Abs(num2);
			num3 = Math.Abs(num3);
			if (num > 255 || num2 > 255 || num3 > 255)
			{
				num /= 255;
				num2 /= 255;
				num3 /= 255;
			}
			// Here alpha is rounded rather than truncated, e.g. 0.5 gives 128.
			alpha = (int)Math.Round(255.0 * c, MidpointRounding.AwayFromZero);
			if (alpha > 255)
			{
				alpha /= 255;
			}
			d = Color.FromArgb(alpha, num, num2, num3);
		}
		return b;
	}

	/// <summary>
	/// Parameters: a the code bytes not yet decoded, b advance widths, c decoded text, d raw code
	/// bytes, f the latest byte, g the font's unit divisor, i unscaled glyph widths. Returns false
	/// and keeps a when the bytes do not yet map, so the caller's next byte joins them into a
	/// two-byte code.
	/// </summary>
	private bool DecodeCharacter(ref List<byte> a, ref List<double> b, ref StringBuilder c, ref List<byte> d, ref byte f, ref double g, ref double h, ref List<double> i)
	{
		// First tries the latest single byte through the font's own mapping; the branches below
		// may replace or discard this.
		ByteBuffer mapped = this.currentFont.EncodeChar(f);
		byte[] array = a.ToArray();
		uint num3;
		// The first two pending bytes form a big-endian code, e.g. bytes 0x12, 0x34 give 0x1234.
		if (array.Length > 1)
		{
			num3 = ((uint)array[0] << 8) + array[1];
		}
		else
		{
			num3 = array[0];
		}
		ushort num4 = (ushort)num3;
		string text = this.currentFont.Dictionary["/Encoding"];
		// KSC-encoded fonts: the code is looked up in IntegerLookup and the result is reversed to
		// big-endian for decoding. Codes below 128 pass through unchanged. Any other code gives
		// null, so the decoder waits for another byte.
		if (text != null && PdfUtil.IndexOfText(text, "/KSC") == 0)
		{
			if (IntegerLookup.Lookup.ContainsKey(num4))
			{
				array = BitConverter.GetBytes((ushort)IntegerLookup.Lookup[num4]);
				Array.Reverse(array);
				mapped = new ByteBuffer(array, 1);
			}
			else
			{
				if (num4 < 128)
				{
					mapped = new ByteBuffer(array, 1);
				}
				else
				{
					mapped = null;
				}
			}
		}
		else if (this.currentFont.Kind == PDFCore.Font.FontType.CIDFontType0 || this.currentFont.Kind == PDFCore.Font.FontType.CIDFontType2 || (this.currentFont.Kind == PDFCore.Font.FontType.Type0 && this.currentFont.DescendantFont != null && (this.currentFont.DescendantFont.Kind == PDFCore.Font.FontType.CIDFontType2 || this.currentFont.DescendantFont.Kind == PDFCore.Font.FontType.CIDFontType0)))
		{
			if (mapped == null)
			{
				mapped = this.currentFont.EncodeWithToUnicode(array);
				if (mapped == null && this.currentFont.EncodingCMap != null)
				{
					mapped = this.currentFont.EncodeWithCMap(array);
				}
			}
			else if (this.currentFont.toUnicodeCMap != null && mapped.Data.Length == 1 && this.currentFont.toUnicodeCMap.CodeSpaceWidth == 1)
			{
				mapped = this.currentFont.EncodeWithToUnicode(mapped.Data);
			}
			else if (a.Count % 2 != 0 && mapped.Data.Length == 2)
			{
				if (this.currentFont.EncodingDictionary != null)
				{
					if (this.currentFont.CidSystemInfo == null)
					{
						mapped = null;
					}
				}
				else
				{
					mapped = null;
				}
			}
		}
		// Fonts with neither encoding dictionary nor ToUnicode: two-byte Identity-H codes of an
		// Adobe-Japan1 font go through the Japan1 table, and UniCNS-UTF16 / UniGB-UCS2 codes are
		// taken as their own UTF-16.
		if (this.currentFont.EncodingDictionary == null && this.currentFont.toUnicodeCMap == null)
		{
			if (text == "/Identity-H" && this.currentFont.DescendantFont.HasCidSystemInfo)
			{
				PdfDictionary systemInfo = new PdfDictionary(this.currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
				if (systemInfo["/Registry"] == "(Adobe)" && systemInfo["/Ordering"] == "(Japan1)" && array.Length == 2 && num4 < Placeholder.Japan1ToUnicode.Length)
				{
					array = BitConverter.GetBytes((ushort)Placeholder.Japan1ToUnicode[num4]);
					Array.Reverse(array);
					mapped = new ByteBuffer(array, 1);
				}
			}
			else
			{
				if (array.Length > 1 && text != null)
				{
					if (text.IndexOf("/UniCNS-UTF16", StringComparison.Ordinal) == 0 || text.IndexOf("/UniGB-UCS2", StringComparison.Ordinal) == 0)
					{
						mapped = new ByteBuffer(array, 1);
					}
				}
			}
		}
		if (mapped == null)
		{
			return false;
		}
		this.TextOptions.Steps += mapped.Position;
		byte[] array2 = a.ToArray();
		// The width is looked up by the raw code bytes. For Type0 fonts with a CIDFontType0
		// descendant, the CMap-mapped code is used instead.
		double num5 = this.currentFont.GetCharWidth(array2);

		if (this.currentFont.Kind == PDFCore.Font.FontType.Type0 && this.currentFont.DescendantFont != null && (this.currentFont.DescendantFont.Kind == PDFCore.Font.FontType.CIDFontType2 || this.currentFont.DescendantFont.Kind == PDFCore.Font.FontType.CIDFontType0))
		{
			ByteBuffer cidMapped = this.currentFont.EncodeWithCMap(array);
			if (cidMapped != null && this.currentFont.DescendantFont.Kind == PDFCore.Font.FontType.CIDFontType0)
			{
				num5 = this.currentFont.GetCharWidth(cidMapped.Data);
			}
		}
		// Scaled by font size over the font's unit divisor. Example: width 500, Tf size 12,
		// divisor 1000 gives 6. A TrueType width of -1 is left unscaled.
		if (num5 != -1.0 || this.currentFont.Kind != PDFCore.Font.FontType.TrueType)
		{
			num5 *= this.TextOptions.ZoomX / g;
		}
		// The bare glyph width is kept before character spacing (ScaleY, set by Tc) is added to
		// the advance.
		double num6 = num5;
		num5 += this.TextOptions.ScaleY;
		string text2 = "";
		// A code that maps to several UTF-16 units, such as a ligature: the scaled advance is
		// split evenly. Example: advance 6 at Tz 100 over three units gives 2 each, and the raw
		// width 6 is also split into 2s.
		if (mapped.Data.Length / 2 > 1 && this.expandLigatures)
		{
			num5 *= this.TextOptions.Quality / 100.0;
			num5 /= mapped.Data.Length / 2;

			for (int j = 0; j < mapped.Data.Length / 2; j++)
			{
				byte[] array3 = new byte[]
				{
					mapped.Data[j * 2],
					mapped.Data[j * 2 + 1]
				};
				// The pending bytes are overwritten or extended with the mapped units, so d
				// records the expanded characters rather than the original code.
				if (a.Count > j * 2 + 1)
				{
					a[j * 2] = array3[0];
					a[j * 2 + 1] = array3[1];
				}
				else
				{
					a.AddRange(array3);
				}
				text2 += Encoding.BigEndianUnicode.GetString(array3);
				if (this.expandLigatures)
				{
					b.Add(num5 * 1.0);
					i.Add(num6 / (mapped.Data.Length / 2.0));
				}
			}
			if (this.ReverseRtlText && PdfUtil.IsRightToLeft(text2[0]))
			{
				for (int j = text2.Length - 1; j >= 0; j--)
				{
					c.Append(text2[j]);
				}
			}
			else
			{
				c.Append(text2);
			}
			d.AddRange(a.ToArray());
			a.Clear();
		}
		else
		{
			// Without ligature expansion, a multi-unit mapping is shown as the raw code bytes read
			// as UTF-16.
			if (!this.expandLigatures && mapped.Data.Length > 2)
			{
				text2 = Encoding.BigEndianUnicode.GetString(array2);
			}
			else
			{
				if (mapped.Data.Length > 1)
				{
					if (text != null && text == "/UniKS-UTF16-H")
					{
						text2 = Encoding.BigEndianUnicode.GetString(array2);
					}
					else
					{
						text2 = Encoding.BigEndianUnicode.GetString(mapped.Data);
					}
				}
				else
				{
					// A single mapped byte is decoded as UTF-8, so a lone byte of 0x80 or above
					// becomes the replacement character.
					text2 = Encoding.UTF8.GetString(mapped.Data);
				}
			}
			// Word spacing (Tw) applies only to a glyph that decodes to a single space. The
			// mapping 0, 160 is turned into a space after this test, so it gets no word spacing.
			if (text2 == " ")
			{
				num5 += this.TextOptions.Offset;
			}
			if (mapped.Data.Length > 1 && mapped.Data[0] == 0 && mapped.Data[1] == 160)
			{
				text2 = " ";
			}
			// Horizontal scaling is applied last, e.g. advance 6 at Tz 50 gives 3. Both the render
			// matrix and the line matrix move by that amount.
			num5 *= this.TextOptions.Quality / 100.0;
			this.renderMatrix = this.renderMatrix.Advance(num5);
			this.lineMatrix = this.lineMatrix.Advance(num5);

			char c2 = (c.Length == 0) ? ' ' : c[c.Length - 1];
			// A space right after one of the ligature characters is dropped, and its advance is
			// added to the previous glyph's width so positions stay correct.
			if (text2 == " " && ((c2 == this.ligatureFl || c2 == this.ligatureFi || c2 == this.ligatureFf || c2 == this.ligatureFfi || c2 == this.ligatureFfl)))
			{
				text2 = "";
				a = new List<byte>();
				b[b.Count - 1] = b[b.Count - 1] + num5;
			}
			else
			{
				b.Add(num5 * 1.0);
				i.Add(num6);
			}
			c.Append(text2);
			// What goes into the raw-code list: only the low byte for UTF-8-ordered CID fonts, the
			// mapped bytes for ZapfDingbats, the original code bytes otherwise.
			if (this.currentFont.CidSystemInfo != null && this.currentFont.CidSystemInfo["/Ordering"] == "(UTF-8)" && mapped.Data.Length == 2 && mapped.Data[0] == 0)
			{
				d.Add(mapped.Data[1]);
			}
			else
			{
				if (this.currentFont.BaseFontName == "/ZapfDingbats")
				{
					d.AddRange(mapped.Data);
				}
				else
				{
					d.AddRange(a.ToArray());
				}
			}
			a.Clear();
		}
		return true;
	}

	/// <summary>
	/// Handles text state, q/Q, cm and text-showing operators. Only text-showing operators produce
	/// a segment; cm may return a finished pending path.
	/// </summary>
	private TextSegment ProcessTextOperation(ILabeledItem a, bool b)
	{
		string text = a.Label;
		TraceOperation(text);
		string[] parts = a.Label.Split(new char[] { ' ' });
		// T* is rewritten as "0 -leading Td", with the leading kept in TextOptions.Rotation.
		// Example: after "14 TL" it becomes "0 -14 Td".
		if (a.Kind == ItemKind.NextLine)
		{
			a = new CodedText40();
			a.Label = "0 " + (this.TextOptions.Rotation * -1.0).ToString(CultureInfo.InvariantCulture) + " Td";
			parts = a.Label.Split(new char[] { ' ' });
		}
		// TD also sets the leading to minus its y operand: "5 -14 TD" sets 14. The parts array
		// keeps the operands with the operator changed to Td, and the switch below reads parts.
		if (a.Kind == ItemKind.TextMoveSetLeading)
		{
			a = new CodedText40();
			this.TextOptions.Rotation = -1f * PdfUtil.ParseFloat(parts[parts.Length - 2]);
			parts[parts.Length - 1] = "Td";
		}
		switch (a.Kind)
		{
			case ItemKind.SaveState:
				// q saves clones of the matrix and both style objects, plus a reference to the
				// current font.
				this.stateStack.Add(new RenderState(this.currentMatrix.Clone(), this.TextOptions.Clone(), this.CurrentStyle.Clone(), this.currentFont));
				return null;
			case ItemKind.RestoreState:
				{
					// A Q with nothing saved is ignored.
					if (this.stateStack.Count == 0)
					{
						return null;
					}
					RenderState state = this.stateStack[this.stateStack.Count - 1];
					this.currentMatrix = state.Context.Clone();
					// The saved clip paths are copied into a new list, so clips added later do not
					// change the snapshot that was restored.
					this.CurrentStyle.Paths = new List<GraphicsPath>();
					this.CurrentStyle.Paths.AddRange(state.GraphicsPaths.ToArray());
					this.currentFont = state.Clipping;
					this.CurrentStyle.Description = state.Description;
					this.CurrentStyle.Offset = state.Offset;
					this.CurrentStyle.IsStroked = state.IsStroked;
					this.CurrentStyle.Weight = state.Weight;
					this.CurrentStyle.IsVisible = state.IsVisible;
					if (state.Label != null)
					{
						this.CurrentStyle.Label = new string(state.Label.ToCharArray());
					}
					else
					{
						this.CurrentStyle.Label = null;
					}
					this.CurrentStyle.RenderMode = state.RenderMode;
					this.CurrentStyle.IsFilled = state.IsFilled;
					this.CurrentStyle.FillAlpha = state.FillAlpha;
					this.CurrentStyle.StrokeAlpha = state.StrokeAlpha;
					this.CurrentStyle.Cap = state.Cap;
					this.CurrentStyle.DashPattern = state.DashPattern;
					this.CurrentStyle.Join = state.Join;
					this.CurrentStyle.Tolerance = state.Tolerance;
					this.CurrentStyle.Scale = (float)state.Scale;
					this.CurrentStyle.FillColor = Color.FromArgb(state.FillColor.A, state.FillColor);
					this.CurrentStyle.StrokeColor = Color.FromArgb(state.StrokeColor.A, state.StrokeColor);
					this.CurrentStyle.ColorSpaceName = state.ColorSpaceName;
					this.CurrentStyle.ColorSpace = state.ColorSpace;
					this.TextOptions.ZoomX = state.OffsetX;
					this.TextOptions.ScaleY = state.OffsetY;
					this.TextOptions.Reversed = true;
					this.TextOptions.ScaleX = state.GradientScale;
					this.TextOptions.Quality = state.Shear;
					this.TextOptions.Rotation = state.Rotation;
					this.TextOptions.Tolerance = state.GradientTolerance;
					this.TextOptions.Offset = state.ScaleX;
					this.TextOptions.Smooth = state.IsEnabled;
					this.stateStack.RemoveAt(this.stateStack.Count - 1);
					return null;
				}
			case ItemKind.ConcatMatrix:
				// "a b c d e f cm": the six operands are read from the end of the label. Labels
				// with fewer than seven tokens are ignored.
				if (parts.Length >= 7)
				{
					Matrix2 matrix = new Matrix2();
					matrix[0, 0] = PdfUtil.ParseFloat(parts[parts.Length - 7]);
					matrix[0, 1] = PdfUtil.ParseFloat(parts[parts.Length - 6]);
					matrix[1, 0] = PdfUtil.ParseFloat(parts[parts.Length - 5]);
					matrix[1, 1] = PdfUtil.ParseFloat(parts[parts.Length - 4]);
					double tx = PdfUtil.ParseFloat(parts[parts.Length - 3]);
					double ty = PdfUtil.ParseFloat(parts[parts.Length - 2]);
					double originX = this.currentMatrix[2, 0];
					double originY = this.currentMatrix[2, 1];
					// The cm translation is mapped through the current matrix before that matrix's
					// own translation is cleared; the result becomes the new origin.
					PointD point = this.currentMatrix.Transform(new PointD(tx, ty));
					double newX = point.X;
					double newY = point.Y;
					this.currentMatrix[2, 1] = 0.0;
					this.currentMatrix[2, 0] = 0.0;
					if (!this.PreserveTextMatrix)
					{
						this.currentMatrix = matrix * this.currentMatrix;
						this.currentMatrix[2, 0] = newX;
						this.currentMatrix[2, 1] = newY;
					}
					else
					{
						// Alternative origin update: the offset is rotated by the matrix's
						// rotation in degrees, scaled by its width and height, with y negated at
						// -90, and added to the old origin.
						double dx = tx * PdfUtil.CosDegrees(this.currentMatrix.Rotation) + ty * PdfUtil.SinDegrees(this.currentMatrix.Rotation);
						double dy = ty * PdfUtil.CosDegrees(this.currentMatrix.Rotation) + tx * PdfUtil.SinDegrees(this.currentMatrix.Rotation);
						dx *= this.currentMatrix.Width;
						dy *= this.currentMatrix.Height;
						if (this.currentMatrix.Rotation == -90)
						{
							dy = -dy;
						}
						this.currentMatrix = matrix * this.currentMatrix;
						this.currentMatrix[2, 0] = originX + dx;
						this.currentMatrix[2, 1] = originY + dy;
					}
					// Extra tokens before the last seven are run again as a label of the same
					// kind. An earlier cm in the same label is therefore applied too, after this
					// one.
					if (parts.Length > 7)
					{
						string prefix = "";
						for (int p = 0; p < parts.Length - 7; p++)
						{
							prefix = prefix + parts[p] + " ";
						}
						a.Label = prefix.Trim();
						this.ProcessTextOperation(a, b);
					}
					this.lineMatrix = new Matrix2();
					// A path in progress is returned as it stands, and a new empty one is started
					// under the new matrix, so each part keeps the matrix it was drawn with.
					if (this.PendingRun != null)
					{
						TextSegment finished = this.PendingRun.Duplicate();
						this.PendingRun = new TextSegment(this.currentMatrix.Clone(), this.CurrentStyle.Clone(), this.TextOptions.Clone(), "", PdfUtil.ItemFlags.Path);
						return finished;
					}
				}
				return null;
			case ItemKind.TextRenderMode:
				// The style fields are named differently from the operators they hold. ScaleX
				// holds the render mode, and Smooth is true only for mode 0. ScaleY holds Tc,
				// Quality holds Tz, Offset holds Tw, Rotation holds TL and Tolerance holds Ts.
				this.TextOptions.ScaleX = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				this.TextOptions.Smooth = PdfUtil.ParseInt(parts[parts.Length - 2]) == 0;
				return null;
			case ItemKind.CharSpacing:
				this.TextOptions.ScaleY = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				return null;
			case ItemKind.HorizontalScaling:
				this.TextOptions.Quality = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				return null;
			case ItemKind.WordSpacing:
				this.TextOptions.Offset = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				return null;
			case ItemKind.TextLeading:
				this.TextOptions.Rotation = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				return null;
			case ItemKind.TextRise:
				this.TextOptions.Tolerance = PdfUtil.ParseFloat(parts[parts.Length - 2]);
				return null;
			case ItemKind.TextFont:
				// "/F1 12 Tf": the size is stored in ZoomX even when the font name is not in the
				// map, in which case the previous font stays.
				if (parts.Length >= 3)
				{
					TraceOperation(a.Label);
					string fontName = parts[parts.Length - 3];
					this.TextOptions.ZoomX = PdfUtil.ParseFloat(parts[parts.Length - 2]);
					if (this.fonts != null && this.fonts.ContainsKey(fontName))
					{
						this.currentFont = this.fonts[fontName];
					}
				}
				return null;
			case ItemKind.TextMatrix:
				// Tm replaces all six entries of the text matrix and resets the line matrix.
				if (parts.Length >= 7)
				{
					if (this.TextMatrix == null)
					{
						this.TextMatrix = new Matrix2();
					}
					this.TextMatrix[0, 0] = PdfUtil.ParseFloat(parts[parts.Length - 7]);
					this.TextMatrix[0, 1] = PdfUtil.ParseFloat(parts[parts.Length - 6]);
					this.TextMatrix[1, 0] = PdfUtil.ParseFloat(parts[parts.Length - 5]);
					this.TextMatrix[1, 1] = PdfUtil.ParseFloat(parts[parts.Length - 4]);
					this.TextMatrix[2, 0] = PdfUtil.ParseFloat(parts[parts.Length - 3]);
					this.TextMatrix[2, 1] = PdfUtil.ParseFloat(parts[parts.Length - 2]);
					this.lineMatrix = new Matrix2();
				}
				return null;
			case ItemKind.TextMove:
				if (parts.Length >= 3)
				{
					if (this.TextMatrix == null)
					{
						this.TextMatrix = new Matrix2();
					}
					double moveX = PdfUtil.ParseFloat(parts[parts.Length - 3]);
					double moveY = PdfUtil.ParseFloat(parts[parts.Length - 2]);
					// The Td offset passes through the linear part of the text matrix. Example:
					// with a = d = 2, "10 5 Td" moves the origin by (20, 10).
					this.TextMatrix[2, 0] = this.TextMatrix[2, 0] + (moveX * this.TextMatrix[0, 0] + moveY * this.TextMatrix[1, 0]);
					this.TextMatrix[2, 1] = this.TextMatrix[2, 1] + (moveY * this.TextMatrix[1, 1] + moveX * this.TextMatrix[0, 1]);
					this.lineMatrix = new Matrix2();
				}
				return null;
			case ItemKind.NextLineShowTextSpacing:
				{
					// The " operator: the label is split around the string so spaces inside it do
					// not shift the tokens. Tw is taken from the first operand and Tc from the
					// second.
					int open = a.Label.IndexOf('(');
					int close = a.Label.LastIndexOf(')');
					if (open > 0 && close > 0)
					{
						parts = (a.Label.Substring(0, open) + " " + a.Label.Substring(open, close - open + 1) + " " + a.Label.Substring(close + 1)).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					}
					ILabeledItem wordSpacing = new CodedText34();
					wordSpacing.Label = parts[0] + " Tw";
					this.ProcessOperation(wordSpacing, b, false);
					ILabeledItem charSpacing = new CodedText33();
					charSpacing.Label = parts[1] + " Tc";
					this.ProcessOperation(charSpacing, b, false);
					a = new CodedText46();
					string rest = "";
					for (int p = 2; p < parts.Length; p++)
					{
						rest = rest + parts[p] + " ";
					}
					// The remaining tokens become a ' operator: "(Hi) \" " loses its last two
					// characters and gets "'", giving "(Hi) '".
					a.Label = rest.Substring(0, rest.Length - 2) + "'";
					return this.ProcessOperation(a, b, false);
				}
			case ItemKind.NextLineShowText:
				{
					// ' moves to the next line with T* and then shows the string as Tj, by
					// replacing its final quote with "Tj".
					ILabeledItem nextLine = new CodedText43();
					nextLine.Label = "T*";
					this.ProcessOperation(nextLine, b, false);
					string shown = a.Label;
					a = new CodedText44();
					a.Label = shown.Substring(0, shown.Length - 1) + "Tj";
					break;
				}
			case ItemKind.TextMoveSetLeading:
			case ItemKind.NextLine:
			case ItemKind.ShowTextArray:
			case ItemKind.ShowText:
				break;
		}
		// Only text-showing operators go on to glyph decoding; every other kind ends here with
		// null.
		if (a.Kind != ItemKind.ShowTextArray && a.Kind != ItemKind.ShowText)
		{
			return null;
		}
		a.Label = this.NormalizeTextShow(a.Label);
		StringBuilder stringBuilder = new StringBuilder();
		// list holds each glyph's advance, list2 its bare width, list3 the TJ adjustment after
		// each glyph.
		List<double> list = new List<double>();
		List<double> list2 = new List<double>();
		List<double> list3 = new List<double>();
		this.TextOptions.Steps = 0;
		if (this.TextMatrix == null)
		{
			this.TextMatrix = new Matrix2();
		}
		if (this.lineMatrix == null)
		{
			this.lineMatrix = new Matrix2();
		}
		// Glyph positions start from text matrix times current matrix, shifted by the line offset,
		// rotated for a rotated page and raised by the text rise.
		this.renderMatrix = this.TextMatrix.Clone() * this.currentMatrix.Clone();
		this.renderMatrix = this.renderMatrix.Translate(this.lineMatrix[2, 0], this.lineMatrix[2, 1]);
		if (this.rotation != 0)
		{
			this.renderMatrix = this.renderMatrix.Rotate(this.pageWidth, this.pageHeight, this.rotation);
		}
		this.renderMatrix = this.renderMatrix.Translate(0.0, this.TextOptions.Tolerance);
		this.startMatrix = this.renderMatrix.Clone();
		this.startMatrix.Rise = this.TextOptions.Tolerance;
		// Inverse of the font matrix scale, rounded to 4 places: a font matrix entry of 0.001
		// gives 1000. These divisors turn font units into text space.
		double num = Math.Round(1.0 / this.currentFont.Transform[0, 0], 4);
		double num2 = Math.Round(1.0 / this.currentFont.Transform[1, 1], 4);
		// Descent, ascent and space width are in text units at the current size. Example: descent
		// -200, divisor 1000, size 12 gives -2.4.
		this.TextOptions.Width = this.currentFont.GetFontDescent() / num2 * this.TextOptions.ZoomX;
		this.TextOptions.ZoomY = this.currentFont.GetFontAscent() / num2 * this.TextOptions.ZoomX;
		this.TextOptions.Limit = this.currentFont.ComputeSpaceWidth() / num * this.TextOptions.ZoomX;
		List<byte> list4 = new List<byte>();
		List<byte> list5 = new List<byte>();
		// Scanner state: flag2 inside a literal string, flag3 inside a hex string, flag4 skip text
		// after a string. flag4 starts set for ShowText, so a leading '[' is skipped up to the
		// first string.
		bool flag2 = false;
		bool flag3 = false;
		bool flag4 = a.Kind == ItemKind.ShowText;
		byte f = 0;
		bool keepSpaces = true;
		int num5 = a.Label.Length;
		for (int j = 0; j < a.Label.Length; j++)
		{
			char c = a.Label[j];
			if (!flag3 && !flag2 && c == '(')
			{
				flag2 = true;
			}
			else
			{
				if (!flag3 && !flag2 && c == '<')
				{
					flag3 = true;
				}
				else
				{
					if (flag3)
					{
						// Closing '>' drops any unmatched pending bytes and switches to reading
						// the text that follows.
						if (c == '>')
						{
							list4.Clear();
							flag3 = false;
							flag4 = true;
						}
						else if (c != ' ' && j < num5 - 1)
						{
							char c2 = a.Label[j + 1];
							string hex;
							if (c2 == ' ')
							{
								c2 = a.Label[j + 2];
								hex = c.ToString() + c2.ToString();
								j++;
							}
							else
							{
								hex = c.ToString() + c2.ToString();
							}
							try
							{
								f = byte.Parse(hex, NumberStyles.AllowHexSpecifier);
								j++;
							}
							catch
							{
								f = 0;
							}
						}
						else if (c == ' ')
						{
							continue;
						}
					}
					else
					{
						if (flag2)
						{
							if (c == '\\')
							{
								try
								{
									// Three octal digits give a byte, e.g. "\101" gives 65. A
									// non-digit gives the escaped character's own code, so "\("
									// gives 40 and "\n" gives 110. A value above 255 falls through
									// to the shorter forms.
									string escape = a.Label.Substring(j + 1, 3);
									if (char.IsDigit(escape[0]))
									{
										int octal = Convert.ToInt32(escape, 8);
										if (octal > 255)
										{
											throw new Exception("out of range");
										}
										f = Convert.ToByte(octal);
										j += 3;
									}
									else
									{
										f = Convert.ToByte(escape[0]);
										j++;
									}
								}
								catch
								{
									// Fallbacks when three digits cannot be read: two octal
									// digits, then one, then the next character taken as-is.
									try
									{
										string first = a.Label[j + 1].ToString();
										string second = a.Label[j + 2].ToString();
										f = Convert.ToByte(Convert.ToInt32(first + second, 8));
										j += 2;
									}
									catch
									{
										string text3 = a.Label[j + 1].ToString() ?? "";
										try
										{
											f = Convert.ToByte(Convert.ToInt32(text3, 8));
											j++;
										}
										catch
										{
											if (text3.Length == 1)
											{
												f = Convert.ToByte(text3[0]);
												j++;
											}
											else
											{
												throw new Exception("can not decode string (length is too long)" + text3);
											}
										}
									}
								}
							}
							else
							{
								if (c == ')')
								{
									// A single leftover byte at ')' gets a zero byte in front and
									// is decoded as the two-byte code 0x00XX. Longer leftovers are
									// decoded as they stand.
									if (list4.Count == 1)
									{
										list4.Insert(0, 0);
										this.DecodeCharacter(ref list4, ref list, ref stringBuilder, ref list5, ref f, ref num, ref num2, ref list2);
									}
									else
									{
										if (list4.Count > 1)
										{
											this.DecodeCharacter(ref list4, ref list, ref stringBuilder, ref list5, ref f, ref num, ref num2, ref list2);
										}
									}
									flag2 = false;
									list4.Clear();
									flag4 = true;
								}
								else
								{
									f = Convert.ToByte(c);
								}
							}
						}
					}
					if (flag4)
					{
						string spacing = "";
						j++;
						// Collects the text between one string and the next '(' '<' or ']', which
						// holds the TJ numbers.
						while (j < a.Label.Length && a.Label[j] != '(' && a.Label[j] != '<' && a.Label[j] != ']')
						{
							spacing += a.Label[j].ToString();
							j++;
						}
						if (j < a.Label.Length && (a.Label[j] == '(' || a.Label[j] == '<' || a.Label[j] == ']'))
						{
							if (spacing.Length > 0)
							{
								double num3 = 0.0;
								spacing = spacing.Trim();
								while (spacing.IndexOf("  ", StringComparison.Ordinal) > -1)
								{
									spacing = spacing.Replace("  ", " ");
								}
								if (spacing.Length > 0)
								{
									string[] array = spacing.Split(new char[]
									{
										' '
									});
									for (int k = 0; k < array.Length; k++)
									{
										// Numbers are summed and scaled by Tz/100 and the font
										// size over 1000. Example: "-250" at size 10 and Tz 100
										// gives -2.5.
										num3 += (double)PdfUtil.ParseFloat(array[k]);
									}
									num3 /= 1000.0;
									num3 *= this.TextOptions.Quality / 100.0 * this.TextOptions.ZoomX;
								}
								// An adjustment before any glyph moves the start position. Later
								// ones attach to the last decoded glyph, and list3 is first padded
								// with zeros up to the glyph count.
								if (list.Count == 0)
								{
									this.startMatrix = this.startMatrix.Advance(-num3);
								}
								else
								{
									if (list3.Count == list.Count)
									{
										list3[list3.Count - 1] += num3;
									}
									else
									{
										for (int l = list3.Count; l < list.Count; l++)
										{
											list3.Add(0.0);
										}
										list3[list3.Count - 1] = num3;
									}
								}
							}
						}
						if (j < a.Label.Length && a.Label[j] == '(')
						{
							flag2 = true;
						}
						if (j < a.Label.Length && a.Label[j] == '<')
						{
							flag3 = true;
						}
						flag4 = false;
					}
					else
					{
						if (flag2 || flag3)
						{
							// keepSpaces is true, so every byte inside a string is queued and
							// decoding is attempted at once.
							if (f != 32 || list4.Count != 0 || keepSpaces)
							{
								list4.Add(f);
								this.DecodeCharacter(ref list4, ref list, ref stringBuilder, ref list5, ref f, ref num, ref num2, ref list2);
							}
						}
					}
				}
			}
		}
		TraceOperation(stringBuilder.ToString());
		if (stringBuilder.Length == 0)
		{
			return null;
		}
		// Expected raw byte count: one per space, two per other character. Example: "A B" gives 5.
		int num6 = 0;
		for (int m = 0; m < stringBuilder.Length; m++)
		{
			if (stringBuilder[m] == ' ')
			{
				num6++;
			}
			else
			{
				num6 += 2;
			}
		}
		StringBuilder sb = new StringBuilder();
		bool flag5 = this.currentFont.IsUnembedded;

		// Fonts without ToUnicode, not unembedded, with at least that many raw bytes: the text is
		// rebuilt from the raw bytes read as big-endian pairs. Adobe-Japan1 Identity-H fonts keep
		// their decoded characters. Spaces are copied but still use up two bytes.
		if (this.currentFont.Dictionary["/ToUnicode"] == null && list5.Count > 0 && list5.Count >= num6 && !flag5)
		{
			int n = 0;
			for (int num7 = 0; num7 < stringBuilder.Length; num7++)
			{
				char c3 = stringBuilder[num7];
				if (c3 != ' ')
				{
					byte[] array4 = new byte[]
					{
						list5[n],
						list5[n + 1]
					};
					if (this.currentFont.Dictionary["/Encoding"] == "/Identity-H" && this.currentFont.DescendantFont != null)
					{
						PdfDictionary systemInfo = new PdfDictionary(this.currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
						if (systemInfo["/Registry"] == "(Adobe)" && systemInfo["/Ordering"] == "(Japan1)")
						{
							c3 = stringBuilder[num7];
						}
						else
						{
							c3 = Encoding.BigEndianUnicode.GetString(array4)[0];
						}
					}
					else
					{
						c3 = Encoding.BigEndianUnicode.GetString(array4)[0];
					}
					sb.Append(c3);
					n += 2;
				}
				else
				{
					sb.Append(c3);
					n += 2;
				}
			}
			stringBuilder = sb;
		}
		// Glyphs after the last TJ number get zero adjustments, so list3 lines up with list.
		if (list3 != null)
		{
			for (int idx = list3.Count; idx < list.Count; idx++)
			{
				list3.Add(0.0);
			}
		}
		if (list3 != null && list3.Count > 0)
		{
			double num8 = 0.0;
			for (int idx = 0; idx < list3.Count; idx++)
			{
				num8 += list3[idx];
			}
			// The summed adjustments move the line and render matrices the opposite way. A total
			// of -2.5 advances them by 2.5, so the next show continues after the gap.
			this.lineMatrix = this.lineMatrix.Advance(-num8);
			this.renderMatrix = this.renderMatrix.Advance(-num8);
		}
		TextSegment segment = new TextSegment(this.startMatrix, this.renderMatrix, stringBuilder.ToString(), this.TextOptions, this.CurrentStyle, this.currentFont, list, list2, list3, list5);
		this.TextOptions.Reversed = false;
		return segment;
	}

	/// <summary>
	/// Rewrites a TJ or Tj label into the form the scanner expects. A label ending in neither gives
	/// an empty string, which decodes to no text.
	/// </summary>
	private string NormalizeTextShow(string a)
	{
		StringBuilder builder = new StringBuilder();
		if (PdfUtil.EndsWithText(a, "TJ"))
		{
			// "[(A) -20 (B)]TJ" is cut to "(A) -20 (B)". An array that starts with a number gets
			// an empty "()" in front so the loop below always starts on a string.
			a = a.Substring(PdfUtil.IndexOfText(a, "["));
			a = a.Substring(1, a.Length - 3).Trim();
			a = a.Substring(0, a.Length - 1).Trim();
			if (!PdfUtil.StartsWithChar(a, '(') && !PdfUtil.StartsWithChar(a, '<'))
			{
				a = "()" + a;
			}
			builder.Append("[");
			string text2 = "";
			string text3 = "";
			bool flag = false;
			// The loop is capped at twice the input length; past that, the rest is appended
			// unparsed.
			int num = a.Length * 2;
			int num2 = 0;

			while (a.Length > 0)
			{
				if (!flag && PdfUtil.StartsWithChar(a, '<'))
				{
					// A hex string is copied as-is, together with the text up to the next string.
					text2 = a.Substring(0, PdfUtil.IndexOfText(a, ">") + 1);
					a = a.Substring(PdfUtil.IndexOfText(a, ">") + 1);
					int num3 = PdfUtil.IndexOfText(a, "(");
					int num4 = PdfUtil.IndexOfText(a, "<");
					if (num3 == -1 && num4 == -1)
					{
						text3 = a.Trim();
						a = "";
					}
					else if (num3 > -1 && (num4 == -1 || num3 < num4))
					{
						text3 = a.Substring(0, PdfUtil.IndexOfText(a, "("));
						a = a.Substring(PdfUtil.IndexOfText(a, "("));
					}
					else if (num4 > -1 && (num3 == -1 || num4 < num3))
					{
						text3 = a.Substring(0, PdfUtil.IndexOfText(a, "<"));
						a = a.Substring(PdfUtil.IndexOfText(a, "<"));
					}
				}
				else
				{
					text2 += a.Substring(0, PdfUtil.IndexOfText(a, ")") + 1);
					a = a.Substring(PdfUtil.IndexOfText(a, ")") + 1);
					int num3 = PdfUtil.IndexOfText(a, "(");
					int num4 = PdfUtil.IndexOfText(a, "<");
					if (num3 == -1 && num4 == -1)
					{
						text3 = a.Trim();
						a = "";
					}
					else if (num3 > -1 && (num4 == -1 || num3 < num4))
					{
						text3 = a.Substring(0, PdfUtil.IndexOfText(a, "(")).Trim();
						if (text3.Length > 0)
						{
							string[] array = text3.Split(new char[]
							{
								' '
							}, StringSplitOptions.RemoveEmptyEntries);
							double num5 = 0.0;
							// Text between strings that does not parse as numbers sets flag. The
							// next pass then takes it into the current literal string, up to the
							// following ')'.
							try
							{
								for (int i = 0; i < array.Length; i++)
								{
									num5 += (double)PdfUtil.ParseFloat(array[i]);
								}
							}
							catch
							{
								flag = true;
								continue;
							}
						}
						flag = false;
						a = a.Substring(PdfUtil.IndexOfText(a, "("));
					}
					else if (num4 > -1 && (num3 == -1 || num4 < num3))
					{
						text3 = a.Substring(0, PdfUtil.IndexOfText(a, "<")).Trim();
						if (text3.Length > 0)
						{
							string[] array2 = text3.Split(new char[]
							{
								' '
							}, StringSplitOptions.RemoveEmptyEntries);
							double num6 = 0.0;
							try
							{
								for (int j = 0; j < array2.Length; j++)
								{
									num6 += (double)PdfUtil.ParseFloat(array2[j]);
								}
							}
							catch
							{
								flag = true;
								continue;
							}
						}
						flag = false;
						a = a.Substring(PdfUtil.IndexOfText(a, "<"));
					}
					// The outer parentheses are stripped, escaped parentheses unescaped, and every
					// parenthesis written as an octal escape. The scanner then finds only the
					// outer ')'. Example: "(a\(b\))" becomes "(a\050b\051)".
					text2 = text2.Substring(1, text2.Length - 2);
					text2 = text2.Replace("\\(", "(").Replace("\\)", ")");
					text2 = text2.Replace("(", "\\050").Replace(")", "\\051");
					text2 = "(" + text2 + ")";
				}
				builder.Append(text2).Append(text3);
				text2 = "";
				text3 = "";
				num2++;
				if (num2 > num)
				{
					builder.Append(a);
					break;
				}
			}
			builder.Append("]TJ");
		}
		else if (PdfUtil.EndsWithText(a, "Tj"))
		{
			// Tj: a literal string gets the same parenthesis escaping. A hex string has spaces and
			// line breaks removed.
			a = a.Substring(0, a.Length - 2).Trim();
			if (PdfUtil.EndsWith(a, ')'))
			{
				int num7 = PdfUtil.IndexOfText(a, "(");
				if (num7 > -1)
				{
					a = a.Substring(num7);
				}
				a = a.Substring(1, a.Length - 2);
				a = a.Replace("\\(", "(").Replace("\\)", ")");
				a = a.Replace("(", "\\050").Replace(")", "\\051");
				builder.Length = 0;
				builder.Append("(").Append(a).Append(")Tj");
			}
			else
			{
				int num8 = a.IndexOf('<');
				if (num8 > 0)
				{
					a = a.Substring(num8);
				}
				a = a.Replace(" ", "").Replace("\r", "").Replace("\n", "");
				builder.Length = 0;
				builder.Append(a).Append("Tj");
			}
		}
		return builder.ToString();
	}

	private static void TraceOperation(string a)
	{
	}
	#endregion
}
