extern alias ByteScout;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BarcodeScanner2 = ByteScout::BarcodeScanner2;
using FilterChain = ByteScout::FilterChain;
using LicenseValidator = ByteScout::LicenseValidator;
using PageImageExporter = ByteScout::PageImageExporter;
using SpreadsheetDocument = ByteScout::CacheEvents;

/// <summary>
/// The barcode reader of the program: the scan settings the windows edit, the licence entry, and
/// the read itself (through the library's BarcodeScanner2), with the export of its last results.
/// </summary>
internal sealed class ScanOptions : IDisposable
{
	/// <summary>
	/// Asks the window for the name to give a saved file.
	/// </summary>
	public delegate void ResultHandler(object sender, out string fileName);

	private readonly List<BarcodeResult> results = new List<BarcodeResult>();

	public event ResultHandler FileNameRequested;

	public ScanOptions()
	{
		TypeSelector = new BarcodeTypeSelector();
		ImageProcessingFilters = new FilterChain();
		Orientation = OrientationType.Default;
		ScanArea = ScanAreaType.WholePage;
		ScanAreaRectangle = Rectangle.Empty;
		PDFReadingMode = PDFReadingMode.RenderPDF;
		PDFRenderingResolution = 300;
		PDFIncludeImagesWhenReading = true;
		TextEncoding = Encoding.GetEncoding(28591);
		ColorConversion = ColorConversionMode.ImageBlocks;
		AutoContrast = true;
		AutoRotate = true;
		VerifyChecksum = true;
		Advanced_EnableAutomaticFiltering = true;
		Advanced_SeekScanDirections = true;
		Advanced_SavePreprocessedImages = true;
	}

	public ScanOptions(string registrationName, string registrationKey) : this()
	{
		RegistrationName = registrationName;
		RegistrationKey = registrationKey;
	}

	#region Licence

	public string RegistrationName { get; set; }

	public string RegistrationKey { get; set; }

	/// <summary>
	/// Set by a read that the licence entry did not pass; that read returns no barcodes.
	/// </summary>
	public bool LicenseIsInvalid { get; private set; }

	#endregion

	#region Settings

	public BarcodeTypeSelector TypeSelector { get; private set; }

	public FilterChain ImageProcessingFilters { get; private set; }

	public OrientationType Orientation { get; set; }

	public ScanAreaType ScanArea { get; set; }

	/// <summary>
	/// Rectangle to scan, in pixels, when ScanArea is Custom.
	/// </summary>
	public Rectangle ScanAreaRectangle { get; set; }

	/// <summary>
	/// Most barcodes to read from one page; zero reads all.
	/// </summary>
	public int MaxNumberOfBarcodesPerPage { get; set; }

	public PDFReadingMode PDFReadingMode { get; set; }

	/// <summary>
	/// Dots per inch at which PDF pages are rendered before they are read.
	/// </summary>
	public int PDFRenderingResolution { get; set; }

	public bool PDFRenderText { get; set; }

	public bool PDFFontSmoothing { get; set; }

	public bool PDFIncludeImagesWhenReading { get; set; }

	public bool AutomaticallyScaleDownLargePDFPagesBeforeReading { get; set; }

	public Encoding TextEncoding { get; set; }

	public ColorConversionMode ColorConversion { get; set; }

	public bool RequireQuietZones { get; set; }

	public bool AllowOrphanedSupplementals { get; set; }

	/// <summary>
	/// Shortest value a barcode must carry to be reported.
	/// </summary>
	public int MinimalDataLength { get; set; }

	/// <summary>
	/// Longest value a barcode may carry to be reported; zero sets no limit.
	/// </summary>
	public int MaxLength { get; set; }

	public bool HeuristicMode { get; set; }

	public bool AutoContrast { get; set; }

	/// <summary>
	/// Reads barcodes that stand upside down, too.
	/// </summary>
	public bool AutoRotate { get; set; }

