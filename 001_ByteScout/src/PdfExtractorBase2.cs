#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Bytescout.PDFExtractor;

/// <summary>
/// Base class for all the extractor classes.
/// </summary>
internal abstract class PdfExtractorBase2 : PdfExtractorBase, ITextExtractionOptions, IDocumentOptions
{
	#region Private and internal members

	private protected DisposableList<BlockLayout> pageCache;
	private string tessDataPath;
	private readonly List<ElementBase> filters = new List<ElementBase>();
	private double xTolerance = 20d;
	private double yTolerance = 30d;
	private int columnOverlap = 49;
	private int rowOverlap = 50;
	private bool detectRightToLeft = true;
	private bool extractInvisibleText = true;
	private bool extractShadowText = true;
	private bool extractAnnotationText = true;
	private bool alignToHeader = true;
	private bool preserveFormatting = true;
	private protected bool trimCellText = true;
	private bool reconstructTables;
	private protected float columnSpacingRatio = 1f;
	private ColumnDetectionByTextAlignment columnAlignment;
	private bool considerFontNames;
	private bool considerFontSizes;
	private bool considerFontColors;
	private bool considerBackgroundColors;
	private protected bool considerVerticalBorders = true;
	private protected bool considerHorizontalBorders = true;
	private double[] detectedColumns;
	private protected double[] customColumns;
	private LineGroupingMode lineGroupingMode;
	private bool unwrapCells;
	private bool removeHyphenation = true;
	private ColumnDetectionMode columnDetectionMode;
	private OCRMode ocrMode;
	private OCRCacheMode ocrCacheMode = OCRCacheMode.WholePage;
	private string ocrLanguage = ResourceStrings.DecodeString("", 63336);
	private float ocrResolution = 300f;
	private int minimumTextLength = 8;
	private readonly ImagePreprocessingFiltersCollection preprocessingFilters = new ImagePreprocessingFiltersCollection();
	private bool detectPageRotation;
	private bool ocrAlways;
	private bool detectLines;
	private float pageScale;
	private int pageNumber;
	private ReplacementRuleList imageRegions = new ReplacementRuleList();
	internal string ocrConfigFile;
	private int codePage = 28591;
	private RotationAngle rotationAngle;
	private bool replaceMultipleSpaces;
	private bool keepTemporaryFiles;
	private ViewState scanInfo;
	private float scanThreshold = 0.5f;
	private bool normalizeText;
	private string whitelistChars;
	private string blacklistChars;
	private bool disableAutoSegmentation;

	internal override DisposableList<BlockLayout> Pages2
	{
		get
		{
			if (pageCache == null && document != null)
			{
				pageCache = new DisposableList<BlockLayout>(ImageObject.CreateAll(document));
				pageCache.OwnsItems = ExtractionMode == ContentKind.Owned;
			}
			return pageCache;
		}
	}

	protected PdfExtractorBase2()
	{
		InitializeTessDataPath();
	}

	protected PdfExtractorBase2(string registrationName, string registrationKey) : base(registrationName, registrationKey)
	{
		InitializeTessDataPath();
	}

	private void InitializeTessDataPath()
	{
		tessDataPath = GetDefaultTessDataPath();
	}

	#endregion
	
	#region Table Structure Detection Options

	/// <summary>
	/// Sets X coordinate tolerance to use when constructing table structure of PDF page.
	/// </summary>
	[Description("Sets X coordinate tolerance to use when constructing table structure of PDF page.")]
	[Category("Table Structure")]
	[DefaultValue(20d)]
	public double XTolerance
	{
		get
		{
			return xTolerance;
		}
		set
		{
			xTolerance = value;
		}
	}

	/// <summary>
	/// Sets Y coordinate tolerance to use when constructing table structure of PDF page.
	/// </summary>
	[Description("Sets Y coordinate tolerance to use when constructing table structure of PDF page.")]
	[Category("Table Structure")]
	[DefaultValue(30d)]
	public double YTolerance
	{
		get
		{
			return yTolerance;
		}
		set
		{
			yTolerance = value;
		}
	}

	/// <summary>
	/// During the reconstruction of table structure, sets how much of the cell rectangle should intersect (by X coordinate axis) with the previous cell to treat both cells belong to the same column.
	/// </summary>
	[Description("During the reconstruction of table structure, sets how much of the cell rectangle should intersect (by X coordinate axis) with the previous cell to treat both cells belong to the same column.")]
	[Category("Table Structure")]
	[DefaultValue(49)]
	public int ColumnOverlap
	{
		get { return columnOverlap; }
		set { columnOverlap = value; }
	}

	/// <summary>
	/// During the reconstruction of table structure, sets how much of the cell rectangle should intersect (by Y coordinate axis) with the previous cell to treat both cells belong to the same row.
	/// </summary>
	[Description("During the reconstruction of table structure, sets how much of the cell rectangle should intersect (by Y coordinate axis) with the previous cell to treat both cells belong to the same row.")]
	[Category("Table Structure")]
	[DefaultValue(50)]
	public int RowOverlap
	{
		get { return rowOverlap; }
		set { rowOverlap = value; }
	}

	/// <summary>
	/// Enables RTL (Right-To-Left) text auto detection. Default is 'true'.
	/// </summary>
	[Description("Enables RTL (Right-To-Left) text auto detection. Default is 'true'.")]
	[Category("Text Extraction")]
	[DefaultValue(true)]
	public bool DetectRightToLeft
	{
		get { return detectRightToLeft; }
		set { detectRightToLeft = value; }
	}

