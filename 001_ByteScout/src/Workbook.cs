/*
 * Holds the state of a spreadsheet workbook: sheets, fonts, cell formats, defined names, function
 * names, palette, view, protection and encryption settings. The constructor gives the font and
 * format lists one default entry each and copies 56 palette colours. It also reads screen DPI and
 * measures the default font's digit width. RemapStyleIndices walks every column, row and cell and
 * rebuilds compact font and format lists through ResolveStyleIndex. The first switch of
 * AutoRecalculate to true runs BuildDependencies, which links referenced cells, names, rows and
 * columns to the formula cells that use them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Represents a spreadsheet workbook.
/// </summary>
internal class Workbook : WorkbookBase
{
	internal string SourceName;
	internal bool updateExternalReferences;
	private bool autoRecalculate;
	private bool structureLocked;
	private bool recalcPending;
	internal bool InternalOption1;
	internal bool InternalOption2;
	internal Fill2 selectionMethod;
	private WorksheetCollection sheets;
	internal FontCollection Fonts;
	internal FormatRegistry CellFormats;
	internal DefinedNameCollection Names;
	internal DescriptorList FunctionNames;
	internal LookupTableRecord ExternalSheets;
	internal List<CellFormatRecord> CellFormatRecords;
	internal List<CellFormat2> ExternalLinks;
	private DefinedNameCollection2 formulas;
	/// <summary>
	/// Vertical screen DPI, captured once in the constructor from a throwaway Graphics.
	/// </summary>
	internal float DpiY;
	internal uint HorizontalScale;
	internal uint VerticalScale;
	/// <summary>
	/// Widest digit of the default font in whole pixels; recomputed whenever DefaultFont is
	/// replaced because it depends on Fonts[0].
	/// </summary>
	internal double MaxDigitWidth;
	internal CacheEvents Cache;
	private WorkbookView view;
	private string password;
	internal byte[] RawData;
	private bool protectionEnabled;
	private ushort protectionKey;
	private ushort passwordHash;
	private bool lockStructure;
	private bool lockWindows;
	private bool calcOnLoad;
	private ushort shareCount;
	internal SectionEntry[] Sections;
	internal byte[][] Thumbnails;
	internal NodeIndex FontIndex;
	internal UniqueItemList4 FormatIndex;
	private System.Drawing.Color[] palette;
	private ChartCollection evaluator;
	private Stream storage;
	private FileEncryptor encryptor;
	internal UintStringMap StringMap;
	internal List<System.Drawing.Image> Images;
	// Flags of the file's global records (DATEMODE, COUNTRY, the drawing group), written back as read.
	internal bool Date1904;
	internal ushort CountryDefault = 1;
	internal bool HasDrawing;
	// Cached formula results are not taken from an OpenXML file; the formulas are calculated instead.
	internal bool IgnoreFormulaResults;

	private bool calcAutomatic = true;
	internal ushort AddInLocaleCode = 1;
	private CultureInfo locale = CultureInfo.CurrentCulture;
	internal EntryList2 Entries = new EntryList2();
	internal int AddInSheetIndex = -1;
	/// <summary>
	/// Default value returned by CalculationMode until it is set.
	/// </summary>
	private Rule calculationMode = Rule.CryptoApi;
	/// <summary>
	/// Starts at 128, the top of the range the EncryptionKeySize setter accepts.
	/// </summary>
	private ushort encryptionKeySize = 128;
	private SummaryInformation documentProperties = new SummaryInformation();
	private VersionInfo sharedStrings = new VersionInfo();

	public WorkbookView View { get { return view; } set { view = value; } }

	public List<System.Drawing.Image> ImageList { get { return Images; } }

	internal Workbook(CacheEvents cache)
	{
		Cache = cache;
		locale = CultureInfo.CurrentCulture;

		// The palette skips the first 8 entries of the default table, so DefaultPalette must hold
		// at least 64 colours.
		palette = new System.Drawing.Color[56];
		for (int i = 0; i < palette.Length; i++)
		{
			palette[i] = PaletteColors.DefaultPalette[i + 8];
		}

		sheets = new WorksheetCollection(this);
		Fonts = new FontCollection(this);
		// Index 0 of Fonts is the default font; DefaultFont, MeasureMaxDigitWidth and every
		// unstyled cell rely on it being present.
		Fonts.Add(new Font2());
		CellFormats = new FormatRegistry(this);
		// Format 0 is the default cell format, matching the default font at index 0.
		CellFormats.Add(new BorderFormat2(default(BiffVersion)));
		Names = new DefinedNameCollection();
		FunctionNames = new DescriptorList();
		formulas = new DefinedNameCollection2(this);
		View = new WorkbookView();
		evaluator = new ChartCollection(this);

		// A 1x1 bitmap is only a way to obtain a Graphics bound to the screen so its DPI can be
		// read.
		using (Bitmap bm = new Bitmap(1, 1))
		{
			using (Graphics g = Graphics.FromImage(bm))
			{
				DpiY = g.DpiY;
				// Example at 96 DPI: 0.1783...*96 = 17.12, ceiling 18, 264/18 = 14.67, truncated
				// to 14; at 120 DPI the ceiling is 22 and the scale 12.
				VerticalScale = (uint)(264.0 / Math.Ceiling(0.17837837837837836 * DpiY));
				HorizontalScale = (uint)(264.0 / Math.Ceiling(0.17837837837837836 * g.DpiX));
			}
		}
		// Must run after Fonts.Add above, since the measurement reads Fonts[0].
		MaxDigitWidth = MeasureMaxDigitWidth();
	}

	internal bool CalcAutomatic { get { return calcAutomatic; } set { calcAutomatic = value; } }

	public SummaryInformation DocumentProperties { get { return documentProperties; } set { documentProperties = value; } }

	/// <summary>
	/// Each read refreshes StringValues with the current sheet names, creates a single resource
	/// item with a fixed label if none exists, and sets that item's Count to the sheet count; a
	/// value assigned through the setter has its StringValues overwritten on the next read.
	/// </summary>
	public VersionInfo SharedStrings
	{
		get
		{
			string[] arrs = new string[sheets.Count];
			for (int i = 0; i < sheets.Count; i++)
			{
				arrs[i] = sheets[i].Name;
			}
			sharedStrings.StringValues = arrs;
			if (sharedStrings.ResourceItems == null)
			{
				sharedStrings.ResourceItems = new TaggedEntry[1];
				sharedStrings.ResourceItems[0] = new TaggedEntry();
				sharedStrings.ResourceItems[0].Label = ".\\AcroEXTERNSHEET.xls";
			}
			sharedStrings.ResourceItems[0].Count = sheets.Count;
			return sharedStrings;
		}
		set
		{
			sharedStrings = value;
		}
	}

	/// <summary>
	/// Uses a typographic StringFormat so GDI+ adds no padding. Starts from the truncated width of
	/// the whole digit string, then raises the result if any digit from 1 to 9 measured alone is
	/// wider. The value is in pixels.
	/// </summary>
	private double MeasureMaxDigitWidth()
	{
		using (Bitmap bm = new Bitmap(1, 1))
		{
			using (Graphics g = Graphics.FromImage(bm))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				double max;
				StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
				max = MathUtil.Truncate(g.MeasureString("0123456789 ", Fonts[0].Font, 100, sf).Width);
				for (int i = 1; i < 10; i++)
				{
					if (max < MathUtil.Truncate(g.MeasureString(i.ToString(), Fonts[0].Font, 100, sf).Width))
						max = MathUtil.Truncate(g.MeasureString(i.ToString(),
							Fonts[0].Font, 100, sf).Width);
				}
				return max;
			}
		}
	}

	/// <summary>
	/// Gets a reference to the list of worksheets.
	/// </summary>
	[Browsable(false)]
	public WorksheetCollection Sheets { get { return sheets; } }

	[Browsable(false)]
	public ChartCollection Evaluator { get { return evaluator; } }

	/// <summary>
	/// The font with index 0, applied to all cells by default.
	/// </summary>
	[Description("The default spreadsheet font.")]
	public Font2 DefaultFont
	{
		get { return Fonts[0]; }
		// Replacing the default font changes digit width, so MaxDigitWidth is measured again
		// straight away.
		set
		{
			Fonts.DefaultFont = value;
			MaxDigitWidth = MeasureMaxDigitWidth();
		}
	}

	/// <summary>
	/// Clears both lists and re-adds the default font and format so index 0 stays the default. It
	/// then stores a freshly resolved style index on every column, on every row from FirstRow to
	/// LastRow, and on every non-null cell in each row's marked range.
	/// </summary>
	internal void RemapStyleIndices(NodeIndex fonts, UniqueItemList4 formats)
	{
		fonts.Clear();
		formats.Clear();
		fonts.Add(new Font2());
		formats.Add(new BorderFormat2(default(BiffVersion)));
		for (int s = 0; s < sheets.Count; s++)
		{
			int j;
			for (j = 0; j < sheets[s].Columns.columns.Count; j++)
			{
				SheetColumn column = sheets[s].Columns[j];
				column.Outline = ResolveStyleIndex(fonts, formats, column.fontFormat, column.borderFormat);
			}
			// FirstRow of -1 marks a sheet with no rows, so the row walk is skipped.
			if (sheets[s].FirstRow > -1)
			{
				int k = sheets[s].FirstRow;
				while (k <= sheets[s].LastRow)
				{
					StyledRange row = sheets[s].Rows[k];
					row.options = ResolveStyleIndex(fonts, formats, row.font, row.borderFormat);
					// The m > -1 test skips rows whose FirstMarkedRow is -1, meaning the row has
					// no cells.
					for (int m = sheets[s].Rows[k].FirstMarkedRow; m > -1 && m <= sheets[s].Rows[k].LastMarkedRow; m++)
					{
						Cell cell = sheets[s].Rows[k][m];
						if (cell != null)
						{
							cell.formatIndex = ResolveStyleIndex(fonts, formats, cell.fontFormat, cell.borderFormat);
						}
					}
					k++;
				}
			}
		}
	}

	/// <summary>
	/// Finds or adds the font, then finds a format equal to the given one that also points at that
	/// font, adding a copy with FontIndex set if none matches. Example: the first cell with a new
	/// bold font adds it at font index 1. No format uses font 1 yet, so a copy is appended and its
	/// position is returned.
	/// </summary>
	internal ushort ResolveStyleIndex(NodeIndex fonts, UniqueItemList4 formats, Font2 font, BorderFormat2 format)
	{
		int fontIndex = fonts.GetId(font);
		if (fontIndex == -1)
		{
			fonts.Add(new Font2(font));
			fontIndex = fonts.Count - 1;
		}
		int j = formats.IndexOf(format);
		// An equal format counts as a match only if its FontIndex is the resolved font; the same
		// border settings with a different font need their own entry.
		if (j != -1 && formats[j].FontIndex != fontIndex)
		{
			j = -1;
		}
		if (j == -1)
		{
			BorderFormat2 newFormat = new BorderFormat2(format);
			newFormat.FontIndex = (ushort)fontIndex;
			j = formats.Add(newFormat);
		}
		// The index is cast to ushort, so positions above 65535 wrap.
		return (ushort)j;
	}

	/// <summary>
	/// The culture to use for number, currency, time and date formatting in this workbook.
	/// </summary>
	[Description("Locale to use for number, currency, time and date formatting in workbook.")]
	public CultureInfo Locale { get { return locale; } set { locale = value; } }

	/// <summary>
	/// The culture to use for add-in function names.
	/// </summary>
	[Description("Locale to use for add-in function names.")]
	public CultureInfo AddInFunctionLocale
	{
		get { return SpreadsheetConversions.GetCultureFromCode(AddInLocaleCode); }
		// Does nothing if the language code is unchanged. Otherwise it looks up the old and new
		// function tables by code, falling back to PrimaryFunctions when a code has no table. Each
		// add-in name found in the old table is replaced by the key at the same position in the
		// new table. The two tables must therefore list functions in parallel order. Names absent
		// from the old table are left as they are, and AddInLocaleCode changes only after the
		// loop.
		set
		{
			ushort val = SpreadsheetConversions.GetLanguageCode(value);
			if (val == AddInLocaleCode)
				return;
			SortedList oldNames;
			if (FunctionRegistry.FunctionTablesByCode.ContainsKey(AddInLocaleCode))
				oldNames = (SortedList)FunctionRegistry.FunctionTablesByCode[AddInLocaleCode];
			else
				oldNames = FunctionRegistry.PrimaryFunctions;
			SortedList newNames;
			if (FunctionRegistry.FunctionTablesByCode.ContainsKey(val))
				newNames = (SortedList)FunctionRegistry.FunctionTablesByCode[val];
			else
				newNames = FunctionRegistry.PrimaryFunctions;
			for (int i = 0; i < FunctionNames.Count; i++)
			{
				if (FunctionNames[i].Kind != CellKind2.AddIn)
					continue;
				for (int j = 0; j < FunctionNames[i].Entries.Count; j++)
				{
					if (oldNames.ContainsKey(FunctionNames[i].Entries[j].Text))
					{
						int index = oldNames.IndexOfKey(FunctionNames[i].Entries[j].Text);
						FunctionNames[i].Entries[j] = new TextRecord((string)newNames.GetKey(index));
					}
				}
			}
			AddInLocaleCode = val;
		}
	}

	[Description("The cell range selection method.")]
	public Fill2 SelectionMethod { get { return selectionMethod; } set { selectionMethod = value; } }

	/// <summary>
	/// Indicates if external references should be updated.
	/// </summary>
	[Description("Indicates if external references should be updated.")]
	public bool UpdateExternalReferences { get { return updateExternalReferences; } set { updateExternalReferences = value; } }

	/// <summary>
	/// Indicates if formulas should be recalculated upon any cell changes.
	/// </summary>
	[Description("Indicates if formulas should be recalculated upon any cell changes.")]
	public bool AutoRecalculate
	{
		get { return autoRecalculate; }
		// Dependencies are built only on the first switch to true; nothing in this class clears
		// recalcPending, so switching off and on again does not rebuild them.
		set
		{
			if (!recalcPending && value)
			{
				BuildDependencies();
				recalcPending = true;
			}
			autoRecalculate = value;
		}
	}

	internal bool StructureLocked { get { return structureLocked; } set { structureLocked = value; } }

	internal bool RecalcPending { get { return recalcPending; } }

	/// <summary>
	/// Works in two passes. The first records, on each cell a defined name's formula touches, the
	/// name's position in formulas, once per cell. The second visits every formula cell with tokens
	/// on every sheet and appends that cell to the dependent list of each cell, name, row and
	/// column its tokens reference. Lists are created on first use.
	/// </summary>
	private void BuildDependencies()
	{
		for (int n = 0; n < formulas.Count; n++)
		{
			if (formulas[n].Formula == null)
				continue;
			Worksheet sheet;
			// A name with Index -1 is workbook-wide and is resolved against the first sheet, so at
			// least one sheet must exist.
			if (formulas[n].Index > -1)
				sheet = sheets[formulas[n].Index];
			else
				sheet = sheets[0];
			CellList cells = FormulaParser.CollectCells(formulas[n].FormulaTokens, sheet);
			for (int c = 0; c < cells.Count; c++)
			{
				if (cells[c].NameReferences == null)
				{
					cells[c].NameReferences = new IndexList();
				}
				// The IndexOf check keeps a name from being listed twice on the same cell when its
				// formula references that cell more than once.
				if (cells[c].NameReferences.IndexOf(n) < 0)
				{
					cells[c].NameReferences.Add(n);
				}
			}
		}

		for (int s = 0; s < sheets.Count; s++)
		{
			Worksheet ws = sheets[s];
			for (int r = 0; r < ws.Rows.rows.Count; r++)
			{
				StyledRange row = ws.Rows[r];
				for (int k = 0; k < row.Cells.Count; k++)
				{
					if (row.Cells[k].Kind == CellKind.Formula && row.Cells[k].FormulaTokens != null)
					{
						CellList referencedCells;
						IndexList referencedNames;
						ObjectList referencedRows;
						SheetColumnCollection referencedColumns;
						FormulaParser.ExtractReferences(row.Cells[k].FormulaTokens, this, ws, out referencedCells, out referencedNames, out referencedRows, out referencedColumns);
						for (int i = 0; i < referencedCells.Count; i++)
						{
							if (referencedCells[i].Dependents == null)
							{
								referencedCells[i].Dependents = new CellList();
							}
							referencedCells[i].Dependents.Append(row.Cells[k]);
						}
						for (int i = 0; i < referencedNames.Count; i++)
						{
							// Entries of referencedNames are positions in formulas, the same
							// numbering used by NameReferences in the first pass.
							if (formulas[referencedNames[i]].rangeList == null)
							{
								formulas[referencedNames[i]].rangeList = new CellList();
							}
							formulas[referencedNames[i]].rangeList.Append(row.Cells[k]);
						}
						for (int i = 0; i < referencedRows.Count; i++)
						{
							if (referencedRows[i].spareCells == null)
							{
								referencedRows[i].spareCells = new CellList();
							}
							referencedRows[i].spareCells.Append(row.Cells[k]);
						}
						for (int i = 0; i < referencedColumns.Count; i++)
						{
							if (referencedColumns[i].fillFormat == null)
							{
								referencedColumns[i].fillFormat = new CellList();
							}
							referencedColumns[i].fillFormat.Append(row.Cells[k]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Password to use for file encryption.
	/// </summary>
	[Description("Password to use for encryption file.")]
	public string Password { get { return password; } set { password = value; } }

	/// <summary>
	/// Resets the <see cref="Password"/> property.
	/// </summary>
	public void ClearPassword()
	{
		password = string.Empty;
	}

	public Rule CalculationMode { get { return calculationMode; } set { calculationMode = value; } }

	/// <summary>
	/// Gets or sets the encryption key size. Values must be a multiple of 8 between 40 and 128, inclusive.
	/// </summary>
	public ushort EncryptionKeySize
	{
		get { return encryptionKeySize; }
		set
		{
			// Example: 56 passes both checks, 44 fails the multiple-of-8 test, and 136 passes it
			// but fails the range test.
			if ((value % 8) != 0)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetException("Invalid key size value");
			}
			if (value < 40 || value > 128)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetException("Key size must be between the values of 40 to 128, inclusive");
			}
			encryptionKeySize = value;
		}
	}

	internal ushort PasswordHash { get { return passwordHash; } set { passwordHash = value; } }

	public bool LockStructure
	{
		get { return lockStructure; }
		internal set { lockStructure = value; }
	}

	public bool LockWindows
	{
		get { return lockWindows; }
		internal set { lockWindows = value; }
	}

	/// <summary>
	/// Sets a password required to change workbook protection.
	/// Workbooks can be protected only once.
	/// </summary>
	public void ProtectWorkbook(string Password, bool ProtectStructure, bool ProtectWindows)
	{
		// A non-zero hash marks the workbook as protected, so a second call throws instead of
		// replacing the password.
		if (passwordHash != 0)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text07);
		}
		// Only the hash is kept; the plain password is not stored.
		passwordHash = HashEncoder.CreatePasswordHash(Password);
		lockStructure = ProtectStructure;
		lockWindows = ProtectWindows;
	}

	public void UnprotectWorkbook(string Password)
	{
		// Returns quietly when there is no protection. A matching password clears the hash,
		// leaving LockStructure and LockWindows as they were, and a wrong one throws.
		if (passwordHash == 0)
		{
			return;
		}
		if (HashEncoder.CreatePasswordHash(Password) == passwordHash)
		{
			passwordHash = 0;
			return;
		}
		throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text05);
	}

	internal ushort ShareCount { get { return shareCount; } set { shareCount = value; } }

	internal bool CalcOnLoad { get { return calcOnLoad; } set { calcOnLoad = value; } }

	internal ushort ProtectionKey { get { return protectionKey; } set { protectionKey = value; } }

	public bool ProtectionEnabled { get { return protectionEnabled; } set { protectionEnabled = value; } }

	public void SetSharingPassword(string Password)
	{
		// An empty password stores key 0 rather than a hash; either way sharing protection is
		// switched on.
		if (Password == "")
		{
			protectionKey = 0;
		}
		else
		{
			protectionKey = HashEncoder.CreatePasswordHash(Password);
		}
		protectionEnabled = true;
	}

	/// <summary>
	/// Accesses the 56 colors of the workbook's color palette.
	/// </summary>
	public System.Drawing.Color[] Palette { get { return palette; } }

	public void Reset()
	{
		// Refuses to run when the cache settings are disabled.
		if (!Cache.Settings.Enabled)
		{
			throw new Exception(ResourceStrings.DecodeString("", 62568));
		}
		bool recalc = autoRecalculate;
		// Automatic recalculation is held off while each sheet compacts, then restored to its
		// earlier value.
		autoRecalculate = false;
		for (int i = 0; i < sheets.Count; i++)
		{
			sheets[i].Compact();
		}
		autoRecalculate = recalc;
	}

	public DefinedNameCollection2 Formulas { get { return formulas; } }

	/// <summary>
	/// ExternalSheets maps the index to three values: a position in FunctionNames and the first and
	/// last sheet of a range. A local book gives sheet names from Sheets, and an external one gives
	/// its raw path text followed by sheet names from its own string list. Both append a range
	/// separator and the second name only when the first sheet is below the last, and both end with
	/// a fixed suffix. An out-of-range index anywhere discards the partial text and returns a fixed
	/// error text instead.
	/// </summary>
	internal string FormatCellReference(ushort index)
	{
		StringBuilder reference = new StringBuilder();
		try
		{
			int book = ExternalSheets.GetFirstValue(index);
			CellKind2 kind = FunctionNames[book].Kind;
			if (kind == CellKind2.Local)
			{
				reference.Append(Sheets[ExternalSheets.GetSecondValue(index)].Name);
				if (ExternalSheets.GetSecondValue(index) < ExternalSheets.GetThirdValue(index))
				{
					reference.Append(ResourceStrings.DecodeString("", 62487));
					reference.Append(Sheets[ExternalSheets.GetThirdValue(index)].Name);
				}
				// A sheet name with a space is quoted: occurrences of the quote text are replaced,
				// then the quote is put at the start and an apostrophe at the end.
				if (reference.ToString().IndexOf(' ') > -1)
				{
					reference = reference.Replace(ResourceStrings.DecodeString("", 60999), ResourceStrings.DecodeString("", 59148));
					reference.Insert(0, ResourceStrings.DecodeString("", 60999));
					reference.Append('\'');
				}
			}
			else if (kind == CellKind2.External)
			{
				reference.Append(FunctionNames[book].RawText);
				// When the path holds a backslash, a marker goes right after the last one and a
				// quote at the start, and the closing quote is added after the sheet names.
				int i = reference.ToString().LastIndexOf('\\');
				if (i >= 0)
				{
					reference.Insert(i + 1, ResourceStrings.DecodeString("", 61915));
					reference.Insert(0, ResourceStrings.DecodeString("", 60999));
				}
				else
				{
					reference.Insert(0, ResourceStrings.DecodeString("", 61915));
				}
				reference.Append(ResourceStrings.DecodeString("", 62300));
				reference.Append(FunctionNames[book].GetStringAt(ExternalSheets.GetSecondValue(index)));
				if (ExternalSheets.GetSecondValue(index) < ExternalSheets.GetThirdValue(index))
				{
					reference.Append(ResourceStrings.DecodeString("", 62487));
					reference.Append(FunctionNames[book].GetStringAt(ExternalSheets.GetThirdValue(index)));
				}
				if (i >= 0)
				{
					reference.Append(ResourceStrings.DecodeString("", 60999));
				}
			}
			reference.Append(ResourceStrings.DecodeString("", 58361));
		}
		catch (IndexOutOfRangeException)
		{
			reference.Remove(0, reference.Length);
			reference.Append(ResourceStrings.DecodeString("", 59112));
		}
		return reference.ToString();
	}

	/// <summary>
	/// Reports the view's first visible tab, not its active tab.
	/// </summary>
	internal ushort ActiveTabIndex { get { return View.FirstVisibleTab; } }

	internal void RefreshAllSheets()
	{
		for (int i = 0; i < sheets.Count; i++)
		{
			sheets[i].ResetRowFlags();
		}
	}

	internal Stream Storage { get { return storage; } set { storage = value; } }

	internal FileEncryptor Encryptor { get { return encryptor; } set { encryptor = value; } }
}

/// <summary>
/// Window, tab bar and scroll bar settings of the workbook, with defaults set in the constructor;
/// Workbook creates one and exposes it through View.
/// </summary>
internal class WorkbookView
{
	ushort firstVisibleTab, activeTab, selectedTabCount, tabBarWidth;
	uint windowWidth, windowHeight;
	int windowX, windowY;
	Bytescout.Spreadsheet.Constants.VisibilityTypes visibility;
	bool minimized, showHorizontalScroll, showVerticalScroll, showSheetTabs, showStatusBar;
	internal WorkbookView()
	{
		firstVisibleTab = 0;
		activeTab = 0;
		// One tab is selected by default, matching the active tab at index 0.
		selectedTabCount = 1;
		tabBarWidth = 600;
		windowWidth = 9660;
		windowHeight = 5490;
		windowX = 0;
		windowY = 0;
		visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.visible;
		minimized = false;
		showHorizontalScroll = true;
		showVerticalScroll = true;
		showSheetTabs = true;
		showStatusBar = true;
	}
	public ushort FirstVisibleTab { get { return firstVisibleTab; } set { firstVisibleTab = value; } }
	public ushort ActiveTab { get { return activeTab; } set { activeTab = value; } }
	public ushort SelectedTabCount { get { return selectedTabCount; } set { selectedTabCount = value; } }
	public ushort TabBarWidth { get { return tabBarWidth; } set { tabBarWidth = value; } }
	/// <summary>
	/// The width of the workbook window.
	/// </summary>
	public uint WindowWidth { get { return windowWidth; } set { windowWidth = value; } }
	/// <summary>
	/// The height of the workbook window.
	/// </summary>
	public uint WindowHeight { get { return windowHeight; } set { windowHeight = value; } }
	/// <summary>
	/// The left location of the workbook window.
	/// </summary>
	public int WindowX { get { return windowX; } set { windowX = value; } }
	/// <summary>
	/// The top location of the workbook window.
	/// </summary>
	public int WindowY { get { return windowY; } set { windowY = value; } }

	internal Bytescout.Spreadsheet.Constants.VisibilityTypes Visibility { get { return visibility; } set { visibility = value; } }

	internal bool Minimized { get { return minimized; } set { minimized = value; } }

	public bool ShowHorizontalScroll { get { return showHorizontalScroll; } set { showHorizontalScroll = value; } }
	public bool ShowVerticalScroll { get { return showVerticalScroll; } set { showVerticalScroll = value; } }
	/// <summary>
	/// Indicates if sheet tabs should be displayed.
	/// </summary>
	public bool ShowSheetTabs { get { return showSheetTabs; } set { showSheetTabs = value; } }
	public bool ShowStatusBar { get { return showStatusBar; } set { showStatusBar = value; } }
}