	public bool VerifyChecksum { get; set; }

	public bool AllowIncomplete { get; set; }

	public bool UseHighPerformance { get; set; }

	public int AccuracyVsSpeed { get; set; }

	/// <summary>
	/// Time a read may take, in milliseconds; zero sets no limit.
	/// </summary>
	public int ScanTimeoutMs { get; set; }

	public int ImageDifferenceThreshold { get; set; }

	public bool ReadAddons { get; set; }

	public int MinBarcodeHeight { get; set; }

	public int MaxBarcodeHeight { get; set; }

	public bool UPC_AllowCheckDigits { get; set; }

	public int HintsDecodingPriority { get; set; }

	public bool Advanced_EnableAutomaticFiltering { get; set; }

	public bool Advanced_SeekScanDirections { get; set; }

	public bool Advanced_SavePreprocessedImages { get; set; }

	public bool Advanced_GammaCorrectionEnabled { get; set; }

	/// <summary>
	/// Characters the last read recognized by OCR; this reader decodes barcodes only, so it
	/// stays zero.
	/// </summary>
	public int TotalOcrAttempts { get; private set; }

	#endregion

	#region Reading

	/// <summary>
	/// Barcodes of the last read.
	/// </summary>
	public BarcodeResult[] Results
	{
		get { return results.ToArray(); }
	}

	/// <summary>
	/// Reads the barcodes of one page of an image file or PDF document (pageIndex -1 reads every
	/// page) and keeps them as the last results. The time spent loading pages and reading them
	/// goes to timing.
	/// </summary>
	public BarcodeResult[] ReadFrom(string filePath, int pageIndex, DecoderOptions timing)
	{
		results.Clear();
		TotalOcrAttempts = 0;
		LicenseIsInvalid = !CheckLicense();
		if (LicenseIsInvalid)
			return Results;

		Stopwatch loading = new Stopwatch();
		Stopwatch reading = new Stopwatch();
		int pageCount;
		loading.Start();
		Bitmap first = GetBitmap(filePath, pageIndex < 0 ? 0 : pageIndex, out pageCount);
		loading.Stop();

		int firstPage = pageIndex < 0 ? 0 : pageIndex;
		int lastPage = pageIndex < 0 ? pageCount - 1 : pageIndex;
		for (int page = firstPage; page <= lastPage; page++)
		{
			Bitmap bitmap = first;
			if (page != firstPage)
			{
				loading.Start();
				bitmap = GetBitmap(filePath, page, out pageCount);
				loading.Stop();
			}

			try
			{
				reading.Start();
				ReadPage(bitmap, page);
				reading.Stop();
			}
			finally
			{
				bitmap.Dispose();
			}
		}

		if (timing != null)
		{
			timing.ReadingDuration = reading.Elapsed;
			timing.RenderingDuration = loading.Elapsed;
		}

		return Results;
	}

	private bool CheckLicense()
	{
		LicenseValidator validator = new LicenseValidator();
		validator.LicenseKey = RegistrationName;
		validator.RegisteredName = RegistrationKey;
		try
		{
			return validator.IsLicenseValid;
		}
		catch (ByteScout::ByteScout.DocumentParser.ParserException)
		{
			return false;
		}
	}

	private void ReadPage(Bitmap bitmap, int page)
	{
		BarcodeScanner2 scanner = CreateScanner();
		Rectangle area = GetScanRectangle(bitmap.Size);
		BarcodeResult[] found = scanner.Scan(bitmap, area);
		if (found == null)
			return;

		int count = 0;
		foreach (BarcodeResult result in found)
		{
			if (MaxNumberOfBarcodesPerPage > 0 && count >= MaxNumberOfBarcodesPerPage)
				break;
			string value = result.Value ?? string.Empty;
			if (value.Length < MinimalDataLength || (MaxLength > 0 && value.Length > MaxLength))
				continue;
			if (MinBarcodeHeight > 0 && result.Rect.Height < MinBarcodeHeight)
				continue;
			if (MaxBarcodeHeight > 0 && result.Rect.Height > MaxBarcodeHeight)
				continue;
			result.Page = page;
			results.Add(result);
			count++;
		}
	}

