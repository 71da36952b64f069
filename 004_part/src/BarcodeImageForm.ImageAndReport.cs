/*
 * Handles the image side of the viewer form. Option handlers copy values from combo and text boxes
 * into Options and finish with UpdateReport, which rebuilds a text summary of every non-default
 * setting in InfoLabel. Page handlers change the zero-based PageLimit and then call LoadImage,
 * UpdatePageNavigation and RefreshPreview in that order. LoadImage picks a loader by file
 * extension, corrects EXIF orientation, stretches fax-resolution images, and leaves the result in
 * CurrentImage along with pageCount and doubleHeight.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Specialized image viewer
/// </summary>
internal sealed partial class BarcodeImageForm : Form
{
	/// <summary>
	/// EXIF Orientation tag id. LoadImage looks it up so pictures stored rotated or mirrored are
	/// shown upright.
	/// </summary>
	private const int BITMAP_ORIENTATION_PROP_ID = 274;

	#region methods

	/// <summary>
	/// Reads the rendering resolution from TimeoutBox and accepts 1 through 3600. For example,
	/// typing 600 while the option is 300 stores 600, reloads the page at that resolution, redraws
	/// it and refreshes the report. A value out of range shows a message and resets the box to
	/// "300". Non-numeric text is ignored, and the report is not refreshed.
	/// </summary>
	private void OnDpiChanged(Object sender, EventArgs e)
	{
		int value;
		if(int.TryParse(TimeoutBox.Text, out value))
		{
			if(value > 0 && value <= 3600)
			{
				// Reloading is skipped when the value is unchanged, so re-selecting the same item
				// does not render the page again.
				if(Options.PDFRenderingResolution != value)
				{
					Options.PDFRenderingResolution = value;

					LoadImage();
					RefreshPreview();
				}
			}
			else
			{
				MessageBox.Show("Please specify scan quality in range from 1 through 3600");
				TimeoutBox.SelectedItem = "300";
			}

			UpdateReport();
		}
	}

	/// <summary>
	/// Copies the expected barcode count from pageIndexBox into Options.MaxNumberOfBarcodesPerPage.
	/// Zero means no limit, and UpdateReport mentions a limit only when the value is above zero. If
	/// the upper-cased text contains DEFAULT at an index above zero, the text becomes "0". Any
	/// other text that is not a number shows a message, resets the box to "Default" and forces the
	/// limit to 0.
	/// </summary>
	private void OnResultLimitChanged(Object sender, EventArgs e)
	{
		string expectedCount = pageIndexBox.Text;
		if(expectedCount.ToUpper().IndexOf("DEFAULT", StringComparison.Ordinal) > 0)
		{
			expectedCount = "0";
		}

		int value;
		if(int.TryParse(expectedCount, out value))
		{
			Options.MaxNumberOfBarcodesPerPage = value;
		}
		else
		{
			MessageBox.Show("Please specify numeric value for Expected Barcode Count field");
			pageIndexBox.SelectedItem = "Default";

			Options.MaxNumberOfBarcodesPerPage = 0;
		}

		UpdateReport();
	}

	/// <summary>
	/// Parses the box the same way as OnResultLimitChanged but shows no message. Text that is not a
	/// number leaves the current limit unchanged, and the report is refreshed either way.
	/// </summary>
	private void ApplyResultLimit(Object sender, EventArgs e)
	{
		string height = pageIndexBox.Text;
		if(height.ToUpper().IndexOf("DEFAULT", StringComparison.Ordinal) > 0)
		{
			height = "0";
		}

		int value;
		if(int.TryParse(height, out value))
		{
			Options.MaxNumberOfBarcodesPerPage = value;
		}

		UpdateReport();
	}

	private void OnPreviousPageClick(Object sender, EventArgs e)
	{
		// PageLimit is the zero-based index of the page shown. LoadImage runs before navigation
		// and preview so that CurrentImage and pageCount are already current when those run.
		PageLimit--;

		LoadImage();
		UpdatePageNavigation();
		RefreshPreview();
	}

	private void OnNextPageClick(Object sender, EventArgs e)
	{
		PageLimit++;

		LoadImage();
		UpdatePageNavigation();
		RefreshPreview();
	}

	/// <summary>
	/// Pressing Enter in the page box jumps to a one-based page number. Only 1 through pageCount is
	/// accepted; with 5 pages, typing 3 sets PageLimit to 2. Other keys, and text that is not a
	/// number or is out of range, are ignored.
	/// </summary>
	private void OnPageTextKeyDown(Object sender, KeyEventArgs e)
	{
		int frameIndex;
		if(e.KeyCode == Keys.Enter)
		{
			if(int.TryParse(pageTextBox.Text, out frameIndex))
			{
				if(frameIndex > 0 && frameIndex <= pageCount)
				{
					PageLimit = frameIndex - 1;

					LoadImage();
					UpdatePageNavigation();
					RefreshPreview();
				}
			}
		}
	}

	/// <summary>
	/// Loads image from file on the disc
	/// </summary>
	private void LoadImage()
	{
		// The extension is lower-cased so ".PDF" and ".pdf" take the same branch. A null extension
		// becomes empty so ToLower cannot throw, and such files fall through to the plain image
		// loader.
		string extension = Path.GetExtension(CurrentFile);
		if(extension == null) { extension = ""; }
		extension = extension.ToLower();

		// The previous image is disposed before loading. CurrentImage stays null until every step
		// succeeds, so it is still null if loading fails.
		if(CurrentImage != null)
		{
			CurrentImage.Dispose();
		}
		CurrentImage = null;

		// An index of -1 is treated as the first page.
		if(PageLimit == -1)
		{
			PageLimit = 0;
		}

		Cursor = Cursors.WaitCursor;
		try
		{
			Image image;

			if(extension == ".tif" || extension == ".pdf")
			{
				// TIFF and PDF pages are produced by Options.GetBitmap, which also reports how
				// many pages the file has.
				image = Options.GetBitmap(CurrentFile, PageLimit, out pageCount);
			}
			else if(extension == ".gif" || extension == ".agif")
			{
				image = LoadFrame(CurrentFile, PageLimit, out pageCount);
			}
			else
			{
				pageCount = 1;
				// The whole file is read into memory so the file itself is not kept open. The
				// stream is left undisposed because GDI+ needs it for as long as the image lives.
				image = Image.FromStream(new MemoryStream(File.ReadAllBytes(CurrentFile)));
			}

			#region Fix orientation (for JPEG/TIFF)

			// Any error while reading or applying the orientation tag is swallowed, so a malformed
			// tag never stops the image from loading.
			try
			{
				var propIds = image.PropertyIdList;
				// BinarySearch returns a non-negative index only when the tag id is present in the
				// list.
				if(Array.BinarySearch(
						 propIds, 0, propIds.Length, BITMAP_ORIENTATION_PROP_ID) > -1)
				{
					// Only the first byte of the tag value is read. Values 1 through 8 map to the
					// RotateFlip cases below, and any other value leaves the image unchanged.
					int orientation = image.GetPropertyItem(
								BITMAP_ORIENTATION_PROP_ID).Value[0];

					switch(orientation)
					{
						case 1:
							// No rotation required.
							break;
						case 2:
							image.RotateFlip(RotateFlipType.RotateNoneFlipX);
							break;
						case 3:
							image.RotateFlip(RotateFlipType.Rotate180FlipNone);
							break;
						case 4:
							image.RotateFlip(RotateFlipType.Rotate180FlipX);
							break;
						case 5:
							image.RotateFlip(RotateFlipType.Rotate90FlipX);
							break;
						case 6:
							image.RotateFlip(RotateFlipType.Rotate90FlipNone);
							break;
						case 7:
							image.RotateFlip(RotateFlipType.Rotate270FlipX);
							break;
						case 8:
							image.RotateFlip(RotateFlipType.Rotate270FlipNone);
							break;
					}

					// The tag is removed once applied, so the bitmap no longer reports a rotation
					// it already has.
					image.RemovePropertyItem(BITMAP_ORIENTATION_PROP_ID);
				}
			}
			catch
			{
				// suppress any error
			}

			#endregion

			#region Defect for .NET fax module

			// detect fax resolution (204 x 98 dpi)
			if(Math.Abs(image.HorizontalResolution - 204f) < float.Epsilon &&
			   Math.Abs(image.VerticalResolution - 98f) < float.Epsilon)
			{
				// .NET doubles height of image
				Bitmap newBitmap = new Bitmap(image, image.Width, image.Height * 2);
				// The original is disposed once it has been copied into the double-height bitmap.
				// doubleHeight records the stretch for other code that uses image coordinates.
				image.Dispose();

				image = newBitmap;
				doubleHeight = true;
			}
			else
			{
				doubleHeight = false;
			}

			#endregion

			CurrentImage = image;
		}
		catch(ImageLoadException ex)
		{
			// remove filename which makes trouble already
			defaultFileName = null;

			// Only ImageLoadException is handled here: defaultFileName is cleared and the message
			// is captioned with the file name. Other exceptions propagate, while the finally block
			// still restores the cursor.
			MessageBox.Show(
					"Image format parsing error occurred. See the detailed message below: \r\n\r\n" + ex.Message,
					Path.GetFileName(CurrentFile));
		}
		finally
		{
			Cursor = Cursors.Default;
		}
	}

	/// <summary>
	/// Gets active animation image frame
	/// </summary>
	/// <returns></returns>
	public Image LoadFrame(string filePath, int frameIndex, out int frameCount)
	{
		// Opens the file, counts frames along the Page dimension and selects the requested frame
		// only when there is more than one. The frame is then copied into a new Bitmap, so the
		// result outlives the file-backed image disposed by the using block and the file is
		// released.
		using(Image image = Image.FromFile(filePath))
		{
			frameCount = image.GetFrameCount(FrameDimension.Page);

			if(frameCount > 1)
			{
				image.SelectActiveFrame(FrameDimension.Page, frameIndex);
			}

			return new Bitmap(image);
		}
	}

	private void OnWebsiteClick(Object sender, EventArgs e)
	{
		// Both the website and support clicks open the same local documentation page.
		OpenLink();
	}

	/// <summary>
	/// Opens the documentation file
	/// </summary>
	private void OpenLink()
	{
		// The path is relative, so it is resolved against the current working directory. If the
		// file is missing, a message is shown and nothing else happens.
		string filePath = @"..\..\docs\index.html";
		if(!File.Exists(filePath))
		{
			MessageBox.Show("Documentation file not found. Please look for / download SDK help", Application.ProductName);
			return;
		}

		try
		{
			// Starting a document path opens it with the program associated with it. Any failure
			// is reported in a message box instead of being thrown.
			Process.Start(filePath);
		}
		catch(Exception ex)
		{
			MessageBox.Show(ex.Message, Application.ProductName);
		}
	}

	private void OnSupportClick(Object sender, EventArgs e)
	{
		OpenLink();
	}

	private void UpdateReport()
	{
		// Adds one line for each setting that differs from its default. If nothing is added, the
		// fallback sentence is shown; the label colour comes separately from HasCustomOptions.
		StringBuilder sb = new StringBuilder();

		if(Options.MaxNumberOfBarcodesPerPage > 0)
		{
			sb.AppendLine(string.Format("Expecting up to {0} barcodes", Options.MaxNumberOfBarcodesPerPage));
		}

		if(Options.Orientation != OrientationType.Default)
		{
			List<string> orientations = new List<string>();

			// Bit 32768 is tested directly on the integer value and reported as a vertical flip.
			if(((int)Options.Orientation & 32768) == 32768)
			{
				orientations.Add("Vertical flip");
			}

			// Each flag is tested with (value & flag) == flag, so a combined orientation value
			// contributes one label per flag it contains. The labels are joined with commas on a
			// single line.
			if((Options.Orientation &
				OrientationType.DiagonalFromBottomLeftToTopRight45) ==
				OrientationType.DiagonalFromBottomLeftToTopRight45)
			{
				orientations.Add("Diagonal ↗ 45 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopRightToBottomLeft45) ==
				OrientationType.DiagonalFromTopRightToBottomLeft45)
			{
				orientations.Add("Diagonal ↘ 45 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromBottomLeftToTopRight22) ==
				OrientationType.DiagonalFromBottomLeftToTopRight22)
			{
				orientations.Add("Diagonal ↗ 22 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopRightToBottomLeft22) ==
				OrientationType.DiagonalFromTopRightToBottomLeft22)
			{
				orientations.Add("Diagonal ↘ 22 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromBottomLeftToTopRight11) ==
				OrientationType.DiagonalFromBottomLeftToTopRight11)
			{
				orientations.Add("Diagonal ↘ 11 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopRightToBottomLeft11) ==
				OrientationType.DiagonalFromTopRightToBottomLeft11)
			{
				orientations.Add("Diagonal ↘ 11 degrees");
			}

			if((Options.Orientation &
				OrientationType.HorizontalFromLeftToRight) ==
				OrientationType.HorizontalFromLeftToRight)
			{
				orientations.Add("From left to right →");
			}

			if((Options.Orientation &
				OrientationType.HorizontalFromRightToLeft) ==
				OrientationType.HorizontalFromRightToLeft)
			{
				orientations.Add("From right to left ←");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopLeftToBottomRight11) ==
				OrientationType.DiagonalFromTopLeftToBottomRight11)
			{
				orientations.Add("Diagonal ↘ 11 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromBottomRightToTopLeft11) ==
				OrientationType.DiagonalFromBottomRightToTopLeft11)
			{
				orientations.Add("Diagonal ↗ 11 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopLeftToBottomRight22) ==
				OrientationType.DiagonalFromTopLeftToBottomRight22)
			{
				orientations.Add("Diagonal ↘ 22 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromBottomRightToTopLeft22) ==
				OrientationType.DiagonalFromBottomRightToTopLeft22)
			{
				orientations.Add("Diagonal ↗ 22 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromTopLeftToBottomRight45) ==
				OrientationType.DiagonalFromTopLeftToBottomRight45)
			{
				orientations.Add("Diagonal ↘ 45 degrees");
			}

			if((Options.Orientation &
				OrientationType.DiagonalFromBottomRightToTopLeft45) ==
				OrientationType.DiagonalFromBottomRightToTopLeft45)
			{
				orientations.Add("Diagonal ↗ 45 degrees");
			}

			if((Options.Orientation &
				OrientationType.VerticalFromTopToBottom) ==
				OrientationType.VerticalFromTopToBottom)
			{
				orientations.Add("From top to bottom ↓");
			}

			sb.Append(
					"Supports orientations: ").AppendLine(string.Join(", ", orientations.ToArray()));
		}

		if(Options.UPC_AllowCheckDigits)
		{
			sb.AppendLine("Supports UPCA/EAN13 barcodes without check digit");
		}

		if(Options.ScanArea != ScanAreaType.WholePage)
		{
			// area specified manually?
			if(Options.ScanArea == 0)
			{
				sb.Append("Scan area is specified manually: {").AppendLine(Options.ScanAreaRectangle.ToString());
			}
			else
			{
				// quadrants pickup

				List<string> quadrants = new List<string>();
				if((Options.ScanArea & ScanAreaType.TopLeftQuarter) ==
					ScanAreaType.TopLeftQuarter)
				{
					quadrants.Add("Top left 1/4");
				}

				if((Options.ScanArea & ScanAreaType.TopRightQuarter) ==
					ScanAreaType.TopRightQuarter)
				{
					quadrants.Add("Top right 1/4");
				}

				if((Options.ScanArea & ScanAreaType.BottomLeftQuarter) ==
					ScanAreaType.BottomLeftQuarter)
				{
					quadrants.Add("Bottom left 1/4");
				}

				if((Options.ScanArea & ScanAreaType.BottomRightQuarter) ==
					ScanAreaType.BottomRightQuarter)
				{
					quadrants.Add("Bottom right 1/4");
				}

				sb.Append("Scan area is limited to ").AppendLine(string.Join(", ", quadrants.ToArray()));
			}
		}

		if(Options.MinBarcodeHeight > 0)
		{
			sb.AppendLine(string.Format(
				"Limit minimum barcode height to {0} pixels",
				Options.MinBarcodeHeight));
		}

		if(Options.MaxBarcodeHeight > 0)
		{
			sb.AppendLine(string.Format(
				"Limit maximum barcode height to {0} pixels",
				Options.MaxBarcodeHeight));
		}

		if(Options.ImageProcessingFilters.Contains(
			ImageProcessingFilterType.Scale))
		{
			ScaleFilterOptions scaleOptions =
				Options.ImageProcessingFilters.GetOptions2<ScaleFilterOptions>(
				ImageProcessingFilterType.Scale);

			// Scale is reported only when the factor differs from 1.
			if(Math.Abs(scaleOptions.ScaleFactor - 1d) > double.Epsilon)
			{
				sb.AppendLine(string.Format("Scale image down to {0}%", scaleOptions.ScaleFactor));
			}
		}

		if(Options.ImageProcessingFilters.Contains(
			ImageProcessingFilterType.Contrast))
		{
			ContrastFilterOptions contrastOptions =
				Options.ImageProcessingFilters.GetOptions2<ContrastFilterOptions>(
				ImageProcessingFilterType.Contrast);

			if(contrastOptions.Contrast != 0)
			{
				// Contrast is printed with the invariant culture, so the decimal separator does
				// not depend on the user's locale.
				sb.AppendLine(string.Format(
					"Adjust contrast of input image to {0}",
					contrastOptions.Contrast.ToString(CultureInfo.InvariantCulture)));
			}
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.Gamma))
		{
			GammaFilterOptions gammaOptions =
				Options.ImageProcessingFilters.GetOptions2<GammaFilterOptions>(
													ImageProcessingFilterType.Gamma);

			// Gamma is reported whenever that filter is in the list, whatever its value.
			sb.AppendLine(string.Format(
				"Tune gamma to {0}",
				gammaOptions.Gamma));
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.Median))
		{
			sb.AppendLine("Apply median filter");
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.Blur))
		{
			sb.AppendLine("Utilize blur filter");
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.CropDark))
		{
			sb.AppendLine("Apply crop-dark filter");
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.CropLight))
		{
			sb.AppendLine("Apply crop-light filter");
		}

		if(Options.ImageProcessingFilters.Contains(
				ImageProcessingFilterType.Negate))
		{
			sb.AppendLine("Filter out negative images");
		}

		// A ColorConversion of 0 means no black-and-white conversion. Each non-zero value finishes
		// the line with its profile name.
		if(Options.ColorConversion != 0)
		{
			sb.Append("Convert image to black & white using ");

			switch(Options.ColorConversion)
			{
				case ColorConversionMode.Image:
					sb.AppendLine("'Image' profile");
					break;
				case ColorConversionMode.Enhancing:
					sb.AppendLine("'Enhancing' profile");
					break;
				case ColorConversionMode.NoiseFilter:
					sb.AppendLine("'Noise filter' profile");
					break;
				case ColorConversionMode.Smoothed:
					sb.AppendLine("'Smoothed' profile");
					break;
				case ColorConversionMode.GridFiltering:
					sb.AppendLine("'Grid filtering' profile");
					break;
				case ColorConversionMode.Threshold:
					sb.AppendLine("'Threshold' profile");
					break;
			}
		}

		if(Options.HintsDecodingPriority != 0)
		{
			sb.AppendLine("Decoding speed is prioritized over barcodes position/size reporting");
		}

		// 300 is the resolution OnDpiChanged resets to, so only other values are reported.
		if(Options.PDFRenderingResolution != 300)
		{
			sb.AppendLine(string.Format("Scan frame quality is '{0}' ppi", Options.PDFRenderingResolution));
		}

		// The first three advanced flags are reported when switched off, and gamma correction only
		// when switched on.
		if(!Options.Advanced_EnableAutomaticFiltering)
		{
			sb.AppendLine("Import settings adjustment on the course is disabled");
		}

		if(!Options.Advanced_SeekScanDirections)
		{
			sb.AppendLine("Optimization for single scan direction is enabled");
		}

		if(!Options.Advanced_SavePreprocessedImages)
		{
			sb.AppendLine("Pre-process before scannnig is disabled");
		}

		if(Options.Advanced_GammaCorrectionEnabled)
		{
			sb.AppendLine("Gamma correction is enabled");
		}

		// character encoding
		if(!object.Equals(Options.TextEncoding, Encoding.GetEncoding(28591)))
		{
			// put character encoding info if it's not default iso encoding
			sb.AppendLine(string.Format("Character encoding is {0}", Options.TextEncoding.WebName));
		}

		// The label turns red when HasCustomOptions reports custom settings, regardless of how
		// many lines were written.
		InfoLabel.ForeColor = HasCustomOptions() ? Color.Red : SystemColors.ControlText;
		InfoLabel.Text = sb.Length > 0
				? sb.ToString() : "Default options are used to perform scanning.";
	}
	#endregion
}
