/*
 * Finds barcodes and graphic marks inside a rectangle of a bitmap by running one reader job for
 * each selected reader type and image orientation on the thread pool. Scan crops the area to a
 * 24-bit bitmap, applies the configured filter steps, and turns the result into one BitGrid per
 * enabled angle. It then builds jobs from GetReaderTypes and CreateReader, queues RunJob for each
 * one, and blocks until a shared pending counter reaches zero. Each result's bounds are mapped
 * back by undoing rotation, scaling and crop offsets in reverse order, and ResultFound is raised
 * through Matches. Scanning stops early on cancel or at the MaxResults limit, and the timeout is
 * an absolute tick deadline whose timedOut flag the worker jobs also set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Threading;
using Bytescout.BarCodeReader;

/// <summary>
/// As an IMatcher, Matches raises ResultFound for one result and reports whether the handler asked
/// to cancel.
/// </summary>
internal class BarcodeScanner2 : IMatcher
{
	public delegate void ResultFoundHandler(object sender, EngineEventArgs e);

	/// <summary>
	/// Holds the state shared by Scan and RunJob for one reader and angle; RunJob writes results
	/// and elapsed, and Scan reads them only after the completion wait.
	/// </summary>
	private class ScanJob
	{
		/// <summary>
		/// The same event instance is shared by every job of one Scan call and is set only by the
		/// job that finishes last.
		/// </summary>
		public ManualResetEvent completionEvent;
		public IIteratorSource decoder;
		public BitGrid rotatedImage;
		public List<ScanResult> results;
		public TimeSpan elapsed;
		/// <summary>
		/// The -1 and NaN defaults are always replaced by the object initializer in Scan.
		/// </summary>
		public int jobIndex = -1;
		public float angle = float.NaN;
	}

	/// <summary>
	/// Set by OnResultFound when a handler sets e.Cancel; Scan's result loop and Matches read it to
	/// stop early.
	/// </summary>
	private bool cancelRequested;
	/// <summary>
	/// Absolute deadline in DateTime ticks; zero or a negative value disables the timeout, because
	/// CheckTimeout requires a positive value.
	/// </summary>
	private long timeoutTicks;
	/// <summary>
	/// Written by CheckTimeout on the calling thread and by worker jobs when a reader throws its
	/// cancellation exception.
	/// </summary>
	public bool timedOut;
	/// <summary>
	/// Count of queued jobs that have not finished; Scan adds the job count once and each RunJob
	/// decrements it in its finally block.
	/// </summary>
	private int pendingJobs;

	/// <summary>
	/// These flags gate GetReaderTypes; for DataMatrix, PDF417, QR Code and Aztec either the
	/// specific flag or Allow2D is enough, while MaxiCode, MICR, Codablock F, Code 16K and MicroPDF
	/// need Allow2D itself.
	/// </summary>
	private bool allow1D = true;
	private bool allowPdf417 = true;
	private bool allowDataMatrix = true;
	private bool allowQrCode = true;
	private bool allowAztec = true;
	private bool allow2D = true;
	private bool allowCustomCodes = true;
	private bool allowGraphics = true;

	public event ResultFoundHandler ResultFound;

	/// <summary>
	/// MaxResults 0 means no limit, because Scan only checks the limit when it is above zero.
	/// </summary>
	public BarcodeScanner2()
	{
		Statistics = new ScanResults();
		MaxResults = 0;
		SymbologySelector = new BarcodeTypeSelector();
		Orientation = OrientationType.Default;
		ThreadCount = 1;
		ScanThreshold = 24;
		// TextEncoding is handed to every reader that CreateReader configures as a ShapeProvider.
		TextEncoding = Encoding.GetEncoding(28591);
		ColorConversion = ColorConversionMode.ImageBlocks;
		AllowInverted = true;
		AllowUpsideDown = false;
		ReadOptionsValue = new ScanSettings();
		ImageFilterList = new List<FilterStep2>();
	}

	internal bool Allow1D
	{
		get { return allow1D; }
		set { allow1D = value; }
	}

	internal bool AllowPdf417
	{
		get { return allowPdf417; }
		set { allowPdf417 = value; }
	}

	internal bool AllowDataMatrix
	{
		get { return allowDataMatrix; }
		set { allowDataMatrix = value; }
	}

	internal bool AllowQrCode
	{
		get { return allowQrCode; }
		set { allowQrCode = value; }
	}

	internal bool AllowAztec
	{
		get { return allowAztec; }
		set { allowAztec = value; }
	}

	internal bool Allow2D
	{
		get { return allow2D; }
		set { allow2D = value; }
	}

	internal bool AllowCustomCodes
	{
		get { return allowCustomCodes; }
		set { allowCustomCodes = value; }
	}

	internal bool AllowGraphics
	{
		get { return allowGraphics; }
		set { allowGraphics = value; }
	}

	public BarcodeTypeSelector SymbologySelector { get; set; }

	public OrientationType Orientation { get; set; }

	public bool AllowInverted { get; set; }

	public bool AllowUpsideDown { get; set; }

	public bool AllowMirrored { get; set; }

	public int MinimumLength { get; set; }

	public ScanResults Statistics { get; private set; }

	public int MaxResults { get; set; }

	/// <summary>
	/// Assigning a deadline clears timedOut so an earlier expiry does not block the next call;
	/// CheckTimeout recomputes the flag anyway.
	/// </summary>
	public long TimeoutTicks
	{
		get { return timeoutTicks; }
		set
		{
			timedOut = false;
			timeoutTicks = value;
		}
	}

	public Encoding TextEncoding { get; set; }

	public ColorConversionMode ColorConversion { get; set; }

	public int ScanThreshold { get; set; }

	public int ThreadCount { get; set; }

	public ScanSettings ReadOptionsValue { get; set; }

	/// <summary>
	/// In GetReaderTypes this switches Code 128, the Code 39 family, Trioptic, ITF-14, GTIN-14 and
	/// Interleaved 2 of 5 to their Alt or Variant reader types.
	/// </summary>
	public bool UseDataMatrixAlternative { get; set; }

	/// <summary>
	/// Filter steps run in list order inside ApplyImageFilters.
	/// </summary>
	internal List<FilterStep2> ImageFilterList { get; private set; }

	/// <summary>
	/// The flag is cleared before every call, so it reflects only the most recent handler decision;
	/// with no subscriber it follows e.Cancel alone.
	/// </summary>
	protected virtual void OnResultFound(EngineEventArgs e)
	{
		cancelRequested = false;
		ResultFoundHandler handler = ResultFound;
		if (handler != null)
		{
			handler(this, e);
		}
		if (e.Cancel)
		{
			cancelRequested = true;
		}
	}

	/// <summary>
	/// Builds the reader types in a fixed order, which becomes the job order and thus the order of
	/// returned results. Paired flags such as Code128 and GS1 add their type only once; Checkbox
	/// and Rectangle each add two types. An empty list makes Scan throw.
	/// </summary>
	private List<Type> GetReaderTypes()
	{
		List<Type> list = new List<Type>();
		if (SymbologySelector.Codabar && Allow1D)
		{
			list.Add(typeof(CodabarReader));
		}
		if (SymbologySelector.Code128 || SymbologySelector.GS1)
		{
			if (Allow1D)
			{
				// For example, Code128 selected with Allow1D and UseDataMatrixAlternative false
				// adds PictureTool; with it true, Code128AltReader.
				list.Add(!UseDataMatrixAlternative ? typeof(PictureTool) : typeof(Code128AltReader));
			}
		}
		if (SymbologySelector.Code39 && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(FreehandTool) : typeof(Code39AltReader));
		}
		if (SymbologySelector.Code39Extended && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(LineTool) : typeof(Code39ExtendedAltReader));
		}
		if (SymbologySelector.Code39Mod43 && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(CurveTool) : typeof(Code39Mod43AltReader));
		}
		if (SymbologySelector.Code39Mod43Extended && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(PolygonTool) : typeof(Code39Mod43ExtendedAltReader));
		}
		if (SymbologySelector.PZN && Allow1D)
		{
			list.Add(typeof(RectangleTool));
		}
		if (SymbologySelector.UPU && Allow1D)
		{
			list.Add(typeof(EllipseTool));
		}
		if (SymbologySelector.Trioptic && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(TriopticReader) : typeof(TriopticAltReader));
		}
		if (SymbologySelector.PatchCode && Allow1D)
		{
			list.Add(typeof(PatternFillBuilder));
		}
		if (SymbologySelector.ITF14 && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(FirstVariantReader) : typeof(VariantOneReader));
		}
		if (SymbologySelector.GTIN14 && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(SecondVariantReader) : typeof(VariantTwoReader));
		}
		if (SymbologySelector.Interleaved2of5 && Allow1D)
		{
			list.Add(!UseDataMatrixAlternative ? typeof(UpcEanReaderBase) : typeof(FourStateReaderBase));
		}
		if (SymbologySelector.CircularI2of5 && Allow1D)
		{
			list.Add(typeof(ThirdVariantReader));
		}
		if (SymbologySelector.EAN13 || SymbologySelector.GTIN13)
		{
			if (Allow1D)
			{
				list.Add(typeof(Ean13Writer));
			}
		}
		if (SymbologySelector.EAN8 || SymbologySelector.GTIN8)
		{
			if (Allow1D)
			{
				list.Add(typeof(Ean8Writer));
			}
		}
		if (SymbologySelector.UPCA || SymbologySelector.GTIN12)
		{
			if (Allow1D)
			{
				list.Add(typeof(UpcAWriter));
			}
		}
		if (SymbologySelector.UPCE && Allow1D)
		{
			list.Add(typeof(Ean13Reader));
		}
		if (SymbologySelector.EAN5 && Allow1D)
		{
			list.Add(typeof(Ean5Writer));
		}
		if (SymbologySelector.EAN2 && Allow1D)
		{
			list.Add(typeof(Ean2Writer));
		}
		if (SymbologySelector.GS1DataBarOmnidirectional && Allow1D)
		{
			list.Add(typeof(QuadTrackDecoder));
		}
		if (SymbologySelector.GS1DataBarLimited && Allow1D)
		{
			list.Add(typeof(DualTrackDecoder));
		}
		if (SymbologySelector.GS1DataBarExpanded && Allow1D)
		{
			list.Add(typeof(StandardRowDecoder));
		}
		if (SymbologySelector.GS1DataBarStacked && Allow1D)
		{
			list.Add(typeof(StatefulTrackDecoder));
		}
		if (SymbologySelector.GS1DataBarExpandedStacked && Allow1D)
		{
			list.Add(typeof(StackedRowDecoder));
		}
		if (SymbologySelector.IntelligentMail && Allow1D)
		{
			list.Add(typeof(FourStateSymbology));
		}
		if (SymbologySelector.RoyalMail && Allow1D)
		{
			list.Add(typeof(ArcScanner));
		}
		if (SymbologySelector.RoyalMailKIX && Allow1D)
		{
			list.Add(typeof(CornerScanner));
		}
		if (SymbologySelector.AustralianPostCode && Allow1D)
		{
			list.Add(typeof(LineScanner));
		}
		if (SymbologySelector.PostNet && Allow1D)
		{
			list.Add(typeof(CodeFormatProfile));
		}
		if (SymbologySelector.Code93 && Allow1D)
		{
			list.Add(typeof(TextTool));
		}
		if (SymbologySelector.MSI && Allow1D)
		{
			list.Add(typeof(MarkerTool));
		}
		if (SymbologySelector.Pharmacode && Allow1D)
		{
			list.Add(typeof(PatternLocator));
		}
		if (SymbologySelector.DataMatrix)
		{
			if (AllowDataMatrix || Allow2D)
			{
				list.Add(typeof(QrReader));
			}
		}
		if (SymbologySelector.DPMDataMatrix)
		{
			if (AllowDataMatrix || Allow2D)
			{
				list.Add(typeof(FastTracer));
			}
		}
		if (SymbologySelector.PDF417)
		{
			if (AllowPdf417 || Allow2D)
			{
				list.Add(typeof(TraceRouter));
			}
		}
		if (SymbologySelector.QRCode)
		{
			if (AllowQrCode || Allow2D)
			{
				list.Add(typeof(ShapeBuilder));
			}
		}
		if (SymbologySelector.Aztec)
		{
			if (AllowAztec || Allow2D)
			{
				list.Add(typeof(SymbolBuilder));
			}
		}
		if (SymbologySelector.MaxiCode && Allow2D)
		{
			list.Add(typeof(ShapeBuilder2));
		}
		if (SymbologySelector.MICR && Allow2D)
		{
			list.Add(typeof(TextLineDetector));
		}
		if (SymbologySelector.CodablockF && Allow2D)
		{
			list.Add(typeof(ScanPatternDetector));
		}
		if (SymbologySelector.Code16K && Allow2D)
		{
			list.Add(typeof(ShapeBuilder3));
		}
		if (SymbologySelector.MicroPDF && Allow2D)
		{
			list.Add(typeof(MicroPdfReader));
		}
		// Graphic marks are gated only by AllowGraphics, independent of the 1D and 2D flags.
		if (SymbologySelector.Segment && AllowGraphics)
		{
			list.Add(typeof(PassThroughFilter));
		}
		if (SymbologySelector.Circle && AllowGraphics)
		{
			list.Add(typeof(RoundShapeDetector));
		}
		if (SymbologySelector.Oval && AllowGraphics)
		{
			list.Add(typeof(SquareShapeDetector));
		}
		if (SymbologySelector.Checkbox && AllowGraphics)
		{
			list.Add(typeof(TriangleShapeDetector));
			list.Add(typeof(IntersectingJoin));
		}
		if (SymbologySelector.Rectangle && AllowGraphics)
		{
			list.Add(typeof(LargeTriangleDetector));
			list.Add(typeof(AngledJoin));
		}
		if (SymbologySelector.HorizontalLine && AllowGraphics)
		{
			list.Add(typeof(FirstRingBuilder));
		}
		if (SymbologySelector.VerticalLine && AllowGraphics)
		{
			list.Add(typeof(SecondRingBuilder));
		}
		if (SymbologySelector.UnderlinedField && AllowGraphics)
		{
			list.Add(typeof(FillBridgeBuilder));
		}
		if (SymbologySelector.BorderedTable && AllowGraphics)
		{
			list.Add(typeof(RegionAnnotator));
		}
		return list;
	}

	/// <summary>
	/// Every listed type needs a parameterless constructor for Activator. DecoderBase subclasses
	/// receive the scanner settings and return at once; any other type is cast to ShapeProvider, so
	/// a type that is neither fails here with an InvalidCastException. After that, the first
	/// matching subtype gets its extra settings.
	/// </summary>
	private IIteratorSource CreateReader(Type readerType)
	{
		IIteratorSource reader = (IIteratorSource)Activator.CreateInstance(readerType);
		if (readerType == typeof(Ean13Writer))
		{
			Ean13Writer ean13Writer = (Ean13Writer)reader;
			ean13Writer.AllowReversed = true;
			// Supplement reading is turned on when AllowMirrored is set or when the matching EAN5
			// or EAN2 symbology is selected.
			ean13Writer.Use5DigitSupplement = AllowMirrored || SymbologySelector.EAN5;
			ean13Writer.Use2DigitSupplement = AllowMirrored || SymbologySelector.EAN2;
		}
		if (readerType == typeof(Ean8Writer))
		{
			((Ean8Writer)reader).AllowReversed = true;
		}
		if (readerType == typeof(Ean5Writer))
		{
			((Ean5Writer)reader).AllowReversed = true;
		}
		if (readerType == typeof(Ean2Writer))
		{
			((Ean2Writer)reader).AllowReversed = true;
		}
		if (readerType == typeof(UpcAWriter))
		{
			((UpcAWriter)reader).AllowReversed = true;
		}
		if (readerType == typeof(Ean13Reader))
		{
			((Ean13Reader)reader).AllowReversed = true;
		}
		if (readerType.IsSubclassOf(typeof(DecoderBase)))
		{
			DecoderBase decoder = (DecoderBase)reader;
			decoder.AllowInverted = AllowInverted;
			decoder.MinimumLength = MinimumLength;
			decoder.MaxResults = MaxResults;
			decoder.TimeoutTicks = TimeoutTicks;
			decoder.ThreadCount = ThreadCount;
			return reader;
		}
		ShapeProvider provider = (ShapeProvider)reader;
		provider.TextEncoding = TextEncoding;
		provider.MaxResults = MaxResults;
		provider.TimeoutTicks = TimeoutTicks;
		provider.ThreadCount = ThreadCount;
		SegmentTracer segmentTracer = reader as SegmentTracer;
		if (segmentTracer != null)
		{
			// For this reader, CheckBounds follows AllowInverted.
			segmentTracer.CheckBounds = AllowInverted;
			return reader;
		}
		QrReader matrixReader = reader as QrReader;
		if (matrixReader != null)
		{
			// ReadOptionsValue.Offset replaces the MaxResults assigned above; FastTracer readers
			// are then fixed at one result.
			matrixReader.minAspectScale = ReadOptionsValue.ScanDensity;
			matrixReader.toleranceScale = ReadOptionsValue.Ratio;
			matrixReader.MaxResults = ReadOptionsValue.Offset;
			if (matrixReader is FastTracer)
			{
				matrixReader.MaxResults = 1;
			}
			return reader;
		}
		ShapeBuilder shapeBuilder = reader as ShapeBuilder;
		if (shapeBuilder != null)
		{
			shapeBuilder.MergeEnabled = true;
			return reader;
		}
		ShapeDetectorBase shapeDetector = reader as ShapeDetectorBase;
		if (shapeDetector != null)
		{
			shapeDetector.Enabled = true;
		}
		return reader;
	}

	/// <summary>
	/// Builds the base grid once, and every other angle is built from that base grid. The 0° entry
	/// is added when left-to-right is set or any 2D symbology is selected; with no 1D symbology
	/// only that entry is returned. For example, top-to-bottom alone with Code 39 and QR Code gives
	/// [0°, 90°]. The left-to-right test accepts any shared bit, while the other angles require
	/// every bit of their flag.
	/// </summary>
	private List<KeyValuePair<float, BitGrid>> CreateOrientationImages(Bitmap bmp, SubToken conversionMode, int threshold)
	{
		List<KeyValuePair<float, BitGrid>> list = new List<KeyValuePair<float, BitGrid>>();
		BitGrid barcodeImage = new BitGrid(bmp, 1, conversionMode, threshold);
		if ((Orientation & OrientationType.HorizontalFromLeftToRight) != 0 || SymbologySelector.IsAny2DSelected())
		{
			list.Add(new KeyValuePair<float, BitGrid>(0f, barcodeImage));
		}
		if (!SymbologySelector.IsAny1DSelected())
		{
			return list;
		}
		if ((Orientation & OrientationType.HorizontalFromRightToLeft) == OrientationType.HorizontalFromRightToLeft)
		{
			list.Add(new KeyValuePair<float, BitGrid>(180f, new BitGrid(barcodeImage, 180f)));
		}
		if ((Orientation & OrientationType.VerticalFromBottomToTop) == OrientationType.VerticalFromBottomToTop)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-90f, new BitGrid(barcodeImage, -90f)));
		}
		if ((Orientation & OrientationType.VerticalFromTopToBottom) == OrientationType.VerticalFromTopToBottom)
		{
			list.Add(new KeyValuePair<float, BitGrid>(90f, new BitGrid(barcodeImage, 90f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight11) == OrientationType.DiagonalFromTopLeftToBottomRight11)
		{
			list.Add(new KeyValuePair<float, BitGrid>(11.25f, new BitGrid(barcodeImage, 11.25f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft11) == OrientationType.DiagonalFromBottomRightToTopLeft11)
		{
			list.Add(new KeyValuePair<float, BitGrid>(191.25f, new BitGrid(barcodeImage, 191.25f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight11) == OrientationType.DiagonalFromBottomLeftToTopRight11)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-11.25f, new BitGrid(barcodeImage, -11.25f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft11) == OrientationType.DiagonalFromTopRightToBottomLeft11)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-191.25f, new BitGrid(barcodeImage, -191.25f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight22) == OrientationType.DiagonalFromTopLeftToBottomRight22)
		{
			list.Add(new KeyValuePair<float, BitGrid>(22.5f, new BitGrid(barcodeImage, 22.5f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft22) == OrientationType.DiagonalFromBottomRightToTopLeft22)
		{
			list.Add(new KeyValuePair<float, BitGrid>(202.5f, new BitGrid(barcodeImage, 202.5f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight22) == OrientationType.DiagonalFromBottomLeftToTopRight22)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-22.5f, new BitGrid(barcodeImage, -22.5f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft22) == OrientationType.DiagonalFromTopRightToBottomLeft22)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-202.5f, new BitGrid(barcodeImage, -202.5f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopLeftToBottomRight45) == OrientationType.DiagonalFromTopLeftToBottomRight45)
		{
			list.Add(new KeyValuePair<float, BitGrid>(45f, new BitGrid(barcodeImage, 45f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomRightToTopLeft45) == OrientationType.DiagonalFromBottomRightToTopLeft45)
		{
			list.Add(new KeyValuePair<float, BitGrid>(225f, new BitGrid(barcodeImage, 225f)));
		}
		if ((Orientation & OrientationType.DiagonalFromBottomLeftToTopRight45) == OrientationType.DiagonalFromBottomLeftToTopRight45)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-45f, new BitGrid(barcodeImage, -45f)));
		}
		if ((Orientation & OrientationType.DiagonalFromTopRightToBottomLeft45) == OrientationType.DiagonalFromTopRightToBottomLeft45)
		{
			list.Add(new KeyValuePair<float, BitGrid>(-225f, new BitGrid(barcodeImage, -225f)));
		}
		return list;
	}

	/// <summary>
	/// Returns null rather than an empty array on timeout, on an empty rectangle or when
	/// Orientation is zero, and throws when no reader type is enabled.
	/// </summary>
	public ScanResult[] Scan(Bitmap bitmap, Rectangle rectangle)
	{
		CheckTimeout();
		if (timedOut)
		{
			return null;
		}
		if (rectangle.IsEmpty)
		{
			return null;
		}
		if (Orientation == 0)
		{
			return null;
		}
		Statistics.Reset();
		pendingJobs = 0;
		Stopwatch stopWatch = Stopwatch.StartNew();
		List<Type> readerTypes = GetReaderTypes();
		if (readerTypes.Count == 0)
		{
			throw new BarcodeException(ResourceStrings.DecodeString("", 61858));
		}
		List<ScanResult> list = new List<ScanResult>();
		// Result coordinates are relative to this cropped bitmap, which is owned here and disposed
		// in the finally block.
		Bitmap bmp = CropBitmap(bitmap, rectangle);
		// olist records crop offsets and scale factors in the order the filters applied them, so
		// the bounds can be unwound later; bmp may be replaced through ref.
		List<object> olist = ApplyImageFilters(ref bmp);
		CheckTimeout();
		if (timedOut)
		{
			return null;
		}
		SubToken conversionMode;
		// The default branch covers ImageBlocks, the constructor's setting, and any value not
		// listed.
		switch (ColorConversion)
		{
			case ColorConversionMode.Image:
				conversionMode = SubToken.Standard;
				break;
			case ColorConversionMode.Enhancing:
				conversionMode = SubToken.Diffusion;
				break;
			case ColorConversionMode.NoiseFilter:
				conversionMode = SubToken.Dot;
				break;
			case ColorConversionMode.Smoothed:
				conversionMode = SubToken.Smoothed;
				break;
			case ColorConversionMode.GridFiltering:
				conversionMode = SubToken.Adaptive;
				break;
			case ColorConversionMode.Threshold:
				conversionMode = SubToken.Threshold;
				break;
			case ColorConversionMode.Legacy:
				conversionMode = SubToken.FixedThreshold;
				break;
			default:
				conversionMode = SubToken.Block;
				break;
		}
		// DPM DataMatrix overrides the chosen conversion, and the threshold is stored into the
		// property, so 70 stays in effect for later calls.
		if (SymbologySelector.DPMDataMatrix)
		{
			conversionMode = SubToken.Smoothed;
			ScanThreshold = 70;
		}
		List<KeyValuePair<float, BitGrid>> barcodeImages = CreateOrientationImages(bmp, conversionMode, ScanThreshold);
		try
		{
			CheckTimeout();
			ManualResetEvent doneEvent = new ManualResetEvent(false);
			List<ScanJob> jobs = new List<ScanJob>();
			int jobIndex = 0;
			foreach (Type readerType in readerTypes)
			{
				for (int i = 0; i < barcodeImages.Count; i++)
				{
					KeyValuePair<float, BitGrid> keyValuePair = barcodeImages[i];
					float key = keyValuePair.Key;
					BitGrid barcodeImage = keyValuePair.Value;
					// Readers that ReaderTraits reports as matrix or shape run only on the first
					// image, and linear readers skip 0° unless left-to-right is enabled. In the
					// [0°, 90°] example the QR reader runs on 0° and the Code 39 reader only on
					// 90°.
					if (!ReaderTraits.IsMatrixReader(readerType) && !ReaderTraits.IsShapeReader(readerType) || i <= 0)
					{
						if (!ReaderTraits.IsLinearReader(readerType) || key != 0f || (Orientation & OrientationType.HorizontalFromLeftToRight) != 0)
						{
							jobs.Add(new ScanJob
							{
								jobIndex = jobIndex++,
								completionEvent = doneEvent,
								decoder = CreateReader(readerType),
								rotatedImage = barcodeImage,
								angle = key
							});
						}
					}
				}
			}
			Statistics.ElapsedTime = stopWatch.Elapsed;
			// The counter is raised by the full job count before anything is queued, so a job that
			// finishes early cannot bring it to zero while other jobs are still unqueued.
			Interlocked.Add(ref pendingJobs, jobs.Count);
			foreach (ScanJob job in jobs)
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(RunJob), job);
			}
			// With no jobs nothing would ever set the event, so the wait is skipped.
			if (jobs.Count > 0)
			{
				doneEvent.WaitOne();
			}
			Statistics.ScanTime = stopWatch.Elapsed;
			foreach (ScanJob job in jobs)
			{
				// One statistics entry is added per job, including jobs that found nothing.
				Statistics.Barcodes.Add(new ScanResults.BarcodeResult((SymbologyType)job.decoder.GetIterator(), job.angle, job.elapsed));
				if (job.results != null && job.results.Count > 0)
				{
					// This relabels results to GTIN only when the GTIN form was requested and the
					// plain form was not; for example, an EAN13 result with GTIN13 on and EAN13
					// off is reported as GTIN13.
					if (SymbologySelector.GTIN8 || SymbologySelector.GTIN12 || SymbologySelector.GTIN13)
					{
						foreach (ScanResult current in job.results)
						{
							if (current.Symbology == SymbologyType.EAN8 && SymbologySelector.GTIN8 && !SymbologySelector.EAN8)
							{
								current.Symbology = SymbologyType.GTIN8;
							}
							if (current.Symbology == SymbologyType.UPCA && SymbologySelector.GTIN12 && !SymbologySelector.UPCA)
							{
								current.Symbology = SymbologyType.GTIN12;
							}
							if (current.Symbology == SymbologyType.EAN13 && SymbologySelector.GTIN13 && !SymbologySelector.EAN13)
							{
								current.Symbology = SymbologyType.GTIN13;
							}
						}
					}
					foreach (ScanResult result in job.results)
					{
						if (cancelRequested)
						{
							break;
						}
						// With MaxResults 3, the loop stops once the list holds three results.
						if (MaxResults > 0 && list.Count > MaxResults - 1)
						{
							break;
						}
						// Single-character Code 128 values are dropped unless
						// ReadOptionsValue.Invert is set.
						if (result.Symbology != SymbologyType.Code128 || result.Value.Length != 1 || ReadOptionsValue.Invert)
						{
							// Bounds found on a rotated grid are turned into a polygon and
							// replaced by its axis-aligned bounding box; the five-entry type array
							// requires RectangleToPolygon to return five points for the
							// GraphicsPath constructor.
							if (Math.Abs(job.angle) > float.Epsilon)
							{
								Point[] points = job.rotatedImage.RectangleToPolygon(result.Bounds);
								byte[] types = new byte[] { 0, 1, 1, 1, 1 };
								GraphicsPath path = new GraphicsPath(points, types);
								result.Bounds = Rectangle.Round(path.GetBounds());
							}
							if (olist.Count > 0)
							{
								// Walking backwards undoes the last filter first. For example, a
								// crop at offset (10,20) followed by scale 0.5 maps a box at
								// (30,40) to (60,80) and then to (70,100).
								for (int k = olist.Count - 1; k >= 0; k--)
								{
									if (olist[k] is Point)
									{
										Point point = (Point)olist[k];
										result.Bounds = new Rectangle(result.Bounds.X + point.X, result.Bounds.Y + point.Y, result.Bounds.Width, result.Bounds.Height);
									}
									else if (olist[k] is double)
									{
										double scale = (double)olist[k];
										// Dividing by the scale factor and casting to int
										// truncates toward zero.
										result.Bounds = new Rectangle((int)(result.Bounds.X / scale), (int)(result.Bounds.Y / scale), (int)(result.Bounds.Width / scale), (int)(result.Bounds.Height / scale));
									}
								}
							}
							// If the handler cancels, the results collected so far are returned
							// without this one; the finally block still runs.
							if (Matches(new ScanResult(result)))
							{
								return list.ToArray();
							}
							list.Add(result);
						}
					}
				}
			}
		}
		finally
		{
			// Disposes every orientation grid and the final filtered bitmap, including on the
			// early return after a cancel.
			foreach (KeyValuePair<float, BitGrid> pair in barcodeImages)
			{
				pair.Value.Dispose();
			}
			barcodeImages.Clear();
			bmp.Dispose();
		}
		return list.ToArray();
	}

	/// <summary>
	/// Runs on a thread pool thread. DecoderBase readers decode the grid at the job's angle and
	/// apply MinimumLength themselves through CreateReader, so only the ShapeProvider path filters
	/// by length here.
	/// </summary>
	private void RunJob(object jobObj)
	{
		ScanJob job = (ScanJob)jobObj;
		List<ScanResult> list = new List<ScanResult>();
		Stopwatch stopWatch = Stopwatch.StartNew();
		try
		{
			if (job.decoder is DecoderBase)
			{
				DecoderBase decoder = (DecoderBase)job.decoder;
				try
				{
					list.AddRange(ToBarcodeResults(decoder.Decode(job.rotatedImage, job.angle)));
				}
				catch (DecodeCancelledException)
				{
					// The cancellation exception marks the whole scan as timed out through the
					// shared flag.
					timedOut = true;
				}
				catch (Exception ex)
				{
					// Any other failure is written to the console with the reader type and
					// message, leaving this job with whatever it had collected, so other jobs
					// continue.
					Console.WriteLine(ResourceStrings.DecodeString("’™í¥²º°³\u009d—™ÄÅÉ™®²•ªÄ‰–—ˆ·ˆ°‚º‡±‘³", 59457), decoder.GetType(), ex.Message);
				}
			}
			else
			{
				ShapeProvider provider = (ShapeProvider)job.decoder;
				try
				{
					foreach (ScanResult result in ToBarcodeResults(provider.Prepare(job.rotatedImage)))
					{
						if (result.Value.Length >= MinimumLength)
						{
							list.Add(result);
						}
					}
				}
				catch (CancelledException2)
				{
					timedOut = true;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ResourceStrings.DecodeString("’™í¥²º°³\u009d—™ÄÅÉ™®²•ªÄ‰–—ˆ·ˆ°‚º‡±‘³", 59457), provider.GetType(), ex.Message);
				}
			}
			// Results are stored before the counter is decremented, so Scan sees them once the
			// event is set.
			job.results = list;
			job.elapsed = stopWatch.Elapsed;
		}
		finally
		{
			// Only the job that brings the counter to zero sets the shared event.
			if (Interlocked.Decrement(ref pendingJobs) == 0)
			{
				job.completionEvent.Set();
			}
		}
	}

	/// <summary>
	/// Ticks are 100-nanosecond units, so setting TimeoutTicks to DateTime.Now.Ticks plus
	/// 10,000,000 expires one second later.
	/// </summary>
	private void CheckTimeout()
	{
		timedOut = TimeoutTicks > 0L && TimeoutTicks < DateTime.Now.Ticks;
	}

	private Bitmap CropBitmap(Bitmap bitmap, Rectangle rectangle)
	{
		// A full-frame 24-bit source is cloned; otherwise the region is drawn onto a white 24-bit
		// canvas, so any part outside the source stays white.
		if (rectangle.Left == 0 && rectangle.Top == 0 && rectangle.Width == bitmap.Width && rectangle.Height == bitmap.Height && bitmap.PixelFormat == PixelFormat.Format24bppRgb)
		{
			return (Bitmap)bitmap.Clone();
		}
		Bitmap bitmap2 = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format24bppRgb);
		// Resolution is copied only when both values are positive.
		if (bitmap.HorizontalResolution > 0f && bitmap.VerticalResolution > 0f)
		{
			bitmap2.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		}
		using (Graphics graphics = Graphics.FromImage(bitmap2))
		{
			graphics.Clear(Color.White);
			graphics.DrawImage(bitmap, new Rectangle(0, 0, rectangle.Width, rectangle.Height), rectangle, GraphicsUnit.Pixel);
		}
		return bitmap2;
	}

	/// <summary>
	/// First converts the bitmap to 24-bit, disposing the old one, then applies each step in order.
	/// It checks the deadline before every step and returns the entries recorded so far on timeout.
	/// Entries are whatever DetectBoundsAndCrop returns and the scale factors; Scan handles Point
	/// and double entries.
	/// </summary>
	internal List<object> ApplyImageFilters(ref Bitmap bitmap)
	{
		if (bitmap.PixelFormat != PixelFormat.Format24bppRgb)
		{
			Bitmap converted = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);
			bitmap.Dispose();
			bitmap = converted;
		}
		List<object> list = new List<object>();
		foreach (FilterStep2 filter in ImageFilterList)
		{
			CheckTimeout();
			if (timedOut)
			{
				return list;
			}
			switch (filter.FilterType)
			{
				case ImageProcessingFilterType.Median:
					MedianFilter2.ApplyMedianFilter(ref bitmap, ((MedianFilterOptions)filter.Options).BlockSize);
					break;
				case ImageProcessingFilterType.Blur:
					ConvolutionFilter.ApplyBoxBlur(ref bitmap, ((BlurFilterOptions)filter.Options).BlockSize);
					break;
				case ImageProcessingFilterType.Contrast:
					ContrastAdjuster2.AdjustContrast(ref bitmap, ((ContrastFilterOptions)filter.Options).Contrast);
					break;
				case ImageProcessingFilterType.CropDark:
					list.Add(ContentCropper.DetectBoundsAndCrop(ref bitmap, ContentCropper.Polarity.Dark));
					break;
				case ImageProcessingFilterType.CropLight:
					list.Add(ContentCropper.DetectBoundsAndCrop(ref bitmap, ContentCropper.Polarity.Light));
					break;
				case ImageProcessingFilterType.Scale:
				{
					double scaleFactor;
					ScaleFilterOptions options = (ScaleFilterOptions)filter.Options;
					// With a limit of 1000, a 2000×1500 bitmap gets 1000/2000 = 0.5, and a 500×400
					// bitmap gets 2.0 only when EnlargeSmallImages is set; otherwise the break
					// leaves the switch with nothing recorded.
					if (options.AutoSizeLimit > 0)
					{
						if (bitmap.Width > options.AutoSizeLimit || bitmap.Height > options.AutoSizeLimit)
						{
							if (bitmap.Width > bitmap.Height)
							{
								scaleFactor = options.AutoSizeLimit / (float)bitmap.Width;
							}
							else
							{
								scaleFactor = options.AutoSizeLimit / (float)bitmap.Height;
							}
						}
						else
						{
							if (!options.EnlargeSmallImages)
							{
								break;
							}
							if (bitmap.Width > bitmap.Height)
							{
								scaleFactor = options.AutoSizeLimit / (float)bitmap.Width;
							}
							else
							{
								scaleFactor = options.AutoSizeLimit / (float)bitmap.Height;
							}
						}
					}
					else
					{
						scaleFactor = options.ScaleFactor;
					}
					// A factor of 1 is neither applied nor recorded.
					if (Math.Abs(scaleFactor - 1d) > double.Epsilon)
					{
						// The factor is recorded so Scan can divide result bounds by it.
						list.Add(scaleFactor);
						BitmapResizer.ResizeBitmap(ref bitmap, scaleFactor, ((ScaleFilterOptions)filter.Options).InterpolationMode);
					}
					break;
				}
				case ImageProcessingFilterType.Gamma:
					GammaCorrector.ApplyGammaCorrection(ref bitmap, ((GammaFilterOptions)filter.Options).Gamma);
					break;
				case ImageProcessingFilterType.Negate:
					ColorInverter.InvertColors(ref bitmap);
					break;
			}
		}
		return list;
	}

	public bool Matches(object value)
	{
		OnResultFound(new EngineEventArgs((ScanResult)value, 0));
		return cancelRequested;
	}

	/// <summary>
	/// Produces one ScanResult per decoded item in the same order; an empty input gives an empty
	/// array.
	/// </summary>
	internal static ScanResult[] ToBarcodeResults(DecodeResult[] decoded)
	{
		ScanResult[] results = new ScanResult[decoded.Length];
		for (int i = 0; i < decoded.Length; i++)
		{
			results[i] = new ScanResult(decoded[i]);
		}
		return results;
	}
}