	private BarcodeScanner2 CreateScanner()
	{
		BarcodeScanner2 scanner = new BarcodeScanner2();
		scanner.SymbologySelector = TypeSelector;
		scanner.Orientation = Orientation;
		scanner.AllowUpsideDown = AutoRotate;
		scanner.MinimumLength = MinimalDataLength;
		scanner.MaxResults = MaxNumberOfBarcodesPerPage;
		scanner.TextEncoding = TextEncoding;
		scanner.ColorConversion = ColorConversion;
		if (ScanTimeoutMs > 0)
			scanner.TimeoutTicks = DateTime.Now.Ticks + TimeSpan.FromMilliseconds(ScanTimeoutMs).Ticks;
		scanner.ImageFilterList.AddRange(ImageProcessingFilters.GetFilters());
		return scanner;
	}

	/// <summary>
	/// The part of an image of the given size that ScanArea selects.
	/// </summary>
	private Rectangle GetScanRectangle(Size size)
	{
		if (ScanArea == ScanAreaType.Custom)
			return Rectangle.Intersect(ScanAreaRectangle, new Rectangle(Point.Empty, size));

		int halfWidth = size.Width / 2;
		int halfHeight = size.Height / 2;
		Rectangle area = Rectangle.Empty;
		if ((ScanArea & ScanAreaType.TopLeftQuarter) == ScanAreaType.TopLeftQuarter)
			area = Union(area, new Rectangle(0, 0, halfWidth, halfHeight));
		if ((ScanArea & ScanAreaType.TopRightQuarter) == ScanAreaType.TopRightQuarter)
			area = Union(area, new Rectangle(halfWidth, 0, size.Width - halfWidth, halfHeight));
		if ((ScanArea & ScanAreaType.BottomLeftQuarter) == ScanAreaType.BottomLeftQuarter)
			area = Union(area, new Rectangle(0, halfHeight, halfWidth, size.Height - halfHeight));
		if ((ScanArea & ScanAreaType.BottomRightQuarter) == ScanAreaType.BottomRightQuarter)
			area = Union(area, new Rectangle(halfWidth, halfHeight, size.Width - halfWidth, size.Height - halfHeight));
		return area;
	}

	private static Rectangle Union(Rectangle a, Rectangle b)
	{
		return a.IsEmpty ? b : Rectangle.Union(a, b);
	}

	#endregion

	#region Images

