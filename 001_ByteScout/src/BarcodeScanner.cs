using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Bytescout.BarCodeReader;

/// <summary>
/// The parser's barcode step: renders the pages of the loaded document and reads them with
/// BarcodeScanner2. Scan rectangles are in pixels of the page image, which is rendered at
/// Resolution dots per inch.
/// </summary>
internal class BarcodeScanner : IDisposable
{
	/// <summary>
	/// Asks for the password of an encrypted document.
	/// </summary>
	public delegate void ImageHandler(object sender, out string password);

	private readonly PageImageExporter renderer = new PageImageExporter();

	private readonly BarcodeScanner2 scanner = new BarcodeScanner2();

	private readonly List<ScanResult> foundBarcodes = new List<ScanResult>();

	/// <summary>
	/// Dots per inch of the page images.
	/// </summary>
	private const float Resolution = 300f;

	private Stream source;

	private bool opened;

	public event ImageHandler PasswordRequired;

	public BarcodeScanner()
	{
		ScanArea = ScanAreaType.WholePage;
		ScanRectangle = Rectangle.Empty;
		Orientation = OrientationType.Default;
		BarcodeTypes = new BarcodeTypeSelector();
		renderer.PasswordInvalid += new EventHandler(HandlePasswordInvalid);
	}

	public ScanAreaType ScanArea { get; set; }

	public Rectangle ScanRectangle { get; set; }

	public OrientationType Orientation { get; set; }

	/// <summary>
	/// Most barcodes to read from one page; zero reads all.
	/// </summary>
	public int BarcodesPerPage { get; set; }

	public BarcodeTypeSelector BarcodeTypes { get; set; }

	/// <summary>
	/// Barcodes found by the last ReadPage.
	/// </summary>
	public ScanResult[] FoundBarcodes
	{
		get { return foundBarcodes.ToArray(); }
	}

	/// <summary>
	/// Closes the document and forgets the results.
	/// </summary>
	public void Reset()
	{
		renderer.Begin();
		source = null;
		opened = false;
		foundBarcodes.Clear();
	}

	/// <summary>
	/// Takes the document to read; it is opened when a page is first read.
	/// </summary>
	public void Load(Stream input)
	{
		Reset();
		source = input;
	}

	/// <summary>
	/// Reads pageCount pages from the zero-based pageIndex on.
	/// </summary>
	public void ReadPage(int pageIndex, int pageCount)
	{
		foundBarcodes.Clear();
		if (source == null)
		{
			return;
		}
		if (!opened)
		{
			source.Position = 0;
			renderer.Feed(source);
			opened = true;
		}

		scanner.SymbologySelector = BarcodeTypes;
		scanner.Orientation = Orientation;
		scanner.MaxResults = BarcodesPerPage;

		int lastPage = Math.Min(pageIndex + pageCount, renderer.Finish());
		for (int page = Math.Max(pageIndex, 0); page < lastPage; page++)
		{
			using (Bitmap bitmap = (Bitmap)renderer.RenderImage(page, Resolution))
			{
				int pageFound = 0;
				foreach (Rectangle area in GetScanAreas(bitmap.Width, bitmap.Height))
				{
					ScanResult[] results = scanner.Scan(bitmap, area);
					if (results == null)
					{
						continue;
					}
					foreach (ScanResult result in results)
					{
						if (BarcodesPerPage > 0 && pageFound >= BarcodesPerPage)
						{
							break;
						}
						result.Page = page;
						foundBarcodes.Add(result);
						pageFound++;
					}
					if (BarcodesPerPage > 0 && pageFound >= BarcodesPerPage)
					{
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The parts of a page image of the given size that ScanArea and ScanRectangle select.
	/// </summary>
	private List<Rectangle> GetScanAreas(int width, int height)
	{
		List<Rectangle> areas = new List<Rectangle>();
		Rectangle page = new Rectangle(0, 0, width, height);
		if (ScanArea == ScanAreaType.WholePage)
		{
			areas.Add(page);
			return areas;
		}
		if (ScanArea == ScanAreaType.Custom)
		{
			Rectangle area = Rectangle.Intersect(page, ScanRectangle);
			if (!area.IsEmpty)
			{
				areas.Add(area);
			}
			return areas;
		}
		int halfWidth = width / 2;
		int halfHeight = height / 2;
		if ((ScanArea & ScanAreaType.TopLeftQuarter) == ScanAreaType.TopLeftQuarter)
		{
			areas.Add(new Rectangle(0, 0, halfWidth, halfHeight));
		}
		if ((ScanArea & ScanAreaType.TopRightQuarter) == ScanAreaType.TopRightQuarter)
		{
			areas.Add(new Rectangle(halfWidth, 0, width - halfWidth, halfHeight));
		}
		if ((ScanArea & ScanAreaType.BottomLeftQuarter) == ScanAreaType.BottomLeftQuarter)
		{
			areas.Add(new Rectangle(0, halfHeight, halfWidth, height - halfHeight));
		}
		if ((ScanArea & ScanAreaType.BottomRightQuarter) == ScanAreaType.BottomRightQuarter)
		{
			areas.Add(new Rectangle(halfWidth, halfHeight, width - halfWidth, height - halfHeight));
		}
		return areas;
	}

	private void HandlePasswordInvalid(object sender, EventArgs e)
	{
		ImageHandler handler = PasswordRequired;
		if (handler != null)
		{
			string password;
			handler(this, out password);
			renderer.Password2 = password;
		}
	}

	public void Dispose()
	{
		renderer.PasswordInvalid -= new EventHandler(HandlePasswordInvalid);
		Reset();
		renderer.Dispose();
	}
}
