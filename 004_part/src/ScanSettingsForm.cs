/*
 * Provides a modal dialog that loads a ScanOptions object into controls spread over four tabs and
 * writes the control values back into it. When the dialog is shown, the Shown handler copies
 * orientation flags, scan-area quarters, timeouts, PDF options, image filters, color conversion
 * and text encoding into the controls. OK calls ApplySettings on the same ScanOptions, while
 * Cancel only closes, so nothing is written. Preview applies the current control values to a
 * temporary ScanOptions and shows the filtered image. Hovering an orientation check box swaps a
 * sample picture into a picture box, and a timer restores the placeholder text shortly after the
 * mouse leaves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

/// <summary>
/// A dialog to view/change default settings of scan options.
/// </summary>
internal sealed class ScanSettingsForm : Form
{
	/// <summary>
	/// Fires 600 ms after the mouse leaves an orientation check box and puts _bitmapOver back;
	/// MouseEnter stops it so the hover picture is not replaced.
	/// </summary>
	Timer _timerOver;
	/// <summary>
	/// Placeholder picture with hint text, sized to _imageOver and drawn once in the constructor.
	/// </summary>
	Bitmap _bitmapOver;
	/// <summary>
	/// Settings object this dialog edits: read in the Shown handler and written by the OK handler.
	/// </summary>
	ScanOptions _reader;
	/// <summary>
	/// Owner form whose CurrentImage is the source image for Preview.
	/// </summary>
	BarcodeImageForm _imageForm;

	/// <summary>
	/// Container that owns the tooltip created in InitializeComponent; Dispose releases it.
	/// </summary>
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button _buttonOK;
	private System.Windows.Forms.Button _buttonCancel;
	private System.Windows.Forms.Button _buttonReset;
	private System.Windows.Forms.Label _labelAccuracyVsSpeed;
	private System.Windows.Forms.GroupBox _groupOrientation;
	private System.Windows.Forms.CheckBox _checkHorizontalFromLeftToRight;
	private System.Windows.Forms.CheckBox _checkUseChecksumVerify;
	private System.Windows.Forms.GroupBox _groupScanArea;
	private System.Windows.Forms.CheckBox _checkBottomRightQuarter;
	private System.Windows.Forms.CheckBox _checkTopRightQuarter;
	private System.Windows.Forms.CheckBox _checkBottomLeftQuarter;
	private System.Windows.Forms.CheckBox _checkTopLeftQuarter;
	private System.Windows.Forms.CheckBox _checkMaximumReadingSpeedOverAccuracy;
	private System.Windows.Forms.Label _labelPercents;
	private System.Windows.Forms.TabControl _tabControl;
	private System.Windows.Forms.TabPage _tabGeneral;
	private System.Windows.Forms.TabPage _tabReading;
	private System.Windows.Forms.TabPage _tabEncoding;
	private System.Windows.Forms.Label _labelRenderingPDFMode;
	private System.Windows.Forms.ComboBox _comboRenderingPDFMode;
	private System.Windows.Forms.CheckBox _checkRenderingPDFIncludeImages;
	private System.Windows.Forms.ToolTip _toolTip;
	private System.Windows.Forms.Label _labelDecoding;
	/// <summary>
	/// Filled with every encoding name from Encoding.GetEncodings when the dialog is shown; the
	/// designer sets it to sort its items.
	/// </summary>
	private System.Windows.Forms.ComboBox _comboDecoding;
	private System.Windows.Forms.CheckBox _checkDiagonalBold11FromTopLeftToBottomRight;
	private System.Windows.Forms.CheckBox _checkDiagonalBold45FromTopLeftToBottomRight;
	private System.Windows.Forms.CheckBox _checkDiagonalBold22FromTopLeftToBottomRight;
	private System.Windows.Forms.CheckBox _checkVerticalFromBottomToTop;
	private System.Windows.Forms.CheckBox _checkDiagonalBold45FromBottomLeftToTopRight;
	private System.Windows.Forms.CheckBox _checkDiagonalBold22FromBottomLeftToTopRight;
	private System.Windows.Forms.CheckBox _checkDiagonalBold11FromBottomLeftToTopRight;
	private System.Windows.Forms.CheckBox _checkVerticalFromTopToBottom;
	private System.Windows.Forms.CheckBox _checkHorizontalFromRightToLeft;
	/// <summary>
	/// Shows either _bitmapOver, a sample picture for the hovered orientation, or nothing during
	/// the 600 ms after the mouse leaves.
	/// </summary>
	private System.Windows.Forms.PictureBox _imageOver;
	private System.Windows.Forms.Label _labelPair7;
	private System.Windows.Forms.CheckBox _checkDiagonalBold45FromBottomRightToTopLeft;
	private System.Windows.Forms.Label _labelPair6;
	private System.Windows.Forms.CheckBox _checkDiagonalBold22FromBottomRightToTopLeft;
	private System.Windows.Forms.Label _labelPair5;
	private System.Windows.Forms.CheckBox _checkDiagonalBold11FromBottomRightToTopLeft;
	private System.Windows.Forms.Label _labelPair1;
	private System.Windows.Forms.CheckBox _checkDiagonalBold45FromTopRightToBottomLeft;
	private System.Windows.Forms.Label _labelPair2;
	private System.Windows.Forms.CheckBox _checkDiagonalBold22FromTopRightToBottomLeft;
	private System.Windows.Forms.Label _labelPair3;
	private System.Windows.Forms.CheckBox _checkDiagonalBold11FromTopRightToBottomLeft;
	private System.Windows.Forms.Label _labelPair4;
	/// <summary>
	/// An editable ComboBox rather than a TextBox, so the user can pick a preset or type a value;
	/// ApplySettings parses its text as an integer resolution.
	/// </summary>
	private System.Windows.Forms.ComboBox _textRenderingPDFQuality;
	/// <summary>
	/// Free text, so ApplySettings parses it and falls back to 0 on any failure.
	/// </summary>
	private System.Windows.Forms.TextBox _textTimeoutMs;
	private System.Windows.Forms.Label _labelTimeoutMs;
	private System.Windows.Forms.Label _labelRenderingPDFQuality;
	private System.Windows.Forms.CheckBox _checkAllowAddons;
	private System.Windows.Forms.TabPage _tabImageProcessing;
	/// <summary>
	/// Range -100 to 100 in steps of 10 from the designer; 0 means the contrast filter is removed.
	/// </summary>
	private System.Windows.Forms.NumericUpDown _numericContrast;
	private System.Windows.Forms.Label _labelContrast;
	private System.Windows.Forms.Label _labelTimeoutUnits;
	private System.Windows.Forms.GroupBox _groupPDF;
	/// <summary>
	/// Range 0.05 to 10 in steps of 0.05; exactly 1.00 means the scale filter is removed.
	/// </summary>
	private System.Windows.Forms.NumericUpDown _numericScaleFactor;
	private System.Windows.Forms.Label _labelScaleFactor;
	private System.Windows.Forms.Label _labelScaleFactorUnits;
	private System.Windows.Forms.CheckBox _checkCropDark;
	private System.Windows.Forms.CheckBox _checkMedianFilter;
	private System.Windows.Forms.CheckBox _checkCropLight;
	private System.Windows.Forms.Label _labelContrastRange;
	/// <summary>
	/// Range 0 to 5 in steps of 0.1; used only while _checkGamma is checked.
	/// </summary>
	private System.Windows.Forms.NumericUpDown _numericGamma;
	private System.Windows.Forms.CheckBox _checkGamma;
	private System.Windows.Forms.Button _buttonPreview;
	private System.Windows.Forms.NumericUpDown _numericPercents;
	private System.Windows.Forms.NumericUpDown _numericAccuracyVsSpeed;
	private System.Windows.Forms.Label _labelColorConversionMode;
	private System.Windows.Forms.ComboBox _comboColorConversionMode;
	private System.Windows.Forms.CheckBox _checkGrayscaleNegate;
	private System.Windows.Forms.CheckBox _checkRenderingAutomaticallyScalePDF;

	/// <summary>
	/// Keeps both references before building the controls, then creates the placeholder bitmap,
	/// which needs _imageOver to exist and so must come after InitializeComponent.
	/// </summary>
	public ScanSettingsForm(BarcodeImageForm imageForm, ScanOptions reader)
	{
		_imageForm = imageForm;
		_reader = reader;

		InitializeComponent();

		// The bitmap takes the picture box's size, so with CenterImage the text fills the box
		// exactly.
		_bitmapOver = new Bitmap(_imageOver.Width, _imageOver.Height);
		_timerOver = new Timer();
		// Timer.Interval is in milliseconds, so the placeholder returns 0.6 s after the mouse
		// leaves.
		_timerOver.Interval = 600;
		_timerOver.Tick += new EventHandler(_timerOver_Tick);

		// Draws gray hint text, centered and word-wrapped, on the picture box's own background
		// color so the bitmap blends with the box.
		using (Graphics g = Graphics.FromImage(_bitmapOver))
		{
			TextRenderer.DrawText
				(g, "Move mouse over the options to see how the barcodes are highlighted", _imageOver.Font, _imageOver.ClientRectangle, SystemColors.GrayText, _imageOver.BackColor,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
		}

		// Shown until the first hover; the same bitmap instance is reused every time the timer
		// restores it.
		_imageOver.Image = _bitmapOver;

		// withdraw the mouse over image on mouse leave
		_checkVerticalFromBottomToTop.MouseEnter += new EventHandler(_controlOverEvent);
		// All 16 orientation check boxes share these two handlers; the enter handler tells them
		// apart by sender, so a new box needs both subscriptions here and its own branch in
		// _controlOverEvent.
		_checkVerticalFromBottomToTop.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold45FromBottomLeftToTopRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold45FromBottomLeftToTopRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold45FromTopRightToBottomLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold45FromTopRightToBottomLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold22FromBottomLeftToTopRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold22FromBottomLeftToTopRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold22FromTopRightToBottomLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold22FromTopRightToBottomLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold11FromBottomLeftToTopRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold11FromBottomLeftToTopRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold11FromTopRightToBottomLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold11FromTopRightToBottomLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkHorizontalFromLeftToRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkHorizontalFromLeftToRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkHorizontalFromRightToLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkHorizontalFromRightToLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold11FromTopLeftToBottomRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold11FromTopLeftToBottomRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold11FromBottomRightToTopLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold11FromBottomRightToTopLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold22FromTopLeftToBottomRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold22FromTopLeftToBottomRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold22FromBottomRightToTopLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold22FromBottomRightToTopLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold45FromTopLeftToBottomRight.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold45FromTopLeftToBottomRight.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkDiagonalBold45FromBottomRightToTopLeft.MouseEnter += new EventHandler(_controlOverEvent);
		_checkDiagonalBold45FromBottomRightToTopLeft.MouseLeave += new EventHandler(_controlOverEventLeave);
		_checkVerticalFromTopToBottom.MouseEnter += new EventHandler(_controlOverEvent);
		_checkVerticalFromTopToBottom.MouseLeave += new EventHandler(_controlOverEventLeave);
	}

	/// <summary>
	/// Runs when the form is first displayed and loads every control from _reader; Reset and
	/// ApplySettings do not touch this method.
	/// </summary>
	void ScanSettingsForm_Shown(object sender, EventArgs e)
	{
		// retrieve settings values
		_checkVerticalFromBottomToTop.Checked = (_reader.Orientation & OrientationType.VerticalFromBottomToTop) == OrientationType.VerticalFromBottomToTop;
		// A box is checked only when all bits of its flag are set in Orientation; for example, an
		// Orientation of HorizontalFromLeftToRight | VerticalFromTopToBottom checks just those two
		// boxes.
		_checkDiagonalBold45FromBottomLeftToTopRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight45) == OrientationType.DiagonalFromBottomLeftToTopRight45;
		_checkDiagonalBold45FromTopRightToBottomLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft45) == OrientationType.DiagonalFromTopRightToBottomLeft45;
		_checkDiagonalBold22FromBottomLeftToTopRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight22) == OrientationType.DiagonalFromBottomLeftToTopRight22;
		_checkDiagonalBold22FromTopRightToBottomLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft22) == OrientationType.DiagonalFromTopRightToBottomLeft22;
		_checkDiagonalBold11FromBottomLeftToTopRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomLeftToTopRight11) == OrientationType.DiagonalFromBottomLeftToTopRight11;
		_checkDiagonalBold11FromTopRightToBottomLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopRightToBottomLeft11) == OrientationType.DiagonalFromTopRightToBottomLeft11;
		_checkHorizontalFromLeftToRight.Checked = (_reader.Orientation & OrientationType.HorizontalFromLeftToRight) == OrientationType.HorizontalFromLeftToRight;
		_checkHorizontalFromRightToLeft.Checked = (_reader.Orientation & OrientationType.HorizontalFromRightToLeft) == OrientationType.HorizontalFromRightToLeft;
		_checkDiagonalBold11FromTopLeftToBottomRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight11) == OrientationType.DiagonalFromTopLeftToBottomRight11;
		_checkDiagonalBold11FromBottomRightToTopLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft11) == OrientationType.DiagonalFromBottomRightToTopLeft11;
		_checkDiagonalBold22FromTopLeftToBottomRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight22) == OrientationType.DiagonalFromTopLeftToBottomRight22;
		_checkDiagonalBold22FromBottomRightToTopLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft22) == OrientationType.DiagonalFromBottomRightToTopLeft22;
		_checkDiagonalBold45FromTopLeftToBottomRight.Checked = (_reader.Orientation & OrientationType.DiagonalFromTopLeftToBottomRight45) == OrientationType.DiagonalFromTopLeftToBottomRight45;
		_checkDiagonalBold45FromBottomRightToTopLeft.Checked = (_reader.Orientation & OrientationType.DiagonalFromBottomRightToTopLeft45) == OrientationType.DiagonalFromBottomRightToTopLeft45;
		_checkVerticalFromTopToBottom.Checked = (_reader.Orientation & OrientationType.VerticalFromTopToBottom) == OrientationType.VerticalFromTopToBottom;

		// The same bit test applies to the four quarter flags of ScanArea.
		_checkTopLeftQuarter.Checked = (_reader.ScanArea & ScanAreaType.TopLeftQuarter) == ScanAreaType.TopLeftQuarter;
		_checkBottomLeftQuarter.Checked = (_reader.ScanArea & ScanAreaType.BottomLeftQuarter) == ScanAreaType.BottomLeftQuarter;
		_checkTopRightQuarter.Checked = (_reader.ScanArea & ScanAreaType.TopRightQuarter) == ScanAreaType.TopRightQuarter;
		_checkBottomRightQuarter.Checked = (_reader.ScanArea & ScanAreaType.BottomRightQuarter) == ScanAreaType.BottomRightQuarter;

		_checkUseChecksumVerify.Checked = _reader.VerifyChecksum;
		_checkMaximumReadingSpeedOverAccuracy.Checked = _reader.UseHighPerformance;
		// NumericUpDown.Value throws ArgumentOutOfRangeException when the stored value is outside
		// the control's Minimum and Maximum.
		_numericAccuracyVsSpeed.Value = _reader.AccuracyVsSpeed;
		_textTimeoutMs.Text = _reader.ScanTimeoutMs.ToString(CultureInfo.InvariantCulture);
		_numericPercents.Value = _reader.ImageDifferenceThreshold;

		// The combo starts at index -1, so this assignment raises SelectedIndexChanged, which
		// enables or disables the three PDF controls. The enum value is used as the item index, so
		// the item order must match PDFReadingMode, and only indexes 0 and 1 exist.
		_comboRenderingPDFMode.SelectedIndex = (int)_reader.PDFReadingMode;
		_checkRenderingPDFIncludeImages.Checked = _reader.PDFIncludeImagesWhenReading;
		// Set again from the stored mode so the enabled state matches what was loaded.
		_checkRenderingPDFIncludeImages.Enabled = _reader.PDFReadingMode == PDFReadingMode.RenderPDF;
		_textRenderingPDFQuality.Text = _reader.PDFRenderingResolution.ToString(CultureInfo.InvariantCulture);
		_checkRenderingAutomaticallyScalePDF.Checked = _reader.AutomaticallyScaleDownLargePDFPagesBeforeReading;
		_checkRenderingAutomaticallyScalePDF.Enabled = _reader.PDFReadingMode == PDFReadingMode.RenderPDF;

		_checkAllowAddons.Checked = _reader.ReadAddons;

		// When a filter is absent, its control keeps its current value, which is the designer
		// default on first display.
		if (_reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.Scale))
		{
			ScaleFilterOptions options = _reader.ImageProcessingFilters.GetOptions2<ScaleFilterOptions>(ImageProcessingFilterType.Scale);
			// A factor within Double.Epsilon of 1.0 is treated as no scaling and leaves the box at
			// 1; a factor such as 1.5 shows as 1.50.
			if (Math.Abs(options.ScaleFactor - 1.0) > Double.Epsilon)
			{
				// The value must be between 0.05 and 10, the box's designer range, or the
				// assignment throws.
				_numericScaleFactor.Value = (decimal)options.ScaleFactor;
			}
		}
		if (_reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.Contrast))
		{
			ContrastFilterOptions options = _reader.ImageProcessingFilters.GetOptions2<ContrastFilterOptions>(ImageProcessingFilterType.Contrast);
			// Copied as an integer; it must be between -100 and 100 to fit the box.
			_numericContrast.Value = options.Contrast;
		}
		if (_reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.Gamma))
		{
			// The check box is set before the value because its CheckedChanged handler also
			// toggles Enabled on the gamma box.
			_checkGamma.Checked = true;
			_numericGamma.Enabled = true;
			GammaFilterOptions options = _reader.ImageProcessingFilters.GetOptions2<GammaFilterOptions>(ImageProcessingFilterType.Gamma);
			_numericGamma.Value = (decimal)options.Gamma;
		}
		else
		{
			_checkGamma.Checked = false;
			_numericGamma.Enabled = false;
			// 1.4 matches the designer default and the Reset value, so turning gamma on later
			// starts from the same number.
			_numericGamma.Value = 1.4m;
		}
		// These four filters carry no options, so only their presence is shown.
		_checkMedianFilter.Checked = _reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.Median);
		_checkCropDark.Checked = _reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.CropDark);
		_checkCropLight.Checked = _reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.CropLight);
		_checkGrayscaleNegate.Checked = _reader.ImageProcessingFilters.Contains(ImageProcessingFilterType.Negate);

		// As with the PDF mode, the enum value is used directly as the item index, so the item
		// order must match ColorConversionMode.
		_comboColorConversionMode.SelectedIndex = (int)_reader.ColorConversion;

		// Adds one entry per encoding each time this handler runs; the box then sorts the names.
		foreach (EncodingInfo info in Encoding.GetEncodings())
		{
			_comboDecoding.Items.Add(info.Name);
		}
		// WebName is compared with the names from GetEncodings, so the stored encoding is selected
		// only if its web name appears in that list.
		_comboDecoding.SelectedItem = _reader.TextEncoding.WebName;
	}

	/// <summary>
	/// Puts only the controls back to fixed defaults; _reader changes only if the user then presses
	/// OK.
	/// </summary>
	private void _buttonReset_Click(object sender, EventArgs e)
	{
		_checkVerticalFromBottomToTop.Checked = false;
		_checkDiagonalBold45FromBottomLeftToTopRight.Checked = false;
		_checkDiagonalBold45FromTopRightToBottomLeft.Checked = false;
		_checkDiagonalBold22FromBottomLeftToTopRight.Checked = false;
		_checkDiagonalBold22FromTopRightToBottomLeft.Checked = false;
		_checkDiagonalBold11FromBottomLeftToTopRight.Checked = false;
		_checkDiagonalBold11FromTopRightToBottomLeft.Checked = false;
		// By default only the two horizontal directions are scanned, and all four quarters are
		// included.
		_checkHorizontalFromLeftToRight.Checked = true;
		_checkHorizontalFromRightToLeft.Checked = true;
		_checkDiagonalBold11FromTopLeftToBottomRight.Checked = false;
		_checkDiagonalBold11FromBottomRightToTopLeft.Checked = false;
		_checkDiagonalBold22FromTopLeftToBottomRight.Checked = false;
		_checkDiagonalBold22FromBottomRightToTopLeft.Checked = false;
		_checkDiagonalBold45FromTopLeftToBottomRight.Checked = false;
		_checkDiagonalBold45FromBottomRightToTopLeft.Checked = false;
		_checkVerticalFromTopToBottom.Checked = false;
		_checkTopLeftQuarter.Checked = true;
		_checkBottomLeftQuarter.Checked = true;
		_checkTopRightQuarter.Checked = true;
		_checkBottomRightQuarter.Checked = true;

		_checkUseChecksumVerify.Checked = true;
		_checkMaximumReadingSpeedOverAccuracy.Checked = false;
		_numericAccuracyVsSpeed.Value = 0;
		// The timeout and threshold become 0, the same values ApplySettings uses when parsing
		// fails.
		_textTimeoutMs.Text = "0";
		_numericPercents.Value = 0;
		// Selecting index 0 raises SelectedIndexChanged if the index changes, which updates the
		// enabled state of the three PDF controls.
		_comboRenderingPDFMode.SelectedIndex = 0;
		_checkRenderingPDFIncludeImages.Checked = true;
		// Typed as text because this editable combo is parsed by ApplySettings.
		_textRenderingPDFQuality.Text = "600";
		_checkRenderingAutomaticallyScalePDF.Checked = true;
		_checkAllowAddons.Checked = false;
		// 1.00 and 0 are the "off" values that make ApplySettings remove the scale and contrast
		// filters.
		_numericScaleFactor.Value = 1.00M;
		_numericContrast.Value = 0;
		// Unchecking raises CheckedChanged, which disables the gamma box.
		_checkGamma.Checked = false;
		_numericGamma.Value = 1.40M;
		_checkMedianFilter.Checked = false;
		_checkCropDark.Checked = false;
		_checkCropLight.Checked = false;
		_checkGrayscaleNegate.Checked = false;
		_comboColorConversionMode.SelectedIndex = 0;
		// Selects the WebName of that code page so the selection matches one of the names loaded
		// from GetEncodings.
		_comboDecoding.SelectedItem = Encoding.GetEncoding(28591).WebName;
	}

	/// <summary>
	/// The designer sets DialogResult.OK on this button, so the form closes after ApplySettings
	/// returns.
	/// </summary>
	private void _buttonOK_Click(object sender, EventArgs e)
	{
		ApplySettings(_reader);
	}

	/// <summary>
	/// The quality box, the include-images option and the auto-scale option are enabled only for
	/// the RenderPDF mode. The comparison uses the item index against the enum value, so both must
	/// stay in the same order.
	/// </summary>
	private void _controlPDFReadingMode_SelectedIndexChanged(object sender, EventArgs e)
	{
		_textRenderingPDFQuality.Enabled = _comboRenderingPDFMode.SelectedIndex == (int)PDFReadingMode.RenderPDF;
		_checkRenderingPDFIncludeImages.Enabled = _comboRenderingPDFMode.SelectedIndex == (int)PDFReadingMode.RenderPDF;
		_checkRenderingAutomaticallyScalePDF.Enabled = _comboRenderingPDFMode.SelectedIndex == (int)PDFReadingMode.RenderPDF;
	}

	/// <summary>
	/// Chooses the sample picture by comparing sender with each orientation check box; a sender
	/// matching none of them leaves the image unchanged.
	/// </summary>
	void _controlOverEvent(object sender, EventArgs e)
	{
		if (sender == _checkVerticalFromBottomToTop) { _imageOver.Image = BarCodeReader.Properties.Resources.Vertical_From_Bottom_To_Top; }

		else if (sender == _checkDiagonalBold45FromBottomLeftToTopRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_45_From_Bottom_Left_To_Top_Right; }
		else if (sender == _checkDiagonalBold45FromTopRightToBottomLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_45_From_Top_Right_To_Bottom_Left; }
		else if (sender == _checkDiagonalBold22FromBottomLeftToTopRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_22_From_Bottom_Left_To_Top_Right; }
		else if (sender == _checkDiagonalBold22FromTopRightToBottomLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_22_From_Top_Right_To_Bottom_Left; }
		else if (sender == _checkDiagonalBold11FromBottomLeftToTopRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_11_From_Bottom_Left_To_Top_Right; }
		else if (sender == _checkDiagonalBold11FromTopRightToBottomLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_11_From_Top_Right_To_Bottom_Left; }
		else if (sender == _checkHorizontalFromLeftToRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Horizontal_From_Left_To_Right; }
		else if (sender == _checkHorizontalFromRightToLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Horizontal_From_Right_To_Left; }
		else if (sender == _checkDiagonalBold11FromTopLeftToBottomRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_11_From_Top_Left_To_Bottom_Right; }
		else if (sender == _checkDiagonalBold11FromBottomRightToTopLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_11_From_Bottom_Right_To_Top_Left; }
		else if (sender == _checkDiagonalBold22FromTopLeftToBottomRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_22_From_Top_Left_To_Bottom_Right; }
		else if (sender == _checkDiagonalBold22FromBottomRightToTopLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_22_From_Bottom_Right_To_Top_Left; }
		else if (sender == _checkDiagonalBold45FromTopLeftToBottomRight) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_45_From_Top_Left_To_Bottom_Right; }

		else if (sender == _checkDiagonalBold45FromBottomRightToTopLeft) { _imageOver.Image = BarCodeReader.Properties.Resources.Diagonal_Bold_45_From_Bottom_Right_To_Top_Left; }
		else if (sender == _checkVerticalFromTopToBottom) { _imageOver.Image = BarCodeReader.Properties.Resources.Vertical_From_Top_To_Bottom; }

		// Stopping here cancels a restore that is still pending. When the mouse moves from one box
		// to the next within 600 ms, the leave handler starts the timer, this handler stops it,
		// and the placeholder never flashes between them.
		_timerOver.Stop();
	}

	void _controlOverEventLeave(object sender, EventArgs e)
	{
		// Cleared at once, so the box stays empty until the timer fires or another box is entered.
		_imageOver.Image = null;
		_timerOver.Start();
	}

	/// <summary>
	/// The timer keeps ticking every 600 ms after this, reassigning the same bitmap until the next
	/// MouseEnter stops it.
	/// </summary>
	void _timerOver_Tick(object sender, EventArgs e)
	{
		_imageOver.Image = _bitmapOver;
	}

	private void _checkGamma_CheckedChanged(object sender, EventArgs e)
	{
		// The value stays stored while disabled and is ignored by ApplySettings unless the box is
		// checked.
		_numericGamma.Enabled = _checkGamma.Checked;
	}

	/// <summary>
	/// Shows the current source image beside the result of the filters set in the dialog, without
	/// closing it.
	/// </summary>
	private void _buttonPreview_Click(object sender, EventArgs e)
	{
		// A temporary ScanOptions with the same registration values receives the current control
		// values and is disposed at the end of this block.
		using (ScanOptions options = new ScanOptions(_reader.RegistrationName, _reader.RegistrationKey))
		{
			ApplySettings(options);
			// Expects CurrentImage to be a Bitmap; any other Image type throws
			// InvalidCastException at this cast.
			Image original = options.PrepareImage((Bitmap)_imageForm.CurrentImage);
			try
			{
				// The filtered image belongs to this method and is disposed by the using block
				// once the viewer closes.
				using (Image processed = options.ApplyFilters((Bitmap)original, false))
				{
					using (ImageViewerForm viewer = new ImageViewerForm())
					{
						viewer.OriginalImage = original;
						viewer.ProcessedImage = processed;
						viewer.ShowDialog();
					}
				}
			}
			finally
			{
				// The prepared image is disposed in finally, so it is released even when filtering
				// or the viewer throws.
				if (original != null)
				{
					original.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Copies every control into the given ScanOptions. OK passes _reader, and Preview passes a
	/// temporary copy. TypeSelector.Reset runs first, before any other property is set.
	/// </summary>
	private void ApplySettings(ScanOptions reader)
	{
		reader.TypeSelector.Reset();

		// apply settings values
		OrientationType o = 0;
		// Orientation starts at 0 and gains one flag per checked box; with the Reset defaults the
		// result is HorizontalFromLeftToRight | HorizontalFromRightToLeft, and with no boxes
		// checked it stays 0.
		if (_checkVerticalFromBottomToTop.Checked) { o |= OrientationType.VerticalFromBottomToTop; }
		if (_checkDiagonalBold45FromBottomLeftToTopRight.Checked) { o |= OrientationType.DiagonalFromBottomLeftToTopRight45; }
		if (_checkDiagonalBold45FromTopRightToBottomLeft.Checked) { o |= OrientationType.DiagonalFromTopRightToBottomLeft45; }
		if (_checkDiagonalBold22FromBottomLeftToTopRight.Checked) { o |= OrientationType.DiagonalFromBottomLeftToTopRight22; }
		if (_checkDiagonalBold22FromTopRightToBottomLeft.Checked) { o |= OrientationType.DiagonalFromTopRightToBottomLeft22; }
		if (_checkDiagonalBold11FromBottomLeftToTopRight.Checked) { o |= OrientationType.DiagonalFromBottomLeftToTopRight11; }
		if (_checkDiagonalBold11FromTopRightToBottomLeft.Checked) { o |= OrientationType.DiagonalFromTopRightToBottomLeft11; }
		if (_checkHorizontalFromLeftToRight.Checked) { o |= OrientationType.HorizontalFromLeftToRight; }
		if (_checkHorizontalFromRightToLeft.Checked) { o |= OrientationType.HorizontalFromRightToLeft; }
		if (_checkDiagonalBold11FromTopLeftToBottomRight.Checked) { o |= OrientationType.DiagonalFromTopLeftToBottomRight11; }
		if (_checkDiagonalBold11FromBottomRightToTopLeft.Checked) { o |= OrientationType.DiagonalFromBottomRightToTopLeft11; }
		if (_checkDiagonalBold22FromTopLeftToBottomRight.Checked) { o |= OrientationType.DiagonalFromTopLeftToBottomRight22; }
		if (_checkDiagonalBold22FromBottomRightToTopLeft.Checked) { o |= OrientationType.DiagonalFromBottomRightToTopLeft22; }
		if (_checkDiagonalBold45FromTopLeftToBottomRight.Checked) { o |= OrientationType.DiagonalFromTopLeftToBottomRight45; }

		if (_checkDiagonalBold45FromBottomRightToTopLeft.Checked) { o |= OrientationType.DiagonalFromBottomRightToTopLeft45; }
		if (_checkVerticalFromTopToBottom.Checked) { o |= OrientationType.VerticalFromTopToBottom; }

		reader.Orientation = o;

		// Starts from ScanAreaType.Custom and adds each checked quarter.
		ScanAreaType s = ScanAreaType.Custom;

		if (_checkTopLeftQuarter.Checked) { s |= ScanAreaType.TopLeftQuarter; }
		if (_checkBottomLeftQuarter.Checked) { s |= ScanAreaType.BottomLeftQuarter; }
		if (_checkTopRightQuarter.Checked) { s |= ScanAreaType.TopRightQuarter; }
		if (_checkBottomRightQuarter.Checked) { s |= ScanAreaType.BottomRightQuarter; }
		reader.ScanArea = s;

		reader.VerifyChecksum = _checkUseChecksumVerify.Checked;
		reader.UseHighPerformance = _checkMaximumReadingSpeedOverAccuracy.Checked;

		try
		{
			// The decimal cast drops any fraction; any exception from the cast or the setter falls
			// back to 0.
			reader.AccuracyVsSpeed = (int)_numericAccuracyVsSpeed.Value;
		}
		catch
		{
			reader.AccuracyVsSpeed = 0;
		}

		try
		{
			// int.Parse throws on empty text, non-digits or values beyond the int range, so text
			// such as "", "abc" or "99999999999" all give a timeout of 0.
			reader.ScanTimeoutMs = int.Parse(_textTimeoutMs.Text);
		}
		catch
		{
			reader.ScanTimeoutMs = 0;
		}

		try
		{
			// The same fallback to 0 applies if the cast or the setter throws.
			_reader.ImageDifferenceThreshold = (int)this._numericPercents.Value;
		}
		catch
		{
			_reader.ImageDifferenceThreshold = 0;
		}

		reader.ReadAddons = _checkAllowAddons.Checked;

		// Each filter type is either added or removed according to its control, so a filter from
		// an earlier call is removed when its control is turned off. Scale is added only for
		// factors other than exactly 1.00.
		if (_numericScaleFactor.Value != 1.0m)
		{
			reader.ImageProcessingFilters.AddScale((double)_numericScaleFactor.Value);
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.Scale);
		}

		// A contrast of 0 removes the filter; any other value from -100 to 100 is added as an
		// integer.
		if (_numericContrast.Value != 0)
		{
			reader.ImageProcessingFilters.AddContrast((int)_numericContrast.Value);
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.Contrast);
		}
		// Gamma is added only while the check box is checked, regardless of the number in the box.
		if (_checkGamma.Checked)
		{
			reader.ImageProcessingFilters.AddGamma((double)_numericGamma.Value);
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.Gamma);
		}
		if (_checkMedianFilter.Checked)
		{
			reader.ImageProcessingFilters.AddMedian();
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.Median);
		}
		if (_checkCropDark.Checked)
		{
			reader.ImageProcessingFilters.AddCropDark();
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.CropDark);
		}
		if (_checkCropLight.Checked)
		{
			reader.ImageProcessingFilters.AddCropLight();
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.CropLight);
		}
		if (_checkGrayscaleNegate.Checked)
		{
			reader.ImageProcessingFilters.AddNegate();
		}
		else
		{
			reader.ImageProcessingFilters.RemoveType(ImageProcessingFilterType.Negate);
		}

		// The selected index becomes the enum value, using the same order assumption as the Shown
		// handler.
		reader.PDFReadingMode = (PDFReadingMode)_comboRenderingPDFMode.SelectedIndex;
		reader.PDFIncludeImagesWhenReading = _checkRenderingPDFIncludeImages.Checked;
		int resolution;
		// Text that is not an integer leaves the previous resolution unchanged, unlike the
		// timeout, which drops to 0; for example, "300" sets 300 and "abc" keeps the old value.
		if (int.TryParse(_textRenderingPDFQuality.Text, out resolution))
		{
			reader.PDFRenderingResolution = resolution;
		}
		reader.AutomaticallyScaleDownLargePDFPagesBeforeReading = _checkRenderingAutomaticallyScalePDF.Checked;

		// The index is cast straight to ColorConversionMode, so the item order must match the
		// enum.
		reader.ColorConversion = (ColorConversionMode)_comboColorConversionMode.SelectedIndex;

		// The selected name comes from GetEncodings, so GetEncoding resolves it back to the
		// matching Encoding.
		reader.TextEncoding = Encoding.GetEncoding((string)_comboDecoding.SelectedItem);
	}

	/// <summary>
	/// Releases the components container, which holds the tooltip, and then lets the base Form
	/// dispose its child controls.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the four tabs and their controls with layout suspended, then resumes it. Names, texts
	/// and tooltips come from StringLookup.Get and the resource manager, and the numeric ranges and
	/// increments are set here. It also wires the Click, SelectedIndexChanged, CheckedChanged and
	/// Shown handlers and sets the OK and Cancel buttons as the Accept and Cancel buttons.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanSettingsForm));
		this._buttonOK = new System.Windows.Forms.Button();
		this._buttonCancel = new System.Windows.Forms.Button();
		this._buttonReset = new System.Windows.Forms.Button();
		this._labelAccuracyVsSpeed = new System.Windows.Forms.Label();
		this._groupOrientation = new System.Windows.Forms.GroupBox();
		this._labelPair7 = new System.Windows.Forms.Label();
		this._checkDiagonalBold45FromBottomRightToTopLeft = new System.Windows.Forms.CheckBox();
		this._labelPair6 = new System.Windows.Forms.Label();
		this._checkDiagonalBold22FromBottomRightToTopLeft = new System.Windows.Forms.CheckBox();
		this._labelPair5 = new System.Windows.Forms.Label();
		this._checkDiagonalBold11FromBottomRightToTopLeft = new System.Windows.Forms.CheckBox();
		this._labelPair1 = new System.Windows.Forms.Label();
		this._checkDiagonalBold45FromTopRightToBottomLeft = new System.Windows.Forms.CheckBox();
		this._labelPair2 = new System.Windows.Forms.Label();
		this._checkDiagonalBold22FromTopRightToBottomLeft = new System.Windows.Forms.CheckBox();
		this._labelPair3 = new System.Windows.Forms.Label();
		this._checkDiagonalBold11FromTopRightToBottomLeft = new System.Windows.Forms.CheckBox();
		this._labelPair4 = new System.Windows.Forms.Label();
		this._imageOver = new System.Windows.Forms.PictureBox();
		this._checkHorizontalFromRightToLeft = new System.Windows.Forms.CheckBox();
		this._checkVerticalFromBottomToTop = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold45FromBottomLeftToTopRight = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold22FromBottomLeftToTopRight = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold11FromBottomLeftToTopRight = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold45FromTopLeftToBottomRight = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold22FromTopLeftToBottomRight = new System.Windows.Forms.CheckBox();
		this._checkDiagonalBold11FromTopLeftToBottomRight = new System.Windows.Forms.CheckBox();
		this._checkHorizontalFromLeftToRight = new System.Windows.Forms.CheckBox();
		this._checkVerticalFromTopToBottom = new System.Windows.Forms.CheckBox();
		this._checkUseChecksumVerify = new System.Windows.Forms.CheckBox();
		this._groupScanArea = new System.Windows.Forms.GroupBox();
		this._checkBottomRightQuarter = new System.Windows.Forms.CheckBox();
		this._checkTopRightQuarter = new System.Windows.Forms.CheckBox();
		this._checkBottomLeftQuarter = new System.Windows.Forms.CheckBox();
		this._checkTopLeftQuarter = new System.Windows.Forms.CheckBox();
		this._checkMaximumReadingSpeedOverAccuracy = new System.Windows.Forms.CheckBox();
		this._labelPercents = new System.Windows.Forms.Label();
		this._tabControl = new System.Windows.Forms.TabControl();
		this._tabGeneral = new System.Windows.Forms.TabPage();
		this._numericAccuracyVsSpeed = new System.Windows.Forms.NumericUpDown();
		this._numericPercents = new System.Windows.Forms.NumericUpDown();
		this._groupPDF = new System.Windows.Forms.GroupBox();
		this._checkRenderingAutomaticallyScalePDF = new System.Windows.Forms.CheckBox();
		this._labelRenderingPDFMode = new System.Windows.Forms.Label();
		this._comboRenderingPDFMode = new System.Windows.Forms.ComboBox();
		this._checkRenderingPDFIncludeImages = new System.Windows.Forms.CheckBox();
		this._textRenderingPDFQuality = new System.Windows.Forms.ComboBox();
		this._labelRenderingPDFQuality = new System.Windows.Forms.Label();
		this._labelTimeoutUnits = new System.Windows.Forms.Label();
		this._checkAllowAddons = new System.Windows.Forms.CheckBox();
		this._textTimeoutMs = new System.Windows.Forms.TextBox();
		this._labelTimeoutMs = new System.Windows.Forms.Label();
		this._tabImageProcessing = new System.Windows.Forms.TabPage();
		this._checkGrayscaleNegate = new System.Windows.Forms.CheckBox();
		this._labelColorConversionMode = new System.Windows.Forms.Label();
		this._comboColorConversionMode = new System.Windows.Forms.ComboBox();
		this._buttonPreview = new System.Windows.Forms.Button();
		this._numericGamma = new System.Windows.Forms.NumericUpDown();
		this._checkGamma = new System.Windows.Forms.CheckBox();
		this._labelContrastRange = new System.Windows.Forms.Label();
		this._checkCropLight = new System.Windows.Forms.CheckBox();
		this._checkCropDark = new System.Windows.Forms.CheckBox();
		this._checkMedianFilter = new System.Windows.Forms.CheckBox();
		this._labelScaleFactorUnits = new System.Windows.Forms.Label();
		this._labelScaleFactor = new System.Windows.Forms.Label();
		this._numericScaleFactor = new System.Windows.Forms.NumericUpDown();
		this._numericContrast = new System.Windows.Forms.NumericUpDown();
		this._labelContrast = new System.Windows.Forms.Label();
		this._tabReading = new System.Windows.Forms.TabPage();
		this._tabEncoding = new System.Windows.Forms.TabPage();
		this._labelDecoding = new System.Windows.Forms.Label();
		this._comboDecoding = new System.Windows.Forms.ComboBox();
		this._toolTip = new System.Windows.Forms.ToolTip(this.components);
		this._groupOrientation.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this._imageOver)).BeginInit();
		this._groupScanArea.SuspendLayout();
		this._tabControl.SuspendLayout();
		this._tabGeneral.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this._numericAccuracyVsSpeed)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this._numericPercents)).BeginInit();
		this._groupPDF.SuspendLayout();
		this._tabImageProcessing.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this._numericGamma)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this._numericScaleFactor)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this._numericContrast)).BeginInit();
		this._tabReading.SuspendLayout();
		this._tabEncoding.SuspendLayout();
		this.SuspendLayout();
		// 
		// _buttonOK
		// 
		this._buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this._buttonOK.Location = new System.Drawing.Point(552, 580);
		this._buttonOK.Margin = new System.Windows.Forms.Padding(4);
		this._buttonOK.Name = StringLookup.Get("", 61635);
		this._buttonOK.Size = new System.Drawing.Size(112, 36);
		this._buttonOK.TabIndex = 10;
		this._buttonOK.Text = StringLookup.Get("", 62567);
		this._buttonOK.UseVisualStyleBackColor = true;
		this._buttonOK.Click += new System.EventHandler(this._buttonOK_Click);
		// 
		// _buttonCancel
		// 
		this._buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this._buttonCancel.Location = new System.Drawing.Point(674, 580);
		this._buttonCancel.Margin = new System.Windows.Forms.Padding(4);
		this._buttonCancel.Name = StringLookup.Get("", 58583);
		this._buttonCancel.Size = new System.Drawing.Size(112, 36);
		this._buttonCancel.TabIndex = 11;
		this._buttonCancel.Text = StringLookup.Get("", 62351);
		this._buttonCancel.UseVisualStyleBackColor = true;
		// 
		// _buttonReset
		// 
		this._buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this._buttonReset.Location = new System.Drawing.Point(18, 580);
		this._buttonReset.Margin = new System.Windows.Forms.Padding(4);
		this._buttonReset.Name = StringLookup.Get("", 61686);
		this._buttonReset.Size = new System.Drawing.Size(112, 36);
		this._buttonReset.TabIndex = 12;
		this._buttonReset.Text = StringLookup.Get("", 57517);
		this._toolTip.SetToolTip(this._buttonReset, StringLookup.Get("", 62478));
		this._buttonReset.UseVisualStyleBackColor = true;
		this._buttonReset.Click += new System.EventHandler(this._buttonReset_Click);
		// 
		// _labelAccuracyVsSpeed
		// 
		this._labelAccuracyVsSpeed.AutoSize = true;
		this._labelAccuracyVsSpeed.Location = new System.Drawing.Point(12, 184);
		this._labelAccuracyVsSpeed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelAccuracyVsSpeed.Name = StringLookup.Get("", 61667);
		this._labelAccuracyVsSpeed.Size = new System.Drawing.Size(212, 20);
		this._labelAccuracyVsSpeed.TabIndex = 3;
		this._labelAccuracyVsSpeed.Text = StringLookup.Get("", 61363);
		this._toolTip.SetToolTip(this._labelAccuracyVsSpeed, StringLookup.Get("", 63133));
		// 
		// _groupOrientation
		// 
		this._groupOrientation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this._groupOrientation.Controls.Add(this._labelPair7);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold45FromBottomRightToTopLeft);
		this._groupOrientation.Controls.Add(this._labelPair6);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold22FromBottomRightToTopLeft);
		this._groupOrientation.Controls.Add(this._labelPair5);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold11FromBottomRightToTopLeft);
		this._groupOrientation.Controls.Add(this._labelPair1);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold45FromTopRightToBottomLeft);
		this._groupOrientation.Controls.Add(this._labelPair2);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold22FromTopRightToBottomLeft);
		this._groupOrientation.Controls.Add(this._labelPair3);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold11FromTopRightToBottomLeft);
		this._groupOrientation.Controls.Add(this._labelPair4);
		this._groupOrientation.Controls.Add(this._imageOver);
		this._groupOrientation.Controls.Add(this._checkHorizontalFromRightToLeft);
		this._groupOrientation.Controls.Add(this._checkVerticalFromBottomToTop);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold45FromBottomLeftToTopRight);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold22FromBottomLeftToTopRight);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold11FromBottomLeftToTopRight);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold45FromTopLeftToBottomRight);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold22FromTopLeftToBottomRight);
		this._groupOrientation.Controls.Add(this._checkDiagonalBold11FromTopLeftToBottomRight);
		this._groupOrientation.Controls.Add(this._checkHorizontalFromLeftToRight);
		this._groupOrientation.Controls.Add(this._checkVerticalFromTopToBottom);
		this._groupOrientation.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._groupOrientation.Location = new System.Drawing.Point(12, 17);
		this._groupOrientation.Margin = new System.Windows.Forms.Padding(4);
		this._groupOrientation.Name = StringLookup.Get("", 57456);
		this._groupOrientation.Padding = new System.Windows.Forms.Padding(4);
		this._groupOrientation.Size = new System.Drawing.Size(732, 360);
		this._groupOrientation.TabIndex = 0;
		this._groupOrientation.TabStop = false;
		this._groupOrientation.Text = StringLookup.Get("", 57368);
		// 
		// _labelPair7
		// 
		this._labelPair7.AutoSize = true;
		this._labelPair7.Location = new System.Drawing.Point(238, 280);
		this._labelPair7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair7.Name = StringLookup.Get("", 62841);
		this._labelPair7.Size = new System.Drawing.Size(19, 20);
		this._labelPair7.TabIndex = 35;
		this._labelPair7.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold45FromBottomRightToTopLeft
		// 
		this._checkDiagonalBold45FromBottomRightToTopLeft.AutoSize = true;
		this._checkDiagonalBold45FromBottomRightToTopLeft.Location = new System.Drawing.Point(262, 279);
		this._checkDiagonalBold45FromBottomRightToTopLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold45FromBottomRightToTopLeft.Name = StringLookup.Get("", 59368);
		this._checkDiagonalBold45FromBottomRightToTopLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold45FromBottomRightToTopLeft.TabIndex = 14;
		this._checkDiagonalBold45FromBottomRightToTopLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold45FromBottomRightToTopLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold45FromBottomRightToTopLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair6
		// 
		this._labelPair6.AutoSize = true;
		this._labelPair6.Location = new System.Drawing.Point(238, 244);
		this._labelPair6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair6.Name = StringLookup.Get("", 61750);
		this._labelPair6.Size = new System.Drawing.Size(19, 20);
		this._labelPair6.TabIndex = 33;
		this._labelPair6.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold22FromBottomRightToTopLeft
		// 
		this._checkDiagonalBold22FromBottomRightToTopLeft.AutoSize = true;
		this._checkDiagonalBold22FromBottomRightToTopLeft.Location = new System.Drawing.Point(262, 243);
		this._checkDiagonalBold22FromBottomRightToTopLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold22FromBottomRightToTopLeft.Name = StringLookup.Get("", 58609);
		this._checkDiagonalBold22FromBottomRightToTopLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold22FromBottomRightToTopLeft.TabIndex = 12;
		this._checkDiagonalBold22FromBottomRightToTopLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold22FromBottomRightToTopLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold22FromBottomRightToTopLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair5
		// 
		this._labelPair5.AutoSize = true;
		this._labelPair5.Location = new System.Drawing.Point(238, 209);
		this._labelPair5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair5.Name = StringLookup.Get("", 63483);
		this._labelPair5.Size = new System.Drawing.Size(19, 20);
		this._labelPair5.TabIndex = 31;
		this._labelPair5.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold11FromBottomRightToTopLeft
		// 
		this._checkDiagonalBold11FromBottomRightToTopLeft.AutoSize = true;
		this._checkDiagonalBold11FromBottomRightToTopLeft.Location = new System.Drawing.Point(262, 208);
		this._checkDiagonalBold11FromBottomRightToTopLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold11FromBottomRightToTopLeft.Name = StringLookup.Get("", 63265);
		this._checkDiagonalBold11FromBottomRightToTopLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold11FromBottomRightToTopLeft.TabIndex = 10;
		this._checkDiagonalBold11FromBottomRightToTopLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold11FromBottomRightToTopLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold11FromBottomRightToTopLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair1
		// 
		this._labelPair1.AutoSize = true;
		this._labelPair1.Location = new System.Drawing.Point(238, 68);
		this._labelPair1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair1.Name = StringLookup.Get("", 63676);
		this._labelPair1.Size = new System.Drawing.Size(19, 20);
		this._labelPair1.TabIndex = 29;
		this._labelPair1.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold45FromTopRightToBottomLeft
		// 
		this._checkDiagonalBold45FromTopRightToBottomLeft.AutoSize = true;
		this._checkDiagonalBold45FromTopRightToBottomLeft.Location = new System.Drawing.Point(262, 67);
		this._checkDiagonalBold45FromTopRightToBottomLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold45FromTopRightToBottomLeft.Name = StringLookup.Get("", 58335);
		this._checkDiagonalBold45FromTopRightToBottomLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold45FromTopRightToBottomLeft.TabIndex = 2;
		this._checkDiagonalBold45FromTopRightToBottomLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold45FromTopRightToBottomLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold45FromTopRightToBottomLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair2
		// 
		this._labelPair2.AutoSize = true;
		this._labelPair2.Location = new System.Drawing.Point(238, 103);
		this._labelPair2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair2.Name = StringLookup.Get("", 60766);
		this._labelPair2.Size = new System.Drawing.Size(19, 20);
		this._labelPair2.TabIndex = 27;
		this._labelPair2.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold22FromTopRightToBottomLeft
		// 
		this._checkDiagonalBold22FromTopRightToBottomLeft.AutoSize = true;
		this._checkDiagonalBold22FromTopRightToBottomLeft.Location = new System.Drawing.Point(262, 101);
		this._checkDiagonalBold22FromTopRightToBottomLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold22FromTopRightToBottomLeft.Name = StringLookup.Get("", 62335);
		this._checkDiagonalBold22FromTopRightToBottomLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold22FromTopRightToBottomLeft.TabIndex = 4;
		this._checkDiagonalBold22FromTopRightToBottomLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold22FromTopRightToBottomLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold22FromTopRightToBottomLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair3
		// 
		this._labelPair3.AutoSize = true;
		this._labelPair3.Location = new System.Drawing.Point(238, 139);
		this._labelPair3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair3.Name = StringLookup.Get("", 60758);
		this._labelPair3.Size = new System.Drawing.Size(19, 20);
		this._labelPair3.TabIndex = 25;
		this._labelPair3.Text = StringLookup.Get("", 60612);
		// 
		// _checkDiagonalBold11FromTopRightToBottomLeft
		// 
		this._checkDiagonalBold11FromTopRightToBottomLeft.AutoSize = true;
		this._checkDiagonalBold11FromTopRightToBottomLeft.Location = new System.Drawing.Point(262, 137);
		this._checkDiagonalBold11FromTopRightToBottomLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkDiagonalBold11FromTopRightToBottomLeft.Name = StringLookup.Get("", 62655);
		this._checkDiagonalBold11FromTopRightToBottomLeft.Size = new System.Drawing.Size(84, 24);
		this._checkDiagonalBold11FromTopRightToBottomLeft.TabIndex = 6;
		this._checkDiagonalBold11FromTopRightToBottomLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkDiagonalBold11FromTopRightToBottomLeft, StringLookup.Get("", 60572));
		this._checkDiagonalBold11FromTopRightToBottomLeft.UseVisualStyleBackColor = true;
		// 
		// _labelPair4
		// 
		this._labelPair4.AutoSize = true;
		this._labelPair4.Location = new System.Drawing.Point(238, 173);
		this._labelPair4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPair4.Name = StringLookup.Get("", 58100);
		this._labelPair4.Size = new System.Drawing.Size(19, 20);
		this._labelPair4.TabIndex = 23;
		this._labelPair4.Text = StringLookup.Get("", 60612);
		// 
		// _imageOver
		// 
		this._imageOver.BackColor = System.Drawing.Color.White;
		this._imageOver.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this._imageOver.Location = new System.Drawing.Point(368, 31);
		this._imageOver.Margin = new System.Windows.Forms.Padding(4);
		this._imageOver.Name = StringLookup.Get("", 58551);
		this._imageOver.Size = new System.Drawing.Size(344, 309);
		this._imageOver.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
		this._imageOver.TabIndex = 22;
		this._imageOver.TabStop = false;
		// 
		// _checkHorizontalFromRightToLeft
		// 
		this._checkHorizontalFromRightToLeft.AutoSize = true;
		this._checkHorizontalFromRightToLeft.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._checkHorizontalFromRightToLeft.Location = new System.Drawing.Point(262, 172);
		this._checkHorizontalFromRightToLeft.Margin = new System.Windows.Forms.Padding(0, 4, 4, 4);
		this._checkHorizontalFromRightToLeft.Name = StringLookup.Get("", 62517);
		this._checkHorizontalFromRightToLeft.Size = new System.Drawing.Size(91, 24);
		this._checkHorizontalFromRightToLeft.TabIndex = 8;
		this._checkHorizontalFromRightToLeft.Text = StringLookup.Get("", 62894);
		this._toolTip.SetToolTip(this._checkHorizontalFromRightToLeft, StringLookup.Get("", 60572));
		this._checkHorizontalFromRightToLeft.UseVisualStyleBackColor = true;
		// 
		// _checkVerticalFromBottomToTop
		// 
		this._checkVerticalFromBottomToTop.AutoSize = true;
		this._checkVerticalFromBottomToTop.Location = new System.Drawing.Point(18, 31);
		this._checkVerticalFromBottomToTop.Margin = new System.Windows.Forms.Padding(4);
		this._checkVerticalFromBottomToTop.Name = StringLookup.Get("", 59099);
		this._checkVerticalFromBottomToTop.Size = new System.Drawing.Size(128, 24);
		this._checkVerticalFromBottomToTop.TabIndex = 0;
		this._checkVerticalFromBottomToTop.Text = StringLookup.Get("", 62315);
		this._toolTip.SetToolTip(this._checkVerticalFromBottomToTop, StringLookup.Get("", 60782));
		this._checkVerticalFromBottomToTop.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold45FromBottomLeftToTopRight
		// 
		this._checkDiagonalBold45FromBottomLeftToTopRight.AutoSize = true;
		this._checkDiagonalBold45FromBottomLeftToTopRight.Location = new System.Drawing.Point(48, 67);
		this._checkDiagonalBold45FromBottomLeftToTopRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold45FromBottomLeftToTopRight.Name = StringLookup.Get("", 59591);
		this._checkDiagonalBold45FromBottomLeftToTopRight.Size = new System.Drawing.Size(129, 24);
		this._checkDiagonalBold45FromBottomLeftToTopRight.TabIndex = 1;
		this._checkDiagonalBold45FromBottomLeftToTopRight.Text = StringLookup.Get("", 60418);
		this._toolTip.SetToolTip(this._checkDiagonalBold45FromBottomLeftToTopRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold45FromBottomLeftToTopRight.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold22FromBottomLeftToTopRight
		// 
		this._checkDiagonalBold22FromBottomLeftToTopRight.AutoSize = true;
		this._checkDiagonalBold22FromBottomLeftToTopRight.Location = new System.Drawing.Point(75, 101);
		this._checkDiagonalBold22FromBottomLeftToTopRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold22FromBottomLeftToTopRight.Name = StringLookup.Get("", 58289);
		this._checkDiagonalBold22FromBottomLeftToTopRight.Size = new System.Drawing.Size(129, 24);
		this._checkDiagonalBold22FromBottomLeftToTopRight.TabIndex = 3;
		this._checkDiagonalBold22FromBottomLeftToTopRight.Text = StringLookup.Get("", 61433);
		this._toolTip.SetToolTip(this._checkDiagonalBold22FromBottomLeftToTopRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold22FromBottomLeftToTopRight.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold11FromBottomLeftToTopRight
		// 
		this._checkDiagonalBold11FromBottomLeftToTopRight.AutoSize = true;
		this._checkDiagonalBold11FromBottomLeftToTopRight.Location = new System.Drawing.Point(93, 137);
		this._checkDiagonalBold11FromBottomLeftToTopRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold11FromBottomLeftToTopRight.Name = StringLookup.Get("", 60209);
		this._checkDiagonalBold11FromBottomLeftToTopRight.Size = new System.Drawing.Size(129, 24);
		this._checkDiagonalBold11FromBottomLeftToTopRight.TabIndex = 5;
		this._checkDiagonalBold11FromBottomLeftToTopRight.Text = StringLookup.Get("", 59132);
		this._toolTip.SetToolTip(this._checkDiagonalBold11FromBottomLeftToTopRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold11FromBottomLeftToTopRight.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold45FromTopLeftToBottomRight
		// 
		this._checkDiagonalBold45FromTopLeftToBottomRight.AutoSize = true;
		this._checkDiagonalBold45FromTopLeftToBottomRight.Location = new System.Drawing.Point(48, 279);
		this._checkDiagonalBold45FromTopLeftToBottomRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold45FromTopLeftToBottomRight.Name = StringLookup.Get("", 62690);
		this._checkDiagonalBold45FromTopLeftToBottomRight.Size = new System.Drawing.Size(123, 24);
		this._checkDiagonalBold45FromTopLeftToBottomRight.TabIndex = 13;
		this._checkDiagonalBold45FromTopLeftToBottomRight.Text = StringLookup.Get("", 60566);
		this._toolTip.SetToolTip(this._checkDiagonalBold45FromTopLeftToBottomRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold45FromTopLeftToBottomRight.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold22FromTopLeftToBottomRight
		// 
		this._checkDiagonalBold22FromTopLeftToBottomRight.AutoSize = true;
		this._checkDiagonalBold22FromTopLeftToBottomRight.Location = new System.Drawing.Point(75, 243);
		this._checkDiagonalBold22FromTopLeftToBottomRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold22FromTopLeftToBottomRight.Name = StringLookup.Get("", 62793);
		this._checkDiagonalBold22FromTopLeftToBottomRight.Size = new System.Drawing.Size(123, 24);
		this._checkDiagonalBold22FromTopLeftToBottomRight.TabIndex = 11;
		this._checkDiagonalBold22FromTopLeftToBottomRight.Text = StringLookup.Get("", 62528);
		this._toolTip.SetToolTip(this._checkDiagonalBold22FromTopLeftToBottomRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold22FromTopLeftToBottomRight.UseVisualStyleBackColor = true;
		// 
		// _checkDiagonalBold11FromTopLeftToBottomRight
		// 
		this._checkDiagonalBold11FromTopLeftToBottomRight.AutoSize = true;
		this._checkDiagonalBold11FromTopLeftToBottomRight.Location = new System.Drawing.Point(93, 208);
		this._checkDiagonalBold11FromTopLeftToBottomRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkDiagonalBold11FromTopLeftToBottomRight.Name = StringLookup.Get("", 63449);
		this._checkDiagonalBold11FromTopLeftToBottomRight.Size = new System.Drawing.Size(123, 24);
		this._checkDiagonalBold11FromTopLeftToBottomRight.TabIndex = 9;
		this._checkDiagonalBold11FromTopLeftToBottomRight.Text = StringLookup.Get("", 63182);
		this._toolTip.SetToolTip(this._checkDiagonalBold11FromTopLeftToBottomRight, StringLookup.Get("", 60572));
		this._checkDiagonalBold11FromTopLeftToBottomRight.UseVisualStyleBackColor = true;
		// 
		// _checkHorizontalFromLeftToRight
		// 
		this._checkHorizontalFromLeftToRight.AutoSize = true;
		this._checkHorizontalFromLeftToRight.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._checkHorizontalFromLeftToRight.Location = new System.Drawing.Point(107, 172);
		this._checkHorizontalFromLeftToRight.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
		this._checkHorizontalFromLeftToRight.Name = StringLookup.Get("", 60923);
		this._checkHorizontalFromLeftToRight.Size = new System.Drawing.Size(122, 24);
		this._checkHorizontalFromLeftToRight.TabIndex = 7;
		this._checkHorizontalFromLeftToRight.Text = StringLookup.Get("", 61123);
		this._toolTip.SetToolTip(this._checkHorizontalFromLeftToRight, StringLookup.Get("", 60572));
		this._checkHorizontalFromLeftToRight.UseVisualStyleBackColor = true;
		// 
		// _checkVerticalFromTopToBottom
		// 
		this._checkVerticalFromTopToBottom.AutoSize = true;
		this._checkVerticalFromTopToBottom.Location = new System.Drawing.Point(18, 313);
		this._checkVerticalFromTopToBottom.Margin = new System.Windows.Forms.Padding(4);
		this._checkVerticalFromTopToBottom.Name = StringLookup.Get("", 59369);
		this._checkVerticalFromTopToBottom.Size = new System.Drawing.Size(122, 24);
		this._checkVerticalFromTopToBottom.TabIndex = 15;
		this._checkVerticalFromTopToBottom.Text = StringLookup.Get("", 59417);
		this._toolTip.SetToolTip(this._checkVerticalFromTopToBottom, StringLookup.Get("", 60572));
		this._checkVerticalFromTopToBottom.UseVisualStyleBackColor = true;
		// 
		// _checkUseChecksumVerify
		// 
		this._checkUseChecksumVerify.AutoSize = true;
		this._checkUseChecksumVerify.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._checkUseChecksumVerify.Location = new System.Drawing.Point(12, 396);
		this._checkUseChecksumVerify.Margin = new System.Windows.Forms.Padding(4);
		this._checkUseChecksumVerify.Name = StringLookup.Get("", 60923);
		this._checkUseChecksumVerify.Size = new System.Drawing.Size(415, 24);
		this._checkUseChecksumVerify.TabIndex = 2;
		this._checkUseChecksumVerify.Text = StringLookup.Get("", 59127);
		this._toolTip.SetToolTip(this._checkUseChecksumVerify, StringLookup.Get("", 59853));
		this._checkUseChecksumVerify.UseVisualStyleBackColor = true;
		// 
		// _groupScanArea
		// 
		this._groupScanArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this._groupScanArea.Controls.Add(this._checkBottomRightQuarter);
		this._groupScanArea.Controls.Add(this._checkTopRightQuarter);
		this._groupScanArea.Controls.Add(this._checkBottomLeftQuarter);
		this._groupScanArea.Controls.Add(this._checkTopLeftQuarter);
		this._groupScanArea.Location = new System.Drawing.Point(12, 64);
		this._groupScanArea.Margin = new System.Windows.Forms.Padding(4);
		this._groupScanArea.Name = StringLookup.Get("", 58684);
		this._groupScanArea.Padding = new System.Windows.Forms.Padding(8, 4, 4, 4);
		this._groupScanArea.Size = new System.Drawing.Size(732, 101);
		this._groupScanArea.TabIndex = 1;
		this._groupScanArea.TabStop = false;
		this._groupScanArea.Text = StringLookup.Get("", 61495);
		// 
		// _checkBottomRightQuarter
		// 
		this._checkBottomRightQuarter.AutoSize = true;
		this._checkBottomRightQuarter.Location = new System.Drawing.Point(224, 60);
		this._checkBottomRightQuarter.Margin = new System.Windows.Forms.Padding(4);
		this._checkBottomRightQuarter.Name = StringLookup.Get("", 58886);
		this._checkBottomRightQuarter.Size = new System.Drawing.Size(185, 24);
		this._checkBottomRightQuarter.TabIndex = 3;
		this._checkBottomRightQuarter.Text = StringLookup.Get("", 58920);
		this._toolTip.SetToolTip(this._checkBottomRightQuarter, StringLookup.Get("", 63532));
		this._checkBottomRightQuarter.UseVisualStyleBackColor = true;
		// 
		// _checkTopRightQuarter
		// 
		this._checkTopRightQuarter.AutoSize = true;
		this._checkTopRightQuarter.Location = new System.Drawing.Point(224, 29);
		this._checkTopRightQuarter.Margin = new System.Windows.Forms.Padding(4);
		this._checkTopRightQuarter.Name = StringLookup.Get("", 58028);
		this._checkTopRightQuarter.Size = new System.Drawing.Size(160, 24);
		this._checkTopRightQuarter.TabIndex = 2;
		this._checkTopRightQuarter.Text = StringLookup.Get("", 60802);
		this._toolTip.SetToolTip(this._checkTopRightQuarter, StringLookup.Get("", 58677));
		this._checkTopRightQuarter.UseVisualStyleBackColor = true;
		// 
		// _checkBottomLeftQuarter
		// 
		this._checkBottomLeftQuarter.AutoSize = true;
		this._checkBottomLeftQuarter.Location = new System.Drawing.Point(19, 60);
		this._checkBottomLeftQuarter.Margin = new System.Windows.Forms.Padding(4);
		this._checkBottomLeftQuarter.Name = StringLookup.Get("", 63582);
		this._checkBottomLeftQuarter.Size = new System.Drawing.Size(175, 24);
		this._checkBottomLeftQuarter.TabIndex = 1;
		this._checkBottomLeftQuarter.Text = StringLookup.Get("", 57356);
		this._toolTip.SetToolTip(this._checkBottomLeftQuarter, StringLookup.Get("", 63362));
		this._checkBottomLeftQuarter.UseVisualStyleBackColor = true;
		// 
		// _checkTopLeftQuarter
		// 
		this._checkTopLeftQuarter.AutoSize = true;
		this._checkTopLeftQuarter.Location = new System.Drawing.Point(19, 29);
		this._checkTopLeftQuarter.Margin = new System.Windows.Forms.Padding(4);
		this._checkTopLeftQuarter.Name = StringLookup.Get("", 61147);
		this._checkTopLeftQuarter.Size = new System.Drawing.Size(150, 24);
		this._checkTopLeftQuarter.TabIndex = 0;
		this._checkTopLeftQuarter.Text = StringLookup.Get("", 57662);
		this._toolTip.SetToolTip(this._checkTopLeftQuarter, StringLookup.Get("", 58162));
		this._checkTopLeftQuarter.UseVisualStyleBackColor = true;
		// 
		// _checkMaximumReadingSpeedOverAccuracy
		// 
		this._checkMaximumReadingSpeedOverAccuracy.AutoSize = true;
		this._checkMaximumReadingSpeedOverAccuracy.Location = new System.Drawing.Point(12, 431);
		this._checkMaximumReadingSpeedOverAccuracy.Margin = new System.Windows.Forms.Padding(4);
		this._checkMaximumReadingSpeedOverAccuracy.Name = StringLookup.Get("", 57879);
		this._checkMaximumReadingSpeedOverAccuracy.Size = new System.Drawing.Size(627, 24);
		this._checkMaximumReadingSpeedOverAccuracy.TabIndex = 3;
		this._checkMaximumReadingSpeedOverAccuracy.Text = StringLookup.Get("", 59656);
		this._toolTip.SetToolTip(this._checkMaximumReadingSpeedOverAccuracy, StringLookup.Get("", 61691));
		this._checkMaximumReadingSpeedOverAccuracy.UseVisualStyleBackColor = true;
		// 
		// _labelPercents
		// 
		this._labelPercents.AutoSize = true;
		this._labelPercents.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._labelPercents.Location = new System.Drawing.Point(12, 21);
		this._labelPercents.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelPercents.Name = StringLookup.Get("", 57925);
		this._labelPercents.Size = new System.Drawing.Size(413, 20);
		this._labelPercents.TabIndex = 0;
		this._labelPercents.Text = StringLookup.Get("", 62313);
		// 
		// _tabControl
		// 
		this._tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this._tabControl.Controls.Add(this._tabGeneral);
		this._tabControl.Controls.Add(this._tabImageProcessing);
		this._tabControl.Controls.Add(this._tabReading);
		this._tabControl.Controls.Add(this._tabEncoding);
		this._tabControl.Location = new System.Drawing.Point(18, 19);
		this._tabControl.Margin = new System.Windows.Forms.Padding(4);
		this._tabControl.Name = StringLookup.Get("", 60851);
		this._tabControl.SelectedIndex = 0;
		this._tabControl.Size = new System.Drawing.Size(768, 552);
		this._tabControl.TabIndex = 0;
		// 
		// _tabGeneral
		// 
		this._tabGeneral.Controls.Add(this._numericAccuracyVsSpeed);
		this._tabGeneral.Controls.Add(this._numericPercents);
		this._tabGeneral.Controls.Add(this._groupPDF);
		this._tabGeneral.Controls.Add(this._labelTimeoutUnits);
		this._tabGeneral.Controls.Add(this._checkAllowAddons);
		this._tabGeneral.Controls.Add(this._textTimeoutMs);
		this._tabGeneral.Controls.Add(this._labelTimeoutMs);
		this._tabGeneral.Controls.Add(this._groupScanArea);
		this._tabGeneral.Controls.Add(this._labelPercents);
		this._tabGeneral.Controls.Add(this._labelAccuracyVsSpeed);
		this._tabGeneral.Location = new System.Drawing.Point(4, 29);
		this._tabGeneral.Margin = new System.Windows.Forms.Padding(4);
		this._tabGeneral.Name = StringLookup.Get("", 60952);
		this._tabGeneral.Padding = new System.Windows.Forms.Padding(8, 12, 8, 8);
		this._tabGeneral.Size = new System.Drawing.Size(760, 519);
		this._tabGeneral.TabIndex = 0;
		this._tabGeneral.Text = StringLookup.Get("", 58628);
		this._tabGeneral.UseVisualStyleBackColor = true;
		// 
		// _numericAccuracyVsSpeed
		// 
		this._numericAccuracyVsSpeed.Location = new System.Drawing.Point(235, 180);
		this._numericAccuracyVsSpeed.Margin = new System.Windows.Forms.Padding(4);
		this._numericAccuracyVsSpeed.Name = StringLookup.Get("", 60944);
		this._numericAccuracyVsSpeed.Size = new System.Drawing.Size(69, 26);
		this._numericAccuracyVsSpeed.TabIndex = 2;
		this._toolTip.SetToolTip(this._numericAccuracyVsSpeed, StringLookup.Get("", 60790));
		// 
		// _numericPercents
		// 
		this._numericPercents.Location = new System.Drawing.Point(463, 19);
		this._numericPercents.Margin = new System.Windows.Forms.Padding(4);
		this._numericPercents.Name = StringLookup.Get("", 59995);
		this._numericPercents.Size = new System.Drawing.Size(69, 26);
		this._numericPercents.TabIndex = 0;
		this._toolTip.SetToolTip(this._numericPercents, resources.GetString(StringLookup.Get("", 57832)));
		// 
		// _groupPDF
		// 
		this._groupPDF.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this._groupPDF.Controls.Add(this._checkRenderingAutomaticallyScalePDF);
		this._groupPDF.Controls.Add(this._labelRenderingPDFMode);
		this._groupPDF.Controls.Add(this._comboRenderingPDFMode);
		this._groupPDF.Controls.Add(this._checkRenderingPDFIncludeImages);
		this._groupPDF.Controls.Add(this._textRenderingPDFQuality);
		this._groupPDF.Controls.Add(this._labelRenderingPDFQuality);
		this._groupPDF.Location = new System.Drawing.Point(12, 261);
		this._groupPDF.Margin = new System.Windows.Forms.Padding(4);
		this._groupPDF.Name = StringLookup.Get("", 60363);
		this._groupPDF.Padding = new System.Windows.Forms.Padding(4);
		this._groupPDF.Size = new System.Drawing.Size(732, 184);
		this._groupPDF.TabIndex = 4;
		this._groupPDF.TabStop = false;
		this._groupPDF.Text = StringLookup.Get("", 62094);
		// 
		// _checkRenderingAutomaticallyScalePDF
		// 
		this._checkRenderingAutomaticallyScalePDF.AutoSize = true;
		this._checkRenderingAutomaticallyScalePDF.Location = new System.Drawing.Point(31, 147);
		this._checkRenderingAutomaticallyScalePDF.Margin = new System.Windows.Forms.Padding(4);
		this._checkRenderingAutomaticallyScalePDF.Name = StringLookup.Get("", 60625);
		this._checkRenderingAutomaticallyScalePDF.Size = new System.Drawing.Size(146, 24);
		this._checkRenderingAutomaticallyScalePDF.TabIndex = 24;
		this._checkRenderingAutomaticallyScalePDF.Text = StringLookup.Get("", 59911);
		this._toolTip.SetToolTip(this._checkRenderingAutomaticallyScalePDF, resources.GetString(StringLookup.Get("", 58006)));
		this._checkRenderingAutomaticallyScalePDF.UseVisualStyleBackColor = true;
		// 
		// _labelRenderingPDFMode
		// 
		this._labelRenderingPDFMode.AutoSize = true;
		this._labelRenderingPDFMode.Location = new System.Drawing.Point(9, 33);
		this._labelRenderingPDFMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelRenderingPDFMode.Name = StringLookup.Get("", 59586);
		this._labelRenderingPDFMode.Size = new System.Drawing.Size(166, 20);
		this._labelRenderingPDFMode.TabIndex = 16;
		this._labelRenderingPDFMode.Text = StringLookup.Get("", 61805);
		// 
		// _comboRenderingPDFMode
		// 
		this._comboRenderingPDFMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._comboRenderingPDFMode.FormattingEnabled = true;
		this._comboRenderingPDFMode.Items.AddRange(new object[] {
			StringLookup.Get("", 61855),
			StringLookup.Get("", 61110)});
		this._comboRenderingPDFMode.Location = new System.Drawing.Point(224, 29);
		this._comboRenderingPDFMode.Margin = new System.Windows.Forms.Padding(4);
		this._comboRenderingPDFMode.Name = StringLookup.Get("", 63567);
		this._comboRenderingPDFMode.Size = new System.Drawing.Size(296, 28);
		this._comboRenderingPDFMode.TabIndex = 17;
		this._toolTip.SetToolTip(this._comboRenderingPDFMode, resources.GetString(StringLookup.Get("", 58075)));
		this._comboRenderingPDFMode.SelectedIndexChanged += new System.EventHandler(this._controlPDFReadingMode_SelectedIndexChanged);
		// 
		// _checkRenderingPDFIncludeImages
		// 
		this._checkRenderingPDFIncludeImages.AutoSize = true;
		this._checkRenderingPDFIncludeImages.Location = new System.Drawing.Point(13, 113);
		this._checkRenderingPDFIncludeImages.Margin = new System.Windows.Forms.Padding(4);
		this._checkRenderingPDFIncludeImages.Name = StringLookup.Get("", 57576);
		this._checkRenderingPDFIncludeImages.Size = new System.Drawing.Size(118, 24);
		this._checkRenderingPDFIncludeImages.TabIndex = 19;
		this._checkRenderingPDFIncludeImages.Text = StringLookup.Get("", 58516);
		this._toolTip.SetToolTip(this._checkRenderingPDFIncludeImages, StringLookup.Get("", 61066));
		this._checkRenderingPDFIncludeImages.UseVisualStyleBackColor = true;
		// 
		// _textRenderingPDFQuality
		// 
		this._textRenderingPDFQuality.FormattingEnabled = true;
		this._textRenderingPDFQuality.Items.AddRange(new object[] {
			StringLookup.Get("", 58282),
			StringLookup.Get("", 61036),
			StringLookup.Get("", 60822),
			StringLookup.Get("", 61512),
			StringLookup.Get("", 57662),
			StringLookup.Get("", 59840),
			StringLookup.Get("", 59346)});
		this._textRenderingPDFQuality.Location = new System.Drawing.Point(224, 71);
		this._textRenderingPDFQuality.Margin = new System.Windows.Forms.Padding(4);
		this._textRenderingPDFQuality.Name = StringLookup.Get("", 61476);
		this._textRenderingPDFQuality.Size = new System.Drawing.Size(67, 28);
		this._textRenderingPDFQuality.TabIndex = 18;
		this._toolTip.SetToolTip(this._textRenderingPDFQuality, StringLookup.Get("", 60172));
		// 
		// _labelRenderingPDFQuality
		// 
		this._labelRenderingPDFQuality.AutoSize = true;
		this._labelRenderingPDFQuality.Location = new System.Drawing.Point(10, 76);
		this._labelRenderingPDFQuality.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelRenderingPDFQuality.Name = StringLookup.Get("", 61709);
		this._labelRenderingPDFQuality.Size = new System.Drawing.Size(156, 20);
		this._labelRenderingPDFQuality.TabIndex = 23;
		this._labelRenderingPDFQuality.Text = StringLookup.Get("", 62322);
		// 
		// _labelTimeoutUnits
		// 
		this._labelTimeoutUnits.AutoSize = true;
		this._labelTimeoutUnits.Location = new System.Drawing.Point(314, 224);
		this._labelTimeoutUnits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelTimeoutUnits.Name = StringLookup.Get("", 60702);
		this._labelTimeoutUnits.Size = new System.Drawing.Size(30, 20);
		this._labelTimeoutUnits.TabIndex = 26;
		this._labelTimeoutUnits.Text = StringLookup.Get("", 57504);
		// 
		// _checkAllowAddons
		// 
		this._checkAllowAddons.AutoSize = true;
		this._checkAllowAddons.Font = new System.Drawing.Font(StringLookup.Get("", 58981), 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
		this._checkAllowAddons.Location = new System.Drawing.Point(24, 457);
		this._checkAllowAddons.Margin = new System.Windows.Forms.Padding(4);
		this._checkAllowAddons.Name = StringLookup.Get("", 60996);
		this._checkAllowAddons.Size = new System.Drawing.Size(155, 24);
		this._checkAllowAddons.TabIndex = 6;
		this._checkAllowAddons.Text = StringLookup.Get("", 63015);
		this._toolTip.SetToolTip(this._checkAllowAddons, resources.GetString(StringLookup.Get("", 63187)));
		this._checkAllowAddons.UseVisualStyleBackColor = true;
		// 
		// _textTimeoutMs
		// 
		this._textTimeoutMs.Location = new System.Drawing.Point(235, 220);
		this._textTimeoutMs.Margin = new System.Windows.Forms.Padding(4);
		this._textTimeoutMs.Name = StringLookup.Get("", 60212);
		this._textTimeoutMs.Size = new System.Drawing.Size(67, 26);
		this._textTimeoutMs.TabIndex = 3;
		this._textTimeoutMs.Text = StringLookup.Get("", 60255);
		this._toolTip.SetToolTip(this._textTimeoutMs, resources.GetString(StringLookup.Get("", 59800)));
		// 
		// _labelTimeoutMs
		// 
		this._labelTimeoutMs.AutoSize = true;
		this._labelTimeoutMs.Location = new System.Drawing.Point(12, 224);
		this._labelTimeoutMs.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelTimeoutMs.Name = StringLookup.Get("", 63523);
		this._labelTimeoutMs.Size = new System.Drawing.Size(134, 20);
		this._labelTimeoutMs.TabIndex = 20;
		this._labelTimeoutMs.Text = StringLookup.Get("", 63418);
		// 
		// _tabImageProcessing
		// 
		this._tabImageProcessing.Controls.Add(this._checkGrayscaleNegate);
		this._tabImageProcessing.Controls.Add(this._labelColorConversionMode);
		this._tabImageProcessing.Controls.Add(this._comboColorConversionMode);
		this._tabImageProcessing.Controls.Add(this._buttonPreview);
		this._tabImageProcessing.Controls.Add(this._numericGamma);
		this._tabImageProcessing.Controls.Add(this._checkGamma);
		this._tabImageProcessing.Controls.Add(this._labelContrastRange);
		this._tabImageProcessing.Controls.Add(this._checkCropLight);
		this._tabImageProcessing.Controls.Add(this._checkCropDark);
		this._tabImageProcessing.Controls.Add(this._checkMedianFilter);
		this._tabImageProcessing.Controls.Add(this._labelScaleFactorUnits);
		this._tabImageProcessing.Controls.Add(this._labelScaleFactor);
		this._tabImageProcessing.Controls.Add(this._numericScaleFactor);
		this._tabImageProcessing.Controls.Add(this._numericContrast);
		this._tabImageProcessing.Controls.Add(this._labelContrast);
		this._tabImageProcessing.Location = new System.Drawing.Point(4, 29);
		this._tabImageProcessing.Margin = new System.Windows.Forms.Padding(4);
		this._tabImageProcessing.Name = StringLookup.Get("", 57961);
		this._tabImageProcessing.Padding = new System.Windows.Forms.Padding(4);
		this._tabImageProcessing.Size = new System.Drawing.Size(760, 519);
		this._tabImageProcessing.TabIndex = 3;
		this._tabImageProcessing.Text = StringLookup.Get("", 58151);
		this._tabImageProcessing.UseVisualStyleBackColor = true;
		// 
		// _checkGrayscaleNegate
		// 
		this._checkGrayscaleNegate.AutoSize = true;
		this._checkGrayscaleNegate.Location = new System.Drawing.Point(13, 267);
		this._checkGrayscaleNegate.Margin = new System.Windows.Forms.Padding(4);
		this._checkGrayscaleNegate.Name = StringLookup.Get("", 59266);
		this._checkGrayscaleNegate.Size = new System.Drawing.Size(97, 24);
		this._checkGrayscaleNegate.TabIndex = 5;
		this._checkGrayscaleNegate.Text = StringLookup.Get("", 63536);
		this._toolTip.SetToolTip(this._checkGrayscaleNegate, StringLookup.Get("", 60784));
		this._checkGrayscaleNegate.UseVisualStyleBackColor = true;
		// 
		// _labelColorConversionMode
		// 
		this._labelColorConversionMode.AutoSize = true;
		this._labelColorConversionMode.Location = new System.Drawing.Point(9, 332);
		this._labelColorConversionMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelColorConversionMode.Name = StringLookup.Get("", 58694);
		this._labelColorConversionMode.Size = new System.Drawing.Size(139, 20);
		this._labelColorConversionMode.TabIndex = 42;
		this._labelColorConversionMode.Text = StringLookup.Get("", 59769);
		// 
		// _comboColorConversionMode
		// 
		this._comboColorConversionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._comboColorConversionMode.FormattingEnabled = true;
		this._comboColorConversionMode.Items.AddRange(new object[] {
			StringLookup.Get("", 62622),
			StringLookup.Get("", 61786),
			StringLookup.Get("", 58926),
			StringLookup.Get("", 62553),
			StringLookup.Get("", 58212),
			StringLookup.Get("", 63665),
			StringLookup.Get("", 62411)});
		this._comboColorConversionMode.Location = new System.Drawing.Point(168, 328);
		this._comboColorConversionMode.Margin = new System.Windows.Forms.Padding(4);
		this._comboColorConversionMode.Name = StringLookup.Get("", 60116);
		this._comboColorConversionMode.Size = new System.Drawing.Size(202, 28);
		this._comboColorConversionMode.TabIndex = 8;
		this._toolTip.SetToolTip(this._comboColorConversionMode, StringLookup.Get("", 59869));
		// 
		// _buttonPreview
		// 
		this._buttonPreview.Location = new System.Drawing.Point(13, 397);
		this._buttonPreview.Margin = new System.Windows.Forms.Padding(4);
		this._buttonPreview.Name = StringLookup.Get("", 62488);
		this._buttonPreview.Size = new System.Drawing.Size(229, 36);
		this._buttonPreview.TabIndex = 9;
		this._buttonPreview.Text = StringLookup.Get("", 59352);
		this._buttonPreview.UseVisualStyleBackColor = true;
		this._buttonPreview.Click += new System.EventHandler(this._buttonPreview_Click);
		// 
		// _numericGamma
		// 
		this._numericGamma.DecimalPlaces = 2;
		this._numericGamma.Increment = new decimal(new int[] {
			1,
			0,
			0,
			65536});
		this._numericGamma.Location = new System.Drawing.Point(168, 101);
		this._numericGamma.Margin = new System.Windows.Forms.Padding(4);
		this._numericGamma.Maximum = new decimal(new int[] {
			5,
			0,
			0,
			0});
		this._numericGamma.Name = StringLookup.Get("", 60756);
		this._numericGamma.Size = new System.Drawing.Size(75, 26);
		this._numericGamma.TabIndex = 3;
		this._toolTip.SetToolTip(this._numericGamma, StringLookup.Get("", 61355));
		this._numericGamma.Value = new decimal(new int[] {
			140,
			0,
			0,
			131072});
		// 
		// _checkGamma
		// 
		this._checkGamma.AutoSize = true;
		this._checkGamma.Location = new System.Drawing.Point(13, 104);
		this._checkGamma.Margin = new System.Windows.Forms.Padding(4);
		this._checkGamma.Name = StringLookup.Get("", 61949);
		this._checkGamma.Size = new System.Drawing.Size(92, 24);
		this._checkGamma.TabIndex = 2;
		this._checkGamma.Text = StringLookup.Get("", 58913);
		this._toolTip.SetToolTip(this._checkGamma, StringLookup.Get("", 59702));
		this._checkGamma.UseVisualStyleBackColor = true;
		this._checkGamma.CheckedChanged += new System.EventHandler(this._checkGamma_CheckedChanged);
		// 
		// _labelContrastRange
		// 
		this._labelContrastRange.AutoSize = true;
		this._labelContrastRange.Location = new System.Drawing.Point(252, 63);
		this._labelContrastRange.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelContrastRange.Name = StringLookup.Get("", 57490);
		this._labelContrastRange.Size = new System.Drawing.Size(196, 20);
		this._labelContrastRange.TabIndex = 37;
		this._labelContrastRange.Text = StringLookup.Get("", 57427);
		// 
		// _checkCropLight
		// 
		this._checkCropLight.AutoSize = true;
		this._checkCropLight.Location = new System.Drawing.Point(13, 227);
		this._checkCropLight.Margin = new System.Windows.Forms.Padding(4);
		this._checkCropLight.Name = StringLookup.Get("", 57905);
		this._checkCropLight.Size = new System.Drawing.Size(190, 24);
		this._checkCropLight.TabIndex = 7;
		this._checkCropLight.Text = StringLookup.Get("", 62583);
		this._toolTip.SetToolTip(this._checkCropLight, resources.GetString(StringLookup.Get("", 58584)));
		this._checkCropLight.UseVisualStyleBackColor = true;
		// 
		// _checkCropDark
		// 
		this._checkCropDark.AutoSize = true;
		this._checkCropDark.Location = new System.Drawing.Point(13, 187);
		this._checkCropDark.Margin = new System.Windows.Forms.Padding(4);
		this._checkCropDark.Name = StringLookup.Get("", 63148);
		this._checkCropDark.Size = new System.Drawing.Size(192, 24);
		this._checkCropDark.TabIndex = 6;
		this._checkCropDark.Text = StringLookup.Get("", 58940);
		this._toolTip.SetToolTip(this._checkCropDark, resources.GetString(StringLookup.Get("", 61560)));
		this._checkCropDark.UseVisualStyleBackColor = true;
		// 
		// _checkMedianFilter
		// 
		this._checkMedianFilter.AutoSize = true;
		this._checkMedianFilter.Location = new System.Drawing.Point(13, 147);
		this._checkMedianFilter.Margin = new System.Windows.Forms.Padding(4);
		this._checkMedianFilter.Name = StringLookup.Get("", 57735);
		this._checkMedianFilter.Size = new System.Drawing.Size(117, 24);
		this._checkMedianFilter.TabIndex = 4;
		this._checkMedianFilter.Text = StringLookup.Get("", 63633);
		this._toolTip.SetToolTip(this._checkMedianFilter, StringLookup.Get("", 60837));
		this._checkMedianFilter.UseVisualStyleBackColor = true;
		// 
		// _labelScaleFactorUnits
		// 
		this._labelScaleFactorUnits.AutoSize = true;
		this._labelScaleFactorUnits.Location = new System.Drawing.Point(147, 20);
		this._labelScaleFactorUnits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelScaleFactorUnits.Name = StringLookup.Get("", 59321);
		this._labelScaleFactorUnits.Size = new System.Drawing.Size(16, 20);
		this._labelScaleFactorUnits.TabIndex = 31;
		this._labelScaleFactorUnits.Text = StringLookup.Get("", 58580);
		// 
		// _labelScaleFactor
		// 
		this._labelScaleFactor.AutoSize = true;
		this._labelScaleFactor.Location = new System.Drawing.Point(9, 20);
		this._labelScaleFactor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelScaleFactor.Name = StringLookup.Get("", 60356);
		this._labelScaleFactor.Size = new System.Drawing.Size(105, 20);
		this._labelScaleFactor.TabIndex = 30;
		this._labelScaleFactor.Text = StringLookup.Get("", 60500);
		// 
		// _numericScaleFactor
		// 
		this._numericScaleFactor.DecimalPlaces = 2;
		this._numericScaleFactor.Increment = new decimal(new int[] {
			5,
			0,
			0,
			131072});
		this._numericScaleFactor.Location = new System.Drawing.Point(168, 17);
		this._numericScaleFactor.Margin = new System.Windows.Forms.Padding(4);
		this._numericScaleFactor.Maximum = new decimal(new int[] {
			10,
			0,
			0,
			0});
		this._numericScaleFactor.Minimum = new decimal(new int[] {
			5,
			0,
			0,
			131072});
		this._numericScaleFactor.Name = StringLookup.Get("", 59980);
		this._numericScaleFactor.Size = new System.Drawing.Size(75, 26);
		this._numericScaleFactor.TabIndex = 0;
		this._toolTip.SetToolTip(this._numericScaleFactor, resources.GetString(StringLookup.Get("", 60158)));
		this._numericScaleFactor.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
		// 
		// _numericContrast
		// 
		this._numericContrast.Increment = new decimal(new int[] {
			10,
			0,
			0,
			0});
		this._numericContrast.Location = new System.Drawing.Point(168, 60);
		this._numericContrast.Margin = new System.Windows.Forms.Padding(4);
		this._numericContrast.Minimum = new decimal(new int[] {
			100,
			0,
			0,
			-2147483648});
		this._numericContrast.Name = StringLookup.Get("", 62327);
		this._numericContrast.Size = new System.Drawing.Size(75, 26);
		this._numericContrast.TabIndex = 1;
		this._toolTip.SetToolTip(this._numericContrast, StringLookup.Get("", 63430));
		// 
		// _labelContrast
		// 
		this._labelContrast.AutoSize = true;
		this._labelContrast.Location = new System.Drawing.Point(10, 63);
		this._labelContrast.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelContrast.Name = StringLookup.Get("", 61392);
		this._labelContrast.Size = new System.Drawing.Size(70, 20);
		this._labelContrast.TabIndex = 21;
		this._labelContrast.Text = StringLookup.Get("", 59438);
		// 
		// _tabReading
		// 
		this._tabReading.Controls.Add(this._checkUseChecksumVerify);
		this._tabReading.Controls.Add(this._checkMaximumReadingSpeedOverAccuracy);
		this._tabReading.Controls.Add(this._groupOrientation);
		this._tabReading.Location = new System.Drawing.Point(4, 29);
		this._tabReading.Margin = new System.Windows.Forms.Padding(4);
		this._tabReading.Name = StringLookup.Get("", 59039);
		this._tabReading.Padding = new System.Windows.Forms.Padding(8, 12, 8, 8);
		this._tabReading.Size = new System.Drawing.Size(760, 519);
		this._tabReading.TabIndex = 1;
		this._tabReading.Text = StringLookup.Get("", 57715);
		this._tabReading.UseVisualStyleBackColor = true;
		// 
		// _tabEncoding
		// 
		this._tabEncoding.Controls.Add(this._labelDecoding);
		this._tabEncoding.Controls.Add(this._comboDecoding);
		this._tabEncoding.Location = new System.Drawing.Point(4, 29);
		this._tabEncoding.Margin = new System.Windows.Forms.Padding(4);
		this._tabEncoding.Name = StringLookup.Get("", 60767);
		this._tabEncoding.Padding = new System.Windows.Forms.Padding(8, 12, 8, 8);
		this._tabEncoding.Size = new System.Drawing.Size(760, 519);
		this._tabEncoding.TabIndex = 2;
		this._tabEncoding.Text = StringLookup.Get("", 63074);
		this._tabEncoding.UseVisualStyleBackColor = true;
		// 
		// _labelDecoding
		// 
		this._labelDecoding.AutoSize = true;
		this._labelDecoding.Location = new System.Drawing.Point(13, 21);
		this._labelDecoding.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this._labelDecoding.Name = StringLookup.Get("", 60669);
		this._labelDecoding.Size = new System.Drawing.Size(108, 20);
		this._labelDecoding.TabIndex = 49;
		this._labelDecoding.Text = StringLookup.Get("", 58254);
		// 
		// _comboDecoding
		// 
		this._comboDecoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this._comboDecoding.FormattingEnabled = true;
		this._comboDecoding.Location = new System.Drawing.Point(135, 17);
		this._comboDecoding.Margin = new System.Windows.Forms.Padding(4);
		this._comboDecoding.Name = StringLookup.Get("", 61646);
		this._comboDecoding.Size = new System.Drawing.Size(202, 28);
		this._comboDecoding.Sorted = true;
		this._comboDecoding.TabIndex = 48;
		this._toolTip.SetToolTip(this._comboDecoding, StringLookup.Get("", 60377));
		// 
		// ScanSettingsForm
		// 
		this.AcceptButton = this._buttonOK;
		this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.CancelButton = this._buttonCancel;
		this.ClientSize = new System.Drawing.Size(804, 633);
		this.Controls.Add(this._tabControl);
		this.Controls.Add(this._buttonReset);
		this.Controls.Add(this._buttonCancel);
		this.Controls.Add(this._buttonOK);
		this.Margin = new System.Windows.Forms.Padding(4);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = StringLookup.Get("", 59214);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = StringLookup.Get("", 59214);
		this.Shown += new System.EventHandler(this.ScanSettingsForm_Shown);
		this._groupOrientation.ResumeLayout(false);
		this._groupOrientation.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this._imageOver)).EndInit();
		this._groupScanArea.ResumeLayout(false);
		this._groupScanArea.PerformLayout();
		this._tabControl.ResumeLayout(false);
		this._tabGeneral.ResumeLayout(false);
		this._tabGeneral.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this._numericAccuracyVsSpeed)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this._numericPercents)).EndInit();
		this._groupPDF.ResumeLayout(false);
		this._groupPDF.PerformLayout();
		this._tabImageProcessing.ResumeLayout(false);
		this._tabImageProcessing.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this._numericGamma)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this._numericScaleFactor)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this._numericContrast)).EndInit();
		this._tabReading.ResumeLayout(false);
		this._tabReading.PerformLayout();
		this._tabEncoding.ResumeLayout(false);
		this._tabEncoding.PerformLayout();
		this.ResumeLayout(false);
	}
}