	/// <summary>
	/// Loads one page (frame) of a multi-page image file, or renders one page of a PDF document
	/// at PDFRenderingResolution, and tells how many pages it has.
	/// </summary>
	public Bitmap GetBitmap(string filePath, int pageIndex, out int pageCount)
	{
		try
		{
			if (string.Equals(Path.GetExtension(filePath), ".pdf", StringComparison.OrdinalIgnoreCase))
			{
				using (PageImageExporter renderer = new PageImageExporter())
				{
					renderer.Feed(new MemoryStream(File.ReadAllBytes(filePath)));
					pageCount = renderer.Finish();
					return (Bitmap)renderer.RenderImage(pageIndex, PDFRenderingResolution);
				}
			}
			using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filePath))))
			{
				pageCount = image.GetFrameCount(FrameDimension.Page);
				if (pageIndex > 0 && pageIndex < pageCount)
					image.SelectActiveFrame(FrameDimension.Page, pageIndex);
				return new Bitmap(image);
			}
		}
		catch (ArgumentException e)
		{
			throw new ImageLoadException(e.Message, e);
		}
		catch (ByteScout::DocumentException e)
		{
			throw new ImageLoadException(e.Message, e);
		}
	}

	/// <summary>
	/// A copy of a bitmap, in 24 bits per pixel when toRgb is set.
	/// </summary>
	public Bitmap CopyBitmap(Bitmap bitmap, bool toRgb)
	{
		if (!toRgb)
			return (Bitmap)bitmap.Clone();

		Bitmap copy = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
		copy.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		using (Graphics g = Graphics.FromImage(copy))
		{
			g.Clear(Color.White);
			g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
		}
		return copy;
	}

	/// <summary>
	/// The part of the image that is read (see ScanArea), as a new 24 bits per pixel bitmap.
	/// </summary>
	public Bitmap PrepareImage(Bitmap bitmap)
	{
		if (bitmap == null)
			return null;

		Rectangle area = GetScanRectangle(bitmap.Size);
		if (area.IsEmpty)
			area = new Rectangle(Point.Empty, bitmap.Size);
		using (Bitmap rgb = CopyBitmap(bitmap, true))
			return rgb.Clone(area, PixelFormat.Format24bppRgb);
	}

	/// <summary>
	/// The image as the reader sees it after the image filters; the bitmap given is disposed
	/// unless keepSource is set.
	/// </summary>
	public Bitmap ApplyFilters(Bitmap bitmap, bool keepSource)
	{
		Bitmap work = keepSource ? CopyBitmap(bitmap, true) : bitmap;
		BarcodeScanner2 scanner = CreateScanner();
		scanner.ApplyImageFilters(ref work);
		return work;
	}

	#endregion

	#region Export

	private string RequestFileName()
	{
		string fileName = string.Empty;
		ResultHandler handler = FileNameRequested;
		if (handler != null)
			handler(this, out fileName);
		return fileName;
	}

	/// <summary>
	/// Writes the values of the last results, one a line.
	/// </summary>
	public void SaveText(string filePath, bool withDetails, Encoding encoding)
	{
		StringBuilder sb = new StringBuilder();
		foreach (BarcodeResult result in results)
		{
			if (withDetails)
				sb.Append(result.Symbology).Append(": ");
			sb.AppendLine(result.Value);
		}
		File.WriteAllText(filePath, sb.ToString(), encoding ?? Encoding.UTF8);
	}

	/// <summary>
	/// Writes the last results as CSV: page, type, value, confidence and rectangle, the values
	/// enclosed in textQualifier.
	/// </summary>
	public void SaveCsv(string filePath, string separator, string textQualifier)
	{
		StringBuilder sb = new StringBuilder();
		foreach (BarcodeResult result in results)
		{
			Rectangle r = result.Rect;
			string value = (result.Value ?? string.Empty).Replace(textQualifier, textQualifier + textQualifier);
			sb.Append((result.Page + 1).ToString(CultureInfo.InvariantCulture)).Append(separator);
			sb.Append(result.Symbology).Append(separator);
			sb.Append(textQualifier).Append(value).Append(textQualifier).Append(separator);
			sb.Append(result.Confidence.ToString(CultureInfo.InvariantCulture)).Append(separator);
			sb.Append(r.X).Append(separator).Append(r.Y).Append(separator);
			sb.Append(r.Width).Append(separator).Append(r.Height);
			sb.AppendLine();
		}
		File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
	}

	public void SaveXml(string filePath)
	{
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.Indent = true;
		using (XmlWriter writer = XmlWriter.Create(filePath, settings))
		{
			writer.WriteStartElement("Barcodes");
			string source = RequestFileName();
			if (!string.IsNullOrEmpty(source))
				writer.WriteAttributeString("File", source);
			foreach (BarcodeResult result in results)
			{
				Rectangle r = result.Rect;
				writer.WriteStartElement("Barcode");
				writer.WriteAttributeString("Page", (result.Page + 1).ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("Type", result.Symbology.ToString());
				writer.WriteAttributeString("Confidence", result.Confidence.ToString(CultureInfo.InvariantCulture));
				writer.WriteAttributeString("Rect", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height));
				writer.WriteString(result.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}

	public void SaveJson(string filePath)
	{
		JArray array = new JArray();
		foreach (BarcodeResult result in results)
		{
			Rectangle r = result.Rect;
			JObject item = new JObject();
			item.Add("Page", result.Page + 1);
			item.Add("Type", result.Symbology.ToString());
			item.Add("Value", result.Value);
			item.Add("Confidence", result.Confidence);
			item.Add("Rect", new JArray(r.X, r.Y, r.Width, r.Height));
			array.Add(item);
		}
		JObject root = new JObject();
		string source = RequestFileName();
		if (!string.IsNullOrEmpty(source))
			root.Add("File", source);
		root.Add("Barcodes", array);
		File.WriteAllText(filePath, root.ToString(Newtonsoft.Json.Formatting.Indented), Encoding.UTF8);
	}

	/// <summary>
	/// Writes the last results to a spreadsheet file through the library's spreadsheet writer
	/// (which applies its own licence to the same registration).
	/// </summary>
	public void ExportBarcodeSearchResultsAsExcel(string filePath, bool flag, string option)
	{
		using (SpreadsheetDocument document = new SpreadsheetDocument(RegistrationName, RegistrationKey))
		{
			ByteScout::Worksheet sheet = document.Items.Sheets.Add("Barcodes");
			int row = 0;
			foreach (BarcodeResult result in results)
			{
				Rectangle r = result.Rect;
				sheet[row, 0].Value = result.Page + 1;
				sheet[row, 1].Value = result.Symbology.ToString();
				sheet[row, 2].Value = result.Value;
				sheet[row, 3].Value = result.Confidence;
				sheet[row, 4].Value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", r.X, r.Y, r.Width, r.Height);
				row++;
			}
			document.Save(filePath, flag, option);
		}
	}

	/// <summary>
	/// The reading profile of these settings as JSON: the settings that differ from the defaults
	/// and the image filters, indented and with single quotes when asked; simplified leaves the
	/// prefix off the filter names.
	/// </summary>
	public string FormatResults(string name, bool indented, bool singleQuotes, bool simplified)
	{
		JObject node = new JObject();
		if (Orientation != OrientationType.Default)
			node.Add("Orientation", Orientation.ToString());
		if (ScanArea != ScanAreaType.WholePage)
			node.Add("ScanArea", ScanArea.ToString());
		if (ScanArea == ScanAreaType.Custom)
			node.Add("ScanAreaRectangle", new JArray(ScanAreaRectangle.X, ScanAreaRectangle.Y, ScanAreaRectangle.Width, ScanAreaRectangle.Height));
		if (MaxNumberOfBarcodesPerPage > 0)
			node.Add("MaxNumberOfBarcodesPerPage", MaxNumberOfBarcodesPerPage);
		if (MinimalDataLength > 0)
			node.Add("MinimalDataLength", MinimalDataLength);
		if (MaxLength > 0)
			node.Add("MaxLength", MaxLength);
		if (PDFRenderingResolution != 300)
			node.Add("PDFRenderingResolution", PDFRenderingResolution);
		if (ColorConversion != ColorConversionMode.ImageBlocks)
			node.Add("ColorConversionMode", ColorConversion.ToString());
		if (!TextEncoding.Equals(Encoding.GetEncoding(28591)))
			node.Add("Encoding", TextEncoding.WebName);
		ImageProcessingFilters.WriteProfile(ref node, simplified);

		JObject root = new JObject();
		root.Add(name, node);

		StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
		using (JsonTextWriter writer = new JsonTextWriter(text))
		{
			writer.Formatting = indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
			if (singleQuotes)
				writer.QuoteChar = '\'';
			root.WriteTo(writer);
		}
		return text.ToString();
	}

	#endregion

	public void Dispose()
	{
		results.Clear();
	}
}