	/// <summary>
	/// Sets whether to extract invisible text from a PDF document.
	/// </summary>
	[Description("Sets whether to extract invisible text from a PDF document.")]
	[Category("Text Extraction")]
	[DefaultValue(true)]
	public bool ExtractInvisibleText
	{
		get { return extractInvisibleText; }
		set { extractInvisibleText = value; }
	}

	/// <summary>
	/// Sets whether to extract shadow-like text from a PDF document (when the same text is drawn twice with small offset).
	/// </summary>
	[Description("Sets whether to extract shadow-like text from a PDF document (when the same text is drawn twice with small offset).")]
	[Category("Text Extraction")]
	[DefaultValue(true)]
	public bool ExtractShadowText
	{
		get { return extractShadowText; }
		set { extractShadowText = value; }
	}

	/// <summary>
	/// Sets whether to extract text from annotation objects. Default is 'true'.
	/// </summary>
	[Description("Sets whether to extract text from annotation objects. Default is 'true'.")]
	[Category("Text Extraction")]
	[DefaultValue(true)]
	public bool ExtractAnnotationText
	{
		get { return extractAnnotationText; }
		set { extractAnnotationText = value; }
	}

	
	/// <summary>
	/// Sets whether to align text in the columns to the header.
	/// </summary>
	[Description("Sets whether to align text in the columns to the header.")]
	[Category("Table Structure")]
	[DefaultValue(true)]
	public bool AlignToHeader
	{
		get { return alignToHeader; }
		set { alignToHeader = value; }
	}

	/// <summary>
	/// Sets whether to preserve the text formatting on the extraction.
	/// </summary>
	[Description("Sets whether to preserve the text formatting on the extraction.")]
	[Category("Text Extraction")]
	[DefaultValue(true)]
	public bool PreserveFormatting
	{
		get { return preserveFormatting; }
		set { preserveFormatting = value; }
	}

	/// <summary>
	/// Deprecated: Sets whether to detect lines instead of paragraphs. Default is 'false'.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Obsolete("DetectLinesInsteadOfParagraphs property is deprecated, use LineGroupingMode property instead.", true)]
	public bool LegacyDetectLines
	{
		get
		{
			return LineGroupingMode == LineGroupingMode.None;
		}
		set
		{
			LineGroupingMode = value ? LineGroupingMode.None : LineGroupingMode.JoinTextLinesIntoParagraphs;
		}
	}

	/// <summary>
	/// Sets whether to remove trailing and ending spaces from the text of table cells.
	/// </summary>
	[Description("Sets whether to remove trailing and ending spaces from the text of table cells.")]
	[Category("Table Structure")]
	[DefaultValue(true)]
	public virtual bool TrimCellText
	{
		get { return trimCellText; }
		set { trimCellText = value; }
	}

	/// <summary>
	/// Sets whether we should reconstruct table structure or extract text objects as they go in the PDF document stream.
	/// </summary>
	[Description("Sets whether we should reconstruct table structure or extract text objects as they go in the PDF document stream.")]
	[Category("Text Extraction")]
	[DefaultValue(false)]
	public bool ReconstructTables
	{
		get { return reconstructTables; }
		set { reconstructTables = value; }
	}

	/// <summary>
	/// Space ratio between words. Large spacing is treated as column separator. Using this parameter you can control the column detection.
	/// </summary>
	[Description("Space ratio between words. Large spacing is treated as column separator. Using this parameter you can control the column detection.")]
	[Category("Table Structure")]
	[DefaultValue(1f)]
	public virtual float ColumnSpacingRatio
	{
		get { return columnSpacingRatio; }
		set { columnSpacingRatio = value; }
	}

	/// <summary>
	/// Suggests the extractor the visual text alignment in table cells. It helps to detect columns when tables don't have vertical separating lines between columns and the columns are formed by text alignment.
	/// </summary>
	[Description("Suggests the extractor the visual text alignment in table cells. It helps to detect columns when tables don't have vertical separating lines between columns and the columns are formed by text alignment.")]
	[Category("Table Structure")]
	[DefaultValue(ColumnDetectionByTextAlignment.Left)]
	public ColumnDetectionByTextAlignment ColumnAlignment
	{
		get { return columnAlignment; }
		set { columnAlignment = value; }
	}

