/*
 * Handles resetting the reader options, opening external links, exporting the preview image and
 * the results, and entering a license. HasCustomOptions and ResetOptions use the same set of
 * default option values, so the first reports true exactly when any option differs from what the
 * second assigns. Each export handler builds a suggested name from the current file and shows a
 * save dialog. On OK it passes the chosen path to the matching save method on Options. EditLicense
 * writes the entered name and key into the application settings and then refreshes the title.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>
/// Main view dialog
/// </summary>
internal sealed partial class BarcodeImageForm : Form
{
	public bool HasCustomOptions()
	{
		// Each term compares one option with the value ResetOptions assigns, so any option added
		// to one method has to be added to the other with the same default, or the dialog will
		// report custom options right after a reset.
		if ( Options.MaxNumberOfBarcodesPerPage > 0 ||
			Options.Orientation != Bytescout.BarCodeReader.OrientationType.Default ||
			Options.HeuristicMode ||
			Options.ScanArea != Bytescout.BarCodeReader.ScanAreaType.WholePage ||
			Options.MinimalDataLength > 0 || Options.MaxLength > 0 ||
			Options.ImageProcessingFilters.Count > 0 ||
			Options.PDFReadingMode != Bytescout.BarCodeReader.PDFReadingMode.RenderPDF ||
			Options.PDFRenderingResolution != 300 ||
			!Options.AutoContrast || !Options.AutoRotate ||
			!Options.VerifyChecksum || Options.AllowIncomplete ||
			Options.ColorConversion != Bytescout.BarCodeReader.ColorConversionMode.ImageBlocks ||
			!Options.TextEncoding.Equals( Encoding.GetEncoding( 28591 ) ) )
			return true;

		return false;
	}

	public void ResetOptions()
	{
		// This is captured before the reset because the old resolution is lost once it is set back
		// to 300, and only a resolution change triggers the reload below.
		bool changed = ( Options.PDFRenderingResolution != 300 );

		Options.MaxNumberOfBarcodesPerPage = 0;
		pageIndexBox.Text = StringLookup.Get( "", 59413 );

		Options.Orientation = Bytescout.BarCodeReader.OrientationType.Default;
		Options.HeuristicMode = false;

		Options.ScanArea = Bytescout.BarCodeReader.ScanAreaType.WholePage;
		Options.MinimalDataLength = 0;
		Options.MaxLength = 0;

		Options.PDFReadingMode = Bytescout.BarCodeReader.PDFReadingMode.RenderPDF;
		Options.PDFRenderingResolution = 300;
		TimeoutBox.Text = StringLookup.Get( "", 58113 );

		Options.AutoContrast = true;
		Options.AutoRotate = true;

		Options.VerifyChecksum = true;
		Options.AllowIncomplete = false;

		Options.ImageProcessingFilters.Clear();

		Options.ColorConversion = Bytescout.BarCodeReader.ColorConversionMode.ImageBlocks;
		Options.TextEncoding = Encoding.GetEncoding( 28591 );

		// The report is refreshed on every reset, while the image reload and preview refresh run
		// only when the rendering resolution actually changed, e.g. from 150 to 300.
		UpdateReport();
		if ( changed ) {
			LoadImage();
			RefreshPreview();
		}

		// Shows the per-page barcode limit as text, which after the reset is always "0".
		pageIndexBox.Text = Options.MaxNumberOfBarcodesPerPage.ToString();
	}

	private void OnResetLinkClicked( object sender, LinkLabelLinkClickedEventArgs args )
	{
		ResetOptions();
	}

	private void GetDefaultFileName( object sender, out string fileName )
	{
		// The first call builds the name from the current file's name and caches it, and every
		// later call returns the cached name even if CurrentFile has since changed.
		if ( defaultFileName == null )
			fileName = FileNameHelper.Build( Path.GetFileName(CurrentFile), StringLookup.Get( "", 61249 ) );
		else
			fileName = defaultFileName;

		defaultFileName = fileName;
	}

	private void OpenProductLink( object sender, EventArgs args )
	{
		Process p = new Process();
		p.StartInfo.FileName = StringLookup.Get( "", 57670 );

		// Shell execution lets the shell open the target through its registered handler instead of
		// starting it as an executable, and any failure is shown to the user rather than
		// propagated.
		p.StartInfo.UseShellExecute = true;

		try {
			p.Start();
		} catch( Exception e ) {
			MessageBox.Show( e.Message, ProductName );
		}
	}

	private void OpenSupportLink( object sender, EventArgs args )
	{
		Process p = new Process();
		p.StartInfo.FileName = StringLookup.Get( "", 59283 );

		// Uses the same launch pattern as the product link, with a different target.
		p.StartInfo.UseShellExecute = true;

		try {
			p.Start();
		} catch( Exception e ) {
			MessageBox.Show( e.Message, ProductName );
		}
	}

	private void OpenTutorialLink( object sender, EventArgs args )
	{
		Process p = new Process();
		p.StartInfo.FileName = StringLookup.Get( "", 59773 );

		// Uses the same launch pattern as the product link, with a different target.
		p.StartInfo.UseShellExecute = true;

		try {
			p.Start();
		} catch( Exception e ) {
			MessageBox.Show( e.Message, ProductName );
		}
	}

	private void OpenWebLink( object sender, EventArgs args )
	{
		// Uses the same shell launch, written as an object initializer.
		Process p = new Process {
			StartInfo = {
				FileName = StringLookup.Get( "", 62142 ),
				UseShellExecute = true,
			}
		};

		try {
			p.Start();
		} catch( Exception e ) {
			MessageBox.Show( e.Message, ProductName );
		}
	}

	private void SaveImageOnMouseClick( object sender, MouseEventArgs args )
	{
		if ( CurrentImage == null )
			return;

		// Acts only on a right click with Shift, Control and Alt all held, because the mask keeps
		// just those three bits and requires all of them, so e.g. Shift+Control alone does
		// nothing.
		if ( args.Button == MouseButtons.Right && ( ModifierKeys & ( Keys.Shift | Keys.Control | Keys.Alt ) ) == ( Keys.Shift | Keys.Control | Keys.Alt ) ) {
			SaveFileDialog dlg = new SaveFileDialog {
				Title = StringLookup.Get( "", 60075 ),
				DefaultExt = StringLookup.Get( "", 61578 ),
				FileName = StringLookup.Get( "", 63116 ),
				Filter = StringLookup.Get( "", 60488 ),
			};

			if ( dlg.ShowDialog() == DialogResult.OK ) {
				// The image is saved from a copy as PNG whatever extension the user chose, and the
				// file is then opened with its default handler; the copy is disposed in finally
				// even if saving or opening throws.
				Bitmap bmp = Options.CopyBitmap((Bitmap)CurrentImage, true);
				try {
					bmp.Save(dlg.FileName, ImageFormat.Png);
					Process.Start(dlg.FileName);
				} finally {
					if ( bmp != null )
						( (IDisposable)bmp ).Dispose();
				}
			}

			dlg.Dispose();
		}
	}

	private void ExportToTextFile( object sender, EventArgs args )
	{
		if ( Results.Length == 0 )
			MessageBox.Show( StringLookup.Get( "", 59333 ) );

		// The suggested name is the current file name without its extension plus a suffix, e.g.
		// scan.pdf gives scan_Script.
		string f = Path.GetFileNameWithoutExtension( CurrentFile ) + "_Script";
		SaveFileDialog dlg = new SaveFileDialog {
			Title = StringLookup.Get( "", 59997 ),
			DefaultExt = StringLookup.Get( "", 57660 ),
			FileName = f,
			Filter = StringLookup.Get( "", 62339 ),
		};

		if ( dlg.ShowDialog() == DialogResult.OK )
			Options.SaveText( dlg.FileName, true, null );

		dlg.Dispose();
	}

	private void ExportToCsv( object sender, EventArgs args )
	{
		if ( Results.Length == 0 )
			MessageBox.Show( StringLookup.Get( "", 57425 ) );

		string f = Path.GetFileNameWithoutExtension( CurrentFile ) + StringLookup.Get( "", 58761 );
		SaveFileDialog dlg = new SaveFileDialog {
			Title = StringLookup.Get( "", 62476 ),
			DefaultExt = StringLookup.Get( "", 62845 ),
			FileName = f,
			Filter = StringLookup.Get( "", 61345 ),
		};

		// The CSV field separator follows the current culture's list separator, e.g. a comma under
		// en-US and a semicolon under many European cultures.
		if ( dlg.ShowDialog() == DialogResult.OK )
			Options.SaveCsv( dlg.FileName, CultureInfo.CurrentCulture.TextInfo.ListSeparator, StringLookup.Get( "", 58252 ) );

		dlg.Dispose();
	}

	private void ExportToXml( object sender, EventArgs args )
	{
		if ( Results.Length == 0 )
			MessageBox.Show( StringLookup.Get( "", 60178 ) );

		string f = Path.GetFileNameWithoutExtension( CurrentFile ) + StringLookup.Get( "", 60324 );
		SaveFileDialog dlg = new SaveFileDialog {
			Title = StringLookup.Get( "", 57488 ),
			DefaultExt = StringLookup.Get( "", 62485 ),
			FileName = f,
			Filter = StringLookup.Get( "", 57772 ),
		};

		if ( dlg.ShowDialog() == DialogResult.OK )
			Options.SaveXml( dlg.FileName );

		dlg.Dispose();
	}

	private void ExportToJson( object sender, EventArgs args )
	{
		if ( Results.Length == 0 )
			MessageBox.Show( StringLookup.Get( "", 59124 ) );

		string f = Path.GetFileNameWithoutExtension( CurrentFile ) + StringLookup.Get( "", 58126 );
		SaveFileDialog dlg = new SaveFileDialog {
			Title = StringLookup.Get( "", 60512 ),
			DefaultExt = StringLookup.Get( "", 58705 ),
			FileName = f,
			Filter = StringLookup.Get( "", 57887 ),
		};

		if ( dlg.ShowDialog() == DialogResult.OK )
			Options.SaveJson( dlg.FileName );

		dlg.Dispose();
	}

	private void CopySerialToClipboard( object sender, LinkLabelLinkClickedEventArgs args )
	{
		try {
			// SetText throws for an empty string or when another process holds the clipboard, and
			// both cases are ignored so the click never fails visibly.
			Clipboard.SetText( messageLabel.Text );
		} catch { }
	}

	private void EditLicense( object sender, EventArgs args )
	{
		using ( InputDialog dlg = new InputDialog() ) {
			// The stored values prefill the dialog only when both the name and the key are
			// present.
			if ( !string.IsNullOrEmpty( AppConfig.Settings.LicenseName ) && !string.IsNullOrEmpty( AppConfig.Settings.LicenseKey ) ) {
				dlg.FirstText = AppConfig.Settings.LicenseName;
				dlg.SecondText = AppConfig.Settings.LicenseKey;
			}

			if ( dlg.ShowDialog() == DialogResult.OK ) {
				string name = dlg.FirstText.Trim();
				// The key is upper-cased and trimmed before matching, so letter case and
				// surrounding spaces in the input do not affect the check.
				string lk = dlg.SecondText.ToUpper().Trim();

				// License Key
				const string regPat = @"^[A-Z]{4}-[0-3][0-9]{2}[0-9A-Z]{16}$";
				const string regPat2 = @"^([A-Z]{4})-[0-3][0-9]{2}[0-9A-Z]{16}-([0-9]{10})-([0-9]{13})$";

				Match m = Regex.Match( lk, regPat );
				Match m2 = Regex.Match( lk, regPat2 );

				// A key is kept only when it matches one of the patterns and has the checked
				// length; otherwise both name and key are cleared, so a rejected entry also
				// removes any previously stored license.
				if ( (m.Success && lk.Length == 23) || (m2.Success && lk.Length == 33) ) {
					AppConfig.Settings.LicenseName = name;
					AppConfig.Settings.LicenseKey = lk;
				} else {
					AppConfig.Settings.LicenseName = string.Empty;
					AppConfig.Settings.LicenseKey = string.Empty;
				}

				// The title is refreshed after either outcome so it reflects the new license
				// state.
				UpdateTitle();
			}
		}
	}

	public string FormatSummary( bool html, bool addSeparators, bool noURLChecks )
	{
		// Formatting is delegated to Options with a fixed lookup string as its first argument, and
		// the three flags pass through unchanged.
		return Options.FormatResults( StringLookup.Get( "", 61949 ), html, addSeparators, noURLChecks );
	}

	private void ShowAboutDialog( object sender, LinkLabelLinkClickedEventArgs args )
	{
		using ( BarcodeResultForm dlg = new BarcodeResultForm( this ) )
			dlg.ShowDialog( this );
	}

	protected override void Dispose( bool disposing )
	{
		// The designer-created components are released only on explicit disposal, not when called
		// from a finalizer.
		if ( disposing && components != null )
			components.Dispose();

		base.Dispose( disposing );
	}
}
