/*
 * Runs barcode and shape recognition on the file picked in the tree, and keeps the window, title
 * and toolbars in step with that file. Each type handler resets Options.TypeSelector, turns on one
 * type or group, then calls RunScan. RunScan hands Options, CurrentFile and a page index to
 * ReaderDialog, shows it, then reads Results and options back. Selecting a tree node sets
 * CurrentFile and the page state that RunScan relies on, and it loads the image. Window bounds,
 * splitter sizes and the last file are kept in AppConfig.Settings, and OnLoad restores them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

internal sealed partial class BarcodeImageForm : Form
{
	#region Reading initial parameters
	/// <summary>
	/// Runs one recognition pass on CurrentFile with the types set in Options.TypeSelector.
	/// Afterwards it sets Results and ScanSummary, may write the values to a text file, and redraws
	/// the preview.
	/// </summary>
	public void RunScan()
	{
		// A file with one page, or a page count not yet known (0), skips the choice dialog, so
		// PageLimit decides the page.
		bool allPages = false;
		if (pageCount > 1)
		{
			// The dialog is given the text of the selected types. Cancelling returns before
			// Results is cleared, so the earlier results stay on screen.
			using (ChoiceDialog dlg = new ChoiceDialog(Options.TypeSelector.ToString()))
			{
				if (dlg.ShowDialog() == DialogResult.Cancel)
					return;

				// SecondChosen means the user wants every page scanned, not just the one shown.
				allPages = dlg.SecondChosen;
			}
		}

		// Передадим в него все данные
		Results = null;
		// A failure while setting up or showing the reader is only shown as a message. Execution
		// then goes on and reads whatever the dialog holds.
		try
		{
			ReaderDialog.Decoder = Options;
			if (allPages)
			{
				ReaderDialog.FilePath = CurrentFile;
				// A page index of -1 asks the reader for the whole document.
				ReaderDialog.PageIndex = -1;
			}
			else
			{
				ReaderDialog.FilePath = CurrentFile;
				// PageLimit is the page being viewed. After a new file is selected it is -1 until
				// something else changes it.
				ReaderDialog.PageIndex = PageLimit;
			}

			// Открываем его
			ReaderDialog.ShowDialog();
			
		}
		catch (Exception ex)
		{
			MessageBox.Show(ex.Message);
		}

		// Все данные считаем из диалога
		Results = ReaderDialog.Results;
		// The options the dialog reports are kept apart from Options, which stays the input for
		// the next scan.
		ScanSummary = ReaderDialog.Options;

		// When a single page was scanned, each result is stamped with that page number. For
		// example, PageLimit 3 sets Page = 3 on every result. PageLimit 0 or -1 leaves Page as the
		// dialog set it.
		if (!allPages)
		{
			if(PageLimit > 0)
				foreach (BarcodeResult result in Results) result.Page = PageLimit;	
		}

		// The license warning appears after the scan, so the results are still kept and drawn.
		if (Options.LicenseIsInvalid)
		{
			MessageBox.Show(StringLookup.Text("LicenseWarningParser", 59635));
		}

		// Если с шифтом, перевести и записать в файл найденные баркоды
		if ((ModifierKeys & Keys.Shift) == Keys.Shift)
		{
			// ModifierKeys is read when the reader closes, so Shift must be held at that moment,
			// not when the menu item was clicked.
			StringBuilder stringBuilder = new StringBuilder();
			foreach (BarcodeResult result in Results)
			{
				stringBuilder.AppendLine(result.Value);
			}

			if (stringBuilder.Length > 0)
			{
				// The output path is the scanned file's path with a suffix added. Each value goes
				// on its own line, in UTF-16, and any earlier file of that name is overwritten.
				File.WriteAllText(ReaderDialog.FilePath + StringLookup.Text("ImageBarcodesExt", 61190), stringBuilder.ToString(), Encoding.Unicode);
				System.Media.SystemSounds.Beep.Play();
			}
			else
			{
				// Nothing is written when no value was found, so an earlier export file is left as
				// it was.
				MessageBox.Show(StringLookup.Text("InfoNoRecognizedBarcodesImageFile", 63485));
			}
		}

		// Отрисовка на вьюере
		RefreshPreview();
		// ScanImage runs after the preview is refreshed with the new Results.
		ScanImage();
	}

	/// <summary>
	/// Builds the caption from the file name, a separator, and a formatted string holding the
	/// product name, the assembly version and the licensee.
	/// </summary>
	private void UpdateTitle()
	{
		string title = string.IsNullOrEmpty(CurrentFile)
			? ""
			: Path.GetFileName(CurrentFile) + StringLookup.Text("", 59695);

		// Requires the executing assembly to carry an AssemblyProductAttribute, because
		// attributes[0] is read without a check.
		Assembly assembly = Assembly.GetExecutingAssembly();
		object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
		// The default licensee text is replaced only when both LicenseName and LicenseKey are
		// non-empty. A name without a key keeps the default.
		string licensee = StringLookup.Text("", 61127);
		if (!string.IsNullOrEmpty(AppConfig.Settings.LicenseName) && !string.IsNullOrEmpty(AppConfig.Settings.LicenseKey))
		{
			licensee = AppConfig.Settings.LicenseName;
		}

		title += string.Format(StringLookup.Text("", 60981), ((AssemblyProductAttribute)attributes[0]).Product, assembly.GetName().Version, licensee);
		this.Text = title;
	}

	/// <summary>
	/// Restores the saved layout before the form is first shown.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		// Установка ширины дерева
		if (AppConfig.Settings.TreeWidth != -1)
		{
			// -1 means no width was saved, so the designer's splitter position stays.
			MainSplitter.SplitterDistance = AppConfig.Settings.TreeWidth;
		}
		// Установка высоты нижней полоски
		if (AppConfig.Settings.BottomPaneHeight != -1)
		{
			BottomPanel.Height = AppConfig.Settings.BottomPaneHeight;
		}
		// The last file is restored only if the tree still has a node for it; otherwise
		// CurrentFile becomes empty. An empty LastFile leaves CurrentFile as it was.
		if (!string.IsNullOrEmpty(AppConfig.Settings.LastFile))
		{
			TreeNode foundkNode = FileTree.FindNode(AppConfig.Settings.LastFile);

			if (foundkNode != null)
			{
				CurrentFile = AppConfig.Settings.LastFile;
			}
			else
			{
				CurrentFile = string.Empty;
			}
		}

		// The title is built after CurrentFile is settled, so it shows the restored file or no
		// file name.
		UpdateTitle();
	}
	#endregion

	#region Menu event handlers
	// Codabar
	private void SelectCodabar(object sender, EventArgs e)
	{
		// Every type handler follows the same pattern. Reset clears the previous choice so only
		// the types set next are active for this scan, then RunScan starts at once.
		Options.TypeSelector.Reset();
		Options.TypeSelector.Codabar = true;
		RunScan();
	}

	// Code39
	private void SelectCode39(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code39 = true;
		RunScan();
	}

	// Code39Extended
	private void SelectCode39Extended(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code39Extended = true;
		RunScan();
	}

	// Code39Mod43
	private void SelectCode39Mod43(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code39Mod43 = true;
		RunScan();
	}

	// Code39Mod43Extended
	private void SelectCode39Mod43Extended(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code39Mod43Extended = true;
		RunScan();
	}

	// OB_Trioptic
	private void SelectTrioptic(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Trioptic = true;
		RunScan();
	}

	// Code128
	private void SelectCode128(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code128 = true;
		RunScan();
	}

	// GS1-128 (EAN128)
	private void SelectGS1(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1 = true;
		RunScan();
	}

	// EAN2
	private void SelectEAN2(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.EAN2 = true;
		RunScan();
	}

	// EAN5
	private void SelectEAN5(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.EAN5 = true;
		RunScan();
	}

	// EAN8
	private void SelectEAN8(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.EAN8 = true;
		RunScan();
	}

	// EAN13
	private void SelectEAN13(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.EAN13 = true;
		RunScan();
	}

	//GTIN-8
	private void SelectGTIN8(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GTIN8 = true;
		RunScan();
	}

	//GTIN-12
	private void SelectGTIN12(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GTIN12 = true;
		RunScan();
	}

	//GTIN-13
	private void SelectGTIN13(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GTIN13 = true;
		RunScan();
	}

	//GTIN-14
	private void SelectGTIN14(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GTIN14 = true;
		RunScan();
	}

	// Interlived 2of5
	private void SelectInterleaved2of5(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Interleaved2of5 = true;
		RunScan();
	}

	// Circular I2of5
	private void SelectCircularI2of5(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.CircularI2of5 = true;
		RunScan();
	}

	// UPCA
	private void SelectUPCA(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.UPCA = true;
		RunScan();
	}

	// UPCE
	private void SelectUPCE(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.UPCE = true;
		RunScan();
	}

	// PatchCodes
	private void SelectPatchCode(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.PatchCode = true;
		RunScan();
	}

	// GS1DataBarOmnidirectional
	private void SelectGS1DataBarOmnidirectional(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1DataBarOmnidirectional = true;
		RunScan();
	}

	// GS1DataBarExpanded
	private void SelectGS1DataBarExpanded(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1DataBarExpanded = true;
		RunScan();
	}

	// GS1DataBarLimitedToolMenuItem
	private void SelectGS1DataBarLimited(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1DataBarLimited = true;
		RunScan();
	}

	// GS1DataBarStackedToolMenuItem
	private void SelectGS1DataBarStacked(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1DataBarStacked = true;
		RunScan();
	}

	// GS1DataBarExpandedStackedToolMenuItem
	private void SelectGS1DataBarExpandedStacked(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.GS1DataBarExpandedStacked = true;
		RunScan();
	}

	// IntelligentMail
	private void SelectIntelligentMail(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.IntelligentMail = true;
		RunScan();
	}

	// RoyalMail
	private void SelectRoyalMail(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.RoyalMail = true;
		RunScan();
	}

	// Royal Mail (KIX)
	private void SelectRoyalMailKIX(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.RoyalMailKIX = true;
		RunScan();
	}

	// Australian Post (4-State Customer Code)
	private void SelectAustralianPostCode(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.AustralianPostCode = true;
		RunScan();
	}

	// PostNet
	private void SelectPostNet(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.PostNet = true;
		RunScan();
	}

	// Code93
	private void SelectCode93(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code93 = true;
		RunScan();
	}

	// MSI
	private void SelectMSI(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.MSI = true;
		RunScan();
	}

	// PZN
	private void SelectPZN(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.PZN = true;
		RunScan();
	}

	// UPU
	private void SelectUPU(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.UPU = true;
		RunScan();
	}

	// Pharmacode (Laetus)
	private void SelectPharmacode(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Pharmacode = true;
		RunScan();
	}

	// All1D
	private void SelectAll1D(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		// SetAll1D turns on the whole 1D group after Reset, so no 2D or shape type stays on from
		// before.
		Options.TypeSelector.SetAll1D();
		RunScan();
	}

	// DataMatrix
	private void SelectDataMatrix(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.DataMatrix = true;
		RunScan();
	}

	// OB_DPMDataMatrix
	private void SelectDPMDataMatrix(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.DPMDataMatrix = true;
		RunScan();
	}

	// PDF417
	private void SelectPDF417(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.PDF417 = true;
		RunScan();
	}

	// QR code
	private void SelectQRCode(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.QRCode = true;
		RunScan();
	}

	// Aztec
	private void SelectAztec(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Aztec = true;
		RunScan();
	}

	// MaxiCode
	private void SelectMaxiCode(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.MaxiCode = true;
		RunScan();
	}

	// MicrE13B
	private void SelectMICR(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.MICR = true;
		RunScan();
	}

	// CodablockF
	private void SelectCodablockF(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.CodablockF = true;
		RunScan();
	}

	//Code16K
	private void SelectCode16K(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Code16K = true;
		RunScan();
	}

	// MicroPDF417
	private void SelectMicroPDF(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.MicroPDF = true;
		RunScan();
	}

	//OB_All2D
	private void SelectAll2D(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.SetAll2D();
		RunScan();
	}

	private void SelectSegment(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Segment = true;
		RunScan();
	}

	private void SelectCircle(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Circle = true;
		RunScan();
	}

	private void SelectOval(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Oval = true;
		RunScan();
	}

	private void SelectCheckbox(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Checkbox = true;
		RunScan();
	}

	private void SelectRectangle(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.Rectangle = true;
		RunScan();
	}

	private void SelectHorizontalLine(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.HorizontalLine = true;
		RunScan();
	}

	private void SelectVerticalLine(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.VerticalLine = true;
		RunScan();
	}

	private void SelectUnderlinedField(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.UnderlinedField = true;
		RunScan();
	}

	private void SelectBorderedTable(object sender, EventArgs e)
	{
		Options.TypeSelector.Reset();
		Options.TypeSelector.BorderedTable = true;
		RunScan();
	}

	// Auto Detect All Types
	private void SelectAllTypes(object sender, EventArgs e)
	{
		// This handler sets the All1D and All2D flags together, rather than calling SetAll1D or
		// SetAll2D.
		Options.TypeSelector.Reset();

		Options.TypeSelector.All1D = true;
		Options.TypeSelector.All2D = true;
		RunScan();
	}

	// MAXIMIZE or RESTORE state
	private void SaveWindowState(object sender, EventArgs e)
	{
		// The maximized flag is always saved, but bounds only in the normal state. This keeps the
		// restore size from being replaced by full-screen bounds.
		AppConfig.Settings.IsMaximized = (this.WindowState == FormWindowState.Maximized);
		if (!AppConfig.Settings.IsMaximized)
		{
			AppConfig.Settings.WindowPlacement = this.Bounds;
		}
	}

	// Запоминание расположения окна
	private void SaveWindowPlacement(object sender, EventArgs e)
	{
		// Moves and resizes while maximized are ignored for the same reason.
		if (this.WindowState != FormWindowState.Maximized)
			AppConfig.Settings.WindowPlacement = this.Bounds;
	}
	#endregion

	#region File tree events handling
	/// <summary>
	/// Every toolbar and every file command depends on one test: a non-empty CurrentFile. An empty
	/// string disables them all.
	/// </summary>
	private void UpdateMenuState(object sender, EventArgs e)
	{
		MainToolStrip.Enabled = CurrentFile.Length > 0;
		ScanToolStrip.Enabled = CurrentFile.Length > 0;
		BottomToolStrip.Enabled = CurrentFile.Length > 0;
		SaveMenuItem.Enabled = CurrentFile.Length > 0;
		SaveAsMenuItem.Enabled = CurrentFile.Length > 0;
		CopyMenuItem.Enabled = CurrentFile.Length > 0;
		ExportMenuItem.Enabled = CurrentFile.Length > 0;
		PrintMenuItem.Enabled = CurrentFile.Length > 0;
	}

	private void OnEmptyEventOne(object sender, EventArgs e)
	{
	}

	private void OnEmptyEventTwo(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Each node's Tag is expected to be a FileEntry. Files are opened, while directories are only
	/// expanded.
	/// </summary>
	private void OnTreeNodeSelected(object sender, TreeViewEventArgs e)
	{
		if (!((FileEntry)e.Node.Tag).IsDirectory)
		{
			// lastSearchText holds the previous file, so that picking the same file again can be
			// detected.
			lastSearchText = CurrentFile;
			CurrentFile = ((FileEntry)e.Node.Tag).FullPath;
			if (lastSearchText != CurrentFile)
			{
				// Only a different file resets the page state (PageLimit -1, pageCount 0) and
				// disposes the old image. Picking the same file again keeps the current page.
				defaultFileName = null;
				PageLimit = -1;
				pageCount = 0;
				if (CurrentImage != null)
					CurrentImage.Dispose();
				CurrentImage = null;
			}
			// выполняем открытие картинки
			LoadImage();

			// Stored so that OnLoad can select this file at the next start.
			AppConfig.Settings.LastFile = CurrentFile;

			ImagePanel.Select();
			// The preview, title and page navigation are updated after LoadImage, because they
			// reflect the newly loaded image.
			RefreshPreview();
			UpdateTitle();
			UpdatePageNavigation();
		}
		else
		{
			// Это не картинка -- разворачиваем дерево
			if (e.Node.Nodes.Count > 0)
			{
				// A directory with no children is left alone, and one already open stays open.
				if (!e.Node.IsExpanded)
					e.Node.Expand();
			}
		}
	}

	private void FocusImagePanel(object sender, EventArgs e)
	{
		ImagePanel.Focus();
	}

	/// <summary>
	/// The chosen path is passed to FileTree.FindNode, not set as CurrentFile here. Any loading
	/// goes through the tree's own handling.
	/// </summary>
	private void OpenFileClicked(object sender, EventArgs e)
	{
		using (OpenFileDialog dlg = new OpenFileDialog())
		{
			dlg.Filter = StringLookup.Text("BarCodeImageFiles", 60134);
			if (dlg.ShowDialog() == DialogResult.OK)
				FileTree.FindNode(dlg.FileName);
		}
	}

	#endregion

	/// <summary>
	/// Reacts to edits in TimeoutBox. Text that is not a number is ignored, so partial typing does
	/// nothing.
	/// </summary>
	private void TimeoutChanged(object sender, EventArgs e)
	{
		int val;
		if (!Int32.TryParse(TimeoutBox.Text, out val))
			return;

		// Only 1 to 3600 is accepted. For example, "0" or "5000" leaves everything unchanged.
		if (val > 0 && val <= 3600)
		{
			// The image is reloaded and redrawn only when the value actually changes. Typing 300
			// when it is already 300 only refreshes the report.
			if (Options.PDFRenderingResolution != val)
			{
				Options.PDFRenderingResolution = val;
				LoadImage();

				// После установки свойства отрисовываем все на экран
				RefreshPreview();
			}

			UpdateReport();
		}
	}
}