	/// <summary>
	/// Consider font names in document text when detecting table structure. 
	/// </summary>
	[Description("Consider font names in document text when detecting table structure. ")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool ConsiderFontNames
	{
		get { return considerFontNames; }
		set { considerFontNames = value; }
	}

	/// <summary>
	/// Consider font sizes in document text when detecting table structure.
	/// </summary>
	[Description("Consider font sizes in document text when detecting table structure.")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool ConsiderFontSizes
	{
		get { return considerFontSizes; }
		set { considerFontSizes = value; }
	}
	/// <summary>
	/// Consider font colors in document text when detecting table structure.
	/// </summary>
	[Description("Consider font colors in document text when detecting table structure.")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool ConsiderFontColors
	{
		get { return considerFontColors; }
		set { considerFontColors = value; }
	}

	/// <summary>
	/// Consider background colors under text objects when detecting table structure. It can be useful for striped tables, but may degrade extraction quality on scanned documents because of uneven image background.
	/// </summary>
	[Description("Consider background colors under text objects when detecting table structure. It can be useful for striped tables, but may degrade extraction quality on scanned documents because of uneven image background.")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool ConsiderBackgroundColors
	{
		get { return considerBackgroundColors; }
		set { considerBackgroundColors = value; }
	}
	
	/// <summary>
	/// Consider vertical borders between text objects when detecting table structure and merging objects.
	/// </summary>
	[Description("Consider vertical borders between text objects when detecting table structure and merging objects.")]
	[Category("Table Structure")]
	[DefaultValue(true)]
	public virtual bool ConsiderVerticalBorders
	{
		get { return considerVerticalBorders; }
		set { considerVerticalBorders = value; }
	}

	/// <summary>
	/// Consider horizontal borders between text objects when detecting table structure and merging objects.
	/// </summary>
	[Description("Consider horizontal borders between text objects when detecting table structure and merging objects.")]
	[Category("Table Structure")]
	[DefaultValue(true)]
	public bool ConsiderHorizontalBorders
	{
		get { return considerHorizontalBorders; }
		set { considerHorizontalBorders = value; }
	}

	/// <summary>
	/// Detected X coordinates of column boundaries.
	/// </summary>
	[Browsable(false)]
	public double[] DetectedColumns
	{
		get { return detectedColumns; }
		internal set { detectedColumns = value; }
	}

	/// <summary>
	/// Allows to override automatic columns detection with custom columns coordinates. The first coordinate should be 0 or left edge of the most left text object.
	/// </summary>
	[Description("Allows to override automatic columns detection with custom columns coordinates. The first coordinate should be 0 or left edge of the most left text object.")]
	[Category("Table Structure")]
	[TypeConverter(typeof(CollectionConverter))]
	[DefaultValue((string)null)]
	public double[] CustomColumns
	{
		get { return customColumns; }
		set { customColumns = value; }
	}

	/// <summary>
	/// Sets how lines are grouped into paragraphs. Default - no grouping.
	/// </summary>
	[Description("Sets how lines are grouped into paragraphs. ")]
	[Category("Table Structure")]
	[DefaultValue(LineGroupingMode.None)]
	public LineGroupingMode LineGroupingMode
	{
		get
		{
			return lineGroupingMode;
		}
		set
		{
			lineGroupingMode = value;
		}
	}

	/// <summary>
	/// Sets whether to unwrap the contents of a multiline table cell into a single line.
	/// </summary>
	[Description("Sets whether to unwrap the contents of a multiline table cell into a single line.")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool UnwrapCells
	{
		get { return unwrapCells; }
		set { unwrapCells = value; }
	}

	/// <summary>
	/// Sets whether to automatically remove hyphenations in end of lines (works when 'Unwrap' is enabled).
	/// </summary>
	[Description("Sets whether to automatically remove hyphenations in end of lines (works when 'Unwrap' is enabled).")]
	[Category("Table Structure")]
	[DefaultValue(true)]
	public bool RemoveHyphenation
	{
		get { return removeHyphenation; }
		set { removeHyphenation = value; }
	}

	/// <summary>
	/// Sets how columns are detected.
	/// </summary>
	[Description("Sets how columns are detected.")]
	[Category("Table Structure")]
	[DefaultValue(ColumnDetectionMode.ContentGroupsAndBorders)]
	public ColumnDetectionMode ColumnDetectionMode
	{
		get { return columnDetectionMode; }
		set { columnDetectionMode = value; }
	}

	#endregion

	#region OCR

	/// <summary>
	/// Enables use of the OCR (Optical Character Recognition) which allows you to recognize text from images embedded in PDF pages.
	/// </summary>
	[Description("Enables use of the OCR (Optical Character Recognition) which allows you to recognize text from images embedded in PDF pages.")]
	[Category("Optical Character Recognition")]
	[DefaultValue(OCRMode.Off)]
	public OCRMode OcrMode
	{
		get { return ocrMode; }
		set { ocrMode = value; }
	}

	/// <summary>
	/// Sets caching of OCR results.
	/// </summary>
	[Description("Sets caching of OCR results.")]
	[Category("Optical Character Recognition")]
	[DefaultValue(OCRCacheMode.WholePage)]
	public OCRCacheMode OcrCacheMode
	{
		get { return ocrCacheMode; }
		set { ocrCacheMode = value; }
	}

	/// <summary>
	/// Gets or sets the path to the folder containing the OCR language data.
	/// </summary>
	[Browsable(false)]
	public string TessDataPath
	{
		get { return tessDataPath; }
		set
		{
			// ReSharper disable once TooWideLocalVariableScope
			string p;
			// ReSharper disable once UseNullPropagation
			string q = value;
			do
			{
				if (q == null)
				{
					tessDataPath = GetDefaultTessDataPath();
					return;
				}

				p = q.TrimEnd('\\', '/');
			} 
			while (false);

			tessDataPath = p;
		}
	}

	private string GetDefaultTessDataPath()
	{
		string location = Assembly.GetExecutingAssembly().Location;

		if (!string.IsNullOrEmpty(location))
			return Path.Combine(Path.GetDirectoryName(location), ResourceStrings.DecodeString("", 63235));

		return ResourceStrings.DecodeString("", 57606);
	}

	/// <summary>
	/// Language of OCR (Optical Character Recognition). You can combine languages using '+' symbol. This allows to process mixed-language documents.
	/// </summary>
	[Description("Language of OCR (Optical Character Recognition). You can combine languages using '+' symbol. This allows to process mixed-language documents.")]
	[Category("Optical Character Recognition")]
	[DefaultValue("eng")]
	public string OcrLanguage
	{
		get { return ocrLanguage; }
		set { ocrLanguage = string.IsNullOrEmpty(value) ? ResourceStrings.DecodeString("", 61572) : value; }
	}

	/// <summary>
	/// Resolution of OCR (Optical Character Recognition).
	/// </summary>
	[Description("Resolution of OCR (Optical Character Recognition).")]
	[Category("Optical Character Recognition")]
	[DefaultValue(300f)]
	public float OcrResolution
	{
		get { return ocrResolution; }
		set { ocrResolution = value; }
	}

	/// <summary>
	/// Sets the minimal total length of normal text objects on the current page to decide whether to perform OCR or not.
	/// </summary>
	[Description("Sets the minimal total length of normal text objects on the current page to decide whether to perform OCR or not.")]
	[Category("Optical Character Recognition")]
	[DefaultValue(8)]
	public int MinimumTextLength
	{
		get { return minimumTextLength; }
		set { minimumTextLength = value; }
	}
	
	/// <summary>
	/// A set of image processing filters to apply to the document page before OCR. Combination of different filers may improve the recognition of low-quality scanned documents.
	/// </summary>
	[Description("A set of image processing filters to apply to the document page before OCR. Combination of different filers may improve the recognition of low-quality scanned documents.")]
	[Category("Optical Character Recognition")]
	// ReSharper disable once TooBroadAccessibilityOfProperty
	public ImagePreprocessingFiltersCollection PreprocessingFilters
	{
		get
		{
			return preprocessingFilters;
		}
		set
		{
			ImagePreprocessingFiltersCollection q = preprocessingFilters;

			q.Clear();
			if (value != null)
				preprocessingFilters.AddRange(value);
		}
	}

	/// <summary>
	/// Sets whether to detect scanned page rotation. Slightly slows down the processing.
	/// </summary>
	[Description("Sets whether to detect scanned page rotation. Slightly slows down the processing.")]
	[Category("Optical Character Recognition")]
	[DefaultValue(false)]
	public bool DetectPageRotation
	{
		get
		{
			return detectPageRotation;
		}
		set
		{
			detectPageRotation = value;
		}
	}

	[Browsable(false)]
	public bool OcrAlways
	{
		get
		{
			return ocrAlways;
		}
		set
		{
			ocrAlways = value;
		}
	}

	/// <summary>
	/// Sets whether to detect horizontal and vertical lines during OCR. They help to detect the table structure in scanned documents. Line detection is disabled by default, as it has little impact on performance and may produce false positives on scanned documents with uneven background color
	/// </summary>
	[Description("Sets whether to detect horizontal and vertical lines during OCR. They help to detect the table structure in scanned documents. Line detection is disabled by default, as it has little impact on performance and may produce false positives on scanned documents with uneven background color")]
	[Category("Optical Character Recognition")]
	[DefaultValue(false)]
	public bool DetectLines
	{
		get { return detectLines; }
		set { detectLines = value; }
	}

	[Browsable(false)]
	public float PageScale
	{
		get
		{
			return pageScale;
		}
		private protected set
		{
			pageScale = value;
		}
	}

	[Browsable(false)]
	public int PageNumber
	{
		get
		{
			return pageNumber;
		}
		private protected set
		{
			pageNumber = value;
		}
	}

	[Browsable(false)]
	public ReplacementRuleList ImageRegions
	{
		get { return imageRegions; }
		set { imageRegions = value; }
	}

	#endregion

	#region 

	/// <summary>
	/// Sets the default text encoding. Default encoding is 'iso-8859-1'. You can find the full list of code pages at https://msdn.microsoft.com/en-us/library/system.text.encodinginfo.getencoding(v=vs.110).aspx
	/// </summary>
	[Description(
		"Sets the default text encoding. Default encoding is 'iso-8859-1'. You can find the full list of code pages at https://msdn.microsoft.com/en-us/library/system.text.encodinginfo.getencoding(v=vs.110).aspx")]
	[Category("Text Extraction")]
	[DefaultValue(28591)]
	public int CodePage
	{
		get { return codePage; }
		set { codePage = value; }
	}
	/// <summary>
	/// Sets whether to rotate document pages to specified angle before the extraction.
	/// </summary>
	[Description("Sets whether to rotate document pages to specified angle before the extraction.")]
	[DefaultValue(RotationAngle.None)]
	public RotationAngle RotationAngle
	{
		get { return rotationAngle; }
		set { rotationAngle = value; }
	}

	/// <summary>
	/// Replaces multiple spaces in text objects with a single space. Multiple spaces affect column detection, so removing them may improve the result.
	/// </summary>
	[Description("Replaces multiple spaces in text objects with a single space. Multiple spaces affect column detection, so removing them may improve the result.")]
	[Category("Table Structure")]
	[DefaultValue(false)]
	public bool ReplaceMultipleSpaces
	{
		get { return replaceMultipleSpaces; }
		set { replaceMultipleSpaces = value; }
	}

	[Browsable(false)]
	public bool KeepTemporaryFiles
	{
		get { return keepTemporaryFiles; }
		set { keepTemporaryFiles = value; }
	}

	[Browsable(false)]
	public ViewState ScanInfo
	{
		get { return scanInfo; }
		internal set { scanInfo = value; }
	}

	[Browsable(false)]
	public float ScanThreshold
	{
		get
		{
			return scanThreshold;
		}
		set
		{
			scanThreshold = value;
		}
	}

	/// <summary>
	/// Set whether the extracted text should be normalized. Some applications are unable to correctly render Unicode spaces and hyphens. The normalization replaces them with normal ' ' and '-' characters.
	/// </summary>
	[Description("Set whether the extracted text should be normalized. Some applications are unable to correctly render Unicode spaces and hyphens. The normalization replaces them with normal ' ' and '-' characters.")]
	[Category("Text Extraction")]
	[DefaultValue(false)]
	public bool NormalizeText
	{
		get
		{
			return normalizeText;
		}
		set
		{
			normalizeText = value;
		}
	}

	/// <summary>
	/// A set of characters allowed to be recognized from scanned document. Only characters from this list will appear in the result text.
	/// </summary>
	[Description("A set of characters allowed to be recognized from scanned document. Only characters from this list will appear in the result text.")]
	[Category("Optical Character Recognition")]
	public string WhitelistChars
	{
		get { return whitelistChars; }
		set { whitelistChars = value; }
	}

	/// <summary>
	/// A set of characters not allowed to be recognized from scanned document. The resulting text will only contain characters that are not in this list.
	/// </summary>
	[Description("A set of characters not allowed to be recognized from scanned document. The resulting text will only contain characters that are not in this list.")]
	[Category("Optical Character Recognition")]
	public string BlacklistChars
	{
		get { return blacklistChars; }
		set { blacklistChars = value; }
	}

	/// <summary>
	/// Sets whether to disable the automatic segmentation. All pages will be treated as containing sparse text (as a typical document such as an invoice).
	/// </summary>
	[Description("Sets whether to disable the automatic segmentation. All pages will be treated as containing sparse text (as a typical document such as an invoice).")]
	[Category("Optical Character Recognition")]
	[DefaultValue(false)]
	public bool DisableAutoSegmentation
	{
		get { return disableAutoSegmentation; }
		set { disableAutoSegmentation = value; }
	}
	#endregion

	#region Processing

	public override void Start()
	{
		ReleasePages();
		base.Start();
	}

	internal override void ProcessInput(Stream input, bool ownsStream)
	{
		if (RotationAngle != RotationAngle.None)
		{
			MemoryStream rotated = new MemoryStream();
			using (PdfDocument2 pdf = new PdfDocument2())
			{
				pdf.Load(input, Password);
				foreach (Annotation page in pdf.Pages)
				{
					int pageAngle = page.Alignment == PageRotation.Rotate90 ? 90
						: page.Alignment == PageRotation.Rotate180 ? 180
						: page.Alignment == PageRotation.Rotate270 ? 270 : 0;

					int angle = 0;
					switch (RotationAngle)
					{
						case RotationAngle.Deg90:
							angle = 90;
							break;
						case RotationAngle.Deg180:
							angle = 180;
							break;
						case RotationAngle.Deg270:
							angle = 270;
							break;
					}

					if (pageAngle != 0)
					{
						angle += pageAngle;
						angle %= 360;
					}

					switch (angle)
					{
						case 270:
							page.Alignment = PageRotation.Rotate270;
							break;
						case 180:
							page.Alignment = PageRotation.Rotate180;
							break;
						case 90:
							page.Alignment = PageRotation.Rotate90;
							break;
						default:
							page.Alignment = PageRotation.Rotate0;
							break;
					}
				}
				pdf.Save(rotated);
			}
			rotated.Position = 0L;
			input = rotated;
		}
		base.ProcessInput(input, ownsStream);
	}

	protected void ReleasePages()
	{
		if (pageCache != null)
		{
			pageCache.DisposeAll();
			pageCache = null;
		}
		DetectedColumns = null;
		CustomColumns = null;
		ScanInfo = null;
	}

	public void DisposePage(int pageIndex)
	{
		if (document == null || pageCache == null)
			throw new ExtractionException(ResourceStrings.DecodeString("", 59227));

		if (pageIndex < 0 || pageIndex > pageCache.Count - 1)
			throw new ExtractionException(ResourceStrings.DecodeString("", 60776));

		if (pageCache[pageIndex] == null)
			throw new ExtractionException(ResourceStrings.DecodeString("", 59037));

		pageCache[pageIndex].Dispose();
		pageCache[pageIndex] = null;
	}

	internal override void OnPagePrepared(BlockLayout page)
	{
		page.Tolerance = XTolerance;
		page.OffsetY = YTolerance;
		page.MinGap = ColumnOverlap;
		page.Level = RowOverlap;
		page.useCompression = DetectRightToLeft;
		page.RenderMode = (RotateMode)LineGroupingMode;
		page.GroupMode = (Interpolation)ColumnDetectionMode;
		page.GapFactor = ColumnSpacingRatio;
		page.PreserveOrder = PreserveFormatting;
		page.RemoveOverlaps = !ExtractInvisibleText;
		page.AllowSplit = ExtractShadowText;
		page.IncludeAnnotations = ExtractAnnotationText;
		page.IncludeTitles = ExtractAnnotationText;
		page.IncludeAppearance = ExtractAnnotationText;
		page.AutoSelectBest = AlignToHeader;
		page.TrimOutput = TrimCellText;
		page.Searchable = false;
		page.HasSoftMask = false;
		page.HasBlendMode = false;
		page.Enabled = UnwrapCells;
		page.EmitSpans = RemoveHyphenation;
		page.MatchBorderLeft = ConsiderFontNames;
		page.CompareStyles = ConsiderFontSizes;
		page.CompareWeights = ConsiderFontColors;
		page.CompareColors = ConsiderBackgroundColors;
		page.AlwaysMatch = ConsiderVerticalBorders;
		page.CheckObstacles = ConsiderHorizontalBorders;
		page.CodePage = CodePage;
		page.IntersectMode = (ScaleQuality)AreaUsageMode;
		page.SnapMode = (Endian)ColumnAlignment;
		page.ClearRules();
		page.Layers.AddRange(filters);
		if (ReplaceMultipleSpaces)
			page.Layers.Add(new PatternElement("(?<=[ ])[ ]+", false, true));

		page.FieldKind = (ErrorCode2)(OcrMode == OCRMode.AutoRepairFonts ? OCRMode.Auto : OcrMode);
		page.Label = TessDataPath;
		page.Caption = OcrLanguage;
		page.Angle = OcrResolution;
		page.charSpacing = MinimumTextLength;
		page.AppendMode = (Sampling)OcrCacheMode;
		page.IsFieldVisible = DetectPageRotation;
		page.IsClipped = OcrAlways;
		page.HasGroup = DetectLines;
		page.SubPaths.Clear();
		page.SubPaths.AddRange(PreprocessingFilters.GetCollection());

		if (ImageRegions.Count > 0)
		{
			ArrayList replacements = new ArrayList();
			foreach (ReplacementRule rule in ImageRegions)
				replacements.Add(new RegexReplacement(rule.SearchString, rule.ReplacementString, rule.IsRegex, rule.Options));
			page.Options = replacements;
		}

		page.FontFamily = WhitelistChars;
		page.TextLanguage = BlacklistChars;
		page.Autoscale = DisableAutoSegmentation;
		page.Delimiter = ocrConfigFile;

		ValidateOcrSettings();
	}

	private void ValidateOcrSettings()
	{
		if (OcrMode == OCRMode.Off)
			return;

		if (!(this is PdfTextExtractor) && Config.IsTrial && !Config.IsLicensed)
			throw new ExtractionException(ResourceStrings.DecodeString("", 57346));

		if (string.IsNullOrEmpty(TessDataPath) || !Directory.Exists(TessDataPath))
			throw new ExtractionException(ResourceStrings.DecodeString("", 61428) + TessDataPath + ResourceStrings.DecodeString("", 61515));

		if (string.IsNullOrEmpty(OcrLanguage))
			throw new ExtractionException(ResourceStrings.DecodeString("", 62484));

		string[] languages = OcrLanguage.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string language in languages)
		{
			if (!File.Exists(Path.Combine(TessDataPath, language + ResourceStrings.DecodeString("", 63149))))
				throw new ExtractionException(ResourceStrings.DecodeString("", 57758) + TessDataPath + ResourceStrings.DecodeString("", 59057) + language + ResourceStrings.DecodeString("", 61046));
		}
	}

	public bool IsEnabled(int pageIndex)
	{
		if (document == null)
			throw new ExtractionException(ResourceStrings.DecodeString("", 63632));

		if (!Utilities.IsValidIndex(document.Pages, pageIndex))
			throw new IndexOutOfRangeException(ResourceStrings.DecodeString("", 62985));

		OnPagePrepared(Pages2[pageIndex]);
		return Pages2[pageIndex].CanCount;
	}

	#endregion

	#region Filters

	public void AddPatternFilter(string pattern, bool caseSensitive, bool isRegex)
	{
		if (string.IsNullOrEmpty(pattern))
			throw new ArgumentException(ResourceStrings.DecodeString("", 61114), ResourceStrings.DecodeString("", 63364));

		filters.Add(new PatternElement(pattern, caseSensitive, isRegex));
	}

	public void AddReplaceFilter(string pattern, string replacement, bool caseSensitive, bool isRegex)
	{
		if (string.IsNullOrEmpty(pattern))
			throw new ArgumentException(ResourceStrings.DecodeString("", 60042), ResourceStrings.DecodeString("", 58711));

		filters.Add(new PatternElement(pattern, replacement, caseSensitive, isRegex));
	}

	public void AddColorFilter(string text, int fontSize, bool include)
	{
		filters.Add(new StyleElement(fontSize, Color.Empty, text, include ? AlignMode.Include : AlignMode.Exclude));
	}

	public void AddArgbColorFilter(string text, int fontSize, int red, int green, int blue, bool include)
	{
		filters.Add(new StyleElement(fontSize, Color.FromArgb(red, green, blue), text, include ? AlignMode.Include : AlignMode.Exclude));
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public void AddNamedColorFilter(string text, int fontSize, Color color, bool include)
	{
		filters.Add(new StyleElement(fontSize, color, text, include ? AlignMode.Include : AlignMode.Exclude));
	}

	public void ClearFilters()
	{
		filters.Clear();
	}

	public void SetCustomColumns(object[] columns)
	{
		List<double> values = new List<double>();
		for (int i = 0; i < columns.Length; i++)
			values.Add(Convert.ToDouble(columns[i]));

		CustomColumns = values.ToArray();
	}

	#endregion

	#region Analysis and rendering

	protected void AnalyzeScanInfo(string text)
	{
		ScanInfo = new ViewState();
		ScanInfo.Info = text.Length < 1000 ? AutoRepairMode.None : AutoRepairMode.Analyzed;
		try
		{
			float score = TextMetrics.GetScore(text);
			if (score > ScanThreshold && score < TextMetrics.MaxScore
				&& text.IndexOf(ResourceStrings.DecodeString("", 57424), StringComparison.OrdinalIgnoreCase) == -1
				&& text.IndexOf(ResourceStrings.DecodeString("", 57405), StringComparison.OrdinalIgnoreCase) == -1
				&& text.IndexOf(ResourceStrings.DecodeString("", 63272), StringComparison.OrdinalIgnoreCase) == -1)
			{
				score -= 0.3f;
			}
			ScanInfo.IsActive = score <= ScanThreshold;
			ScanInfo.IsReady = score >= TextMetrics.MaxScore;
		}
		catch (Exception)
		{
			ScanInfo.Info = AutoRepairMode.None;
		}
	}

	public Bitmap RenderPage(int pageIndex)
	{
		ImageObject page = (ImageObject)Pages2[pageIndex];
		OnPagePrepared(page);
		ApplyAreaToPage(page, ExtractionArea);

		OcrPipeline.OcrOptions options = new OcrPipeline.OcrOptions
		{
			OutputTarget = page,
			PdfDocument = document,
			Dpi = OcrResolution,
			Orientation = page.FieldKind,
			Left = page.ClipLeft,
			Bottom = page.ClipTop,
			Right = page.ClipRight,
			Top = page.ClipBottom
		};
		options.Filters.AddRange(PreprocessingFilters.GetCollection());

		double scale;
		uint[][] lines;
		Bitmap bitmap = OcrPipeline.PrepareImage(options, out scale, false, out lines);

		if (!IsLocked)
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				string text = ResourceStrings.DecodeString("", 61278);
				StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
				using (Font font = new Font(ResourceStrings.DecodeString("", 60180), 0.25f * OcrResolution, FontStyle.Bold, GraphicsUnit.Point))
				using (Brush brush = new SolidBrush(Color.FromArgb(64, Color.Red)))
				{
					PointF center = new PointF(bitmap.Width / 2f, bitmap.Height / 2f);
					graphics.TranslateTransform(center.X, center.Y);
					graphics.RotateTransform(-45f);
					graphics.DrawString(text, font, brush, 0f, 0f, format);
					graphics.ResetTransform();
				}
			}
		}

		return bitmap;
	}

	public void SavePageImage(int pageIndex, string fileName)
	{
		using (Bitmap image = RenderPage(pageIndex))
			image.Save(fileName, ImageFormat.Png);
	}

	#endregion

	#region Profile

	internal override Newtonsoft.Json.Linq.JObject BuildParameters()
	{
		Newtonsoft.Json.Linq.JObject parameters = base.BuildParameters();

		if (XTolerance != 20d)
			parameters.Add(ResourceStrings.DecodeString("", 63042), (Newtonsoft.Json.Linq.JToken)XTolerance);
		if (YTolerance != 30d)
			parameters.Add(ResourceStrings.DecodeString("", 59659), (Newtonsoft.Json.Linq.JToken)YTolerance);
		if (ColumnOverlap != 49)
			parameters.Add(ResourceStrings.DecodeString("", 62191), (Newtonsoft.Json.Linq.JToken)ColumnOverlap);
		if (RowOverlap != 50)
			parameters.Add(ResourceStrings.DecodeString("", 60695), (Newtonsoft.Json.Linq.JToken)RowOverlap);
		if (!DetectRightToLeft)
			parameters.Add(ResourceStrings.DecodeString("", 59910), (Newtonsoft.Json.Linq.JToken)DetectRightToLeft);
		if (!ExtractInvisibleText)
			parameters.Add(ResourceStrings.DecodeString("", 59209), (Newtonsoft.Json.Linq.JToken)ExtractInvisibleText);
		if (!ExtractShadowText)
			parameters.Add(ResourceStrings.DecodeString("", 58363), (Newtonsoft.Json.Linq.JToken)ExtractShadowText);
		if (!ExtractAnnotationText)
			parameters.Add(ResourceStrings.DecodeString("", 59667), (Newtonsoft.Json.Linq.JToken)ExtractAnnotationText);
		if (!AlignToHeader)
			parameters.Add(ResourceStrings.DecodeString("", 60393), (Newtonsoft.Json.Linq.JToken)AlignToHeader);
		if (!PreserveFormatting)
			parameters.Add(ResourceStrings.DecodeString("", 63338), (Newtonsoft.Json.Linq.JToken)PreserveFormatting);
		if (this is PdfTextExtractor && TrimCellText || !(this is PdfTextExtractor) && !TrimCellText)
			parameters.Add(ResourceStrings.DecodeString("", 61254), (Newtonsoft.Json.Linq.JToken)TrimCellText);
		if (NormalizeText)
			parameters.Add(ResourceStrings.DecodeString("", 59948), (Newtonsoft.Json.Linq.JToken)NormalizeText);
		if (ReconstructTables)
			parameters.Add(ResourceStrings.DecodeString("", 58959), (Newtonsoft.Json.Linq.JToken)ReconstructTables);
		if (this is PdfTextExtractor && ColumnSpacingRatio != 1.2f || !(this is PdfTextExtractor) && ColumnSpacingRatio != 1f)
			parameters.Add(ResourceStrings.DecodeString("", 61196), (Newtonsoft.Json.Linq.JToken)ColumnSpacingRatio);
		if (ColumnAlignment != ColumnDetectionByTextAlignment.Left)
			parameters.Add(ResourceStrings.DecodeString("", 61293), (Newtonsoft.Json.Linq.JToken)ColumnAlignment.ToString());
		if (ConsiderFontNames)
			parameters.Add(ResourceStrings.DecodeString("", 62057), (Newtonsoft.Json.Linq.JToken)ConsiderFontNames);
		if (ConsiderFontColors)
			parameters.Add(ResourceStrings.DecodeString("", 63354), (Newtonsoft.Json.Linq.JToken)ConsiderFontColors);
		if (ConsiderBackgroundColors)
			parameters.Add(ResourceStrings.DecodeString("", 59513), (Newtonsoft.Json.Linq.JToken)ConsiderBackgroundColors);
		if (ConsiderFontSizes)
			parameters.Add(ResourceStrings.DecodeString("", 61104), (Newtonsoft.Json.Linq.JToken)ConsiderFontSizes);
		if (this is PdfTextExtractor && ConsiderVerticalBorders || !(this is PdfTextExtractor) && !ConsiderVerticalBorders)
			parameters.Add(ResourceStrings.DecodeString("", 62189), (Newtonsoft.Json.Linq.JToken)ConsiderVerticalBorders);
		if (!ConsiderHorizontalBorders)
			parameters.Add(ResourceStrings.DecodeString("", 61944), (Newtonsoft.Json.Linq.JToken)ConsiderHorizontalBorders);
		if (CustomColumns != null)
			parameters.Add(ResourceStrings.DecodeString("", 61467), new Newtonsoft.Json.Linq.JArray((object)CustomColumns));
		if (LineGroupingMode != LineGroupingMode.None)
			parameters.Add(ResourceStrings.DecodeString("", 58001), (Newtonsoft.Json.Linq.JToken)LineGroupingMode.ToString());
		if (UnwrapCells)
			parameters.Add(ResourceStrings.DecodeString("", 59795), (Newtonsoft.Json.Linq.JToken)UnwrapCells);
		if (!RemoveHyphenation)
			parameters.Add(ResourceStrings.DecodeString("", 62405), (Newtonsoft.Json.Linq.JToken)RemoveHyphenation);
		if (ColumnDetectionMode != ColumnDetectionMode.ContentGroupsAndBorders)
			parameters.Add(ResourceStrings.DecodeString("", 57989), (Newtonsoft.Json.Linq.JToken)ColumnDetectionMode.ToString());
		if (OcrMode != OCRMode.Off)
			parameters.Add(ResourceStrings.DecodeString("", 58665), (Newtonsoft.Json.Linq.JToken)OcrMode.ToString());
		if (OcrCacheMode != OCRCacheMode.WholePage)
			parameters.Add(ResourceStrings.DecodeString("", 63392), (Newtonsoft.Json.Linq.JToken)OcrCacheMode.ToString());
		if (OcrLanguage != ResourceStrings.DecodeString("", 57837))
			parameters.Add(ResourceStrings.DecodeString("", 62328), (Newtonsoft.Json.Linq.JToken)OcrLanguage);
		if (OcrResolution != 300f)
			parameters.Add(ResourceStrings.DecodeString("", 63330), (Newtonsoft.Json.Linq.JToken)OcrResolution);
		if (MinimumTextLength != 8)
			parameters.Add(ResourceStrings.DecodeString("", 61670), (Newtonsoft.Json.Linq.JToken)MinimumTextLength);

		PreprocessingFilters.SerializeForProfile(ref parameters, false);

		if (DetectPageRotation)
			parameters.Add(ResourceStrings.DecodeString("", 62589), (Newtonsoft.Json.Linq.JToken)DetectPageRotation);
		if (DetectLines)
			parameters.Add(ResourceStrings.DecodeString("", 62137), (Newtonsoft.Json.Linq.JToken)DetectLines);

		ImageRegions.ExportRules(ref parameters);

		if (CodePage != 28591)
			parameters.Add(ResourceStrings.DecodeString("", 61674), (Newtonsoft.Json.Linq.JToken)CodePage);
		if (RotationAngle != RotationAngle.None)
			parameters.Add(ResourceStrings.DecodeString("", 62183), (Newtonsoft.Json.Linq.JToken)RotationAngle.ToString());
		if (ReplaceMultipleSpaces)
			parameters.Add(ResourceStrings.DecodeString("", 62762), (Newtonsoft.Json.Linq.JToken)ReplaceMultipleSpaces);
		if (!string.IsNullOrEmpty(WhitelistChars))
			parameters.Add(ResourceStrings.DecodeString("", 61456), (Newtonsoft.Json.Linq.JToken)WhitelistChars);
		if (!string.IsNullOrEmpty(BlacklistChars))
			parameters.Add(ResourceStrings.DecodeString("", 61173), (Newtonsoft.Json.Linq.JToken)BlacklistChars);
		if (DisableAutoSegmentation)
			parameters.Add(ResourceStrings.DecodeString("", 61100), (Newtonsoft.Json.Linq.JToken)DisableAutoSegmentation);

		return parameters;
	}

	#endregion

}
#pragma warning restore 1591
