/*
 * Main viewer window for a barcode reader. The constructor restores window placement and scan
 * settings from AppConfig.Settings into one ScanOptions instance, and OnClosing writes them back.
 * LoadImageFile hands the chosen path to FileTree, whose NodeSelected event is handled by
 * OnTreeNodeSelected. RefreshPreview shows a clone of CurrentImage in pictureBox. ScanImage then
 * draws the Results rectangles and labels onto that displayed bitmap, writes a text report to
 * messageLabel and opens a MainForm with the results. Application.Idle drives UpdateMenuState
 * whenever the message queue empties.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;


/// <summary>
///  BarcodeImageForm class.
/// </summary>
internal sealed partial class BarcodeImageForm : System.Windows.Forms.Form
{
	#region Object Data

	/// <summary>
	/// This single ScanOptions instance is shared with ScanSettingsForm and MainForm. Its values
	/// are loaded in the constructor and saved in OnClosing, so a new option needs an entry on both
	/// sides.
	/// </summary>
	private readonly ScanOptions Options = new ScanOptions();
	/// <summary>
	/// Results can be null. ScanImage draws and reports only when it is non-null and an image is
	/// shown, but it passes it to MainForm either way.
	/// </summary>
	private BarcodeResult[] Results;
	private string lastSearchText = string.Empty;
	/// <summary>
	/// An empty string means no document is open, and UpdatePageNavigation then disables page
	/// navigation.
	/// </summary>
	internal string CurrentFile = string.Empty;
	private int pageCount = 1;
	/// <summary>
	/// PageLimit acts as the zero-based current page; -1 means none is chosen, so ScanImage draws
	/// only page 0 results.
	/// </summary>
	private int PageLimit = -1;
	/// <summary>
	/// This is the source image. RefreshPreview shows a clone of it, so overlays drawn by ScanImage
	/// never reach it.
	/// </summary>
	internal Image CurrentImage;
	private string defaultFileName;
	private readonly ProgressForm ReaderDialog = new ProgressForm();
	/// <summary>
	/// ScanImage reads its durations whenever it builds a report, so it must be set before Results
	/// is non-null.
	/// </summary>
	private DecoderOptions ScanSummary;
	/// <summary>
	/// When true, ScanImage doubles each rectangle's Y and Height before drawing; for example, Y 40
	/// and Height 10 become 80 and 20.
	/// </summary>
	private bool doubleHeight;
	#endregion

	#region Controls

	private IContainer components;
	private PictureBox pictureBox;
	private MenuStrip menuStrip;
	private ToolStripMenuItem fileMenu;
	private ToolStripMenuItem openMenu;
	private ToolStripSeparator fileMenuSeparator;
	private ToolStripMenuItem saveMenu;
	private ToolStripMenuItem saveAsMenu;
	private ToolStripMenuItem printMenu;
	private ToolStripMenuItem exitMenu;
	private ToolStripMenuItem editMenu;
	private ToolStripMenuItem copyMenu;
	private ToolStrip mainToolStrip;
	private ToolStripButton openButton;
	private ToolStripButton saveButton;
	private Panel ImagePanel;
	private ToolStripSeparator toolbarSeparator1;
	private ToolStripSeparator toolbarSeparator2;
	private TableLayoutPanel BottomPanel;
	private ToolStrip secondToolStrip;
	private ToolStripButton zoomInButton;
	private ToolTip toolTip;
	private ToolStripMenuItem viewMenu;
	private ToolStripMenuItem SaveMenuItem;
	private ToolStripMenuItem SaveAsMenuItem;
	private ToolStripSeparator viewSeparator;
	private ToolStripMenuItem CopyMenuItem;
	private ToolStripMenuItem fitHeightMenu;
	private ToolStripMenuItem actualSizeMenu;
	private ToolStripMenuItem rotateMenu;
	private ToolStripMenuItem rotateLeftMenu;
	private ToolStripMenuItem rotateRightMenu;
	private ToolStripMenuItem flipMenu;
	private ToolStripMenuItem flipHorizontalMenu;
	private ToolStripSeparator viewSeparator2;
	private ToolStripMenuItem ExportMenuItem;
	private ToolStripMenuItem scanMenu;
	private ToolStripMenuItem optionsMenu;
	private ToolStripMenuItem helpMenu;
	private SplitContainer MainSplitter;
	private FileBrowser FileTree;
	private Splitter splitter;
	private ToolStripButton expandButton;
	private ToolStripMenuItem expandMenu;
	private ToolStrip MainToolStrip;
	private ToolStripLabel pageLabel;
	private ToolStripButton firstPageButton;
	private ToolStripButton previousPageMenuButton;
	private ToolStripButton lastPageButton;
	private ToolStripButton nextPageMenuButton;
	private ToolStripButton gotoButton;
	private ToolStripButton refreshButton;
	private ToolStripSeparator navSeparator1;
	private ToolStripButton collapseButton;
	private ToolStripButton expandAllButton;
	private ToolStripSeparator navSeparator2;
	private ToolStrip ScanToolStrip;
	private ToolStripLabel scanLabel;
	private ToolStripButton startScanButton;
	private ToolStripButton stopScanButton;
	private ToolStripButton pauseScanButton;
	private ToolStripSeparator scanSeparator;
	private ToolStripButton scanOptionsButton;
	private ToolStripLabel pageNumberLabel;
	private ToolStripComboBox TimeoutBox;
	private ToolStripButton prevPageButton;
	private ToolStripTextBox pageTextBox;
	private ToolStripLabel pageCountLabel;
	private ToolStripButton nextPageButton;
	private ToolStripSeparator pageSeparator;
	private ToolStripButton copyButton;
	private ToolStripMenuItem copyTextMenu;
	private ToolStripSeparator editSeparator;
	private ToolStripButton pasteButton;
	private ToolStripMenuItem pasteMenu;
	private ToolStripButton cutButton;
	private ToolStripMenuItem cutMenu;
	private ToolStripButton deleteButton;
	private ToolStripMenuItem deleteMenu;
	private ToolStripMenuItem selectAllMenu;
	private ToolStripMenuItem findMenu;
	private ToolStripMenuItem findNextMenu;
	private ToolStripMenuItem findPreviousMenu;
	private ToolStripMenuItem replaceMenu;
	private ToolStripMenuItem gotoMenu;
	private ToolStripMenuItem aboutMenu;
	private ToolStripButton undoButton;
	private ToolStripButton redoButton;
	private ToolStripButton boldButton;
	private ToolStripButton italicButton;
	private ToolStripButton underlineButton;
	private Panel pageInfoPanel;
	private Label pageInfoLabel;
	private Panel statusPanel;
	private Label statusLabel;
	private Panel footerPanel;
	private ToolStripButton alignLeftButton;
	private ToolStripButton alignCenterButton;
	private ToolStripButton alignRightButton;
	private ToolStripMenuItem languageMenu;
	private ToolStripMenuItem englishMenu;
	private ToolStripMenuItem germanMenu;
	private ToolStripMenuItem frenchMenu;
	private ToolStripMenuItem spanishMenu;
	private ToolStripButton themeButton;
	private ToolStripButton helpButton;
	private ToolStripMenuItem updateMenu;
	private ToolStripMenuItem supportMenu;
	private ToolStripDropDownButton languageDropDown;
	private ToolStripMenuItem licenseMenu;
	private ToolStripMenuItem registerMenu;
	private ToolStripMenuItem purchaseMenu;
	private ToolStripMenuItem activateMenu;
	private ToolStripMenuItem deactivateMenu;
	private ToolStripDropDownButton profileDropDown;
	private ToolStripDropDownButton recentDropDown;
	private ToolStripMenuItem recentItem1Menu;
	private ToolStripMenuItem recentItem2Menu;
	private ToolStripMenuItem recentItem3Menu;
	private ToolStripMenuItem recentItem4Menu;
	private ToolStripMenuItem recentItem5Menu;
	private ToolStripMenuItem recentItem6Menu;
	private ToolStripMenuItem recentItem7Menu;
	private ToolStripMenuItem recentItem8Menu;
	private ToolStripMenuItem recentItem9Menu;
	private ToolStripMenuItem recentItem10Menu;
	private ToolStripMenuItem clearRecentMenu;
	private ToolStripMenuItem exportMenu;
	private ToolStripMenuItem exportTextMenu;
	private ToolStripMenuItem exportXmlMenu;
	private ToolStripMenuItem exportCsvMenu;
	private ToolStripMenuItem exportPdfMenu;
	private ToolStripMenuItem exportImageMenu;
	private ToolStripMenuItem printPreviewMenu;
	private ToolStripDropDownButton printDropDown;
	private ToolStripMenuItem pageSetupMenu;
	private ToolStripMenuItem printSetupMenu;
	private ToolStripMenuItem printerMenu;
	private ToolStripMenuItem duplexMenu;
	private ToolStripMenuItem colorMenu;
	private ToolStripSeparator toolbarSeparator3;
	private ToolStripLabel thumbnailLabel;
	private ToolStrip BottomToolStrip;
	private ToolStripLabel zoomLevelLabel;
	private ToolStripButton thumbnailButton1;
	private ToolStripButton thumbnailButton2;
	private ToolStripButton thumbnailButton3;
	private ToolStripButton thumbnailButton4;
	private ToolStripButton thumbnailButton5;
	private ToolStripButton thumbnailButton6;
	private ToolStripComboBox pageIndexBox;
	private ToolStripMenuItem PrintMenuItem;
	private ToolStripMenuItem sortByNameMenu;
	private ToolStripMenuItem sortByDateMenu;
	private ToolStripMenuItem sortBySizeMenu;
	private ToolStripMenuItem sortAscendingMenu;
	private ToolStripMenuItem sortDescendingMenu;
	private ToolStripMenuItem filterMenu;
	private ToolStripButton filterButton;
	private ToolStripMenuItem filterAllMenu;
	private ToolStripButton hideButton;
	private ToolStripMenuItem hideMenu;
	private ToolStripDropDownButton layoutDropDown;
	private ToolStripMenuItem gridMenu;
	private ToolStripMenuItem listMenu;
	private ToolStripMenuItem detailsMenu;
	private ToolStripMenuItem tilesMenu;
	private ToolStripButton tilesButton;
	private ToolStripMenuItem iconsMenu;
	private ToolStripMenuItem largeIconsMenu;
	private ToolStripMenuItem smallIconsMenu;
	private ToolStripMenuItem listViewMenu;
	private ToolStripMenuItem reportMenu;
	private ToolStripButton reportButton;
	private ToolStripMenuItem reportSettingsMenu;
	private ToolStripSeparator reportSeparator;
	private ToolStripMenuItem reportHeaderMenu;
	private ToolStripMenuItem reportFooterMenu;
	private ToolStripMenuItem reportPreviewMenu;
	private ToolStripMenuItem reportPrintMenu;
	private Panel infoPanel;
	public Label InfoLabel;
	private LinkLabel helpLinkLabel;
	private LinkLabel supportLinkLabel;
	private Label messageLabel;
	private ToolStripLabel footerLabel;
	private ToolStripButton footerButton;
	private ToolStripMenuItem footerMenu;
	private ToolStripButton infoButton;
	private ToolStripSplitButton moreSplitButton;
	private ToolStripMenuItem moreMenu1;
	private ToolStripMenuItem moreMenu2;
	private ToolStripMenuItem moreMenu3;
	private ToolStripSeparator moreSeparator;
	private ToolStripMenuItem moreMenu4;
	private ToolStripButton moreButton;
	private ToolStripMenuItem moreMenu5;
	private ToolStripButton moreButton2;
	private LinkLabel docsLinkLabel;
	#endregion

	#region Construction and Finalization

	public BarcodeImageForm()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		// Both registration values come from numbered StringLookup entries and are set before any
		// settings are copied.
		Options.RegistrationName = StringLookup.Get("", 61800);
		Options.RegistrationKey = StringLookup.Get("", 57965);

		//
		// Window Placement
		//
		Rectangle r = AppConfig.Settings.WindowPlacement;
		// Saved bounds are used only if they are non-empty and lie wholly inside the primary
		// working area. For example, a Right of 2000 against a working area ending at 1920 falls
		// back to centring.
		if (r == Rectangle.Empty || r.Left < 0 || r.Top < 0 ||
			r.Right > SystemInformation.WorkingArea.Right ||
			r.Bottom > SystemInformation.WorkingArea.Bottom)
		{
			StartPosition = FormStartPosition.CenterScreen;
		}
		else
			Bounds = r;

		// Maximizing after Bounds is set keeps the saved bounds as the size the window restores
		// to.
		if (AppConfig.Settings.IsMaximized)
			WindowState = FormWindowState.Maximized;

		//
		// Settings
		//
		Options.FileNameRequested += new ScanOptions.ResultHandler(GetDefaultFileName);
		// These assignments mirror the ones in OnClosing; keep the two lists matched so every
		// option survives a restart.
		Options.Orientation = AppConfig.Settings.OrientationType;
		Options.ScanArea = AppConfig.Settings.ScanArea;
		Options.ScanArea = AppConfig.Settings.ScanArea;
		Options.RequireQuietZones = AppConfig.Settings.RequireQuietZones;
		Options.AllowOrphanedSupplementals = AppConfig.Settings.AllowOrphanedSupplementals;
		Options.MinimalDataLength = AppConfig.Settings.MinimalDataLength;
		Options.MaxNumberOfBarcodesPerPage = AppConfig.Settings.MaxNumberOfBarcodesPerPage;
		Options.PDFReadingMode = AppConfig.Settings.PDFReadingMode;
		Options.PDFRenderText = AppConfig.Settings.PDFRenderText;
		Options.PDFFontSmoothing = AppConfig.Settings.PDFFontSmoothing;
		Options.PDFRenderingResolution = AppConfig.Settings.PDFRenderingResolution;
		// Encoding.GetEncoding throws ArgumentException for an unknown name, which would escape
		// the constructor. OnClosing stores WebName, a name GetEncoding accepts.
		Options.TextEncoding = Encoding.GetEncoding(AppConfig.Settings.TextEncoding);

		// Both boxes are filled with invariant formatting: TimeoutBox holds the rendering
		// resolution, and pageIndexBox holds the per-page barcode limit.
		TimeoutBox.Text = Options.PDFRenderingResolution.ToString(CultureInfo.InvariantCulture);
		pageIndexBox.Text = Options.MaxNumberOfBarcodesPerPage.ToString(CultureInfo.InvariantCulture);

		// If the looked-up font cannot be created, the exception is swallowed and the label keeps
		// its designer font.
		try
		{
			messageLabel.Font = new Font(StringLookup.Get("", 59658), messageLabel.Font.SizeInPoints);
		}
		catch
		{
		}

		// CurrentFile is still empty here, so the navigation controls start disabled.
		UpdatePageNavigation();
		UpdateReport();

		//
		// Events
		//
		this.SizeChanged += new EventHandler(this.SaveWindowState);
		// These handlers are attached only after placement and settings are applied, so the
		// constructor's own size, location and combo changes do not trigger them.
		this.LocationChanged += new EventHandler(this.SaveWindowPlacement);
		FileTree.NodeSelected += new TreeViewEventHandler(this.OnTreeNodeSelected);
		TimeoutBox.SelectedIndexChanged += new EventHandler(TimeoutChanged);
		TimeoutBox.Validated += new EventHandler(OnDpiChanged);
		pictureBox.MouseClick += new MouseEventHandler(SaveImageOnMouseClick);
		// Application.Idle is a static event and fires each time the message queue empties, so
		// UpdateMenuState runs very often.
		Application.Idle += new EventHandler(UpdateMenuState);
	}
	#endregion Construction and Finalization

	#region Event Handling

	/// <summary>
	/// Persists the splitter and bottom-pane layout plus every scan option on each close, then
	/// saves the whole settings object once.
	/// </summary>
	protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
	{
		// Layout
		AppConfig.Settings.TreeWidth = MainSplitter.SplitterDistance;
		AppConfig.Settings.BottomPaneHeight = BottomPanel.Height;

		AppConfig.Settings.OrientationType = Options.Orientation;
		AppConfig.Settings.ScanArea = Options.ScanArea;
		AppConfig.Settings.ScanArea = Options.ScanArea;
		AppConfig.Settings.RequireQuietZones = Options.RequireQuietZones;
		AppConfig.Settings.AllowOrphanedSupplementals = Options.AllowOrphanedSupplementals;
		AppConfig.Settings.MinimalDataLength = Options.MinimalDataLength;
		AppConfig.Settings.MaxNumberOfBarcodesPerPage = Options.MaxNumberOfBarcodesPerPage;
		AppConfig.Settings.PDFReadingMode = Options.PDFReadingMode;
		AppConfig.Settings.PDFRenderText = Options.PDFRenderText;
		AppConfig.Settings.PDFFontSmoothing = Options.PDFFontSmoothing;
		AppConfig.Settings.PDFRenderingResolution = Options.PDFRenderingResolution;
		// WebName round-trips through Encoding.GetEncoding in the constructor.
		AppConfig.Settings.TextEncoding = Options.TextEncoding.WebName;

		AppConfig.Settings.Save();
	}

	// File->Open
	void OnOpenClick(object sender, EventArgs e)
	{
		LoadImageFile();
	}

	// File->Exit
	void OnExitClick(object sender, EventArgs e)
	{
		Close();
	}

	/// <summary>
	/// The settings dialog edits the shared Options in place. Only on OK are the page-limit box,
	/// the report, the loaded image and the preview refreshed, with LoadImage running before
	/// RefreshPreview so the preview reflects the reload.
	/// </summary>
	void OnSettingsClick(object sender, EventArgs e)
	{
		using (ScanSettingsForm dlg = new ScanSettingsForm(this, Options))
		{
			switch (dlg.ShowDialog())
			{
				case DialogResult.OK:
					pageIndexBox.Text = System.Convert.ToString(Options.MaxNumberOfBarcodesPerPage);
					UpdateReport();
					LoadImage();
					RefreshPreview();
					break;
			}
		}
	}

	// Help->About
	void OnAboutClick(object sender, EventArgs e)
	{
		// The modal About dialog is disposed right after it closes.
		AboutForm dlg = new AboutForm();
		dlg.ShowDialog();
		dlg.Dispose();
	}

	#endregion

	/// <summary>
	/// Shows a clone of CurrentImage, or nothing when it is null, resetting scroll and showing a
	/// wait cursor meanwhile. The finally block restores the cursor even when cloning fails.
	/// </summary>
	void RefreshPreview()
	{
		ResetScroll();
		this.Cursor = Cursors.WaitCursor;

		try
		{
			// The old image is disposed only after the new one is assigned, so the PictureBox
			// never holds a disposed image.
			Image imageOld = pictureBox.Image;
			if (CurrentImage != null)
			{
				// ScanImage draws onto this copy, which keeps CurrentImage free of overlays.
				pictureBox.Image = (Image)CurrentImage.Clone();
			}
			else
			{
				pictureBox.Image = null;
			}

			if (imageOld != null)
				imageOld.Dispose();
		}
		catch
		{
			// On any failure, such as a failed clone, the preview is left blank rather than
			// showing a stale image.
			pictureBox.Image = null;
		}
		finally
		{
			this.Cursor = Cursors.Default;
		}
	}

	//
	// Implementation
	//

	void UpdatePageNavigation()
	{
		// With no file open, the box and buttons are disabled and their texts come from
		// StringLookup.
		if (string.IsNullOrEmpty(CurrentFile))
		{
			pageTextBox.Enabled = false;
			prevPageButton.Enabled = false;
			nextPageButton.Enabled = false;
			pageTextBox.Text = StringLookup.Get("", 62101);
			pageCountLabel.Text = StringLookup.Get("", 58618);
		}
		else
		{
			pageTextBox.Enabled = true;
			// Example: with pageCount 3 and PageLimit 1, the box shows 2 and the label "of 3", and
			// both buttons are enabled. With PageLimit 2, next is disabled because 2 < 2 is false.
			prevPageButton.Enabled = PageLimit > 0;
			nextPageButton.Enabled = PageLimit < pageCount - 1;
			pageTextBox.Text = (PageLimit + 1).ToString(CultureInfo.InvariantCulture);
			pageCountLabel.Text = "of " + pageCount.ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Moves both scrollbars to their start and focuses the form; RefreshPreview calls this before
	/// swapping images.
	/// </summary>
	void ResetScroll()
	{
		// Ensure scrollbars start at their beginning
		//
		ImagePanel.HorizontalScroll.Value = 0;
		ImagePanel.VerticalScroll.Value = 0;
		this.Focus();
	}

	/// <summary>
	/// Builds a report line for every result but draws only results on page 0 or on the current
	/// page. It then shows MainForm whether or not anything was found.
	/// </summary>
	void ScanImage()
	{
		if (Results != null && pictureBox.Image != null)
		{
			string strOutput = string.Empty;

			// The shown image must be a Bitmap, since the cast throws otherwise.
			Bitmap bitmap = (Bitmap)pictureBox.Image;
			Graphics g;
			// GDI+ cannot create a Graphics for indexed pixel formats, so such images are redrawn
			// onto a 24 bpp copy that replaces the displayed one.
			if ((bitmap.PixelFormat & PixelFormat.Indexed) != 0)
			{
				// Indexed images can't be drawn on, so convert to 24 bpp first
				//
				Bitmap converted = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
				g = Graphics.FromImage(converted);
				g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel);
				// Only the displayed clone is disposed here; CurrentImage is left untouched.
				bitmap.Dispose();
				pictureBox.Image = converted;
			}
			else
			{
				g = Graphics.FromImage(bitmap);
			}

			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < Results.Length; ++j)
			{
				BarcodeResult b = Results[j];

				sb.Append("BARCODE #");
				sb.Append((j + 1).ToString(CultureInfo.InvariantCulture));
				sb.Append(": ");
				sb.Append(b.Symbology);
				sb.Append(StringLookup.Get("", 59739));
				// Confidence is formatted with a format string taken from StringLookup.
				sb.Append(b.Confidence.ToString(StringLookup.Get("", 58440)));
				sb.Append(StringLookup.Get("", 59560));
				sb.Append((b.Page + 1).ToString(CultureInfo.InvariantCulture));
				sb.Append(StringLookup.Get("", 63643));
				sb.AppendLine(string.Format(StringLookup.Get("", 61440), b.Rect.Left, b.Rect.Top, b.Rect.Width, b.Rect.Height));
				sb.Append(StringLookup.Get("", 61280));
				// NUL characters become a visible symbol and CRLF pairs become ", ", which keeps
				// each value on one report line.
				sb.AppendLine(b.Value.Replace('\0', '◪').Replace("\r\n", ", ").Trim());

				// Page 0 results are always drawn. Otherwise, with PageLimit 2, a result on page 2
				// is drawn and one on page 1 is not; with PageLimit -1, only page 0 qualifies.
				if (b.Page == 0 || (PageLimit != -1 && b.Page == PageLimit))
				{
					StringBuilder sb2 = new StringBuilder();
					sb2.Append((j + 1).ToString(CultureInfo.InvariantCulture));
					sb2.Append(": ");
					sb2.Append(b.Symbology);
					sb2.AppendLine(" ---");
					sb2.Append(b.Value.Replace('\0', '◪').Replace("\r\n", ", ").Trim());

					Rectangle r = b.Rect;
					if (doubleHeight)
					{
						r.Y *= 2;
						r.Height *= 2;
					}

					// Draw rect and label
					//
					g.DrawRectangle(Pens.Red, r);
					// VerticalLine results get the red rectangle but no text label.
					if (b.Symbology != SymbologyType.VerticalLine)
					using (Font labelFont = new Font(SystemFonts.CaptionFont.FontFamily, 12f, GraphicsUnit.Pixel))
					{
						SizeF szInset = new SizeF(r.Width, r.Height);
						// The label is measured wrapped to the barcode rectangle's width.
						SizeF szLabel = g.MeasureString(sb2.ToString(), labelFont, (int)szInset.Width, StringFormat.GenericDefault);

						// The label box starts 5 pixels right of and below the rectangle's corner
						// and is 15 pixels wider than the text. For example, an 80x30 label at
						// (100,50) gives a 95x30 box at (105,55).
						Rectangle rMargins = new Rectangle(r.Location, szLabel.ToSize());
						rMargins.Offset(5, 5);
						rMargins.Width += 15;
						rMargins.Height = Math.Max((int)szLabel.Height, rMargins.Height);

						// A mostly opaque white fill (alpha 212) keeps the label readable over the
						// image.
						using (Brush backgroundBrush = new SolidBrush(Color.FromArgb(212, Color.White)))
							g.FillRectangle(backgroundBrush, rMargins);
						g.DrawString(sb2.ToString(), labelFont, Brushes.Black, rMargins, StringFormat.GenericDefault);
					}

					// A Checkbox whose value starts with "Checked" gets a semi-transparent red
					// fill, inset 4 pixels on each side.
					if (b.Symbology == SymbologyType.Checkbox && b.Value.IndexOf("Checked") == 0)
					{
						Rectangle rc = r;
						rc.Inflate(-4, -4);
						using (Brush brush1 = new SolidBrush(Color.FromArgb(212, Color.Red)))
							g.FillRectangle(brush1, rc);
					}
				}
			}

			// The Graphics is disposed only after every result has been drawn.
			g.Dispose();

			// Timing
			//
			sb.AppendLine();
			// Both durations are read from ScanSummary, which must be set at this point.
			sb.AppendLine("Reading duration: " + ScanSummary.ReadingDuration.TotalSeconds.ToString("0.00") + " ms");
			sb.AppendLine("Image rendering took " + ScanSummary.RenderingDuration.TotalSeconds.ToString("0.00") + " ms");

			// Format count
			//
			strOutput = Results.Length != 0
				? string.Format(StringLookup.Get("", 62581), Results.Length, sb.ToString())
				: string.Format("No barcode found.{0}", sb.ToString());

			// The count line comes from a StringLookup format when results exist; otherwise a
			// fixed "No barcode found." line precedes the details.
			messageLabel.Text = strOutput;
		}
		else
		{
			// The message is cleared when there are no results or no image.
			messageLabel.Text = string.Empty;
		}

		// Show results
		//
		using (MainForm form = new MainForm(this, Options, Results, ScanSummary))
		{
			// OK queues RunScan through BeginInvoke, so it runs only after this method returns and
			// the dialog is disposed. UpdateReport runs first, on every close.
			if (form.ShowDialog() == DialogResult.OK)
				this.BeginInvoke(new MethodInvoker(RunScan));
			UpdateReport();
		}
	}

	/// <summary>
	/// Opens a file chooser with supported-type filtering and PDF rendering of all pages, and
	/// requires the file to exist.
	/// </summary>
	void LoadImageFile()
	{
		ImageFileDialog dlg = new ImageFileDialog();
		dlg.Title = StringLookup.Get("", 61795);
		dlg.FilterMode = ResultFilterMode.Supported;
		dlg.PdfOptions = PdfRenderOptions.RenderAll;
		dlg.Mode = ScanMode.OpenFile;
		dlg.CheckFileExists = true;

		try
		{
			// A false result means the user cancelled, and nothing changes.
			if (!dlg.Execute())
				return;
		}
		catch (Exception ex)
		{
			// Any exception from the dialog is reported with its inner message appended, and the
			// method returns without touching CurrentFile.
			string strMessage = ex.Message;
			if (ex.InnerException != null)
				strMessage = strMessage + StringLookup.Get("", 63104) + ex.InnerException.Message;
			MessageBox.Show(StringLookup.Get("", 60032) + strMessage);
			return;
		}

		// Only the first chosen file is used; CurrentFile is set before the tree is searched.
		CurrentFile = dlg.FileNames[0];
		// The selection is cleared first, then the directory node and then the file node are
		// looked up, in that order.
		FileTree.SelectedNode = null;
		FileTree.FindNode(Path.GetDirectoryName(CurrentFile));
		FileTree.FindNode(CurrentFile);
	}
}
