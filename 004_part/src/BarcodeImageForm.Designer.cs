internal sealed partial class BarcodeImageForm : System.Windows.Forms.Form {
    private void InitializeComponent() {
    components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (BarcodeImageForm));
			menuStrip = new System.Windows.Forms.MenuStrip ();
			fileMenu = new System.Windows.Forms.ToolStripMenuItem ();
			expandMenu = new System.Windows.Forms.ToolStripMenuItem ();
			openMenu = new System.Windows.Forms.ToolStripMenuItem ();
			pasteMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportSeparator = new System.Windows.Forms.ToolStripSeparator ();
			reportHeaderMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportPrintMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportPreviewMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportFooterMenu = new System.Windows.Forms.ToolStripMenuItem ();
			moreMenu4 = new System.Windows.Forms.ToolStripMenuItem ();
			fileMenuSeparator = new System.Windows.Forms.ToolStripSeparator ();
			saveMenu = new System.Windows.Forms.ToolStripMenuItem ();
			viewMenu = new System.Windows.Forms.ToolStripMenuItem ();
			CopyMenuItem = new System.Windows.Forms.ToolStripMenuItem ();
			fitHeightMenu = new System.Windows.Forms.ToolStripMenuItem ();
			rotateMenu = new System.Windows.Forms.ToolStripMenuItem ();
			iconsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			smallIconsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			listViewMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportMenu = new System.Windows.Forms.ToolStripMenuItem ();
			selectAllMenu = new System.Windows.Forms.ToolStripMenuItem ();
			updateMenu = new System.Windows.Forms.ToolStripMenuItem ();
			actualSizeMenu = new System.Windows.Forms.ToolStripMenuItem ();
			rotateRightMenu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem9Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem10Menu = new System.Windows.Forms.ToolStripMenuItem ();
			clearRecentMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportTextMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportXmlMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportCsvMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportPdfMenu = new System.Windows.Forms.ToolStripMenuItem ();
			exportImageMenu = new System.Windows.Forms.ToolStripMenuItem ();
			printPreviewMenu = new System.Windows.Forms.ToolStripMenuItem ();
			rotateLeftMenu = new System.Windows.Forms.ToolStripMenuItem ();
			flipMenu = new System.Windows.Forms.ToolStripMenuItem ();
			flipHorizontalMenu = new System.Windows.Forms.ToolStripMenuItem ();
			findMenu = new System.Windows.Forms.ToolStripMenuItem ();
			findNextMenu = new System.Windows.Forms.ToolStripMenuItem ();
			findPreviousMenu = new System.Windows.Forms.ToolStripMenuItem ();
			replaceMenu = new System.Windows.Forms.ToolStripMenuItem ();
			gotoMenu = new System.Windows.Forms.ToolStripMenuItem ();
			aboutMenu = new System.Windows.Forms.ToolStripMenuItem ();
			languageMenu = new System.Windows.Forms.ToolStripMenuItem ();
			englishMenu = new System.Windows.Forms.ToolStripMenuItem ();
			germanMenu = new System.Windows.Forms.ToolStripMenuItem ();
			frenchMenu = new System.Windows.Forms.ToolStripMenuItem ();
			spanishMenu = new System.Windows.Forms.ToolStripMenuItem ();
			supportMenu = new System.Windows.Forms.ToolStripMenuItem ();
			filterAllMenu = new System.Windows.Forms.ToolStripMenuItem ();
			largeIconsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			hideMenu = new System.Windows.Forms.ToolStripMenuItem ();
			printSetupMenu = new System.Windows.Forms.ToolStripMenuItem ();
			printerMenu = new System.Windows.Forms.ToolStripMenuItem ();
			colorMenu = new System.Windows.Forms.ToolStripMenuItem ();
			SaveMenuItem = new System.Windows.Forms.ToolStripMenuItem ();
			viewSeparator2 = new System.Windows.Forms.ToolStripSeparator ();
			ExportMenuItem = new System.Windows.Forms.ToolStripMenuItem ();
			scanMenu = new System.Windows.Forms.ToolStripMenuItem ();
			moreMenu2 = new System.Windows.Forms.ToolStripMenuItem ();
			optionsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			helpMenu = new System.Windows.Forms.ToolStripMenuItem ();
			copyTextMenu = new System.Windows.Forms.ToolStripMenuItem ();
			cutMenu = new System.Windows.Forms.ToolStripMenuItem ();
			deleteMenu = new System.Windows.Forms.ToolStripMenuItem ();
			SaveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem ();
			viewSeparator = new System.Windows.Forms.ToolStripSeparator ();
			PrintMenuItem = new System.Windows.Forms.ToolStripMenuItem ();
			sortByNameMenu = new System.Windows.Forms.ToolStripMenuItem ();
			sortByDateMenu = new System.Windows.Forms.ToolStripMenuItem ();
			sortBySizeMenu = new System.Windows.Forms.ToolStripMenuItem ();
			sortAscendingMenu = new System.Windows.Forms.ToolStripMenuItem ();
			moreMenu5 = new System.Windows.Forms.ToolStripMenuItem ();
			sortDescendingMenu = new System.Windows.Forms.ToolStripMenuItem ();
			reportSettingsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			filterMenu = new System.Windows.Forms.ToolStripMenuItem ();
			footerMenu = new System.Windows.Forms.ToolStripMenuItem ();
			editMenu = new System.Windows.Forms.ToolStripMenuItem ();
			copyMenu = new System.Windows.Forms.ToolStripMenuItem ();
			saveAsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			printMenu = new System.Windows.Forms.ToolStripMenuItem ();
			toolbarSeparator2 = new System.Windows.Forms.ToolStripSeparator ();
			moreMenu3 = new System.Windows.Forms.ToolStripMenuItem ();
			moreSeparator = new System.Windows.Forms.ToolStripSeparator ();
			exitMenu = new System.Windows.Forms.ToolStripMenuItem ();
			mainToolStrip = new System.Windows.Forms.ToolStrip ();
			expandAllButton = new System.Windows.Forms.ToolStripButton ();
			navSeparator2 = new System.Windows.Forms.ToolStripSeparator ();
			openButton = new System.Windows.Forms.ToolStripButton ();
			editSeparator = new System.Windows.Forms.ToolStripSeparator ();
			pasteButton = new System.Windows.Forms.ToolStripButton ();
			toolbarSeparator1 = new System.Windows.Forms.ToolStripSeparator ();
			saveButton = new System.Windows.Forms.ToolStripButton ();
			expandButton = new System.Windows.Forms.ToolStripButton ();
			infoButton = new System.Windows.Forms.ToolStripButton ();
			moreButton2 = new System.Windows.Forms.ToolStripButton ();
			BottomPanel = new System.Windows.Forms.TableLayoutPanel ();
			statusPanel = new System.Windows.Forms.Panel ();
			helpLinkLabel = new System.Windows.Forms.LinkLabel ();
			infoPanel = new System.Windows.Forms.Panel ();
			InfoLabel = new System.Windows.Forms.Label ();
			statusLabel = new System.Windows.Forms.Label ();
			pageInfoPanel = new System.Windows.Forms.Panel ();
			supportLinkLabel = new System.Windows.Forms.LinkLabel ();
			footerPanel = new System.Windows.Forms.Panel ();
			messageLabel = new System.Windows.Forms.Label ();
			pageInfoLabel = new System.Windows.Forms.Label ();
			secondToolStrip = new System.Windows.Forms.ToolStrip ();
			zoomInButton = new System.Windows.Forms.ToolStripButton ();
			nextPageButton = new System.Windows.Forms.ToolStripButton ();
			prevPageButton = new System.Windows.Forms.ToolStripButton ();
			pageCountLabel = new System.Windows.Forms.ToolStripLabel ();
			pageTextBox = new System.Windows.Forms.ToolStripTextBox ();
			footerLabel = new System.Windows.Forms.ToolStripLabel ();
			pageSeparator = new System.Windows.Forms.ToolStripSeparator ();
			TimeoutBox = new System.Windows.Forms.ToolStripComboBox ();
			pageNumberLabel = new System.Windows.Forms.ToolStripLabel ();
			toolbarSeparator3 = new System.Windows.Forms.ToolStripSeparator ();
			pageIndexBox = new System.Windows.Forms.ToolStripComboBox ();
			thumbnailLabel = new System.Windows.Forms.ToolStripLabel ();
			toolTip = new System.Windows.Forms.ToolTip (components);
			MainSplitter = new System.Windows.Forms.SplitContainer ();
			FileTree = new FileBrowser ();
			ImagePanel = new System.Windows.Forms.Panel ();
			pictureBox = new System.Windows.Forms.PictureBox ();
			splitter = new System.Windows.Forms.Splitter ();
			MainToolStrip = new System.Windows.Forms.ToolStrip ();
			pageLabel = new System.Windows.Forms.ToolStripLabel ();
			firstPageButton = new System.Windows.Forms.ToolStripButton ();
			layoutDropDown = new System.Windows.Forms.ToolStripDropDownButton ();
			gridMenu = new System.Windows.Forms.ToolStripMenuItem ();
			listMenu = new System.Windows.Forms.ToolStripMenuItem ();
			detailsMenu = new System.Windows.Forms.ToolStripMenuItem ();
			tilesMenu = new System.Windows.Forms.ToolStripMenuItem ();
			copyButton = new System.Windows.Forms.ToolStripButton ();
			themeButton = new System.Windows.Forms.ToolStripButton ();
			previousPageMenuButton = new System.Windows.Forms.ToolStripButton ();
			nextPageMenuButton = new System.Windows.Forms.ToolStripButton ();
			recentDropDown = new System.Windows.Forms.ToolStripDropDownButton ();
			recentItem6Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem5Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem7Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem8Menu = new System.Windows.Forms.ToolStripMenuItem ();
			profileDropDown = new System.Windows.Forms.ToolStripDropDownButton ();
			recentItem4Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem3Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem2Menu = new System.Windows.Forms.ToolStripMenuItem ();
			recentItem1Menu = new System.Windows.Forms.ToolStripMenuItem ();
			lastPageButton = new System.Windows.Forms.ToolStripButton ();
			gotoButton = new System.Windows.Forms.ToolStripButton ();
			refreshButton = new System.Windows.Forms.ToolStripButton ();
			languageDropDown = new System.Windows.Forms.ToolStripDropDownButton ();
			licenseMenu = new System.Windows.Forms.ToolStripMenuItem ();
			registerMenu = new System.Windows.Forms.ToolStripMenuItem ();
			purchaseMenu = new System.Windows.Forms.ToolStripMenuItem ();
			activateMenu = new System.Windows.Forms.ToolStripMenuItem ();
			deactivateMenu = new System.Windows.Forms.ToolStripMenuItem ();
			undoButton = new System.Windows.Forms.ToolStripButton ();
			redoButton = new System.Windows.Forms.ToolStripButton ();
			boldButton = new System.Windows.Forms.ToolStripButton ();
			italicButton = new System.Windows.Forms.ToolStripButton ();
			alignCenterButton = new System.Windows.Forms.ToolStripButton ();
			helpButton = new System.Windows.Forms.ToolStripButton ();
			filterButton = new System.Windows.Forms.ToolStripButton ();
			tilesButton = new System.Windows.Forms.ToolStripButton ();
			hideButton = new System.Windows.Forms.ToolStripButton ();
			printDropDown = new System.Windows.Forms.ToolStripDropDownButton ();
			pageSetupMenu = new System.Windows.Forms.ToolStripMenuItem ();
			duplexMenu = new System.Windows.Forms.ToolStripMenuItem ();
			navSeparator1 = new System.Windows.Forms.ToolStripSeparator ();
			collapseButton = new System.Windows.Forms.ToolStripButton ();
			ScanToolStrip = new System.Windows.Forms.ToolStrip ();
			scanLabel = new System.Windows.Forms.ToolStripLabel ();
			moreSplitButton = new System.Windows.Forms.ToolStripSplitButton ();
			moreMenu1 = new System.Windows.Forms.ToolStripMenuItem ();
			startScanButton = new System.Windows.Forms.ToolStripButton ();
			stopScanButton = new System.Windows.Forms.ToolStripButton ();
			pauseScanButton = new System.Windows.Forms.ToolStripButton ();
			cutButton = new System.Windows.Forms.ToolStripButton ();
			deleteButton = new System.Windows.Forms.ToolStripButton ();
			underlineButton = new System.Windows.Forms.ToolStripButton ();
			alignLeftButton = new System.Windows.Forms.ToolStripButton ();
			alignRightButton = new System.Windows.Forms.ToolStripButton ();
			scanSeparator = new System.Windows.Forms.ToolStripSeparator ();
			scanOptionsButton = new System.Windows.Forms.ToolStripButton ();
			BottomToolStrip = new System.Windows.Forms.ToolStrip ();
			zoomLevelLabel = new System.Windows.Forms.ToolStripLabel ();
			thumbnailButton1 = new System.Windows.Forms.ToolStripButton ();
			thumbnailButton2 = new System.Windows.Forms.ToolStripButton ();
			thumbnailButton3 = new System.Windows.Forms.ToolStripButton ();
			thumbnailButton4 = new System.Windows.Forms.ToolStripButton ();
			moreButton = new System.Windows.Forms.ToolStripButton ();
			thumbnailButton5 = new System.Windows.Forms.ToolStripButton ();
			reportButton = new System.Windows.Forms.ToolStripButton ();
			thumbnailButton6 = new System.Windows.Forms.ToolStripButton ();
			footerButton = new System.Windows.Forms.ToolStripButton ();
			docsLinkLabel = new System.Windows.Forms.LinkLabel ();
			menuStrip.SuspendLayout ();
			mainToolStrip.SuspendLayout ();
			BottomPanel.SuspendLayout ();
			statusPanel.SuspendLayout ();
			infoPanel.SuspendLayout ();
			pageInfoPanel.SuspendLayout ();
			footerPanel.SuspendLayout ();
			secondToolStrip.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(MainSplitter)).BeginInit ();
			MainSplitter.Panel1.SuspendLayout ();
			MainSplitter.Panel2.SuspendLayout ();
			MainSplitter.SuspendLayout ();
			ImagePanel.SuspendLayout ();
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit ();
			MainToolStrip.SuspendLayout ();
			ScanToolStrip.SuspendLayout ();
			BottomToolStrip.SuspendLayout ();
			SuspendLayout ();
			// 
			// MainMenuControl
			// 
			this.menuStrip.GripMargin = new System.Windows.Forms.Padding (2, 2, 0, 2);
			this.menuStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.menuStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.fileMenu,
				this.viewMenu,
				this.editMenu,
				this.saveAsMenu});
			this.menuStrip.Location = new System.Drawing.Point (0, 0);
			this.menuStrip.Name = "MainMenuControl";
			this.menuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip.Size = new System.Drawing.Size (1456, 35);
			this.menuStrip.TabIndex = 11;
			this.menuStrip.Text = "MainMenu1";
			// 
			// MenuFile
			// 
			this.fileMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.expandMenu,
				this.openMenu,
				this.pasteMenu,
				this.reportSeparator,
				this.reportHeaderMenu,
				this.fileMenuSeparator,
				this.saveMenu});
			this.fileMenu.Name = "MenuFile";
			this.fileMenu.Size = new System.Drawing.Size (54, 29);
			this.fileMenu.Text = "&File";
			// 
			// MenuFileOpenFile
			// 
			this.expandMenu.Name = "MenuFileOpenFile";
			this.expandMenu.Size = new System.Drawing.Size (334, 34);
			this.expandMenu.Text = "&Open image...";
			this.expandMenu.Click += this.OpenFileClicked;
			// 
			// MenuFileSaveResult
			// 
			this.openMenu.Name = "MenuFileSaveResult";
			this.openMenu.Size = new System.Drawing.Size (334, 34);
			this.openMenu.Text = "Save &decoded result...";
			this.openMenu.Click += this.OnOpenClick;
			// 
			// MenuFilePrint
			// 
			this.pasteMenu.Name = "MenuFilePrint";
			this.pasteMenu.Size = new System.Drawing.Size (334, 34);
			this.pasteMenu.Text = "&Print...";
			this.pasteMenu.Click += this.OnSupportClick;
			// 
			// toolStripSeparator8
			// 
			this.reportSeparator.Name = "toolStripSeparator8";
			this.reportSeparator.Size = new System.Drawing.Size (331, 6);
			// 
			// MenuFileExportResult
			// 
			this.reportHeaderMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.reportPrintMenu,
				this.reportPreviewMenu,
				this.reportFooterMenu,
				this.moreMenu4});
			this.reportHeaderMenu.Name = "MenuFileExportResult";
			this.reportHeaderMenu.Size = new System.Drawing.Size (334, 34);
			this.reportHeaderMenu.Text = "&Export result...";
			// 
			// MenuFileExportToClipboardTextFormat
			// 
			this.reportPrintMenu.Name = "MenuFileExportToClipboardTextFormat";
			this.reportPrintMenu.Size = new System.Drawing.Size (157, 34);
			this.reportPrintMenu.Text = "&Text";
			this.reportPrintMenu.Click += this.ExportToTextFile;
			// 
			// MenuFileExportToClipboardXmlFormat
			// 
			this.reportPreviewMenu.Name = "MenuFileExportToClipboardXmlFormat";
			this.reportPreviewMenu.Size = new System.Drawing.Size (157, 34);
			this.reportPreviewMenu.Text = "&XML";
			this.reportPreviewMenu.Click += this.ExportToCsv;
			// 
			// MenuFileExportToClipboardGs1Format
			// 
			this.reportFooterMenu.Name = "MenuFileExportToClipboardGs1Format";
			this.reportFooterMenu.Size = new System.Drawing.Size (157, 34);
			this.reportFooterMenu.Text = "&GS1";
			this.reportFooterMenu.Click += this.ExportToXml;
			// 
			// MenuFileExportToClipboardCsvFormat
			// 
			this.moreMenu4.Name = "MenuFileExportToClipboardCsvFormat";
			this.moreMenu4.Size = new System.Drawing.Size (157, 34);
			this.moreMenu4.Text = "&CSV";
			this.moreMenu4.Click += this.ExportToJson;
			// 
			// toolStripSeparator9
			// 
			this.fileMenuSeparator.Name = "toolStripSeparator9";
			this.fileMenuSeparator.Size = new System.Drawing.Size (331, 6);
			// 
			// MenuFileExitControl
			// 
			this.saveMenu.Name = "MenuFileExitControl";
			this.saveMenu.Size = new System.Drawing.Size (334, 34);
			this.saveMenu.Text = "E&xit";
			this.saveMenu.Click += this.OnExitClick;
			// 
			// MenuSettings
			// 
			this.viewMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.CopyMenuItem,
				this.SaveMenuItem,
				this.viewSeparator2,
				this.ExportMenuItem,
				this.SaveAsMenuItem,
				this.viewSeparator,
				this.PrintMenuItem});
			this.viewMenu.Name = "MenuSettings";
			this.viewMenu.Size = new System.Drawing.Size (89, 29);
			this.viewMenu.Text = "&Settings";
			// 
			// MenuSettingsControls
			// 
			this.CopyMenuItem.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.fitHeightMenu,
				this.rotateMenu,
				this.selectAllMenu,
				this.updateMenu,
				this.actualSizeMenu,
				this.rotateRightMenu,
				this.recentItem9Menu,
				this.exportXmlMenu,
				this.rotateLeftMenu,
				this.flipMenu,
				this.flipHorizontalMenu,
				this.findMenu,
				this.languageMenu,
				this.englishMenu,
				this.germanMenu,
				this.frenchMenu,
				this.spanishMenu,
				this.supportMenu,
				this.filterAllMenu,
				this.largeIconsMenu,
				this.hideMenu,
				this.printSetupMenu});
			this.CopyMenuItem.Name = "MenuSettingsControls";
			this.CopyMenuItem.Size = new System.Drawing.Size (361, 34);
			this.CopyMenuItem.Text = "Controls";
			// 
			// MenuSettingsControlsSelectedArea
			// 
			this.fitHeightMenu.Name = "MenuSettingsControlsSelectedArea";
			this.fitHeightMenu.Size = new System.Drawing.Size (269, 34);
			this.fitHeightMenu.Text = "Selected area";
			this.fitHeightMenu.Click += this.SelectCodabar;
			// 
			// MenuSettingsControlsControlPanel
			// 
			this.rotateMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.iconsMenu,
				this.smallIconsMenu,
				this.listViewMenu,
				this.reportMenu});
			this.rotateMenu.Name = "MenuSettingsControlsControlPanel";
			this.rotateMenu.Size = new System.Drawing.Size (269, 34);
			this.rotateMenu.Text = "Control panel";
			this.rotateMenu.Click += this.SelectCode39;
			// 
			// MenuSettingsControlsControlPanelDefault
			// 
			this.iconsMenu.Name = "MenuSettingsControlsControlPanelDefault";
			this.iconsMenu.Size = new System.Drawing.Size (327, 34);
			this.iconsMenu.Text = "Default";
			this.iconsMenu.Click += this.SelectCode39;
			// 
			// MenuSettingsControlsControlPanelLeftUpper
			// 
			this.smallIconsMenu.Name = "MenuSettingsControlsControlPanelLeftUpper";
			this.smallIconsMenu.Size = new System.Drawing.Size (327, 34);
			this.smallIconsMenu.Text = "Left upper";
			this.smallIconsMenu.Click += this.SelectCode39Extended;
			// 
			// MenuSettingsControlsControlPanelRightUpper
			// 
			this.listViewMenu.Name = "MenuSettingsControlsControlPanelRightUpper";
			this.listViewMenu.Size = new System.Drawing.Size (327, 34);
			this.listViewMenu.Text = "Right upper";
			this.listViewMenu.Click += this.SelectCode39Mod43;
			// 
			// MenuSettingsControlsControlPanelRightLower
			// 
			this.reportMenu.Name = "MenuSettingsControlsControlPanelRightLower";
			this.reportMenu.Size = new System.Drawing.Size (327, 34);
			this.reportMenu.Text = "Right lower";
			this.reportMenu.Click += this.SelectCode39Mod43Extended;
			// 
			// MenuSettingsControlsEntryMode
			// 
			this.selectAllMenu.Name = "MenuSettingsControlsEntryMode";
			this.selectAllMenu.Size = new System.Drawing.Size (269, 34);
			this.selectAllMenu.Text = "Entry mode";
			this.selectAllMenu.Click += this.SelectTrioptic;
			// 
			// MenuSettingsControlsImageSources
			// 
			this.updateMenu.Name = "MenuSettingsControlsImageSources";
			this.updateMenu.Size = new System.Drawing.Size (269, 34);
			this.updateMenu.Text = "Image sources";
			this.updateMenu.Click += this.SelectCode93;
			// 
			// MenuSettingsControlsStatusBar
			// 
			this.actualSizeMenu.Name = "MenuSettingsControlsStatusBar";
			this.actualSizeMenu.Size = new System.Drawing.Size (269, 34);
			this.actualSizeMenu.Text = "Status bar";
			this.actualSizeMenu.Click += this.SelectCode128;
			// 
			// MenuSettingsControlsSideBar
			// 
			this.rotateRightMenu.Name = "MenuSettingsControlsSideBar";
			this.rotateRightMenu.Size = new System.Drawing.Size (269, 34);
			this.rotateRightMenu.Text = "Side bar";
			this.rotateRightMenu.Click += this.SelectGS1;
			// 
			// controlLanguageToolStripMenuItem
			// 
			this.recentItem9Menu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.recentItem10Menu,
				this.clearRecentMenu,
				this.exportMenu,
				this.exportTextMenu});
			this.recentItem9Menu.Name = "controlLanguageToolStripMenuItem";
			this.recentItem9Menu.Size = new System.Drawing.Size (269, 34);
			this.recentItem9Menu.Text = "Control language";
			// 
			// controlLanguageEnglishToolStripMenuItem
			// 
			this.recentItem10Menu.Name = "controlLanguageEnglishToolStripMenuItem";
			this.recentItem10Menu.Size = new System.Drawing.Size (175, 34);
			this.recentItem10Menu.Text = "English";
			this.recentItem10Menu.Click += this.SelectEAN13;
			// 
			// controlLanguageGermanyToolStripMenuItem
			// 
			this.clearRecentMenu.Name = "controlLanguageGermanyToolStripMenuItem";
			this.clearRecentMenu.Size = new System.Drawing.Size (175, 34);
			this.clearRecentMenu.Text = "Deutsch";
			this.clearRecentMenu.Click += this.SelectEAN8;
			// 
			// controlLanguageJapaneseToolStripMenuItem
			// 
			this.exportMenu.Name = "controlLanguageJapaneseToolStripMenuItem";
			this.exportMenu.Size = new System.Drawing.Size (175, 34);
			this.exportMenu.Text = "日本語";
			this.exportMenu.Click += this.SelectEAN5;
			// 
			// controlLanguageRussianToolStripMenuItem
			// 
			this.exportTextMenu.Name = "controlLanguageRussianToolStripMenuItem";
			this.exportTextMenu.Size = new System.Drawing.Size (175, 34);
			this.exportTextMenu.Text = "русский";
			this.exportTextMenu.Click += this.SelectEAN2;
			// 
			// MenuSettingsLocale
			// 
			this.exportXmlMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.exportCsvMenu,
				this.exportPdfMenu,
				this.exportImageMenu,
				this.printPreviewMenu});
			this.exportXmlMenu.Name = "MenuSettingsLocale";
			this.exportXmlMenu.Size = new System.Drawing.Size (269, 34);
			this.exportXmlMenu.Text = "Locale";
			// 
			// MenuSettingsLocaleAdaptiveTranslation
			// 
			this.exportCsvMenu.Name = "MenuSettingsLocaleAdaptiveTranslation";
			this.exportCsvMenu.Size = new System.Drawing.Size (180, 34);
			this.exportCsvMenu.Text = "Adaptive";
			this.exportCsvMenu.Click += this.SelectGTIN14;
			// 
			// MenuSettingsLocaleDEU
			// 
			this.exportPdfMenu.Name = "MenuSettingsLocaleDEU";
			this.exportPdfMenu.Size = new System.Drawing.Size (180, 34);
			this.exportPdfMenu.Text = "DEU";
			this.exportPdfMenu.Click += this.SelectGTIN13;
			// 
			// MenuSettingsLocaleJPN
			// 
			this.exportImageMenu.Name = "MenuSettingsLocaleJPN";
			this.exportImageMenu.Size = new System.Drawing.Size (180, 34);
			this.exportImageMenu.Text = "JPN";
			this.exportImageMenu.Click += this.SelectGTIN12;
			// 
			// MenuSettingsLocaleUSA
			// 
			this.printPreviewMenu.Name = "MenuSettingsLocaleUSA";
			this.printPreviewMenu.Size = new System.Drawing.Size (180, 34);
			this.printPreviewMenu.Text = "USA";
			this.printPreviewMenu.Click += this.SelectGTIN8;
			// 
			// MenuSettingsPictureBoxMode
			// 
			this.rotateLeftMenu.Name = "MenuSettingsPictureBoxMode";
			this.rotateLeftMenu.Size = new System.Drawing.Size (269, 34);
			this.rotateLeftMenu.Text = "Picture box mode";
			this.rotateLeftMenu.Click += this.SelectInterleaved2of5;
			// 
			// MenuSettingsLayoutStyle
			// 
			this.flipMenu.Name = "MenuSettingsLayoutStyle";
			this.flipMenu.Size = new System.Drawing.Size (269, 34);
			this.flipMenu.Text = "Layout style";
			this.flipMenu.Click += this.SelectUPCA;
			// 
			// MenuSettingsTextOptions
			// 
			this.flipHorizontalMenu.Name = "MenuSettingsTextOptions";
			this.flipHorizontalMenu.Size = new System.Drawing.Size (269, 34);
			this.flipHorizontalMenu.Text = "Text options";
			this.flipHorizontalMenu.Click += this.SelectUPCE;
			// 
			// MenuSettingsLanguages
			// 
			this.findMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.findNextMenu,
				this.findPreviousMenu,
				this.replaceMenu,
				this.gotoMenu,
				this.aboutMenu});
			this.findMenu.Name = "MenuSettingsLanguages";
			this.findMenu.Size = new System.Drawing.Size (269, 34);
			this.findMenu.Text = "Languages";
			// 
			// MenuSettingsLanguagesEnglish
			// 
			this.findNextMenu.Name = "MenuSettingsLanguagesEnglish";
			this.findNextMenu.Size = new System.Drawing.Size (258, 34);
			this.findNextMenu.Text = "English";
			this.findNextMenu.Click += this.SelectGS1DataBarOmnidirectional;
			// 
			// MenuSettingsLanguagesJapanese
			// 
			this.findPreviousMenu.Name = "MenuSettingsLanguagesJapanese";
			this.findPreviousMenu.Size = new System.Drawing.Size (258, 34);
			this.findPreviousMenu.Text = "Japanese";
			this.findPreviousMenu.Click += this.SelectGS1DataBarExpanded;
			// 
			// MenuSettingsLanguagesGerman
			// 
			this.replaceMenu.Name = "MenuSettingsLanguagesGerman";
			this.replaceMenu.Size = new System.Drawing.Size (258, 34);
			this.replaceMenu.Text = "German";
			this.replaceMenu.Click += this.SelectGS1DataBarLimited;
			// 
			// MenuSettingsLanguagesRussian
			// 
			this.gotoMenu.Name = "MenuSettingsLanguagesRussian";
			this.gotoMenu.Size = new System.Drawing.Size (258, 34);
			this.gotoMenu.Text = "Russian";
			this.gotoMenu.Click += this.SelectGS1DataBarStacked;
			// 
			// MenuSettingsLanguagesCustomized
			// 
			this.aboutMenu.Name = "MenuSettingsLanguagesCustomized";
			this.aboutMenu.Size = new System.Drawing.Size (258, 34);
			this.aboutMenu.Text = "Customized";
			this.aboutMenu.Click += this.SelectGS1DataBarExpandedStacked;
			// 
			// MenuSettingsStartupMode
			// 
			this.languageMenu.Name = "MenuSettingsStartupMode";
			this.languageMenu.Size = new System.Drawing.Size (269, 34);
			this.languageMenu.Text = "Startup mode";
			this.languageMenu.Click += this.SelectIntelligentMail;
			// 
			// MenuSettingsAutoStartDecoding
			// 
			this.englishMenu.Name = "MenuSettingsAutoStartDecoding";
			this.englishMenu.Size = new System.Drawing.Size (269, 34);
			this.englishMenu.Text = "Auto start decoding";
			this.englishMenu.Click += this.SelectRoyalMail;
			// 
			// MenuSettingsAutoExitDecoding
			// 
			this.germanMenu.Name = "MenuSettingsAutoExitDecoding";
			this.germanMenu.Size = new System.Drawing.Size (269, 34);
			this.germanMenu.Text = "Auto exit decoding";
			this.germanMenu.Click += this.SelectRoyalMailKIX;
			// 
			// MenuSettingsResidentOnClipboardMode
			// 
			this.frenchMenu.Name = "MenuSettingsResidentOnClipboardMode";
			this.frenchMenu.Size = new System.Drawing.Size (269, 34);
			this.frenchMenu.Text = "Resident mode";
			this.frenchMenu.Click += this.SelectAustralianPostCode;
			// 
			// MenuSettingsInformationOverlay
			// 
			this.spanishMenu.Name = "MenuSettingsInformationOverlay";
			this.spanishMenu.Size = new System.Drawing.Size (269, 34);
			this.spanishMenu.Text = "Information overlay";
			this.spanishMenu.Click += this.SelectPostNet;
			// 
			// MenuSettingsMinimumSize
			// 
			this.supportMenu.Name = "MenuSettingsMinimumSize";
			this.supportMenu.Size = new System.Drawing.Size (269, 34);
			this.supportMenu.Text = "Minimum Size";
			this.supportMenu.Click += this.SelectMSI;
			// 
			// MenuSettingsWindowSize
			// 
			this.filterAllMenu.Name = "MenuSettingsWindowSize";
			this.filterAllMenu.Size = new System.Drawing.Size (269, 34);
			this.filterAllMenu.Text = "Window Size";
			this.filterAllMenu.Click += this.SelectPZN;
			// 
			// MenuSettingsGoToTop
			// 
			this.largeIconsMenu.Name = "MenuSettingsGoToTop";
			this.largeIconsMenu.Size = new System.Drawing.Size (269, 34);
			this.largeIconsMenu.Text = "Go to Top";
			this.largeIconsMenu.Click += this.SelectUPU;
			// 
			// MenuSettingsOpenNewWindow
			// 
			this.hideMenu.Name = "MenuSettingsOpenNewWindow";
			this.hideMenu.Size = new System.Drawing.Size (269, 34);
			this.hideMenu.Text = "Open new window";
			this.hideMenu.Click += this.SelectPharmacode;
			// 
			// furiganaReadingToolStripMenuItem
			// 
			this.printSetupMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.printerMenu,
				this.colorMenu});
			this.printSetupMenu.Name = "furiganaReadingToolStripMenuItem";
			this.printSetupMenu.Size = new System.Drawing.Size (269, 34);
			this.printSetupMenu.Text = "Furigana Reading";
			// 
			// USAKanaReadingToolStripMenuItem
			// 
			this.printerMenu.Name = "USAKanaReadingToolStripMenuItem";
			this.printerMenu.Size = new System.Drawing.Size (316, 34);
			this.printerMenu.Text = "Kana (USA)";
			this.printerMenu.Click += this.SelectPatchCode;
			// 
			// DEUKanaReadingToolStripMenuItem
			// 
			this.colorMenu.Name = "DEUKanaReadingToolStripMenuItem";
			this.colorMenu.Size = new System.Drawing.Size (316, 34);
			this.colorMenu.Text = "Kana (DEU)";
			this.colorMenu.Click += this.SelectCircularI2of5;
			// 
			// MenuSettingsRepository
			// 
			this.SaveMenuItem.Name = "MenuSettingsRepository";
			this.SaveMenuItem.Size = new System.Drawing.Size (361, 34);
			this.SaveMenuItem.Text = "Repositories";
			this.SaveMenuItem.Click += this.SelectAll1D;
			// 
			// toolStripSeparator14
			// 
			this.viewSeparator2.Name = "toolStripSeparator14";
			this.viewSeparator2.Size = new System.Drawing.Size (358, 6);
			// 
			// MenuSettingsMenus
			// 
			this.ExportMenuItem.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.scanMenu,
				this.moreMenu2,
				this.optionsMenu,
				this.helpMenu,
				this.copyTextMenu,
				this.cutMenu,
				this.deleteMenu});
			this.ExportMenuItem.Name = "MenuSettingsMenus";
			this.ExportMenuItem.Size = new System.Drawing.Size (361, 34);
			this.ExportMenuItem.Text = "Menus";
			// 
			// MenuSettingsMenusInSourceListControl
			// 
			this.scanMenu.Name = "MenuSettingsMenusInSourceListControl";
			this.scanMenu.Size = new System.Drawing.Size (298, 34);
			this.scanMenu.Text = "Open &file...";
			this.scanMenu.Click += this.SelectDataMatrix;
			// 
			// MenuSettingsMenusInSourceListControlSaveAs
			// 
			this.moreMenu2.Name = "MenuSettingsMenusInSourceListControlSaveAs";
			this.moreMenu2.Size = new System.Drawing.Size (298, 34);
			this.moreMenu2.Text = "Save &as...";
			this.moreMenu2.Click += this.SelectDPMDataMatrix;
			// 
			// MenuSettingsMenusInSourceListControlShowFilePath
			// 
			this.optionsMenu.Name = "MenuSettingsMenusInSourceListControlShowFilePath";
			this.optionsMenu.Size = new System.Drawing.Size (298, 34);
			this.optionsMenu.Text = "Show file path";
			this.optionsMenu.Click += this.SelectPDF417;
			// 
			// MenuSettingsMenusInSourceListControlOpenFilePathFolder
			// 
			this.helpMenu.Name = "MenuSettingsMenusInSourceListControlOpenFilePathFolder";
			this.helpMenu.Size = new System.Drawing.Size (298, 34);
			this.helpMenu.Text = "Open &file path folder";
			this.helpMenu.Click += this.SelectQRCode;
			// 
			// MenuSettingsMenusInSourceListControlRetryRecognition
			// 
			this.copyTextMenu.Name = "MenuSettingsMenusInSourceListControlRetryRecognition";
			this.copyTextMenu.Size = new System.Drawing.Size (298, 34);
			this.copyTextMenu.Text = "Decode &retry";
			this.copyTextMenu.Click += this.SelectAztec;
			// 
			// MenuSettingsMenusInSourceListControlRecognitionSetting
			// 
			this.cutMenu.Name = "MenuSettingsMenusInSourceListControlRecognitionSetting";
			this.cutMenu.Size = new System.Drawing.Size (298, 34);
			this.cutMenu.Text = "Decode settin&g...";
			this.cutMenu.Click += this.SelectMaxiCode;
			// 
			// MenuSettingsMenusInSourceListControlApiProperty
			// 
			this.deleteMenu.Name = "MenuSettingsMenusInSourceListControlApiProperty";
			this.deleteMenu.Size = new System.Drawing.Size (298, 34);
			this.deleteMenu.Text = "Api ver&sion info...";
			this.deleteMenu.Click += this.SelectMICR;
			// 
			// MenuSettingsConfigInformation
			// 
			this.SaveAsMenuItem.Name = "MenuSettingsConfigInformation";
			this.SaveAsMenuItem.Size = new System.Drawing.Size (361, 34);
			this.SaveAsMenuItem.Text = "Config information...";
			this.SaveAsMenuItem.Click += this.SelectAll2D;
			// 
			// toolStripSeparator21
			// 
			this.viewSeparator.Name = "toolStripSeparator21";
			this.viewSeparator.Size = new System.Drawing.Size (358, 6);
			this.viewSeparator.Visible = false;
			// 
			// MenuSettingsDecodeBenckmark
			// 
			this.PrintMenuItem.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.sortByNameMenu,
				this.sortByDateMenu,
				this.sortBySizeMenu,
				this.sortAscendingMenu,
				this.moreMenu5,
				this.sortDescendingMenu,
				this.reportSettingsMenu,
				this.filterMenu,
				this.footerMenu});
			this.PrintMenuItem.Name = "MenuSettingsDecodeBenckmark";
			this.PrintMenuItem.Size = new System.Drawing.Size (361, 34);
			this.PrintMenuItem.Text = "Decode benchmark";
			// 
			// MenuSettingsDecodeBenckmarkDecodeOnce
			// 
			this.sortByNameMenu.Name = "MenuSettingsDecodeBenckmarkDecodeOnce";
			this.sortByNameMenu.Size = new System.Drawing.Size (250, 34);
			this.sortByNameMenu.Text = "Once";
			this.sortByNameMenu.Click += this.SelectSegment;
			// 
			// MenuSettingsDecodeBenckmarkDecode10times
			// 
			this.sortByDateMenu.Name = "MenuSettingsDecodeBenckmarkDecode10times";
			this.sortByDateMenu.Size = new System.Drawing.Size (250, 34);
			this.sortByDateMenu.Text = "10 times";
			this.sortByDateMenu.Click += this.SelectCircle;
			// 
			// MenuSettingsDecodeBenckmarkDecode100times
			// 
			this.sortBySizeMenu.Name = "MenuSettingsDecodeBenckmarkDecode100times";
			this.sortBySizeMenu.Size = new System.Drawing.Size (250, 34);
			this.sortBySizeMenu.Text = "100 times";
			this.sortBySizeMenu.Click += this.SelectOval;
			// 
			// MenuSettingsDecodeBenckmarkDecode1000times
			// 
			this.sortAscendingMenu.Name = "MenuSettingsDecodeBenckmarkDecode1000times";
			this.sortAscendingMenu.Size = new System.Drawing.Size (250, 34);
			this.sortAscendingMenu.Text = "1000 times";
			this.sortAscendingMenu.Click += this.SelectCheckbox;
			// 
			// MenuSettingsDecodeBenckmarkDecodeCleardGeneratorCache
			// 
			this.moreMenu5.Name = "MenuSettingsDecodeBenckmarkDecodeCleardGeneratorCache";
			this.moreMenu5.Size = new System.Drawing.Size (250, 34);
			this.moreMenu5.Text = "Generator&Cache";
			// 
			// MenuSettingsDecodeBenckmarkDecodeRandomRetry
			// 
			this.sortDescendingMenu.Name = "MenuSettingsDecodeBenckmarkDecodeRandomRetry";
			this.sortDescendingMenu.Size = new System.Drawing.Size (250, 34);
			this.sortDescendingMenu.Text = "Retry 1000times";
			this.sortDescendingMenu.Click += this.SelectHorizontalLine;
			// 
			// MenuSettingsDecodeBenckmarkExecuteFlow
			// 
			this.reportSettingsMenu.Name = "MenuSettingsDecodeBenckmarkExecuteFlow";
			this.reportSettingsMenu.Size = new System.Drawing.Size (250, 34);
			this.reportSettingsMenu.Text = "Execute Flow";
			this.reportSettingsMenu.Click += this.SelectVerticalLine;
			// 
			// MenuSettingsDecodeBenckmarkBarcodeLibrary
			// 
			this.filterMenu.Name = "MenuSettingsDecodeBenckmarkBarcodeLibrary";
			this.filterMenu.Size = new System.Drawing.Size (250, 34);
			this.filterMenu.Text = "BarcodeLibrary";
			this.filterMenu.Click += this.SelectUnderlinedField;
			// 
			// MenuSettingsDecodeBenckmarkInternal
			// 
			this.footerMenu.Name = "MenuSettingsDecodeBenckmarkInternal";
			this.footerMenu.Size = new System.Drawing.Size (250, 34);
			this.footerMenu.Text = "DecodeInternal";
			this.footerMenu.Visible = false;
			this.footerMenu.Click += this.SelectBorderedTable;
			// 
			// MenuInfo
			// 
			this.editMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.copyMenu});
			this.editMenu.Name = "MenuInfo";
			this.editMenu.Size = new System.Drawing.Size (69, 29);
			this.editMenu.Text = "&Info";
			// 
			// MenuInfoVersion
			// 
			this.copyMenu.Name = "MenuInfoVersion";
			this.copyMenu.Size = new System.Drawing.Size (190, 34);
			this.copyMenu.Text = "About...";
			this.copyMenu.Click += this.OnSettingsClick;
			// 
			// MenuSourceList
			// 
			this.saveAsMenu.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.printMenu,
				this.toolbarSeparator2,
				this.moreMenu3,
				this.moreSeparator,
				this.exitMenu});
			this.saveAsMenu.Name = "MenuSourceList";
			this.saveAsMenu.Size = new System.Drawing.Size (65, 29);
			this.saveAsMenu.Text = "&List";
			// 
			// MenuSourceListOpenFile
			// 
			this.printMenu.Name = "MenuSourceListOpenFile";
			this.printMenu.Size = new System.Drawing.Size (375, 34);
			this.printMenu.Text = "&Open image...";
			this.printMenu.Click += this.OpenWebLink;
			// 
			// toolStripSeparator22
			// 
			this.toolbarSeparator2.Name = "toolStripSeparator22";
			this.toolbarSeparator2.Size = new System.Drawing.Size (372, 6);
			// 
			// MenuSourceListMultiLayout
			// 
			this.moreMenu3.Image = global::BarCodeReader.Properties.Resources.bhwr;
			this.moreMenu3.Name = "MenuSourceListMultiLayout";
			this.moreMenu3.Size = new System.Drawing.Size (375, 34);
			this.moreMenu3.Text = "&Expand tabs";
			this.moreMenu3.ToolTipText = "Enable or disable each layout";
			this.moreMenu3.Click += this.EditLicense;
			// 
			// toolStripSeparator33
			// 
			this.moreSeparator.Name = "toolStripSeparator33";
			this.moreSeparator.Size = new System.Drawing.Size (372, 6);
			// 
			// MenuSourceListClearList
			// 
			this.exitMenu.Name = "MenuSourceListClearList";
			this.exitMenu.Size = new System.Drawing.Size (375, 34);
			this.exitMenu.Text = "Clear &list";
			this.exitMenu.Click += this.OnAboutClick;
			// 
			// MainTool
			// 
			this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.mainToolStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.mainToolStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.expandAllButton,
				this.navSeparator2,
				this.openButton,
				this.editSeparator,
				this.pasteButton,
				this.toolbarSeparator1,
				this.saveButton,
				this.moreButton2,
				this.expandButton,
				this.infoButton});
			this.mainToolStrip.Location = new System.Drawing.Point (0, 35);
			this.mainToolStrip.Name = "MainTool";
			this.mainToolStrip.Padding = new System.Windows.Forms.Padding (8, 0, 2, 0);
			this.mainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.mainToolStrip.Size = new System.Drawing.Size (1456, 34);
			this.mainToolStrip.TabIndex = 12;
			this.mainToolStrip.Text = "ToolStrip1";
			// 
			// MainToolFileOpen
			// 
			this.expandAllButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainToolFileOpen.Image")));
			this.expandAllButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.expandAllButton.Name = "MainToolFileOpen";
			this.expandAllButton.Size = new System.Drawing.Size (115, 29);
			this.expandAllButton.Text = "Open file";
			this.expandAllButton.Click += this.OpenFileClicked;
			// 
			// toolStripSeparator4
			// 
			this.navSeparator2.Name = "toolStripSeparator4";
			this.navSeparator2.Size = new System.Drawing.Size (6, 34);
			// 
			// MainToolSelectedArea
			// 
			this.openButton.Image = global::BarCodeReader.Properties.Resources.OpenIcon;
			this.openButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.openButton.Name = "MainToolSelectedArea";
			this.openButton.Size = new System.Drawing.Size (155, 29);
			this.openButton.Text = "Selected area";
			this.openButton.ToolTipText = "Show selected area information";
			this.openButton.Click += this.OnOpenClick;
			// 
			// MainToolToolSourceList
			// 
			this.editSeparator.Name = "MainToolToolSourceList";
			this.editSeparator.Size = new System.Drawing.Size (6, 34);
			// 
			// MainToolDockToolSourceList
			// 
			this.pasteButton.Image = global::BarCodeReader.Properties.Resources.DocumentationFileIcon;
			this.pasteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pasteButton.Name = "MainToolDockToolSourceList";
			this.pasteButton.Size = new System.Drawing.Size (248, 29);
			this.pasteButton.Text = "Image source list";
			this.pasteButton.ToolTipText = "Display / Hide list of image source";
			this.pasteButton.Click += this.OnWebsiteClick;
			// 
			// toolStripSeparator3
			// 
			this.toolbarSeparator1.Name = "toolStripSeparator3";
			this.toolbarSeparator1.Size = new System.Drawing.Size (6, 34);
			// 
			// MainToolInfomationDotNetLibVer
			// 
			this.saveButton.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.saveButton.Image = global::BarCodeReader.Properties.Resources.SettingsIcon;
			this.saveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveButton.Name = "MainToolInfomationDotNetLibVer";
			this.saveButton.Size = new System.Drawing.Size (193, 29);
			this.saveButton.Text = "Version information";
			this.saveButton.Click += this.OnSettingsClick;
			// 
			// ZBarMessage
			// 
			this.expandButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.expandButton.BackColor = System.Drawing.Color.DarkSeaGreen;
			this.expandButton.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.expandButton.ForeColor = System.Drawing.Color.White;
			this.expandButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.expandButton.Name = "ZBarMessage";
			this.expandButton.Size = new System.Drawing.Size (132, 29);
			this.expandButton.Text = "Navigation bar";
			this.expandButton.ToolTipText = "Display / Hide navigation information bar";
			this.expandButton.Click += this.OpenProductLink;
			// 
			// MainToolTransparent
			// 
			this.infoButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.infoButton.BackColor = System.Drawing.Color.CornflowerBlue;
			this.infoButton.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.infoButton.ForeColor = System.Drawing.Color.White;
			this.infoButton.Name = "MainToolTransparent";
			this.infoButton.Size = new System.Drawing.Size (90, 29);
			this.infoButton.Text = "Clear log";
			this.infoButton.ToolTipText = "Clear decode log list and decoded image";
			this.infoButton.Click += this.OpenSupportLink;
			// 
			// MainToolSelectedAreaForceClientArea
			// 
			this.moreButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.moreButton2.BackColor = System.Drawing.Color.Crimson;
			this.moreButton2.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.moreButton2.ForeColor = System.Drawing.Color.White;
			this.moreButton2.Name = "MainToolSelectedAreaForceClientArea";
			this.moreButton2.Size = new System.Drawing.Size (117, 29);
			this.moreButton2.Text = "Auto Clip";
			this.moreButton2.ToolTipText = "Force selected area by client area";
			this.moreButton2.Click += this.OpenTutorialLink;
			// 
			// BottomPanel
			// 
			this.BottomPanel.BackColor = System.Drawing.Color.LightSteelBlue;
			this.BottomPanel.ColumnCount = 2;
			this.BottomPanel.ColumnStyles.Add ((System.Windows.Forms.ColumnStyle)(new System.Windows.Forms.ColumnStyle (System.Windows.Forms.SizeType.Percent, 50F)));
			this.BottomPanel.ColumnStyles.Add ((System.Windows.Forms.ColumnStyle)(new System.Windows.Forms.ColumnStyle (System.Windows.Forms.SizeType.Percent, 50F)));
			this.BottomPanel.ColumnStyles.Add ((System.Windows.Forms.ColumnStyle)(new System.Windows.Forms.ColumnStyle (System.Windows.Forms.SizeType.Absolute, 30F)));
			this.BottomPanel.Controls.Add (this.statusPanel, 1, 0);
			this.BottomPanel.Controls.Add (this.pageInfoPanel, 0, 0);
			this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomPanel.Location = new System.Drawing.Point (0, 271);
			this.BottomPanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.BottomPanel.Name = "BottomPanel";
			this.BottomPanel.RowCount = 1;
			this.BottomPanel.RowStyles.Add ((System.Windows.Forms.RowStyle)(new System.Windows.Forms.RowStyle (System.Windows.Forms.SizeType.Percent, 100F)));
			this.BottomPanel.Size = new System.Drawing.Size (1152, 169);
			this.BottomPanel.TabIndex = 12;
			// 
			// panel4
			// 
			this.statusPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.statusPanel.Controls.Add (this.docsLinkLabel);
			this.statusPanel.Controls.Add (this.helpLinkLabel);
			this.statusPanel.Controls.Add (this.infoPanel);
			this.statusPanel.Controls.Add (this.statusLabel);
			this.statusPanel.Location = new System.Drawing.Point (580, 5);
			this.statusPanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.statusPanel.Name = "panel4";
			this.statusPanel.Padding = new System.Windows.Forms.Padding (0, 0, 2, 0);
			this.statusPanel.Size = new System.Drawing.Size (568, 159);
			this.statusPanel.TabIndex = 1;
			// 
			// ZxingPossibleMessageChannel
			// 
			this.helpLinkLabel.AutoSize = true;
			this.helpLinkLabel.Location = new System.Drawing.Point (132, 3);
			this.helpLinkLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.helpLinkLabel.Name = "ZxingPossibleMessageChannel";
			this.helpLinkLabel.Size = new System.Drawing.Size (131, 20);
			this.helpLinkLabel.TabIndex = 13;
			this.helpLinkLabel.TabStop = true;
			this.helpLinkLabel.Text = "⇒ Edit on jalrodor";
			this.helpLinkLabel.LinkClicked += this.OnResetLinkClicked;
			// 
			// panel3
			// 
			this.infoPanel.AutoScroll = true;
			this.infoPanel.BackColor = System.Drawing.SystemColors.Control;
			this.infoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.infoPanel.Controls.Add (this.InfoLabel);
			this.infoPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.infoPanel.Location = new System.Drawing.Point (0, 31);
			this.infoPanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.infoPanel.Name = "panel3";
			this.infoPanel.Size = new System.Drawing.Size (566, 128);
			this.infoPanel.TabIndex = 12;
			// 
			// ZxingPossible
			// 
			this.InfoLabel.AutoSize = true;
			this.InfoLabel.Location = new System.Drawing.Point (2, 2);
			this.InfoLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.InfoLabel.Name = "ZxingPossible";
			this.InfoLabel.Padding = new System.Windows.Forms.Padding (3, 6, 0, 0);
			this.InfoLabel.Size = new System.Drawing.Size (3, 26);
			this.InfoLabel.TabIndex = 12;
			// 
			// label4
			// 
			this.statusLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.statusLabel.Font = new System.Drawing.Font ("Tahoma", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.statusLabel.Location = new System.Drawing.Point (0, 0);
			this.statusLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.statusLabel.Name = "label4";
			this.statusLabel.Padding = new System.Windows.Forms.Padding (0, 3, 0, 0);
			this.statusLabel.Size = new System.Drawing.Size (566, 31);
			this.statusLabel.TabIndex = 0;
			this.statusLabel.Text = "Possible recognition engines";
			// 
			// panel2
			// 
			this.pageInfoPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pageInfoPanel.Controls.Add (this.supportLinkLabel);
			this.pageInfoPanel.Controls.Add (this.footerPanel);
			this.pageInfoPanel.Controls.Add (this.pageInfoLabel);
			this.pageInfoPanel.Location = new System.Drawing.Point (4, 5);
			this.pageInfoPanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.pageInfoPanel.Name = "panel2";
			this.pageInfoPanel.Size = new System.Drawing.Size (568, 159);
			this.pageInfoPanel.TabIndex = 0;
			// 
			// ZxingFilter
			// 
			this.supportLinkLabel.AutoSize = true;
			this.supportLinkLabel.Location = new System.Drawing.Point (168, 3);
			this.supportLinkLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.supportLinkLabel.Name = "ZxingFilter";
			this.supportLinkLabel.Size = new System.Drawing.Size (131, 20);
			this.supportLinkLabel.TabIndex = 14;
			this.supportLinkLabel.TabStop = true;
			this.supportLinkLabel.Text = "⇒ Edit on jalrodor";
			this.supportLinkLabel.LinkClicked += this.CopySerialToClipboard;
			// 
			// panel1
			// 
			this.footerPanel.AutoScroll = true;
			this.footerPanel.BackColor = System.Drawing.SystemColors.Control;
			this.footerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.footerPanel.Controls.Add (this.messageLabel);
			this.footerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.footerPanel.Location = new System.Drawing.Point (0, 31);
			this.footerPanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.footerPanel.Name = "panel1";
			this.footerPanel.Padding = new System.Windows.Forms.Padding (4, 8, 0, 0);
			this.footerPanel.Size = new System.Drawing.Size (568, 128);
			this.footerPanel.TabIndex = 11;
			// 
			// ZxingFilterMessage
			// 
			this.messageLabel.AutoSize = true;
			this.messageLabel.Location = new System.Drawing.Point (2, 2);
			this.messageLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.messageLabel.Name = "ZxingFilterMessage";
			this.messageLabel.Padding = new System.Windows.Forms.Padding (3, 6, 0, 0);
			this.messageLabel.Size = new System.Drawing.Size (3, 26);
			this.messageLabel.TabIndex = 13;
			this.messageLabel.DoubleClick += this.OnEmptyEventTwo;
			// 
			// label2
			// 
			this.pageInfoLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.pageInfoLabel.Font = new System.Drawing.Font ("Tahoma", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.pageInfoLabel.Location = new System.Drawing.Point (0, 0);
			this.pageInfoLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.pageInfoLabel.Name = "label2";
			this.pageInfoLabel.Padding = new System.Windows.Forms.Padding (0, 3, 0, 0);
			this.pageInfoLabel.Size = new System.Drawing.Size (568, 31);
			this.pageInfoLabel.TabIndex = 0;
			this.pageInfoLabel.Text = "Apply the following recognition engine filter";
			// 
			// FlowTool
			// 
			this.secondToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.secondToolStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.secondToolStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.zoomInButton,
				this.nextPageButton,
				this.prevPageButton,
				this.pageCountLabel,
				this.pageTextBox,
				this.footerLabel,
				this.pageSeparator,
				this.TimeoutBox,
				this.pageNumberLabel,
				this.toolbarSeparator3,
				this.pageIndexBox,
				this.thumbnailLabel});
			this.secondToolStrip.Location = new System.Drawing.Point (0, 239);
			this.secondToolStrip.Name = "FlowTool";
			this.secondToolStrip.Padding = new System.Windows.Forms.Padding (8, 0, 2, 0);
			this.secondToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.secondToolStrip.Size = new System.Drawing.Size (1456, 33);
			this.secondToolStrip.TabIndex = 16;
			this.secondToolStrip.Text = "toolStrip1";
			// 
			// MainToolCreateGrayGraph
			// 
			this.zoomInButton.Font = new System.Drawing.Font ("Microsoft Sans Serif", 8.25F);
			this.zoomInButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.zoomInButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.zoomInButton.Name = "MainToolCreateGrayGraph";
			this.zoomInButton.Size = new System.Drawing.Size (264, 34);
			this.zoomInButton.Text = "Create Gray Channel Graph";
			this.zoomInButton.ToolTipText = "gray";
			this.zoomInButton.Visible = false;
			this.zoomInButton.Click += this.SelectAllTypes;
			// 
			// MainToolNormalDecode
			// 
			this.nextPageButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.nextPageButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.nextPageButton.Image = global::BarCodeReader.Properties.Resources.NextPageIcon;
			this.nextPageButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.nextPageButton.Name = "MainToolNormalDecode";
			this.nextPageButton.Size = new System.Drawing.Size (34, 28);
			this.nextPageButton.Text = "NORMAL";
			this.nextPageButton.ToolTipText = "Normal decoding";
			this.nextPageButton.Click += this.OnNextPageClick;
			// 
			// MainToolBenchmarkDecode
			// 
			this.prevPageButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.prevPageButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.prevPageButton.Image = global::BarCodeReader.Properties.Resources.PreviousPageIcon;
			this.prevPageButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.prevPageButton.Name = "MainToolBenchmarkDecode";
			this.prevPageButton.Size = new System.Drawing.Size (34, 28);
			this.prevPageButton.ToolTipText = "Benchmark decoding";
			this.prevPageButton.Click += this.OnPreviousPageClick;
			// 
			// ZxingDecodeTypeMessage
			// 
			this.pageCountLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pageCountLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.pageCountLabel.Name = "ZxingDecodeTypeMessage";
			this.pageCountLabel.Size = new System.Drawing.Size (65, 28);
			this.pageCountLabel.Text = "Cycles";
			this.pageCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ZxingDecodeCycles
			// 
			this.pageTextBox.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pageTextBox.Font = new System.Drawing.Font ("Tahoma", 9F);
			this.pageTextBox.Name = "ZxingDecodeCycles";
			this.pageTextBox.Size = new System.Drawing.Size (36, 33);
			this.pageTextBox.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.pageTextBox.ToolTipText = "Decoding count";
			this.pageTextBox.KeyDown += this.OnPageTextKeyDown;
			// 
			// ToolStripDefaultText
			// 
			this.footerLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.footerLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.footerLabel.Margin = new System.Windows.Forms.Padding (5, 1, 0, 2);
			this.footerLabel.Name = "ToolStripDefaultText";
			this.footerLabel.Size = new System.Drawing.Size (54, 30);
			this.footerLabel.Text = "Default";
			// 
			// toolStripSeparator6
			// 
			this.pageSeparator.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pageSeparator.Name = "toolStripSeparator6";
			this.pageSeparator.Size = new System.Drawing.Size (6, 33);
			// 
			// ZxingMultiImageMode
			// 
			this.TimeoutBox.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.TimeoutBox.DropDownWidth = 75;
			this.TimeoutBox.Items.AddRange (new object[] {
				"Default",
				"Other",
				"Exist",
				"PDF417",
				"SUGGEST",
				"Suggest2",
				"COMBINE"});
			this.TimeoutBox.Name = "ZxingMultiImageMode";
			this.TimeoutBox.Size = new System.Drawing.Size (110, 33);
			this.TimeoutBox.ToolTipText = "Decode image";
			this.TimeoutBox.SelectedIndexChanged += this.TimeoutChanged;
			this.TimeoutBox.Validated += this.OnDpiChanged;
			// 
			// ToolStripDecodeModeText
			// 
			this.pageNumberLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pageNumberLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.pageNumberLabel.Name = "ToolStripDecodeModeText";
			this.pageNumberLabel.Size = new System.Drawing.Size (234, 28);
			this.pageNumberLabel.Text = "Decode mode";
			this.pageNumberLabel.ToolTipText = "Decode mode description";
			// 
			// toolStripSeparator18
			// 
			this.toolbarSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.toolbarSeparator3.Name = "toolStripSeparator18";
			this.toolbarSeparator3.Size = new System.Drawing.Size (6, 33);
			// 
			// ZxingRecogPreset
			// 
			this.pageIndexBox.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.pageIndexBox.DropDownWidth = 75;
			this.pageIndexBox.Items.AddRange (new object[] {
				"Normal",
				"Microsoft",
				"microsoft2",
				"Jane Roe",
				"TBarcodeReader",
				"TOne2d",
				"John Doe",
				"SimpleBarcode",
				"ClientTest",
				"Single",
				"SHIFT_JIS_Test",
				"ThermalChk",
				"CHK",
				"DecodeSettingSample"});
			this.pageIndexBox.Name = "ZxingRecogPreset";
			this.pageIndexBox.Size = new System.Drawing.Size (110, 33);
			this.pageIndexBox.ToolTipText = "Decode config preset";
			this.pageIndexBox.SelectedIndexChanged += this.ApplyResultLimit;
			this.pageIndexBox.Validated += this.OnResultLimitChanged;
			// 
			// ZxingForceRecogPresetMessage
			// 
			this.thumbnailLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.thumbnailLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.thumbnailLabel.Name = "ZxingForceRecogPresetMessage";
			this.thumbnailLabel.Size = new System.Drawing.Size (359, 28);
			this.thumbnailLabel.Text = "Decode config preset (Zebra CrossCheck compatibility)";
			this.thumbnailLabel.ToolTipText = "Zebra CrossCheck compatibility";
			// 
			// MainSplitter
			// 
			this.MainSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MainSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.MainSplitter.Location = new System.Drawing.Point (0, 272);
			this.MainSplitter.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.MainSplitter.Name = "MainSplitter";
			// 
			// MainSplitter.Panel1
			// 
			this.MainSplitter.Panel1.Controls.Add (this.FileTree);
			// 
			// MainSplitter.Panel2
			// 
			this.MainSplitter.Panel2.Controls.Add (this.ImagePanel);
			this.MainSplitter.Panel2.Controls.Add (this.splitter);
			this.MainSplitter.Panel2.Controls.Add (this.BottomPanel);
			this.MainSplitter.Size = new System.Drawing.Size (1456, 440);
			this.MainSplitter.SplitterDistance = 298;
			this.MainSplitter.SplitterWidth = 6;
			this.MainSplitter.TabIndex = 17;
			// 
			// listView1
			// 
			this.FileTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FileTree.Location = new System.Drawing.Point (0, 0);
			this.FileTree.Margin = new System.Windows.Forms.Padding (6);
			this.FileTree.Name = "listView1";
			this.FileTree.SelectedNode = null;
			this.FileTree.Size = new System.Drawing.Size (298, 440);
			this.FileTree.TabIndex = 0;
			// 
			// panel6
			// 
			this.ImagePanel.AutoScroll = true;
			this.ImagePanel.BackgroundImage = global::BarCodeReader.Properties.Resources.BackgroundTile;
			this.ImagePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ImagePanel.Controls.Add (this.pictureBox);
			this.ImagePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ImagePanel.Location = new System.Drawing.Point (0, 0);
			this.ImagePanel.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.ImagePanel.Name = "panel6";
			this.ImagePanel.Size = new System.Drawing.Size (1152, 266);
			this.ImagePanel.TabIndex = 14;
			this.ImagePanel.TabStop = true;
			// 
			// UserSamplingPictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.SystemColors.ControlDark;
			this.pictureBox.BackgroundImage = global::BarCodeReader.Properties.Resources.BackgroundTile;
			this.pictureBox.Location = new System.Drawing.Point (0, 0);
			this.pictureBox.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.pictureBox.Name = "UserSamplingPictureBox";
			this.pictureBox.Size = new System.Drawing.Size (200, 200);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 5;
			this.pictureBox.TabStop = false;
			this.pictureBox.DoubleClick += this.OnEmptyEventOne;
			this.pictureBox.MouseEnter += this.FocusImagePanel;
			// 
			// splitter2
			// 
			this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter.Location = new System.Drawing.Point (0, 266);
			this.splitter.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.splitter.Name = "splitter2";
			this.splitter.Size = new System.Drawing.Size (1152, 5);
			this.splitter.TabIndex = 15;
			this.splitter.TabStop = false;
			// 
			// MainTool2
			// 
			this.MainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.MainToolStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.MainToolStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.pageLabel,
				this.firstPageButton,
				this.layoutDropDown,
				this.copyButton,
				this.themeButton,
				this.previousPageMenuButton,
				this.nextPageMenuButton,
				this.recentDropDown,
				this.profileDropDown,
				this.lastPageButton,
				this.gotoButton,
				this.refreshButton,
				this.languageDropDown,
				this.undoButton,
				this.redoButton,
				this.boldButton,
				this.italicButton,
				this.alignCenterButton,
				this.helpButton,
				this.filterButton,
				this.tilesButton,
				this.hideButton,
				this.printDropDown,
				this.navSeparator1,
				this.collapseButton});
			this.MainToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.MainToolStrip.Location = new System.Drawing.Point (0, 69);
			this.MainToolStrip.Name = "MainTool2";
			this.MainToolStrip.Padding = new System.Windows.Forms.Padding (8, 0, 2, 0);
			this.MainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.MainToolStrip.Size = new System.Drawing.Size (1456, 102);
			this.MainToolStrip.TabIndex = 18;
			this.MainToolStrip.Text = "ToolStrip1";
			// 
			// MainTool2Label
			// 
			this.pageLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.pageLabel.Name = "MainTool2Label";
			this.pageLabel.Size = new System.Drawing.Size (123, 25);
			this.pageLabel.Text = "Control panel";
			// 
			// MainTool2ApplyFileOpenHistory
			// 
			this.firstPageButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.firstPageButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.firstPageButton.Name = "MainTool2ApplyFileOpenHistory";
			this.firstPageButton.Size = new System.Drawing.Size (108, 29);
			this.firstPageButton.Text = "History...";
			this.firstPageButton.ToolTipText = "Show Open file history";
			this.firstPageButton.Click += this.SelectCodabar;
			// 
			// MainTool2ApplySaveHistory
			// 
			this.layoutDropDown.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.gridMenu,
				this.listMenu,
				this.detailsMenu,
				this.tilesMenu});
			this.layoutDropDown.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplySaveHistory.Image")));
			this.layoutDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.layoutDropDown.Name = "MainTool2ApplySaveHistory";
			this.layoutDropDown.Size = new System.Drawing.Size (121, 29);
			this.layoutDropDown.Text = "Controls";
			this.layoutDropDown.ToolTipText = "Display / Hide each controls";
			// 
			// panelResidentUnselected
			// 
			this.gridMenu.Name = "panelResidentUnselected";
			this.gridMenu.Size = new System.Drawing.Size (327, 34);
			this.gridMenu.Text = "Default";
			this.gridMenu.Click += this.SelectCode39;
			// 
			// panelClipboardChanged
			// 
			this.listMenu.Name = "panelClipboardChanged";
			this.listMenu.Size = new System.Drawing.Size (327, 34);
			this.listMenu.Text = "Left upper";
			this.listMenu.Click += this.SelectCode39Extended;
			// 
			// panelInformationOverlay
			// 
			this.detailsMenu.Name = "panelInformationOverlay";
			this.detailsMenu.Size = new System.Drawing.Size (327, 34);
			this.detailsMenu.Text = "Right upper";
			this.detailsMenu.Click += this.SelectCode39Mod43;
			// 
			// panelLog
			// 
			this.tilesMenu.Name = "panelLog";
			this.tilesMenu.Size = new System.Drawing.Size (327, 34);
			this.tilesMenu.Text = "Right lower";
			this.tilesMenu.Click += this.SelectCode39Mod43Extended;
			// 
			// MainTool2ConfigureEntryMode
			// 
			this.copyButton.BackColor = System.Drawing.SystemColors.Control;
			this.copyButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ConfigureEntryMode.Image")));
			this.copyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.copyButton.Name = "MainTool2ConfigureEntryMode";
			this.copyButton.Size = new System.Drawing.Size (97, 29);
			this.copyButton.Text = "Config";
			this.copyButton.ToolTipText = "Configure Entry mode";
			this.copyButton.Click += this.SelectTrioptic;
			// 
			// MainTool2ApplyImageScope
			// 
			this.themeButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplyImageScope.Image")));
			this.themeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.themeButton.Name = "MainTool2ApplyImageScope";
			this.themeButton.Size = new System.Drawing.Size (107, 29);
			this.themeButton.Text = "Scope";
			this.themeButton.ToolTipText = "Apply Image scope";
			this.themeButton.Click += this.SelectCode93;
			// 
			// MainTool2StatusInfomation
			// 
			this.previousPageMenuButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2StatusInfomation.Image")));
			this.previousPageMenuButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.previousPageMenuButton.Name = "MainTool2StatusInfomation";
			this.previousPageMenuButton.Size = new System.Drawing.Size (117, 29);
			this.previousPageMenuButton.Text = "Status";
			this.previousPageMenuButton.ToolTipText = "Show Status information";
			this.previousPageMenuButton.Click += this.SelectCode128;
			// 
			// MainTool2StatusSideInfomation
			// 
			this.nextPageMenuButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2StatusSideInfomation.Image")));
			this.nextPageMenuButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.nextPageMenuButton.Name = "MainTool2StatusSideInfomation";
			this.nextPageMenuButton.Size = new System.Drawing.Size (109, 29);
			this.nextPageMenuButton.Text = "Notice";
			this.nextPageMenuButton.ToolTipText = "Show Side information";
			this.nextPageMenuButton.Click += this.SelectGS1;
			// 
			// ToolStripControlLanguage
			// 
			this.recentDropDown.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.recentItem6Menu,
				this.recentItem5Menu,
				this.recentItem7Menu,
				this.recentItem8Menu});
			this.recentDropDown.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.recentDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.recentDropDown.Name = "ToolStripControlLanguage";
			this.recentDropDown.Size = new System.Drawing.Size (88, 29);
			this.recentDropDown.Text = "Language";
			// 
			// controlLanguageEnglishToolStripMenuItemStripItem
			// 
			this.recentItem6Menu.Name = "controlLanguageEnglishToolStripMenuItemStripItem";
			this.recentItem6Menu.Size = new System.Drawing.Size (175, 34);
			this.recentItem6Menu.Text = "English";
			this.recentItem6Menu.ToolTipText = "Change language to English";
			this.recentItem6Menu.Click += this.SelectEAN13;
			// 
			// controlLanguageGermanyToolStripMenuItemStripItem
			// 
			this.recentItem5Menu.Name = "controlLanguageGermanyToolStripMenuItemStripItem";
			this.recentItem5Menu.Size = new System.Drawing.Size (175, 34);
			this.recentItem5Menu.Text = "Deutsch";
			this.recentItem5Menu.ToolTipText = "Change language to Deutsch";
			this.recentItem5Menu.Click += this.SelectEAN8;
			// 
			// controlLanguageJapaneseToolStripMenuItemStripItem
			// 
			this.recentItem7Menu.Name = "controlLanguageJapaneseToolStripMenuItemStripItem";
			this.recentItem7Menu.Size = new System.Drawing.Size (175, 34);
			this.recentItem7Menu.Text = "日本語";
			this.recentItem7Menu.ToolTipText = "Change language to Japanese";
			this.recentItem7Menu.Click += this.SelectEAN5;
			// 
			// controlLanguageRussianToolStripMenuItemStripItem
			// 
			this.recentItem8Menu.Name = "controlLanguageRussianToolStripMenuItemStripItem";
			this.recentItem8Menu.Size = new System.Drawing.Size (175, 34);
			this.recentItem8Menu.Text = "русский";
			this.recentItem8Menu.ToolTipText = "Change language to Ruusian";
			this.recentItem8Menu.Click += this.SelectEAN2;
			// 
			// ToolStripLocale
			// 
			this.profileDropDown.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.recentItem4Menu,
				this.recentItem3Menu,
				this.recentItem2Menu,
				this.recentItem1Menu});
			this.profileDropDown.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.profileDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.profileDropDown.Name = "ToolStripLocale";
			this.profileDropDown.Size = new System.Drawing.Size (93, 29);
			this.profileDropDown.Text = "Locale";
			// 
			// MenuSettingsLocaleAdaptiveTranslationToolStripItem
			// 
			this.recentItem4Menu.Name = "MenuSettingsLocaleAdaptiveTranslationToolStripItem";
			this.recentItem4Menu.Size = new System.Drawing.Size (180, 34);
			this.recentItem4Menu.Text = "Adaptive";
			this.recentItem4Menu.ToolTipText = "Use adaptive culture";
			this.recentItem4Menu.Click += this.SelectGTIN14;
			// 
			// MenuSettingsLocaleDEUToolStripItem
			// 
			this.recentItem3Menu.Name = "MenuSettingsLocaleDEUToolStripItem";
			this.recentItem3Menu.Size = new System.Drawing.Size (180, 34);
			this.recentItem3Menu.Text = "DEU";
			this.recentItem3Menu.ToolTipText = "Use Deutsch(DE)";
			this.recentItem3Menu.Click += this.SelectGTIN13;
			// 
			// MenuSettingsLocaleJPNToolStripItem
			// 
			this.recentItem2Menu.Name = "MenuSettingsLocaleJPNToolStripItem";
			this.recentItem2Menu.Size = new System.Drawing.Size (180, 34);
			this.recentItem2Menu.Text = "JPN";
			this.recentItem2Menu.ToolTipText = "Use Japanese(JP)";
			this.recentItem2Menu.Click += this.SelectGTIN12;
			// 
			// MenuSettingsLocaleUSAToolStripItem
			// 
			this.recentItem1Menu.Name = "MenuSettingsLocaleUSAToolStripItem";
			this.recentItem1Menu.Size = new System.Drawing.Size (180, 34);
			this.recentItem1Menu.Text = "USA";
			this.recentItem1Menu.ToolTipText = "Use English(US)";
			this.recentItem1Menu.Click += this.SelectGTIN8;
			// 
			// MainTool2ApplyPictureBoxMode
			// 
			this.lastPageButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplyPictureBoxMode.Image")));
			this.lastPageButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.lastPageButton.Name = "MainTool2ApplyPictureBoxMode";
			this.lastPageButton.Size = new System.Drawing.Size (179, 29);
			this.lastPageButton.Text = "Picture Mode";
			this.lastPageButton.ToolTipText = "Specify picture box mode";
			this.lastPageButton.Click += this.SelectInterleaved2of5;
			// 
			// MainTool2ApplyOriginalMenu
			// 
			this.gotoButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplyOriginalMenu.Image")));
			this.gotoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.gotoButton.Name = "MainTool2ApplyOriginalMenu";
			this.gotoButton.Size = new System.Drawing.Size (92, 29);
			this.gotoButton.Text = "Layout";
			this.gotoButton.ToolTipText = "Layout restructuring menu";
			this.gotoButton.Click += this.SelectUPCA;
			// 
			// MainTool2ApplyTextOptions
			// 
			this.refreshButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplyTextOptions.Image")));
			this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.refreshButton.Name = "MainTool2ApplyTextOptions";
			this.refreshButton.Size = new System.Drawing.Size (89, 29);
			this.refreshButton.Text = "Encode";
			this.refreshButton.ToolTipText = "Change decode result text encoding";
			this.refreshButton.Click += this.SelectUPCE;
			// 
			// MainTool2Language
			// 
			this.languageDropDown.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.licenseMenu,
				this.registerMenu,
				this.purchaseMenu,
				this.activateMenu,
				this.deactivateMenu});
			this.languageDropDown.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2Language.Image")));
			this.languageDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.languageDropDown.Name = "MainTool2Language";
			this.languageDropDown.Size = new System.Drawing.Size (153, 29);
			this.languageDropDown.Text = "Languages";
			this.languageDropDown.ToolTipText = "Switch UI Language";
			// 
			// MenuSettingsLanguagesEnglishToolStripItem
			// 
			this.licenseMenu.Name = "MenuSettingsLanguagesEnglishToolStripItem";
			this.licenseMenu.Size = new System.Drawing.Size (258, 34);
			this.licenseMenu.Text = "English";
			this.licenseMenu.ToolTipText = "Change UI language to English";
			this.licenseMenu.Click += this.SelectGS1DataBarOmnidirectional;
			// 
			// MenuSettingsLanguagesJapaneseToolStripItem
			// 
			this.registerMenu.Name = "MenuSettingsLanguagesJapaneseToolStripItem";
			this.registerMenu.Size = new System.Drawing.Size (258, 34);
			this.registerMenu.Text = "Japanese";
			this.registerMenu.ToolTipText = "Change UI language to Japanese";
			this.registerMenu.Click += this.SelectGS1DataBarExpanded;
			// 
			// MenuSettingsLanguagesGermanToolStripItem
			// 
			this.purchaseMenu.Name = "MenuSettingsLanguagesGermanToolStripItem";
			this.purchaseMenu.Size = new System.Drawing.Size (258, 34);
			this.purchaseMenu.Text = "German";
			this.purchaseMenu.ToolTipText = "Change UI language to German";
			this.purchaseMenu.Click += this.SelectGS1DataBarLimited;
			// 
			// MenuSettingsLanguagesRussianToolStripItem
			// 
			this.activateMenu.Name = "MenuSettingsLanguagesRussianToolStripItem";
			this.activateMenu.Size = new System.Drawing.Size (258, 34);
			this.activateMenu.Text = "Russian";
			this.activateMenu.ToolTipText = "Change UI language to Russian";
			this.activateMenu.Click += this.SelectGS1DataBarStacked;
			// 
			// MenuSettingsLanguagesCustomizedToolStripItem
			// 
			this.deactivateMenu.Name = "MenuSettingsLanguagesCustomizedToolStripItem";
			this.deactivateMenu.Size = new System.Drawing.Size (258, 34);
			this.deactivateMenu.Text = "Customized";
			this.deactivateMenu.ToolTipText = "Change UI language to Customized";
			this.deactivateMenu.Click += this.SelectGS1DataBarExpandedStacked;
			// 
			// MainTool2StartupMode
			// 
			this.undoButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2StartupMode.Image")));
			this.undoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.undoButton.Name = "MainTool2StartupMode";
			this.undoButton.Size = new System.Drawing.Size (156, 29);
			this.undoButton.Text = "Startup mode";
			this.undoButton.ToolTipText = "Set startup mode";
			this.undoButton.Click += this.SelectIntelligentMail;
			// 
			// MainTool2AutoStartEntry
			// 
			this.redoButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2AutoStartEntry.Image")));
			this.redoButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.redoButton.Name = "MainTool2AutoStartEntry";
			this.redoButton.Size = new System.Drawing.Size (121, 29);
			this.redoButton.Text = "Auto start";
			this.redoButton.ToolTipText = "Check to start automatically";
			this.redoButton.Click += this.SelectRoyalMail;
			// 
			// MainTool2AutoEndEntry
			// 
			this.boldButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2AutoEndEntry.Image")));
			this.boldButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.boldButton.Name = "MainTool2AutoEndEntry";
			this.boldButton.Size = new System.Drawing.Size (152, 29);
			this.boldButton.Text = "auto exit ";
			this.boldButton.ToolTipText = "Check to exit automatically";
			this.boldButton.Click += this.SelectRoyalMailKIX;
			// 
			// MainTool2ApplyResidentOnClipboardMode
			// 
			this.italicButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2ApplyResidentOnClipboardMode.Image")));
			this.italicButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.italicButton.Name = "MainTool2ApplyResidentOnClipboardMode";
			this.italicButton.Size = new System.Drawing.Size (204, 29);
			this.italicButton.Text = "resident mode";
			this.italicButton.ToolTipText = "Switch to resident mode";
			this.italicButton.Click += this.SelectAustralianPostCode;
			// 
			// MainTool2LayoutPreset
			// 
			this.alignCenterButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.alignCenterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.alignCenterButton.Name = "MainTool2LayoutPreset";
			this.alignCenterButton.Size = new System.Drawing.Size (114, 29);
			this.alignCenterButton.Text = "Preset";
			this.alignCenterButton.ToolTipText = "Use layout preset";
			this.alignCenterButton.Click += this.SelectPostNet;
			// 
			// MainTool2MinimumSize
			// 
			this.helpButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.helpButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.helpButton.Name = "MainTool2MinimumSize";
			this.helpButton.Size = new System.Drawing.Size (71, 29);
			this.helpButton.Text = "MIN";
			this.helpButton.ToolTipText = "Minimum Size";
			this.helpButton.Click += this.SelectMSI;
			// 
			// MainTool2WindowSize
			// 
			this.filterButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.filterButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.filterButton.Name = "MainTool2WindowSize";
			this.filterButton.Size = new System.Drawing.Size (73, 29);
			this.filterButton.Text = "800";
			this.filterButton.ToolTipText = "Resize to 800x600";
			this.filterButton.Click += this.SelectPZN;
			// 
			// MainTool2GoTop
			// 
			this.tilesButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.tilesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tilesButton.Name = "MainTool2GoTop";
			this.tilesButton.Size = new System.Drawing.Size (74, 29);
			this.tilesButton.Text = "Top";
			this.tilesButton.ToolTipText = "Resize ant goto Top";
			this.tilesButton.Click += this.SelectUPU;
			// 
			// MainTool2OpenNewWindow
			// 
			this.hideButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.hideButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.hideButton.Name = "MainTool2OpenNewWindow";
			this.hideButton.Size = new System.Drawing.Size (139, 29);
			this.hideButton.Text = "NewWindow";
			this.hideButton.ToolTipText = "Open new window";
			this.hideButton.Click += this.SelectPharmacode;
			// 
			// MainTool2ApplyFrigana
			// 
			this.printDropDown.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.pageSetupMenu,
				this.duplexMenu});
			this.printDropDown.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.printDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.printDropDown.Name = "MainTool2ApplyFrigana";
			this.printDropDown.Size = new System.Drawing.Size (109, 29);
			this.printDropDown.Text = "Frigana";
			this.printDropDown.ToolTipText = "Use Frigana reading";
			// 
			// MenuSettingsLayoutPreset2FuriganaReadingUSAToolStripItem
			// 
			this.pageSetupMenu.Name = "MenuSettingsLayoutPreset2FuriganaReadingUSAToolStripItem";
			this.pageSetupMenu.Size = new System.Drawing.Size (316, 34);
			this.pageSetupMenu.Text = "Kana (USA)";
			this.pageSetupMenu.ToolTipText = "Apply Furigana Reading USA";
			this.pageSetupMenu.Click += this.SelectPatchCode;
			// 
			// MenuSettingsLayoutPreset2FuriganaReadingDEUToolStripItem
			// 
			this.duplexMenu.Name = "MenuSettingsLayoutPreset2FuriganaReadingDEUToolStripItem";
			this.duplexMenu.Size = new System.Drawing.Size (316, 34);
			this.duplexMenu.Text = "Kana (DEU)";
			this.duplexMenu.ToolTipText = "Apply Furigana Reading DEU";
			this.duplexMenu.Click += this.SelectCircularI2of5;
			// 
			// toolStripSeparator1
			// 
			this.navSeparator1.Name = "toolStripSeparator1";
			this.navSeparator1.Size = new System.Drawing.Size (6, 23);
			// 
			// MainTool2AccessOnlineRepository
			// 
			this.collapseButton.Image = ((System.Drawing.Image)(resources.GetObject ("MainTool2AccessOnlineRepository.Image")));
			this.collapseButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.collapseButton.Name = "MainTool2AccessOnlineRepository";
			this.collapseButton.Size = new System.Drawing.Size (166, 29);
			this.collapseButton.Text = "Repository";
			this.collapseButton.ToolTipText = "Access Online Repository";
			this.collapseButton.Click += this.SelectAll1D;
			// 
			// ToolStrip1
			// 
			this.ScanToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.ScanToolStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.ScanToolStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.scanLabel,
				this.moreSplitButton,
				this.startScanButton,
				this.stopScanButton,
				this.pauseScanButton,
				this.cutButton,
				this.deleteButton,
				this.underlineButton,
				this.alignLeftButton,
				this.alignRightButton,
				this.scanSeparator,
				this.scanOptionsButton});
			this.ScanToolStrip.Location = new System.Drawing.Point (0, 171);
			this.ScanToolStrip.Name = "ToolStrip1";
			this.ScanToolStrip.Padding = new System.Windows.Forms.Padding (8, 0, 2, 0);
			this.ScanToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.ScanToolStrip.Size = new System.Drawing.Size (1456, 34);
			this.ScanToolStrip.TabIndex = 20;
			this.ScanToolStrip.Text = "toolStrip2";
			// 
			// ToolStrip2Label
			// 
			this.scanLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.scanLabel.Name = "ToolStrip2Label";
			this.scanLabel.Size = new System.Drawing.Size (123, 29);
			this.scanLabel.Text = "Run flow";
			// 
			// ToolStrip2UserFile
			// 
			this.moreSplitButton.DropDownItems.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.moreMenu1});
			this.moreSplitButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.moreSplitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.moreSplitButton.Name = "ToolStrip2UserFile";
			this.moreSplitButton.Size = new System.Drawing.Size (143, 29);
			this.moreSplitButton.Text = "&Open Image...";
			this.moreSplitButton.ToolTipText = "Open a file for File Source List";
			this.moreSplitButton.ButtonClick += this.SelectDataMatrix;
			// 
			// moreMenu1
			// 
			this.moreMenu1.Name = "moreMenu1";
			this.moreMenu1.Size = new System.Drawing.Size (298, 34);
			this.moreMenu1.Text = "Open &file...";
			this.moreMenu1.Click += this.SelectDPMDataMatrix;
			// 
			// ToolStrip2ApplyShowFileInformation
			// 
			this.startScanButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.startScanButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.startScanButton.Name = "ToolStrip2ApplyShowFileInformation";
			this.startScanButton.Size = new System.Drawing.Size (107, 29);
			this.startScanButton.Text = "Info";
			this.startScanButton.ToolTipText = "Display file information";
			this.startScanButton.Click += this.SelectPDF417;
			// 
			// ToolStrip2ApplyShowAssociateProgram
			// 
			this.stopScanButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.stopScanButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stopScanButton.Name = "ToolStrip2ApplyShowAssociateProgram";
			this.stopScanButton.Size = new System.Drawing.Size (112, 29);
			this.stopScanButton.Text = "Folder";
			this.stopScanButton.ToolTipText = "Open associated folder";
			this.stopScanButton.Click += this.SelectQRCode;
			// 
			// ToolStrip2ApplyRetryRecog
			// 
			this.pauseScanButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.pauseScanButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.pauseScanButton.Name = "ToolStrip2ApplyRetryRecog";
			this.pauseScanButton.Size = new System.Drawing.Size (83, 29);
			this.pauseScanButton.Text = "Retry";
			this.pauseScanButton.ToolTipText = "Re-decoding source image";
			this.pauseScanButton.Click += this.SelectAztec;
			// 
			// ToolStrip2ApplyRecogCondition
			// 
			this.cutButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.cutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.cutButton.Name = "ToolStrip2ApplyRecogCondition";
			this.cutButton.Size = new System.Drawing.Size (119, 29);
			this.cutButton.Text = "Config";
			this.cutButton.ToolTipText = "Reconstruct decoding engine and decode";
			this.cutButton.Click += this.SelectMaxiCode;
			// 
			// ToolStrip2ApplyInfomationOnImage
			// 
			this.deleteButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.deleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.deleteButton.Name = "ToolStrip2ApplyInfomationOnImage";
			this.deleteButton.Size = new System.Drawing.Size (83, 29);
			this.deleteButton.Text = "Info";
			this.deleteButton.ToolTipText = "Show image information";
			this.deleteButton.Click += this.SelectMICR;
			// 
			// ToolStrip2ApplyConfigInformation
			// 
			this.underlineButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.underlineButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.underlineButton.Name = "ToolStrip2ApplyConfigInformation";
			this.underlineButton.Size = new System.Drawing.Size (139, 29);
			this.underlineButton.Text = "Decode env.";
			this.underlineButton.ToolTipText = "Show the configuration of the decoding parameters";
			this.underlineButton.Click += this.SelectCodablockF;
			// 
			// ToolStrip2ParentImage
			// 
			this.alignLeftButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.alignLeftButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.alignLeftButton.Name = "ToolStrip2ParentImage";
			this.alignLeftButton.Size = new System.Drawing.Size (112, 29);
			this.alignLeftButton.Text = "Parent";
			this.alignLeftButton.ToolTipText = "Display the inclusive image source";
			this.alignLeftButton.Click += this.SelectCode16K;
			// 
			// ToolStrip2ApplyInfomationOnImageLog
			// 
			this.alignRightButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.alignRightButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.alignRightButton.Name = "ToolStrip2ApplyInfomationOnImageLog";
			this.alignRightButton.Size = new System.Drawing.Size (117, 29);
			this.alignRightButton.Text = "Log";
			this.alignRightButton.ToolTipText = "Show log information";
			this.alignRightButton.Click += this.SelectMicroPDF;
			// 
			// toolStripSeparator7
			// 
			this.scanSeparator.Name = "toolStripSeparator7";
			this.scanSeparator.Size = new System.Drawing.Size (6, 34);
			// 
			// ToolStrip2DecodeRegion
			// 
			this.scanOptionsButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.scanOptionsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.scanOptionsButton.Name = "ToolStrip2DecodeRegion";
			this.scanOptionsButton.Size = new System.Drawing.Size (166, 29);
			this.scanOptionsButton.Text = "By region";
			this.scanOptionsButton.ToolTipText = "Region decode";
			this.scanOptionsButton.Click += this.SelectAll2D;
			// 
			// ToolStrip3
			// 
			this.BottomToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.BottomToolStrip.ImageScalingSize = new System.Drawing.Size (24, 24);
			this.BottomToolStrip.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
				this.zoomLevelLabel,
				this.thumbnailButton1,
				this.thumbnailButton2,
				this.thumbnailButton3,
				this.thumbnailButton4,
				this.moreButton,
				this.thumbnailButton5,
				this.reportButton,
				this.thumbnailButton6,
				this.footerButton});
			this.BottomToolStrip.Location = new System.Drawing.Point (0, 205);
			this.BottomToolStrip.Name = "ToolStrip3";
			this.BottomToolStrip.Padding = new System.Windows.Forms.Padding (8, 0, 2, 0);
			this.BottomToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.BottomToolStrip.Size = new System.Drawing.Size (1456, 34);
			this.BottomToolStrip.TabIndex = 21;
			this.BottomToolStrip.Text = "toolStrip3";
			// 
			// ToolStrip3Label
			// 
			this.zoomLevelLabel.Font = new System.Drawing.Font ("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.zoomLevelLabel.Name = "ToolStrip3Label";
			this.zoomLevelLabel.Size = new System.Drawing.Size (145, 29);
			this.zoomLevelLabel.Text = "Auxiliary operations";
			// 
			// ToolStrip3ApplyClipSearchZebraEmulator
			// 
			this.thumbnailButton1.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton1.Name = "ToolStrip3ApplyClipSearchZebraEmulator";
			this.thumbnailButton1.Size = new System.Drawing.Size (119, 29);
			this.thumbnailButton1.Text = "Search";
			this.thumbnailButton1.ToolTipText = "Zebra Cross Check emurator for Clip Search Mode";
			this.thumbnailButton1.Click += this.SelectSegment;
			// 
			// ToolStrip3ApplyCassetteOperation
			// 
			this.thumbnailButton2.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton2.Name = "ToolStrip3ApplyCassetteOperation";
			this.thumbnailButton2.Size = new System.Drawing.Size (90, 29);
			this.thumbnailButton2.Text = "Cassette";
			this.thumbnailButton2.ToolTipText = "Resolution improvement method for flattening unevenness and background density fluctuations derived from semiconductor LCD inspection.";
			this.thumbnailButton2.Click += this.SelectCircle;
			// 
			// ToolStrip3ApplyRepeatBenchmark
			// 
			this.thumbnailButton3.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton3.Name = "ToolStrip3ApplyRepeatBenchmark";
			this.thumbnailButton3.Size = new System.Drawing.Size (84, 29);
			this.thumbnailButton3.Text = "Bench";
			this.thumbnailButton3.ToolTipText = "Decode cycle speed measurement 10 times";
			this.thumbnailButton3.Click += this.SelectOval;
			// 
			// ToolStrip3MiscToolsRandomRetry
			// 
			this.thumbnailButton4.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton4.Name = "ToolStrip3MiscToolsRandomRetry";
			this.thumbnailButton4.Size = new System.Drawing.Size (103, 29);
			this.thumbnailButton4.Text = "Retry";
			this.thumbnailButton4.ToolTipText = "Generate random data for decode and overlay images repeatedly";
			this.thumbnailButton4.Click += this.SelectCheckbox;
			// 
			// ToolStrip3MiscToolsShowGeneratorCache
			// 
			this.moreButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.moreButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.moreButton.Name = "ToolStrip3MiscToolsShowGeneratorCache";
			this.moreButton.Size = new System.Drawing.Size (124, 29);
			this.moreButton.Text = "Gen.Cache";
			this.moreButton.ToolTipText = "Clear Generator Cache";
			this.moreButton.Click += this.SelectRectangle;
			// 
			// ToolStrip3ApplyZXingBarcode
			// 
			this.thumbnailButton5.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton5.Name = "ToolStrip3ApplyZXingBarcode";
			this.thumbnailButton5.Size = new System.Drawing.Size (166, 29);
			this.thumbnailButton5.Text = "MS BarcodeLib";
			this.thumbnailButton5.ToolTipText = "Barcode generator with Microsoft Barcode Library";
			this.thumbnailButton5.Click += this.SelectHorizontalLine;
			// 
			// ToolStrip3ApplyExecuteFlow
			// 
			this.reportButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.reportButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.reportButton.Name = "ToolStrip3ApplyExecuteFlow";
			this.reportButton.Size = new System.Drawing.Size (140, 29);
			this.reportButton.Text = "Run sequence";
			this.reportButton.ToolTipText = "Execute registered frow";
			this.reportButton.Click += this.SelectVerticalLine;
			// 
			// ToolStrip3ApplyBarcodeLibrary
			// 
			this.thumbnailButton6.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.thumbnailButton6.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.thumbnailButton6.Name = "ToolStrip3ApplyBarcodeLibrary";
			this.thumbnailButton6.Size = new System.Drawing.Size (176, 29);
			this.thumbnailButton6.Text = "3rd¬Åpī code gen.";
			this.thumbnailButton6.ToolTipText = "Barcode generator with 3rd party barcode library";
			this.thumbnailButton6.Click += this.SelectUnderlinedField;
			// 
			// ToolStrip3MiscToolsInternalDecode
			// 
			this.footerButton.Image = global::BarCodeReader.Properties.Resources.bhwh;
			this.footerButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.footerButton.Name = "ToolStrip3MiscToolsInternalDecode";
			this.footerButton.Size = new System.Drawing.Size (166, 29);
			this.footerButton.Text = "Decode internal";
			this.footerButton.ToolTipText = "Internal decoding";
			this.footerButton.Visible = false;
			this.footerButton.Click += this.SelectBorderedTable;
			// 
			// privanexLinkLabel
			// 
			this.docsLinkLabel.AutoSize = true;
			this.docsLinkLabel.Location = new System.Drawing.Point (286, 3);
			this.docsLinkLabel.Margin = new System.Windows.Forms.Padding (4, 0, 4, 0);
			this.docsLinkLabel.Name = "privanexLinkLabel";
			this.docsLinkLabel.Size = new System.Drawing.Size (270, 20);
			this.docsLinkLabel.TabIndex = 14;
			this.docsLinkLabel.TabStop = true;
			this.docsLinkLabel.Text = "Use Filter.Mode.02 as proto-type message";
			this.docsLinkLabel.LinkClicked += this.ShowAboutDialog;
			// 
			// ImageReaderControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF (144F, 144F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size (1456, 712);
			this.Controls.Add (this.MainSplitter);
			this.Controls.Add (this.secondToolStrip);
			this.Controls.Add (this.BottomToolStrip);
			this.Controls.Add (this.ScanToolStrip);
			this.Controls.Add (this.MainToolStrip);
			this.Controls.Add (this.mainToolStrip);
			this.Controls.Add (this.menuStrip);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject ("$this.Icon")));
			this.MainMenuStrip = this.menuStrip;
			this.Margin = new System.Windows.Forms.Padding (4, 5, 4, 5);
			this.MinimumSize = new System.Drawing.Size (800, 600);
			this.Name = "ImageReaderControl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ZBarcodeReader";
			this.menuStrip.ResumeLayout (false);
			this.menuStrip.PerformLayout ();
			this.mainToolStrip.ResumeLayout (false);
			this.mainToolStrip.PerformLayout ();
			this.BottomPanel.ResumeLayout (false);
			this.statusPanel.ResumeLayout (false);
			this.statusPanel.PerformLayout ();
			this.infoPanel.ResumeLayout (false);
			this.infoPanel.PerformLayout ();
			this.pageInfoPanel.ResumeLayout (false);
			this.pageInfoPanel.PerformLayout ();
			this.footerPanel.ResumeLayout (false);
			this.footerPanel.PerformLayout ();
			this.secondToolStrip.ResumeLayout (false);
			this.secondToolStrip.PerformLayout ();
			this.MainSplitter.Panel1.ResumeLayout (false);
			this.MainSplitter.Panel2.ResumeLayout (false);
			((System.ComponentModel.ISupportInitialize)(this.MainSplitter)).EndInit ();
			this.MainSplitter.ResumeLayout (false);
			this.ImagePanel.ResumeLayout (false);
			this.ImagePanel.PerformLayout ();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit ();
			this.MainToolStrip.ResumeLayout (false);
			this.MainToolStrip.PerformLayout ();
			this.ScanToolStrip.ResumeLayout (false);
			this.ScanToolStrip.PerformLayout ();
			this.BottomToolStrip.ResumeLayout (false);
			this.BottomToolStrip.PerformLayout ();
			this.ResumeLayout (false);
			this.PerformLayout ();
		}
}
