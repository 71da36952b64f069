/*
 * Holds the layout state for reading text from one PDF page, form XObject or rendered image page:
 * the page box, crop clip, rotation, output scale and the rules that filter or rewrite text
 * segments. The constructors find the page box in /MediaBox (walking up /Parent), /BBox, or the
 * image pixel size. They sort its corners so left ≤ right and top ≤ bottom, read /Rotate, then set
 * Scale from Zoom and call ResetClip. ApplyCropBox, run when Rotation changes, either narrows the
 * clip to the crop box or widens the box to the media box. ApplyRules edits or rejects each
 * TextSegment, and BuildFormText and ReadAppearanceState turn choice-field widgets and appearance
 * streams into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

internal partial class BlockLayout : System.IDisposable
{
	private bool IsStampEnabled;

	public ProgressHandler ProgressCallback;

	private double cachedAngle;

	private bool UseRawValues;

	// Set, the text layout skips its analysis steps (bands, word splitting, overlaps) and item
	// bounds are scaled to output units.
	internal bool SkipAnalysis;

	public ErrorCode2 FieldKind;

	public Sampling AppendMode;

	public bool IsFieldVisible;

	public int MeasuredLength;

	public System.Collections.ArrayList Options;

	public float MeasuredWidth;

	public string FontFamily;

	public string TextLanguage;

	public bool HasGroup;

	public bool Autoscale;

	public string Delimiter;

	private ErrorCode2 cropBoxCache;

	private float lastAngle;

	public bool isRotated;

	private double boundsLeft;

	private double boundsTop;

	private double boundsRight;

	private double boundsBottom;

	private System.Collections.Generic.List<TextSegment> pendingItems;

	protected bool IsCountEnabled;

	internal const ScaleQuality defaultTextMode = ScaleQuality.Intersecting;

	internal const RotateMode defaultKind = RotateMode.None;

	internal const Interpolation defaultEncoding = Interpolation.None;

	internal const CompressionType encodingKind = CompressionType.Flate;

	internal const int codePageDefault = 28591;

	internal const bool defaultFlag1 = false;

	internal const bool defaultFlag2 = false;

	internal const bool defaultFlag3 = false;

	internal const bool defaultFlag4 = true;

	internal const bool defaultFlag5 = true;

	internal const bool defaultFlag6 = false;

	internal const int defaultIndent = 8;

	public const float defaultFactor = 1f;

	internal ScaleQuality IntersectMode;

	internal bool hasTextLayer;

	public bool useCompression;

	private WriteMode rulesA;

	private WriteMode rulesB;

	private WriteMode rulesC;

	public bool IsTrimming;

	public bool IsMerging;

	internal const int maxIterations = 50;

	public bool RemoveOverlaps;

	public bool EmitMarkup;

	protected internal double ClipLeft;

	protected internal double ClipTop;

	public double BoxLeft;

	public double BoxHeight;

	public double BoxRight;

	public double BoxBottom;

	/// <summary>
	/// Set by the page constructor when the box's second y value was larger than its fourth and the
	/// two were swapped.
	/// </summary>
	private bool flipY;

	protected double boxLeft;

	protected double boxTop;

	protected double boxRight;

	protected double boxBottom;

	public RotateMode RenderMode;

	internal bool KeepNonText;

	internal bool MatchBorderLeft;

	internal bool CompareStyles;

	internal bool CompareWeights;

	internal bool CompareColors;

	internal Interpolation GroupMode;

	internal const Endian defaultRenderMode = Endian.Left;

	internal Endian SnapMode;

	protected bool AutoSize;

	/// <summary>
	/// Read by ApplyCropBox as a rotation angle: only 90 and 270 remap the crop box. The image-page
	/// constructor sets it to 0.
	/// </summary>
	private double pendingWidth;

	protected int PageOrdinal;

	protected PdfDocument Document;

	protected PdfDictionary PageDictionary;

	protected PdfDictionary[] Annotations;

	public System.Collections.Generic.List<TextSegment> Output;

	internal int ContextId;

	protected bool IsEnabled;

	protected PdfUtil.ImageType ImageFormat;

	protected double pageScale;

	/// <summary>
	/// The crop box as four numbers after any 90 or 270 remapping, or null when none was found or
	/// it did not parse to the needed length.
	/// </summary>
	private double[] Bounds;

	public bool hasCropBox;

	public bool KeepNumeric;

	internal bool invertColors;

	private double cachedWidth;

	private double cachedHeight;

	protected System.Collections.Generic.List<TextSegment> currentItems;

	protected System.Collections.Generic.List<TextSegment> PreviousOutput;

	private System.Collections.Generic.List<TextSegment> blockItems;

	private System.Collections.Generic.List<TextSegment> SecondaryItems;

	protected System.Collections.Generic.List<TextSegment> VisibleLines;

	private bool isMarked;

	private bool isEmptyLine;

	protected System.Collections.Generic.List<CellRenderItem> LayoutRuns;

	private System.Collections.Generic.List<System.Collections.Generic.List<BoundingBox>> glyphGroups;

	internal const double defaultThreshold = 0.5;

	private System.Collections.Generic.List<Column> Columns;

	internal System.Collections.Generic.List<BoundingBox> Annotations2;

	internal System.Collections.Generic.List<BoundingBox> Gaps;

	internal System.Collections.Generic.List<BoundingBox> Stamps;

	internal System.Collections.Generic.List<BoundingBox> Redactions;

	internal System.Collections.Generic.List<BoundingBox> OpenMarkers;

	internal System.Collections.Generic.List<BoundingBox> CloseMarkers;

	public bool CaseSensitive;

	public System.Text.RegularExpressions.RegexOptions RegexFlags;

	private bool UseRegex;

	internal bool UseLegacyMatch;

	private System.Text.RegularExpressions.Regex CompiledRegex;

	internal const string quoteSet = ".\"'“”";

	internal const char dotChar = '.';

	private System.Text.StringBuilder NormalizedText;

	private System.Collections.Generic.List<IndexState> Fragments;

	private System.Text.StringBuilder displayBuilder;

	internal bool IsRefreshed;

	private string PlainText;

	/// <summary>
	/// Rules run in list order by ApplyRules; with an empty list every segment is accepted
	/// unchanged.
	/// </summary>
	public System.Collections.Generic.List<ElementBase> Layers = new System.Collections.Generic.List<ElementBase>();

	public string Label = "./ocrdata";

	public string Caption = "eng";

	public float Angle = 300f;

	public bool IsClipped = true;

	private string cachedFieldName = "";

	private string cachedFieldValue = "";

	public bool AllowOverflow = true;

	/// <summary>
	/// -1 is the initial value, before any count is set.
	/// </summary>
	protected int ItemCount = -1;

	internal int charSpacing = 8;

	internal System.Collections.Generic.List<FilterStep> SubPaths = new System.Collections.Generic.List<FilterStep>();

	public double Tolerance = 20.0;

	public double OffsetY = 30.0;

	public int MinGap = 49;

	public double ToleranceRatio = 1.0;

	public int Level = 50;

	internal readonly string SymbolPrefix = "'''\"!?.:;)]}>-_/\\";

	internal readonly string SymbolSuffix = "'''\"([{<-_$";

	public bool IncludeAnnotations = true;

	public bool IncludeTitles = true;

	public bool IncludeAppearance = true;

	protected bool IncludeLinkTitles = true;

	protected bool IncludeLinkTargets = true;

	protected bool IncludeLinkAppearance = true;

	protected bool IncludeTextBoxTitles = true;

	protected bool IncludeTextBoxValues = true;

	protected bool IncludeTextBoxAppearance = true;

	protected bool IncludeCheckBoxTitles = true;

	protected bool IncludeCheckBoxValues = true;

	protected bool IncludeCheckBoxAppearance = true;

	protected bool IncludeRadioTitles = true;

	protected bool IncludeRadioValues = true;

	protected bool IncludeRadioAppearance = true;

	protected bool IncludeListBoxTitles = true;

	protected bool IncludeListBoxValues = true;

	protected bool IncludeListBoxAppearance = true;

	protected bool IncludeComboBoxTitles = true;

	protected bool IncludeComboBoxValues = true;

	protected bool IncludeComboBoxAppearance = true;

	public bool AutoSelectBest = true;

	public bool HasSoftMask = true;

	public bool HasBlendMode = true;

	public bool SkipImages = true;

	public bool PreserveOrder = true;

	public bool useLigatures = true;

	internal bool DetectParagraphs = true;

	internal int LineSpacing = 3;

	public bool AllowSplit = true;

	private bool isSearchEnabled = true;

	public bool SkipHidden = true;

	public bool KeepFormatting = true;

	public bool UseCssMarkup = true;

	public bool TrimOutput = true;

	protected bool AlternateOrder = true;

	public bool KeepAllText = true;

	/// <summary>
	/// Starts at double.MaxValue so that the first Math.Min in ApplyCropBox takes the crop box
	/// value. ClipLeft and ClipTop start at 0 and meet Math.Max in the same way.
	/// </summary>
	protected internal double ClipRight = double.MaxValue;

	protected internal double ClipBottom = double.MaxValue;

	public double GapFactor = 1.0;

	internal bool CheckObstacles = true;

	internal bool AlwaysMatch = true;

	internal string WordSeparator = "\n";

	protected double SpaceFactor = 0.51999998092651367;

	protected double HeightFactor = 0.30999999046325684;

	protected string ResourceTag = "?";

	public bool EmitSpans = true;

	public bool FilterByClip = true;

	public System.Drawing.Color highlightColor = System.Drawing.Color.White;

	protected System.Collections.Generic.List<int> pageIndexes = new System.Collections.Generic.List<int>();

	protected System.Collections.Generic.List<int> pageOffsets = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Zoom's backing value. Scale is derived as baseSize / RotatedWidth, so with the default 1024
	/// and a RotatedWidth of 612 the scale is about 1.673.
	/// </summary>
	protected double baseSize = 1024.0;

	public bool IsPreview = true;

	/// <summary>
	/// -1 marks "not set". Any other value is stored divided by ScaleX (see WidthRatio), and
	/// heightValue works the same way with ScaleY.
	/// </summary>
	public double widthValue = -1.0;

	public double heightValue = -1.0;

	public double ScaleX = 1.0;

	public double ScaleY = 1.0;

	protected double FontScale = 1.0;

	/// <summary>
	/// Backing flag for Rotation. When true, ApplyCropBox clips to the crop box; when false, it
	/// widens the box to the media box.
	/// </summary>
	private bool isRotationDefault = true;

	public System.Collections.Hashtable FontNameCache = new System.Collections.Hashtable();

	private bool flagA = true;

	private bool flagB = true;

	private bool flagC = true;

	internal int CodePage = 28591;

	private bool flagD = true;

	private bool flagE = true;

	private System.Text.RegularExpressions.Regex allowedChars = new System.Text.RegularExpressions.Regex("[0-9A-Za-z-_.!~*'()]");

	public System.Collections.Generic.List<double> ColumnWidths = new System.Collections.Generic.List<double>();

	public System.Collections.Generic.List<double> BreakPositions = new System.Collections.Generic.List<double>();

	private BoundingBox Envelope = new BoundingBox();

	private int SearchOffset = -1;

	private string SearchPattern = string.Empty;

	public ConnectivityMode MatchMode = ConnectivityMode.Connected;

	internal int StartIndex = 1;

	internal string ClassPrefix = ".\"'“”";

	/// <summary>
	/// Reads and writes UseRawValues directly; nothing else happens on set.
	/// </summary>
	public bool IsDirty
	{
		get
		{
			return UseRawValues;
		}
		set
		{
			UseRawValues = value;
		}
	}

	protected BlockLayout()
	{
	}

	/// <summary>
	/// Loads the page object with number a from the document and keeps a as PageOrdinal. The base
	/// constructor sets PageOrdinal to -1 first, and this line overwrites it.
	/// </summary>
	protected BlockLayout(int a, PdfDocument b)
		: this(b.GetObject(a), b)
	{
		PageOrdinal = a;
	}

	/// <summary>
	/// Layout of a form XObject: the form has no /MediaBox, so the box is taken from its /BBox
	/// (bbox), ordered as Create's callers order it, and the clip is reset to that box.
	/// </summary>
	protected BlockLayout(int a, PdfDocument b, double scaleX, double scaleY, double[] bbox)
		: this(a, b)
	{
		ScaleX = scaleX;
		ScaleY = scaleY;
		// Min and max accept the corners in either order. For example, bbox [100 50 0 0] gives
		// BoxLeft 0, BoxRight 100, BoxHeight 0 and BoxBottom 50. ResetClip then runs again on the
		// new box.
		BoxLeft = Math.Min(bbox[0], bbox[2]);
		BoxRight = Math.Max(bbox[0], bbox[2]);
		BoxHeight = Math.Min(bbox[1], bbox[3]);
		BoxBottom = Math.Max(bbox[1], bbox[3]);
		ResetClip();
	}

	/// <summary>
	/// Builds the layout from a page or form dictionary a. In image mode the box comes from the
	/// pixel size; otherwise it comes from /BBox and /MediaBox, and rotation comes from /Rotate or
	/// the document.
	/// </summary>
	protected BlockLayout(PdfDictionary a, PdfDocument b)
	{
		Document = b;
		// Image pages have no dictionary: each pixel dimension is divided by the matching factor
		// from GetPageSize and multiplied by 72. For example, 2550 / 300 * 72 = 612.
		if (b.ImageMode == Toggle.Enabled)
		{
			float a2;
			float a3;
			System.Drawing.Size size = b.GetPageSize(out a2, out a3);
			BoxRight = size.Width / a2 * 72f;
			BoxBottom = size.Height / a3 * 72f;
			pendingWidth = 0.0;
		}
		else
		{
			PageOrdinal = -1;
			PageDictionary = a;
			// Annotations are loaded here, so they are ready before BuildFormText reads them.
			Annotations = LoadAnnotations(b, PageResources);
			if (a["/BBox"] != null)
			{
				string a4 = a["/BBox"];
				// Removes the outer brackets of the /BBox array text. The loop below collapses
				// runs of spaces until none remain, so the single-space Split yields exactly the
				// number tokens.
				a4 = a4.Substring(1, a4.Length - 2).Trim();
				while (a4.IndexOf("  ") > -1)
				{
					a4 = PdfUtil.NormalizeSpaces(a4);
				}
				string[] array = a4.Split(new char[1] { ' ' });
				boxLeft = PdfUtil.ParseFloat(array[0]);
				boxTop = PdfUtil.ParseFloat(array[1]);
				boxRight = PdfUtil.ParseFloat(array[2]);
				boxBottom = PdfUtil.ParseFloat(array[3]);
			}
			string a5 = a["/MediaBox"];
			// The page's own /MediaBox wins; otherwise the /Parent chain is climbed until a level
			// has one or has no parent. The object number is the first token of a reference such
			// as "3 0 R". Only the local a is reassigned, so PageDictionary still holds the page
			// itself.
			while (a5 == null)
			{
				if (a["/Parent"] == null)
				{
					break;
				}
				int num = PdfUtil.ParseInt(a["/Parent"].Split(new char[2] { ' ', '\n' })[0]);
				PdfDictionary a6 = b.GetObject(num);
				a5 = a6["/MediaBox"];
				a = a6;
			}
			// The value may be an indirect reference, so it is resolved to the array text before
			// parsing.
			a5 = b.ResolveIndirect(a5);
			if (!string.IsNullOrEmpty(a5))
			{
				float[] array2 = PdfUtil.ParseFloatArray(a5);
				BoxLeft = array2[0];
				BoxHeight = array2[1];
				BoxRight = array2[2];
				BoxBottom = array2[3];
			}
			else
			{
				// Without any media box, a 595 by 842 box at the origin is used.
				BoxLeft = 0.0;
				BoxHeight = 0.0;
				BoxRight = 595.0;
				BoxBottom = 842.0;
			}
			// The box is kept with BoxHeight ≤ BoxBottom and BoxLeft ≤ BoxRight; ApplyCropBox
			// compares and remaps crop values against this ordered form. Only the y swap is
			// recorded, in flipY.
			if (BoxHeight > BoxBottom)
			{
				double boxHeight = BoxHeight;
				BoxHeight = BoxBottom;
				BoxBottom = boxHeight;
				flipY = true;
			}
			if (BoxLeft > BoxRight)
			{
				double boxLeftValue = BoxLeft;
				BoxLeft = BoxRight;
				BoxRight = boxLeftValue;
			}
			// When the page has no /Rotate, the document-wide rotation is used, but only if the
			// document reports one.
			if (PageDictionary["/Rotate"] == null)
			{
				if (b.HasRotation)
				{
					Rotation2 = b.Rotation;
					RotationApplied = Rotation2 != 0;
				}
			}
			else
			{
				string a7 = null;
				int reference;
				// /Rotate may be a reference to a stream whose data holds the number; otherwise
				// the value is used inline.
				if (PdfUtil.TryParseReference(PageDictionary["/Rotate"], out reference))
				{
					a7 = PdfUtil.BytesToString(b.GetStreamByNumber(reference).Data).Trim();
				}
				else
				{
					a7 = PageDictionary["/Rotate"];
				}
				if (a7 != null)
				{
					// Parsed as a float and rounded, so "90.0" becomes 90. RotationApplied is set
					// only for a nonzero angle, and its setter also recomputes Scale.
					Rotation2 = (int)Math.Round((double)PdfUtil.ParseFloat(a7), 0);
					RotationApplied = Rotation2 != 0;
				}
			}
		}
		PdfUtil.NormalizeAngle(Rotation2);
		// Scale is derived last, after the rotation is known.
		Scale = baseSize / RotatedWidth;
		ResetClip();
	}

	/// <summary>
	/// Empties the item and geometry lists and drops the references to most of them. After this the
	/// layout cannot produce output without new lists. Layers and the marker lists are left as they
	/// are.
	/// </summary>
	public virtual void Dispose()
	{
		if (Output != null)
		{
			Output.Clear();
		}
		if (LayoutRuns != null)
		{
			LayoutRuns.Clear();
		}
		if (PreviousOutput != null)
		{
			PreviousOutput.Clear();
		}
		if (VisibleLines != null)
		{
			VisibleLines.Clear();
		}
		if (Annotations2 != null)
		{
			Annotations2.Clear();
			Annotations2 = null;
		}
		if (Gaps != null)
		{
			Gaps.Clear();
			Gaps = null;
		}
		if (Stamps != null)
		{
			Stamps.Clear();
			Stamps = null;
		}
		if (Redactions != null)
		{
			Redactions.Clear();
			Redactions = null;
		}
		if (currentItems != null)
		{
			currentItems.Clear();
		}
		if (glyphGroups != null)
		{
			glyphGroups.Clear();
		}
		if (ColumnWidths != null)
		{
			ColumnWidths.Clear();
		}
		Output = null;
		LayoutRuns = null;
		PreviousOutput = null;
		VisibleLines = null;
		currentItems = null;
		glyphGroups = null;
		if (Columns != null)
		{
			Columns.Clear();
			Columns = null;
		}
		if (ColumnWidths != null)
		{
			ColumnWidths.Clear();
			ColumnWidths = null;
		}
		if (pendingItems != null)
		{
			pendingItems.Clear();
			pendingItems = null;
		}
	}

	public WriteMode RulesA
	{
		get
		{
			return rulesA;
		}
		set
		{
			rulesA = value;
		}
	}

	public WriteMode RulesB
	{
		get
		{
			return rulesB;
		}
		set
		{
			rulesB = value;
		}
	}

	public WriteMode RulesC
	{
		get
		{
			return rulesC;
		}
		set
		{
			rulesC = value;
		}
	}

	public void SetDocumentPath(string a)
	{
		Document.FilePath = a;
		Document.FileName = Path.GetFileNameWithoutExtension(a);
	}

	/// <summary>
	/// Setting Zoom recomputes Scale at once, so ScaleX, ScaleY and FontScale all follow the new
	/// value.
	/// </summary>
	public double Zoom
	{
		get
		{
			return baseSize;
		}
		set
		{
			baseSize = value;
			Scale = baseSize / RotatedWidth;
		}
	}

	/// <summary>
	/// The getter averages the three factors. It equals the last value set unless ScaleX or ScaleY
	/// were changed separately, as the form-XObject constructor does.
	/// </summary>
	public double Scale
	{
		get
		{
			return (ScaleX + ScaleY + FontScale) / 3.0;
		}
		// widthValue is stored divided by ScaleX, so it is multiplied back before ScaleX changes
		// and divided by the new one. This keeps the product constant. For example, with
		// WidthRatio 300 and ScaleX 2, widthValue is 150; after Scale = 3 it becomes 300 / 3 =
		// 100. heightValue follows the same steps with ScaleY.
		set
		{
			if (widthValue != -1.0)
			{
				widthValue *= ScaleX;
				ScaleX = value;
				widthValue /= ScaleX;
			}
			else
			{
				ScaleX = value;
			}
			if (heightValue != -1.0)
			{
				heightValue *= ScaleY;
				ScaleY = value;
				heightValue /= ScaleY;
			}
			else
			{
				ScaleY = value;
			}
			FontScale = value;
		}
	}

	/// <summary>
	/// Any negative value turns the ratio off (-1). Otherwise the value is stored in unscaled form,
	/// divided by the current ScaleX.
	/// </summary>
	public double WidthRatio
	{
		get
		{
			return widthValue;
		}
		set
		{
			if (value < 0.0)
			{
				widthValue = -1.0;
			}
			else
			{
				widthValue = value / ScaleX;
			}
		}
	}

	public double HeightRatio
	{
		get
		{
			return heightValue;
		}
		set
		{
			if (value < 0.0)
			{
				heightValue = -1.0;
			}
			else
			{
				heightValue = value / ScaleY;
			}
		}
	}

	/// <summary>
	/// Backed by AutoSize. Each set recomputes Scale from Zoom and RotatedWidth.
	/// </summary>
	public bool RotationApplied
	{
		get
		{
			return AutoSize;
		}
		set
		{
			AutoSize = value;
			Scale = baseSize / RotatedWidth;
		}
	}

	public double PageScale
	{
		get
		{
			return pageScale;
		}
		set
		{
			pageScale = value;
		}
	}

	public bool Searchable
	{
		get
		{
			return isSearchEnabled;
		}
		set
		{
			isSearchEnabled = value;
		}
	}

	/// <summary>
	/// ApplyCropBox runs only when the value actually changes. ApplyCropBox may itself set the flag
	/// back to false.
	/// </summary>
	public bool Rotation
	{
		get
		{
			return isRotationDefault;
		}
		set
		{
			if (value != isRotationDefault)
			{
				isRotationDefault = value;
				ApplyCropBox();
			}
		}
	}

	/// <summary>
	/// Runs in one of two modes, chosen by isRotationDefault. Crop mode intersects the clip with
	/// the crop box from the page or its parent. Media mode widens the box so it covers both the
	/// media box and the current clip.
	/// </summary>
	private void ApplyCropBox()
	{
		if (isRotationDefault)
		{
			Bounds = null;
			// The presence of /CropBox is tested on PageResources, but the value is read from
			// PageDictionary. It may be an inline four-number array, a dictionary whose entry
			// under the empty key holds the array, or an indirect reference.
			string text = PageResources["/CropBox"];
			if (text != null)
			{
				string text2 = PageDictionary["/CropBox"];
				if (PdfUtil.StartsWithChar(text2, '[') && PdfUtil.EndsWith(text2, ']'))
				{
					Bounds = PdfUtil.ParseDoubleArray(text2);
					if (Bounds.Length != 4)
					{
						Bounds = null;
					}
				}
				if (Bounds == null)
				{
					PdfDictionary cropBox = Document.ResolveDictionary(text2);
					if (cropBox != null)
					{
						Bounds = ((cropBox[""] != null) ? PdfUtil.ParseDoubleArray(cropBox[""]) : null);
					}
					else if (!string.IsNullOrEmpty(text2))
					{
						text2 = Document.ResolveIndirect(text2);
						Bounds = PdfUtil.ParseDoubleArray(text2);
					}
					else
					{
						Bounds = null;
					}
				}
			}
			else if (PageDictionary["/Parent"] != null)
			{
				// Falls back to the parent's /CropBox. Arrays shorter than three are dropped here,
				// and the check below still needs exactly four.
				int num = PdfUtil.ParseInt(PageDictionary["/Parent"].Split(new char[2] { ' ', '\n' })[0]);
				PdfDictionary parent = Document.GetObject(num);
				if (parent["/CropBox"] != null)
				{
					string a = Document.ResolveIndirect(parent["/CropBox"]);
					Bounds = PdfUtil.ParseDoubleArray(a);
					if (Bounds.Length < 3)
					{
						Bounds = null;
					}
				}
			}
			// Acts only on a four-number crop box that differs from the page box.
			if (Bounds != null && Bounds.Length == 4 && (Bounds[0] != BoxLeft || Bounds[1] != BoxHeight || Bounds[2] != BoxRight || Bounds[3] != BoxBottom))
			{
				double angle = pendingWidth;
				// For 90, the crop box is turned into rotated coordinates using BoxRight. For
				// example, [10 20 300 400] with BoxRight 612 becomes [20 312 400 602].
				if (90.0 == angle)
				{
					double num2 = Bounds[0];
					Bounds[0] = Bounds[1];
					Bounds[1] = BoxRight - Bounds[2];
					Bounds[2] = Bounds[3];
					Bounds[3] = BoxRight - num2;
				}
				else if (270.0 == angle)
				{
					// For 270, it is remapped using BoxBottom. For example, [10 20 300 400] with
					// BoxBottom 792 becomes [392 10 772 300].
					double num2 = Bounds[0];
					double num3 = Bounds[1];
					Bounds[0] = BoxBottom - Bounds[3];
					Bounds[1] = num2;
					num2 = Bounds[2];
					Bounds[2] = BoxBottom - num3;
					Bounds[3] = num2;
				}
				// Intersects the crop box with the current clip, so repeated calls can only shrink
				// the clip. If the top and bottom end up out of order, they are swapped.
				ClipLeft = Math.Max(Bounds[0], ClipLeft);
				ClipTop = Math.Max(Bounds[1], ClipTop);
				ClipRight = Math.Min(Bounds[2], ClipRight);
				ClipBottom = Math.Min(Bounds[3], ClipBottom);
				IsPreview = true;
				if (ClipTop > ClipBottom)
				{
					double clipTop = ClipTop;
					ClipTop = ClipBottom;
					ClipBottom = clipTop;
				}
				return;
			}
			// With no usable or no differing crop box, the flag falls back to false without
			// running the media-box branch.
			isRotationDefault = false;
			return;
		}
		double[] array2 = null;
		// The media box comes from PageResources, or from the parent dictionary when that is
		// empty. It is resolved and parsed to doubles.
		string text3 = PageResources["/MediaBox"];
		if (string.IsNullOrEmpty(text3))
		{
			string text4 = PageDictionary["/Parent"];
			if (!string.IsNullOrEmpty(text4))
			{
				PdfDictionary parent = Document.ResolveDictionary(text4);
				if (parent != null)
				{
					string text5 = parent["/MediaBox"];
					if (!string.IsNullOrEmpty(text5))
					{
						text5 = Document.ResolveIndirect(text5);
						array2 = PdfUtil.ParseDoubleArray(text5);
					}
				}
			}
		}
		else
		{
			text3 = Document.ResolveIndirect(text3);
			array2 = PdfUtil.ParseDoubleArray(text3);
		}
		// Nothing changes when the media box is missing, does not have four numbers, or already
		// equals the page box.
		if (array2 == null || array2.Length != 4 || (array2[0] == BoxLeft && array2[1] == BoxHeight && array2[2] == BoxRight && array2[3] == BoxBottom))
		{
			return;
		}
		// Widens the box to cover both the media box and the current clip. With the default clip
		// of 0 to double.MaxValue, BoxRight and BoxBottom become double.MaxValue.
		BoxLeft = Math.Min(array2[0], ClipLeft);
		BoxHeight = Math.Min(array2[1], ClipTop);
		BoxRight = Math.Max(array2[2], ClipRight);
		BoxBottom = Math.Max(array2[3], ClipBottom);
	}

	public void AddRule(ElementBase a)
	{
		Layers.Add(a);
	}

	public void ClearRules()
	{
		Layers.Clear();
	}

	/// <summary>
	/// Returns false to drop the segment. Pattern rules rewrite a.Text and keep a.Advances one
	/// entry per character. Exclude style rules drop a segment that matches. Other style rules keep
	/// the segment only if at least one of them matches.
	/// </summary>
	public bool ApplyRules(TextSegment a)
	{
		if (Layers.Count == 0)
		{
			return true;
		}
		int styleRuleCount = 0;
		bool anyStyleMatch = false;
		foreach (ElementBase rule in Layers)
		{
			if (rule.Kind == ReadMode.Pattern)
			{
				PatternElement pattern = (PatternElement)rule;
				StringBuilder text = null;
				List<double> widths = null;
				if (pattern.IsRegex)
				{
					if (pattern.CompiledRegex == null)
					{
						// The regex is built once and cached on the rule. Without CaseSensitive it
						// ignores case using invariant culture.
						pattern.CompiledRegex = new Regex(pattern.Pattern, pattern.CaseSensitive ? RegexOptions.None : (RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
					}
					MatchCollection matches = pattern.CompiledRegex.Matches(a.Text);
					if (matches.Count > 0)
					{
						text = new StringBuilder(a.Text);
						widths = ((a.Advances != null) ? new List<double>(a.Advances) : null);
						// Matches are applied from last to first, so the indices of earlier
						// matches stay valid after each edit changes the length.
						for (int n = matches.Count - 1; n >= 0; n--)
						{
							Match match = matches[n];
							if (!match.Success)
							{
								continue;
							}
							// An empty replacement deletes the matched characters and their
							// advances.
							if (string.IsNullOrEmpty(pattern.Replacement))
							{
								text.Remove(match.Index, match.Length);
								if (widths != null)
								{
									widths.RemoveRange(match.Index, match.Length);
								}
								continue;
							}
							text.Replace(match.Value, pattern.Replacement, match.Index, match.Length);
							if (widths != null)
							{
								// When the replacement is longer, the extra advances copy the
								// width of the match's last character. For example, "ab" → "xyz"
								// inserts one copy of b's width after it. When it is shorter, the
								// surplus advances past the replacement are removed.
								if (match.Value.Length < pattern.Replacement.Length)
								{
									double[] extra = new double[pattern.Replacement.Length - match.Value.Length];
									PdfUtil.Fill(extra, widths[match.Index + match.Value.Length - 1]);
									widths.InsertRange(match.Index + match.Value.Length, extra);
								}
								else if (match.Value.Length > pattern.Replacement.Length)
								{
									widths.RemoveRange(match.Index + pattern.Replacement.Length, match.Value.Length - pattern.Replacement.Length);
								}
							}
						}
					}
				}
				else
				{
					int position = 0;
					List<int> positions = new List<int>();
					// A plain substring search that skips past each hit, so hits never overlap.
					// For example, "aaa" with pattern "aa" finds only position 0.
					while ((position = a.Text.IndexOf(pattern.Pattern, position, pattern.CaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase)) != -1)
					{
						positions.Add(position);
						position += pattern.Pattern.Length;
					}
					if (positions.Count > 0)
					{
						text = new StringBuilder(a.Text);
						widths = ((a.Advances != null) ? new List<double>(a.Advances) : null);
						for (int v = positions.Count - 1; v >= 0; v--)
						{
							if (string.IsNullOrEmpty(pattern.Replacement))
							{
								text.Remove(positions[v], pattern.Pattern.Length);
								if (widths != null)
								{
									widths.RemoveRange(positions[v], pattern.Pattern.Length);
								}
								continue;
							}
							// The old value is taken from the unedited a.Text at that position, so
							// a case-insensitive hit is replaced with its actual casing in place.
							text.Replace(a.Text.Substring(positions[v], pattern.Pattern.Length), pattern.Replacement, positions[v], pattern.Pattern.Length);
							if (widths != null)
							{
								if (pattern.Pattern.Length < pattern.Replacement.Length)
								{
									double[] extra = new double[pattern.Replacement.Length - pattern.Pattern.Length];
									PdfUtil.Fill(extra, widths[positions[v] + pattern.Pattern.Length - 1]);
									widths.InsertRange(positions[v] + pattern.Pattern.Length, extra);
								}
								else if (pattern.Pattern.Length > pattern.Replacement.Length)
								{
									widths.RemoveRange(positions[v] + pattern.Replacement.Length, pattern.Pattern.Length - pattern.Replacement.Length);
								}
							}
						}
					}
				}
				if (text != null)
				{
					// A rewrite that leaves no text drops the segment at once, and the remaining
					// rules are not run.
					if (text.Length == 0)
					{
						return false;
					}
					a.Text = text.ToString();
					if (widths != null)
					{
						a.Advances = widths;
					}
				}
			}
			else if (rule.Kind == ReadMode.Style)
			{
				StyleElement style = (StyleElement)rule;
				// An Exclude rule matches only when every criterion it sets agrees. For example,
				// Size 10 with FontName set needs both to be equal. A rule with no criteria never
				// matches.
				if (style.Align == AlignMode.Exclude)
				{
					bool excluded = style.Size > -1 || !style.Color.IsEmpty || !string.IsNullOrEmpty(style.FontName);
					if (style.Size > -1)
					{
						// The size test replaces the starting flag instead of being combined with
						// it; the color and font tests are then ANDed with the result.
						excluded = GetFontSize(a) == style.Size;
					}
					if (!style.Color.IsEmpty)
					{
						excluded = excluded && a.GetDisplayColor() == style.Color;
					}
					if (!string.IsNullOrEmpty(style.FontName))
					{
						excluded = excluded && GetFontName(a.Font) == style.FontName;
					}
					if (!excluded)
					{
						continue;
					}
					return false;
				}
				// Counts the non-exclude style rules, so that a segment is rejected when rules of
				// this kind exist and none of them matched.
				styleRuleCount++;
				bool matched = style.Size > -1 || !style.Color.IsEmpty || !string.IsNullOrEmpty(style.FontName);
				if (style.Size > -1)
				{
					matched = GetFontSize(a) == style.Size;
				}
				if (!style.Color.IsEmpty)
				{
					matched = matched && a.GetDisplayColor() == style.Color;
				}
				if (!string.IsNullOrEmpty(style.FontName))
				{
					matched = matched && GetFontName(a.Font) == style.FontName;
				}
				anyStyleMatch |= matched;
			}
		}
		if (styleRuleCount > 0 && !anyStyleMatch)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Produces text only for widget annotations whose /FT is /Ch. For each one it writes a
	/// bracketed header with an optional /T title, then the value or selected options, the option
	/// list and the appearance text.
	/// </summary>
	protected virtual string BuildFormText()
	{
		StringBuilder stringBuilder = new StringBuilder();
		PdfDictionary[] array = Annotations;
		for (int i = 0; i < array.Length; i++)
		{
			PdfDictionary annotation = array[i];
			if (annotation.HasSubtype("/Widget") && annotation["/FT"] != null && annotation["/FT"] == "/Ch")
			{
				List<string> list = new List<string>();
				if (annotation["/Opt"] != null)
				{
					// /Opt may be inline or a reference; a reference is replaced by the text of
					// the referenced object before scanning.
					string text = annotation["/Opt"];
					if (!PdfUtil.StartsWithChar(text, '['))
					{
						text = Document.FormatReference(PdfUtil.ParseInt(text.Split(new char[2] { ' ', '\n' })[0]));
					}
					bool flag = false;
					StringBuilder stringBuilder2 = new StringBuilder();
					// Collects each parenthesised literal string. A backslash is kept together
					// with the character after it, so an escaped ')' does not end the string. For
					// example, [(Red)(Blue\))] gives "Red" and "Blue\)". Nested parentheses are
					// not counted.
					for (int j = 0; j < text.Length; j++)
					{
						char c = text[j];
						if (!flag && c == '(')
						{
							flag = true;
							continue;
						}
						if (flag)
						{
							if (c == ')')
							{
								list.Add(stringBuilder2.ToString());
								stringBuilder2.Length = 0;
								flag = false;
							}
							else if (c == '\\')
							{
								stringBuilder2.Append(c);
								stringBuilder2.Append(text[j + 1]);
								j++;
							}
							else
							{
								stringBuilder2.Append(c);
							}
						}
					}
				}
				string[] array2 = new string[list.Count];
				for (int k = 0; k < list.Count; k++)
				{
					// Each option is wrapped in parentheses again so that DecodeText receives a
					// literal string.
					array2[k] = Document.DecodeText("(" + list[k] + ")");
				}
				if (IncludeComboBoxValues || IncludeComboBoxTitles || IncludeComboBoxAppearance)
				{
					stringBuilder.Append("[ComboBox");
				}
				if (IncludeComboBoxTitles && annotation["/T"] != null)
				{
					stringBuilder.Append(" ");
					stringBuilder.Append(Document.DecodeText(annotation["/T"]));
				}
				stringBuilder.Append("]");
				if (IncludeComboBoxValues && annotation["/V"] != null)
				{
					stringBuilder.Append(" ");
					stringBuilder.Append(Document.DecodeText(annotation["/V"]));
				}
				// Without /V, the /I index array is used instead. Each index picks a decoded
				// option. For example, /I [0 2] appends options 0 and 2.
				if (IncludeComboBoxValues && annotation["/V"] == null && annotation["/I"] != null)
				{
					string text2 = annotation["/I"];
					if (!PdfUtil.StartsWithChar(text2, '['))
					{
						text2 = Document.FormatReference(PdfUtil.ParseInt(text2.Split(new char[2] { ' ', '\n' })[0]));
					}
					text2 = text2.Substring(1, text2.Length - 2).Trim();
					string[] array3 = text2.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string text3 in array3)
					{
						stringBuilder.Append(" ");
						stringBuilder.Append(array2[PdfUtil.ParseInt(text3)]);
					}
				}
				// When titles are included, every option is listed, each on its own line.
				if (IncludeComboBoxTitles)
				{
					string[] array4 = array2;
					foreach (string text4 in array4)
					{
						stringBuilder.AppendLine();
						stringBuilder.Append(text4);
					}
				}
				if (IncludeComboBoxAppearance && annotation["/AP"] != null)
				{
					stringBuilder.AppendLine();
					stringBuilder.Append(ReadAppearance(annotation["/AP"]));
				}
			}
			// Each choice field's block ends with a newline.
			if (stringBuilder.Length > 0 && !PdfUtil.EndsWithNewLine(stringBuilder))
			{
				stringBuilder.AppendLine();
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Reads the appearance text with an empty state.
	/// </summary>
	protected string ReadAppearance(string ò)
	{
		return ReadAppearanceState(ò, "");
	}

	/// <summary>
	/// ò is the /AP entry, resolved to a dictionary. Each entry's stream is turned into segment
	/// lists with the upper-cased state č, and their joined text is appended.
	/// </summary>
	protected string ReadAppearanceState(string ò, string č)
	{
		if (string.IsNullOrEmpty(ò))
		{
			return "";
		}
		č = č.ToUpper();
		StringBuilder stringBuilder = new StringBuilder();
		PdfDictionary val = null;
		val = Document.ResolveDictionary(ò);
		if (val == null)
		{
			return "";
		}
		foreach (DictionaryEntry item in val)
		{
			string stream = val[(string)item.Key];
			List<List<TextSegment>> list = CollectXObjectElements(stream, č);
			bool found = false;
			foreach (List<TextSegment> segments in list)
			{
				// Removes segments whose text is "8" in the standard font with comment /ZaDb
				// before the text is joined.
				for (int p = segments.Count - 1; p >= 0; p--)
				{
					TextSegment segment = segments[p];
					if (segment.Text == "8" && segment.Font.IsStandard && segment.Font.Comment == "/ZaDb")
					{
						segments.RemoveAt(p);
					}
				}
				string text3 = JoinText(segments);
				stringBuilder.Append(text3);
				// By C# precedence this reads as (text not empty AND key is /N) OR key is /D.
				// Either case stops both loops after appending, so later entries are not read.
				if (text3.Length > 0 && (string)item.Key == "/N" || (string)item.Key == "/D")
				{
					found = true;
					break;
				}
			}
			if (found)
			{
				break;
			}
			// Separates the text of each appearance entry with a newline.
			if (stringBuilder.Length > 0 && !PdfUtil.EndsWithNewLine(stringBuilder))
			{
				stringBuilder.AppendLine();
			}
		}
		return stringBuilder.ToString();
	}
}
