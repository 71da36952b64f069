using System;
using Bytescout.Spreadsheet.Constants;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

/// <summary>
/// This is the worksheet class
/// </summary>
internal class Worksheet : IWorksheet
{
	internal int RowOffset;
	internal uint SourceId;
	internal int ColumnOffset;
	internal ushort ProtectionState;
	internal ushort PasswordHash;
	internal string HashAlgorithmName;
	internal string PasswordSalt;
	internal string SaltSuffix;
	internal uint HashIterations;
	private Justification visibility;
	internal StringRecord.StringEncoding SourceFormat;
	internal bool HasChanges;
	private RowCollection rowCollection;
	private ColumnCollection columnCollection;
	private ImageCollection formatting;
	private ClipTrack layout;
	internal Workbook Workbook;
	internal CellPositionRecordsByName ArrayFormulas;
	internal RecordHeadersByName SortState;
	internal RangeList Shapes;
	private Image backgroundImage;
	private ExportOptions printOptions;
	private HyperlinkCollection hyperlinks;
	private ValueContent comments;
	private ChartCollection dataValidation;
	private Font2 definedName;
	private BorderFormat2 definedNameRef;
	private WorksheetOptionsCollection viewSettings;
	private string caption;
	private string remark;
	private string tag;
	private EntryList protectedRanges;
	internal DataValidationList Groups;
	internal SequenceCollection Sequences;
	internal CellAddressList Addresses;
	private ByteRangeList window;
	private WordRangeList pageBreaks;
	private uint sheetId;
	internal List<int> HiddenRows;
	private Cell lastFoundCell;

	/// <summary>
	/// Window settings of the worksheet
	/// </summary>
	public ByteRangeList Window
	{
		get
		{
			return window;
		}
	}
	internal void SetWindow(ByteRangeList value)
	{
		window = value;
	}
	/// <summary>
	/// Page breaks of the worksheet
	/// </summary>
	public WordRangeList PageBreaks
	{
		get
		{
			return pageBreaks;
		}
	}
	internal void SetPageBreaks(WordRangeList value)
	{
		pageBreaks = value;
	}

	internal EntryList2 CellStyles = new EntryList2();
	internal ProtectionFlags Permissions = ProtectionFlags.SelectLockedCells | ProtectionFlags.SelectUnlockedCells;
	/// <summary>Row index of the first used row.</summary>
	internal int FirstUsedRow = -1;
	/// <summary>Row index of the last used row.</summary>
	internal int LastUsedRow = -1;
	/// <summary>Column index of the first used column.</summary>
	internal int FirstUsedColumn = -1;
	/// <summary>Column index of the last used column.</summary>
	internal int LastUsedColumn = -1;
	/// <summary>Row index of the first row holding cells.</summary>
	internal int CachedFirstRow = -1;
	/// <summary>Row index of the last row holding cells.</summary>
	internal int CachedLastRow = -1;
	/// <summary>Column index of the first column holding cells.</summary>
	internal int CachedFirstColumn = -1;
	/// <summary>Column index of the last column holding cells.</summary>
	internal int CachedLastColumn = -1;
	/// <summary>Bounds must be recalculated before they are read</summary>
	internal bool BoundsStale = true;
	/// <summary>
	/// Worksheet name.
	/// </summary>
	private string name = string.Empty;

	internal uint ReservedRowLimit = 255u;

	/// <summary>
	/// 	Gets or sets default width in characters of columns in the worksheet.
	/// </summary>
	internal uint characterLimit = 2048u;

	private ushort maxOutlineLevel = 15;

	/// <summary>
	/// Initializes a new instance of the <see cref="Worksheet"/> class.
	/// </summary>
	/// <param name="name">Value of <see cref="Name"/>.</param>
	/// <param name="workbook">Parent workbook.</param>
	public Worksheet(string name, Workbook workbook)
	{
		this.name = name;
		Workbook = workbook;
		rowCollection = new RowCollection(this);
		columnCollection = new ColumnCollection(this);
		layout = new ClipTrack(182, this);
		Shapes = new RangeList();
		formatting = new ImageCollection(this);
		printOptions = new ExportOptions();
		hyperlinks = new HyperlinkCollection(this);
		dataValidation = new ChartCollection(this);
		window = new ByteRangeList();
		pageBreaks = new WordRangeList();
		AssignSheetId();
	}

	/// <summary>
	/// Creates worksheet from a sheet record.
	/// </summary>
	/// <param name="record">Record to read the worksheet from.</param>
	/// <param name="workbook">Parent workbook.</param>
	internal Worksheet(StringRecord record, Workbook workbook)
		: this(record.Text, workbook)
	{
		SourceId = record.ByteCount;
		visibility = record.Alignment;
		SourceFormat = record.Encoding;

		AssignSheetId();
	}
	/// <summary>
	/// Worksheet name.
	/// </summary>
	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			int length = value != null ? value.Length : 0;
			if (length > 31)
				throw new Exception(ResourceStrings.DecodeString("", 61113));
			for (int i = 0; i < Workbook.Sheets.Count; i++)
				if (Workbook.Sheets[i].Name == value)
					throw new Exception(ResourceStrings.DecodeString("", 58684) + Name + ResourceStrings.DecodeString("", 61230));
			name = value;
		}
	}

	/// <summary>
	/// Gets or sets the selection flag of the worksheet.
	/// </summary>
	public bool IsHidden
	{
		get
		{
			return (Layout.Flags & 0x0600) == 0x0600;
		}
		set
		{
			if (value)
			{
				if (visibility != Justification.Visible)
					throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 59395));
				for (int i = 0; i < Workbook.Sheets.Count; i++)
					Workbook.Sheets[i].Layout.Flags = (ushort)(Workbook.Sheets[i].Layout.Flags & 0xf9ff);
				Layout.Flags = (ushort)(Layout.Flags | 0x600);
				Workbook.View.ActiveTab = Workbook.Sheets.IndexOfWorksheet(name);
			}
		}
	}

	/// <summary>
	/// Worksheet protected status
	/// </summary>
	public bool IsProtected
	{
		get
		{
			return ProtectionState == 1;
		}
	}

	/// <summary>
	/// Protects worksheet against specified password
	/// </summary>
	/// <param name="password">Password</param>
	public void Protect(string password)
	{
		ushort state = ProtectionState;
		if (state != 0)
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
		ProtectionState = 1;
		PasswordHash = HashEncoder.CreatePasswordHash(password);
		Permissions = ProtectionFlags.SelectLockedCells | ProtectionFlags.SelectUnlockedCells;
	}

	/// <summary>
	/// Protects worksheet
	/// </summary>
	/// <param name="password">Password</param>
	/// <param name="permissions">Allowed actions</param>
	public void Protect(string password, ProtectionFlags permissions)
	{
		ushort state = ProtectionState;
		if (state != 0)
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
		ProtectionState = 1;
		PasswordHash = HashEncoder.CreatePasswordHash(password);
		Permissions = permissions;
	}

	/// <summary>
	/// Unprotects worksheet
	/// </summary>
	/// <param name="password">Password</param>
	public void RemovePage(string password)
	{
		if (ProtectionState != 1)
			return;
		if (PasswordHash == 0 && PasswordSalt != null && HashAlgorithmName != null)
		{
			byte[] expected = Convert.FromBase64String(PasswordSalt);
			byte[] salt = Convert.FromBase64String(SaltSuffix);
			byte[] passwordBytes = Encoding.Unicode.GetBytes(password);
			byte[] buffer = new byte[salt.Length + passwordBytes.Length];
			Array.Copy(salt, buffer, salt.Length);
			Array.Copy(passwordBytes, 0, buffer, salt.Length, passwordBytes.Length);
			HashAlgorithm algorithm = CryptoHelper.CreateHashAlgorithm(HashAlgorithmName);
			byte[] hash = algorithm.ComputeHash(buffer);
			for (int i = 0; i < HashIterations; i++)
			{
				byte[] block = new byte[hash.Length + 4];
				byte[] counter = BitConverter.GetBytes(i);
				Array.Copy(hash, block, hash.Length);
				Array.Copy(counter, 0, block, hash.Length, 4);
				hash = algorithm.ComputeHash(block);
			}
			if (!CryptoHelper3.AreEqual(hash, expected))
				throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text05);
			ProtectionState = 0;
			PasswordHash = 0;
			return;
		}
		if (HashEncoder.CreatePasswordHash(password) != PasswordHash)
			throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text05);
		ProtectionState = 0;
		PasswordHash = 0;
	}

	/// <summary>
	/// Worksheet protection permissions
	/// </summary>
	public ProtectionFlags ProtectionMask
	{
		get
		{
			return Permissions;
		}
	}

	/// <summary>
	/// 	Gets or sets default width in characters of columns in the worksheet.
	/// </summary>
	public uint CharacterLimit
	{
		get
		{
			return characterLimit;
		}
		set
		{
			characterLimit = value;
		}
	}
	/// <summary>
	/// Recalculates the used bounds of the worksheet
	/// </summary>
	internal void RecalculateBounds()
	{
		FirstUsedRow = -1;
		LastUsedRow = -1;
		FirstUsedColumn = -1;
		LastUsedColumn = -1;

		for (int i = 0; i < Rows.rows.Count; i++)
			if (Rows[i].HasMarkedRows)
			{
				if (FirstUsedRow > i || FirstUsedRow == -1)
					FirstUsedRow = i;
				if (LastUsedRow < i)
					LastUsedRow = i;
				if (FirstUsedColumn > Rows[i].FirstMarkedRow || FirstUsedColumn == -1)
					FirstUsedColumn = Rows[i].FirstMarkedRow;
				if (LastUsedColumn < Rows[i].LastMarkedRow)
					LastUsedColumn = Rows[i].LastMarkedRow;
			}
		CachedFirstRow = FirstUsedRow;
		CachedLastRow = LastUsedRow;
		CachedFirstColumn = FirstUsedColumn;
		CachedLastColumn = LastUsedColumn;
		if (FirstUsedRow > Rows.FirstFormatRow || FirstUsedRow == -1)
			if (Rows.FirstFormatRow > -1)
				FirstUsedRow = Rows.FirstFormatRow;
		if (LastUsedRow < Rows.LastFormatRow)
			LastUsedRow = Rows.LastFormatRow;
		if (FirstUsedColumn > Columns.FirstDirtyIndex || FirstUsedColumn == -1)
			if (Columns.FirstDirtyIndex > -1)
				FirstUsedColumn = Columns.FirstDirtyIndex;
		if (LastUsedColumn < Columns.LastDirtyIndex)
			LastUsedColumn = Columns.LastDirtyIndex;
		BoundsStale = false;
	}
	/// <summary>Returns true if the worksheet holds no used rows or columns.</summary>
	public bool IsEmpty
	{
		get
		{
			if (LastUsedRow > -1)
				return false;
			if (Rows.FirstFormatRow > -1)
				return false;
			if (Columns.FirstDirtyIndex > -1)
				return false;
			return true;
		}
	}
	/// <summary>Index of the first used row.</summary>
	public int FirstRow
	{
		get
		{
			bool b1 = BoundsStale;
			if (b1 == true)
				RecalculateBounds();
			return FirstUsedRow;
		}
	}
	/// <summary>Index of the last used row.</summary>
	public int LastRow
	{
		get
		{
			bool b2 = BoundsStale;
			if (b2 == true)
				RecalculateBounds();
			return LastUsedRow;
		}
	}
	/// <summary>Index of the first used column.</summary>
	public int FirstColumn
	{
		get
		{
			bool b3 = BoundsStale;
			if (b3 == true)
				RecalculateBounds();
			return FirstUsedColumn;
		}
	}
	/// <summary>Index of the last used column.</summary>
	public int LastColumn
	{
		get
		{
			bool b4 = BoundsStale;
			if (b4 == true)
				RecalculateBounds();
			return LastUsedColumn;
		}
	}
	/// <summary>Number of rows up to the last used one.</summary>
	internal int RowCount
	{
		get { return LastRow + 1; }
	}
	/// <summary>Number of columns up to the last used one.</summary>
	internal int ColumnCount
	{
		get { return LastColumn + 1; }
	}
	/// <summary>Index of the first row holding cells.</summary>
	public int StoredFirstRow
	{
		get
		{
			bool a1 = BoundsStale;
			if (a1 == true)
				RecalculateBounds();
			return CachedFirstRow;
		}
	}
	/// <summary>Index of the last row holding cells.</summary>
	public int StoredLastRow
	{
		get
		{
			bool a2 = BoundsStale;
			if (a2 == true)
				RecalculateBounds();
			return CachedLastRow;
		}
	}
	/// <summary>Index of the first column holding cells.</summary>
	public int StoredFirstColumn
	{
		get
		{
			bool a3 = BoundsStale;
			if (a3 == true)
				RecalculateBounds();
			return CachedFirstColumn;
		}
	}
	/// <summary>Index of the last column holding cells.</summary>
	public int StoredLastColumn
	{
		get
		{
			bool a4 = BoundsStale;
			if (a4 == true)
				RecalculateBounds();
			return CachedLastColumn;
		}
	}

	/// <summary>Rows of the worksheet</summary>
	public RowCollection Rows
	{
		get
		{
			return rowCollection;
		}
	}

	/// <summary>Columns of the worksheet</summary>
	public ColumnCollection Columns
	{
		get
		{
			return columnCollection;
		}
	}

	/// <summary>
	/// Worksheet cell with the specified column and row indices.
	/// </summary>
	public Cell this[int row, int col]
	{
		get
		{
			return GetCell(row, col);
		}
	}

	/// <summary>
	/// Worksheet cell with the specified A1 address.
	/// </summary>
	public Cell this[string A1Ref]
	{
		get
		{
			return GetCell(A1Ref);
		}
	}

	/// <summary>
	/// Gets the <see cref="Cell"/> at the specified cell index.
	/// </summary>
	/// <param name="row">Row index.</param>
	/// <param name="col">Column index.</param>
	/// <returns>Worksheet's cell.</returns>
	public Cell GetCell(int row, int col)
	{
		if (row < rowCollection.rows.Count)
		{
			return rowCollection[row][col];
		}
		RowCollection collection = rowCollection;
		int count = row - rowCollection.rows.Count + 1;
		collection.Add(count);
		if (FirstUsedRow == -1 || row < FirstUsedRow)
			FirstUsedRow = row;
		if (row > LastUsedRow)
			LastUsedRow = row;
		return rowCollection[row][col];
	}

	/// <summary>
	/// Gets the <see cref="Cell"/> at the specified cell A1 address.
	/// </summary>
	/// <param name="A1Ref">A1 address reference.</param>
	/// <returns>Worksheet's cell.</returns>
	public Cell GetCell(string A1Ref)
	{
		CellAddress rowcol = CellAddress.ParseA1(A1Ref);
		return GetCell(rowcol.Row, rowcol.Column);
	}

	/// <summary>
	/// Gets the cells range for the specified range bounds.
	/// </summary>
	/// <param name="firstRow">First row index.</param>
	/// <param name="lastRow">Last row index.</param>
	/// <param name="firstCol">First column index.</param>
	/// <param name="lastCol">Last column index.</param>
	/// <returns>Cell range.</returns>
	public CellRange GetRange(int firstRow, int lastRow, int firstCol, int lastCol)
	{
		return new CellRange(firstRow, firstCol, lastRow, lastCol, this);
	}

	/// <summary>
	/// Gets the cells range for the specified range.
	/// </summary>
	/// <param name="A1Range">Range in A1 notation or a defined name.</param>
	/// <returns>Cell range.</returns>
	public CellRange GetRange(string A1Range)
	{
		if (A1Range == null)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetReferenceException();
		}
		if (A1Range.Length == 0)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetReferenceException();
		}
		int si = Workbook.Formulas.IndexOfName(A1Range);
		string rng;
		if (si > -1)
		{
			rng = Workbook.Formulas[si].Formula;
			int sep = rng.IndexOf('!');
			if (name != rng.Substring(1, sep - 1))
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException();
			rng = rng.Substring(sep + 1);
		}
		else
		{
			rng = A1Range;
		}
		return new CellRange(rng, this);
	}

	/// <summary>
	/// Gets the worksheet layout flags.
	/// </summary>
	public ClipTrack Layout
	{
		get
		{
			return layout;
		}
	}

	/// <summary>
	/// Gets the worksheet formatting.
	/// </summary>
	public ImageCollection Formatting
	{
		get
		{
			return formatting;
		}
	}

	/// <summary>
	/// Gets the worksheet data validation.
	/// </summary>
	public ChartCollection DataValidation
	{
		get
		{
			return dataValidation;
		}
	}

	/// <summary>
	/// Gets the worksheet hyperlink collection.
	/// </summary>
	/// <value>The worksheet hyperlink collection.</value>
	public HyperlinkCollection Hyperlinks
	{
		get
		{
			return hyperlinks;
		}
	}
	/// <summary>
	/// 	Writes Worksheet's contents to Stream as CSV
	/// </summary>
	/// <param name="writer">Writer to write to</param>
	/// <param name="separator">Field separator</param>
	/// <param name="quote">Field stop</param>
	/// <param name="valueMode">How values are written</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	private void WriteCsv(StreamWriter writer, string separator, string quote, Region2 valueMode, bool quotedText)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 59566));

		string actualFieldStop = quote;
		if (actualFieldStop == null)
			actualFieldStop = string.Empty;
		int lastRow = LastRow;
		for (int row = 0; row <= lastRow; row++)
		{
			for (int col = 0; col <= Rows[row].LastMarkedRow; col++)
			{
				if (GetCell(row, col).Value != null)
				{
					string value;
					switch (valueMode)
					{
						case Region2.Raw:
							value = GetCell(row, col).Value.ToString();
							break;
						case Region2.FormattedCurrency:
							value = GetCell(row, col).BorderKind == BorderStyleKind.Currency ? GetCell(row, col).ValueAsString : GetCell(row, col).Value.ToString();
							break;
						default:
							value = GetCell(row, col).ValueAsString;
							break;
					}
					writer.Write(EscapeValue(value, actualFieldStop, separator, quotedText));
				}
				else if (quotedText)
					writer.Write(actualFieldStop + actualFieldStop);

				if (col < Rows[row].LastMarkedRow)
					writer.Write(separator);
			}
			if (!Workbook.Cache.Settings.IsLicenseValid && row % 15 == 0)
				writer.Write(separator + actualFieldStop + LicenseInfo2.BuildProductString() + actualFieldStop);
			writer.WriteLine();
		}
		writer.Flush();
	}
	/// <summary>
	/// 	Hide field separators in the cell value.
	/// </summary>
	/// <returns>Value ready to be written.</returns>
	private string EscapeValue(string value, string quote, string separator, bool quotedText)
	{
		if (string.IsNullOrEmpty(value))
			return quotedText ? quote + quote : string.Empty;
		else if (string.IsNullOrEmpty(quote))
			return value;
		else if (quotedText || value.IndexOf(quote, StringComparison.Ordinal) != -1 || value.IndexOf(separator, StringComparison.Ordinal) != -1 || value.IndexOf(ResourceStrings.DecodeString("", 57949), StringComparison.Ordinal) != -1)
			value = quote + value.Replace(quote, quote + quote) + quote;

		return value;
	}
	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	public void SaveAsCsv(Stream stream)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteCsv(sw, ResourceStrings.DecodeString("", 59048), ResourceStrings.DecodeString("", 59977), Region2.Formatted, false);
	}

	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	public void SaveAsCsv(Stream stream, string fieldSeparator)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteCsv(sw, fieldSeparator, ResourceStrings.DecodeString("", 61296), Region2.Formatted, false);
	}

	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	public void SaveAsCsv(Stream stream, string fieldSeparator, string fieldStop)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
	}
	/// <summary>
	/// 	Exports all not empty cells to CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	public void SaveAsCsv(Stream stream, string fieldSeparator, string fieldStop, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(stream, encoding);
		WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
	}

	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	public void SaveAsCsv(string fileName)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteCsv(sw, ResourceStrings.DecodeString("", 57630), ResourceStrings.DecodeString("", 59090), Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to CSV in the given encoding to the specified path, with the
	/// 	default separator and field stop.
	/// </summary>
	public void SaveAsCsv(string fileName, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteCsv(sw, ResourceStrings.DecodeString("", 57630), ResourceStrings.DecodeString("", 59090), Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	public void SaveAsCsv(string fileName, string fieldSeparator)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteCsv(sw, fieldSeparator, ResourceStrings.DecodeString("", 60420), Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	public void SaveAsCsv(string fileName, string fieldSeparator, string fieldStop)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	public void SaveAsCsv(string fileName, string fieldSeparator, string fieldStop, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	public void SaveAsCsv(Stream stream, string fieldSeparator, string fieldStop, Encoding encoding, bool quotedText)
	{
		StreamWriter sw = new StreamWriter(stream, encoding);
		WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, quotedText);
	}
	/// <summary>
	/// 	Exports all not empty cells to CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	public void SaveAsCsv(string fileName, string fieldSeparator, string fieldStop, Encoding encoding, bool quotedText)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, quotedText);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV.
	/// </summary>
	/// <param name="stream">Output stream.</param>
	/// <param name="format">CSV format.</param>
	public void SaveAsCsv(Stream stream, NamedReference format)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteCsv(sw, format.SheetName, format.Address, format.ValueType, false);
	}
	/// <summary>
	/// 	Exports all not empty cells to ANSI CSV to the specified path.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="format">CSV format.</param>
	public void SaveAsCsv(string fileName, NamedReference format)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteCsv(sw, format.SheetName, format.Address, format.ValueType, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Writes the range of cells holding values to Stream as CSV
	/// </summary>
	/// <param name="writer">Writer to write to</param>
	/// <param name="separator">Field separator</param>
	/// <param name="quote">Field stop</param>
	/// <param name="valueMode">How values are written</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	private void WriteRangeCsv(StreamWriter writer, string separator, string quote, Region2 valueMode, bool quotedText)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 59309));

		string actualFieldStop = quote;
		if (actualFieldStop == null)
			actualFieldStop = string.Empty;
		int firstRow = StoredFirstRow;
		int lastRow = StoredLastRow;
		int firstCol = StoredFirstColumn;
		int lastCol = StoredLastColumn;
		for (int row = firstRow; row <= lastRow; row++)
		{
			for (int col = firstCol; col <= lastCol; col++)
			{
				if (GetCell(row, col).Value != null)
				{
					string value;
					switch (valueMode)
					{
						case Region2.Raw:
							value = GetCell(row, col).Value.ToString();
							break;
						case Region2.FormattedCurrency:
							value = GetCell(row, col).BorderKind == BorderStyleKind.Currency ? GetCell(row, col).ValueAsString : GetCell(row, col).Value.ToString();
							break;
						default:
							value = GetCell(row, col).ValueAsString;
							break;
					}
					string outValue = EscapeValue(value, actualFieldStop, separator, quotedText);
					writer.Write(outValue);
				}
				else if (quotedText)
				{
					writer.Write(actualFieldStop + actualFieldStop);
				}
				if (col < lastCol)
					writer.Write(separator);
			}
			if (!Workbook.Cache.Settings.IsLicenseValid && row % 15 == 0)
				writer.Write(separator + actualFieldStop + LicenseInfo2.BuildProductString() + actualFieldStop);
			writer.WriteLine();
		}
		writer.Flush();
	}

	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	public void SaveRangeAsCsv(Stream stream)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		if (Workbook.Locale.NumberFormat.NumberDecimalSeparator == ResourceStrings.DecodeString("", 60168))
		{
			WriteRangeCsv(sw, ResourceStrings.DecodeString("", 62776), ResourceStrings.DecodeString("", 62513), Region2.Formatted, false);
			return;
		}
		WriteRangeCsv(sw, ResourceStrings.DecodeString("", 60168), ResourceStrings.DecodeString("", 62513), Region2.Formatted, false);
	}

	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	public void SaveRangeAsCsv(Stream stream, string fieldSeparator)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteRangeCsv(sw, fieldSeparator, ResourceStrings.DecodeString("", 63403), Region2.Formatted, false);
	}
	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	public void SaveRangeAsCsv(Stream stream, string fieldSeparator, string fieldStop)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
	}
	/// <summary>
	/// 	Exports the range of cells to CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	public void SaveRangeAsCsv(Stream stream, string fieldSeparator, string fieldStop, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(stream, encoding);
		WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
	}

	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified file.
	/// 	Fields are separated with the list separator of the current culture.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	public void SaveRangeAsCsv(string fileName)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteRangeCsv(sw, CultureInfo.CurrentCulture.TextInfo.ListSeparator, ResourceStrings.DecodeString("", 58353), Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	public void SaveRangeAsCsv(string fileName, string fieldSeparator)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteRangeCsv(sw, fieldSeparator, ResourceStrings.DecodeString("", 62024), Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the range of cells to ANSI CSV to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	public void SaveRangeAsCsv(string fileName, string fieldSeparator, string fieldStop)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the range of cells to CSV to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	public void SaveRangeAsCsv(string fileName, string fieldSeparator, string fieldStop, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, false);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the cell range to CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	public void SaveRangeAsCsv(Stream stream, string fieldSeparator, string fieldStop, Encoding encoding, bool quotedText)
	{
		StreamWriter sw = new StreamWriter(stream, encoding);
		WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, quotedText);
	}
	/// <summary>
	/// 	Exports the cell range to CSV to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="fieldSeparator">Field separator.</param>
	/// <param name="fieldStop">Field stop (string type values delimiter).</param>
	/// <param name="encoding">Encoding for the CSV file</param>
	/// <param name="quotedText">Ensure that strings are quoted.</param>
	public void SaveRangeAsCsv(string fileName, string fieldSeparator, string fieldStop, Encoding encoding, bool quotedText)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteRangeCsv(sw, fieldSeparator, fieldStop, Region2.Formatted, quotedText);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the cell range to ANSI CSV to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="format">CSV format.</param>
	public void SaveRangeAsCsv(Stream stream, NamedReference format)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteRangeCsv(sw, format.SheetName, format.Address, format.ValueType, false);
	}
	/// <summary>
	/// 	Exports the cell range to ANSI CSV to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="format">CSV format.</param>
	public void SaveRangeAsCsv(string fileName, NamedReference format)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteRangeCsv(sw, format.SheetName, format.Address, format.ValueType, false);
		}
		finally
		{
			sw.Close();
		}
	}

	/// <summary>
	/// 	Writes Worksheet's contents as HTML
	/// </summary>
	/// <param name="writer">Writer to write to</param>
	private void WriteHtml(StreamWriter writer)
	{
		WriteHtml(writer, null, null, -1);
	}
	/// <summary>
	/// 	Writes Worksheet's contents as HTML
	/// </summary>
	/// <param name="writer">Writer to write to</param>
	/// <param name="sheetNames">Names of the sheets shown in the navigation.</param>
	/// <param name="fileNames">Files of the sheets shown in the navigation.</param>
	/// <param name="currentIndex">Index of the current sheet in the navigation.</param>
	internal void WriteHtml(StreamWriter writer, string[] sheetNames, string[] fileNames, int currentIndex)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 57674));

		bool bynowExport = false;
		Regex regArrayConstant = new Regex(ResourceStrings.DecodeString("", 62859));
		BorderFormat2 defaultFormat = new BorderFormat2(default(BiffVersion));
		if (Workbook.FontIndex == null && Workbook.FormatIndex == null)
		{
			Workbook.FontIndex = new NodeIndex();
			Workbook.FormatIndex = new UniqueItemList4();
			Workbook.RemapStyleIndices(Workbook.FontIndex, Workbook.FormatIndex);
			bynowExport = true;
		}
		try
		{
			writer.WriteLine(ResourceStrings.DecodeString("", 57791));
			writer.WriteLine(ResourceStrings.DecodeString("", 57644));
			writer.WriteLine(ResourceStrings.DecodeString("", 60008) + writer.Encoding.WebName + ResourceStrings.DecodeString("", 61113));
			writer.WriteLine(ResourceStrings.DecodeString("", 59923) + WebUtility.HtmlEncode(Name) + ResourceStrings.DecodeString("", 63014));
			writer.WriteLine(ResourceStrings.DecodeString("", 60048));
			int lastCol;
			for (int i = 0; i < Workbook.FormatIndex.Count; i++)
			{
				Font2 font = Workbook.FontIndex[Workbook.FormatIndex[i].FontIndex];
				BorderFormat2 format = Workbook.FormatIndex[i];
				writer.WriteLine(ResourceStrings.DecodeString("", 57639) + i.ToString(ResourceStrings.DecodeString("", 58119)) + ResourceStrings.DecodeString("", 62623));
				writer.WriteLine(ResourceStrings.DecodeString("", 57802));
				writer.WriteLine(ResourceStrings.DecodeString("", 58854) + SpreadsheetConversions.ToHtmlColor(font.Color) + ResourceStrings.DecodeString("", 61544));
				writer.WriteLine(ResourceStrings.DecodeString("", 61553) + font.Size.ToString(ResourceStrings.DecodeString("", 63647), CultureInfo.InvariantCulture) + ResourceStrings.DecodeString("", 60421));
				if (font.Bold)
					writer.WriteLine(ResourceStrings.DecodeString("", 62256));
				else
					writer.WriteLine(ResourceStrings.DecodeString("", 58099));
				if (font.Italic)
					writer.WriteLine(ResourceStrings.DecodeString("", 63260));
				else
					writer.WriteLine(ResourceStrings.DecodeString("", 61736));
				string decoration = "";
				if (font.Strikeout)
					decoration = ResourceStrings.DecodeString("", 63285);
				if (font.UnderlineStyle != 0)
				{
					if (decoration != "")
						decoration += ResourceStrings.DecodeString("", 61914);
					decoration += ResourceStrings.DecodeString("", 60397);
				}
				if (decoration != "")
					writer.WriteLine(ResourceStrings.DecodeString("", 59669) + decoration + ResourceStrings.DecodeString("", 61544));
				writer.WriteLine(ResourceStrings.DecodeString("", 58340) + font.Name + ResourceStrings.DecodeString("", 61544));
				{
					Flavor horizontalAlignment = format.HorizontalAlignment;
					switch (horizontalAlignment)
					{
						case Flavor.Center:
						case Flavor.CenterAcrossSelection:
							writer.WriteLine(ResourceStrings.DecodeString("", 58014));
							break;
						case Flavor.Right:
							writer.WriteLine(ResourceStrings.DecodeString("", 57982));
							break;
						case Flavor.Justify:
							writer.WriteLine(ResourceStrings.DecodeString("", 60739));
							break;
					}
					VerticalAlignment verticalAlignment = format.VerticalAlignment;
					switch (verticalAlignment)
					{
						case VerticalAlignment.Top:
							writer.WriteLine(ResourceStrings.DecodeString("", 62048));
							break;
						case VerticalAlignment.Center:
							writer.WriteLine(ResourceStrings.DecodeString("", 60139));
							break;
						default:
							writer.WriteLine(ResourceStrings.DecodeString("", 60412));
							break;
					}
					for (int direction = 0; direction < 4; direction++)
					{
						LineStyle lineStyle = format.LeftBorderStyle;
						Color lineColor = format.LeftBorderColor;
						switch (direction)
						{
							case 0:
								lineStyle = format.LeftBorderStyle;
								lineColor = format.LeftBorderColor;
								break;
							case 1:
								lineStyle = format.TopBorderStyle;
								lineColor = format.TopBorderColor;
								break;
							case 2:
								lineStyle = format.RightBorderStyle;
								lineColor = format.RightBorderColor;
								break;
							case 3:
								lineStyle = format.BottomBorderStyle;
								lineColor = format.BottomBorderColor;
								break;
						}
						if (lineStyle != LineStyle.None)
						{
							switch (direction)
							{
								case 0:
									writer.Write(ResourceStrings.DecodeString("", 61465));
									break;
								case 1:
									writer.Write(ResourceStrings.DecodeString("", 60129));
									break;
								case 2:
									writer.Write(ResourceStrings.DecodeString("", 57448));
									break;
								case 3:
									writer.Write(ResourceStrings.DecodeString("", 63641));
									break;
							}
							writer.WriteLine(GetBorderStyle(lineStyle, lineColor) + ResourceStrings.DecodeString("", 61544));
						}
					}
					if (format.FillPattern != FillPattern.None)
					{
						if (format.FillPattern != FillPattern.Solid)
						{
							if (format.BackgroundColor == SystemColors.Window)
								writer.WriteLine(ResourceStrings.DecodeString("", 60514));
							else
								writer.WriteLine(ResourceStrings.DecodeString("", 59305) + SpreadsheetConversions.ToHtmlColor(format.BackgroundColor) + ResourceStrings.DecodeString("", 61544));
						}
						else
							writer.WriteLine(ResourceStrings.DecodeString("", 59305) + SpreadsheetConversions.ToHtmlColor(format.ForegroundColor) + ResourceStrings.DecodeString("", 61544));
					}
					if (!format.IsLocked)
						writer.WriteLine(ResourceStrings.DecodeString("", 59117));
					writer.WriteLine(ResourceStrings.DecodeString("", 58475));
				}
			}
			writer.WriteLine(ResourceStrings.DecodeString("", 59388));
			writer.WriteLine(ResourceStrings.DecodeString("", 59374));
			writer.WriteLine(ResourceStrings.DecodeString("", 61296));
			if (fileNames != null && fileNames.Length > 1)
			{
				WriteNavigation(writer, sheetNames, fileNames, currentIndex);
			}
			writer.WriteLine(ResourceStrings.DecodeString("", 60724));
			writer.WriteLine(ResourceStrings.DecodeString("", 59165));
			lastCol = StoredLastColumn + 10 < LastColumn ? StoredLastColumn : LastColumn;
			for (int i = 0; i <= lastCol; i++)
			{
				writer.Write(ResourceStrings.DecodeString("", 61504));
				if (columnCollection[i].Outline > 0)
					writer.Write(ResourceStrings.DecodeString("", 61186) + columnCollection[i].Outline.ToString(ResourceStrings.DecodeString("", 58119)) + ResourceStrings.DecodeString("", 61914));
				writer.Write(ResourceStrings.DecodeString("", 59876) + columnCollection[i].WidthInPixels.ToString() + ResourceStrings.DecodeString("", 61914));
				writer.WriteLine(ResourceStrings.DecodeString("", 63427) + ((uint)Math.Floor((double)columnCollection[i].WidthInPixels * (double)Workbook.HorizontalScale / 20d)).ToString() + ResourceStrings.DecodeString("", 59324));
			}
			for (int row = 0; row <= LastRow; row++)
			{
				writer.Write(ResourceStrings.DecodeString("", 63662) + rowCollection[row].SheetRow.ToString());
				writer.WriteLine(ResourceStrings.DecodeString("", 58709) + (rowCollection[row].height / 20d).ToString(ResourceStrings.DecodeString("", 63647), CultureInfo.InvariantCulture) + ResourceStrings.DecodeString("", 60895));
				for (int col = 0; col <= lastCol; col++)
				{
					Cell cell = GetCell(row, col);
					if (cell.IsMerged)
					{
						if ((object)cell.MergeOwner == (object)cell)
						{
							CellRange merged = cell.MergedRange;
							int cols = merged.LastColumn - merged.FirstColumn + 1;
							int rows = merged.LastRow - merged.FirstRow + 1;
							writer.Write(ResourceStrings.DecodeString("", 59140) + cell.formatIndex.ToString(ResourceStrings.DecodeString("", 58119)));
							writer.Write(ResourceStrings.DecodeString("", 61950) + cols.ToString() + ResourceStrings.DecodeString("", 60464) + rows.ToString());
							Cell corner = GetCell(merged.LastRow, merged.LastColumn);
							if (corner.RightBorderStyle != LineStyle.None && corner.BottomBorderStyle != LineStyle.None)
							{
								writer.Write(ResourceStrings.DecodeString("", 58529));
								if (corner.RightBorderStyle != LineStyle.None)
									writer.Write(ResourceStrings.DecodeString("", 58410) + GetBorderStyle(corner.RightBorderStyle, corner.RightBorderColor) + ResourceStrings.DecodeString("", 61544));
								if (corner.BottomBorderStyle != LineStyle.None)
									writer.Write(ResourceStrings.DecodeString("", 57808) + GetBorderStyle(corner.BottomBorderStyle, corner.BottomBorderColor) + ResourceStrings.DecodeString("", 61544));
								writer.Write(ResourceStrings.DecodeString("", 61971));
							}
							writer.Write(ResourceStrings.DecodeString("", 60942));
							WriteHtmlValue(writer, cell, regArrayConstant);
						}
					}
					else
					{
						if (cell.Borders == defaultFormat)
							writer.WriteLine(ResourceStrings.DecodeString("", 62072));
						else
							writer.Write(ResourceStrings.DecodeString("", 59140) + cell.formatIndex.ToString(ResourceStrings.DecodeString("", 58119)) + ResourceStrings.DecodeString("", 60942));
						WriteHtmlValue(writer, cell, regArrayConstant);
					}
				}
				writer.WriteLine(ResourceStrings.DecodeString("", 63652));
			}
			writer.WriteLine(ResourceStrings.DecodeString("", 57735));
			writer.WriteLine(ResourceStrings.DecodeString("", 61964));
			if (fileNames != null && fileNames.Length > 1)
			{
				WriteNavigation(writer, sheetNames, fileNames, currentIndex);
			}
			writer.WriteLine(ResourceStrings.DecodeString("", 60835));
			writer.WriteLine(ResourceStrings.DecodeString("", 60071));
		}
		finally
		{
			if (bynowExport)
			{
				Workbook.FontIndex = null;
				Workbook.FormatIndex = null;
			}
		}
		writer.Flush();
	}
	/// <summary>
	/// 	Writes the value of a cell as HTML, marking array constants.
	/// </summary>
	private void WriteHtmlValue(StreamWriter writer, Cell cell, Regex regArrayConstant)
	{
		if (cell.Value != null)
		{
			string text = cell.ValueAsString;
			MatchCollection matches = regArrayConstant.Matches(text);
			StringBuilder sb = new StringBuilder();
			int position = 0;
			for (int i = 0; i < matches.Count; i++)
			{
				Match match = matches[i];
				sb.Append(WebUtility.HtmlEncode(text.Substring(position, match.Index - position)));
				string encodedMatch = WebUtility.HtmlEncode(match.Value);
				sb.Append(String.Format(ResourceStrings.DecodeString("", 61889), encodedMatch, encodedMatch));
				position = match.Index + match.Length;
			}
			sb.Append(WebUtility.HtmlEncode(text.Substring(position)));
			text = sb.ToString();
			writer.WriteLine(text + ResourceStrings.DecodeString("", 62156));
		}
		else
		{
			writer.WriteLine(ResourceStrings.DecodeString("", 60328));
		}
	}
	/// <summary>
	/// 	Gets border style for an HTML file
	/// </summary>
	/// <param name="lineStyle">Border style enumeration</param>
	/// <param name="color">Border color</param>
	private string GetBorderStyle(LineStyle lineStyle, Color color)
	{
		string result = "";
		if (lineStyle == LineStyle.None)
			return result;
		switch (lineStyle)
		{
			case LineStyle.Hair:
				result = ResourceStrings.DecodeString("", 62799);
				break;
			case LineStyle.Medium:
				result = ResourceStrings.DecodeString("", 63307);
				break;
			case LineStyle.Thick:
				result = ResourceStrings.DecodeString("", 61047);
				break;
			case LineStyle.Double:
				result = ResourceStrings.DecodeString("", 58417);
				break;
			case LineStyle.Dotted:
				result = ResourceStrings.DecodeString("", 61068);
				break;
			case LineStyle.Dashed:
				result = ResourceStrings.DecodeString("", 58436);
				break;
			case LineStyle.MediumDashDotDotted:
				result = ResourceStrings.DecodeString("", 60731);
				break;
			case LineStyle.MediumDashDotted:
				result = ResourceStrings.DecodeString("", 60731);
				break;
			case LineStyle.MediumDashed:
				result = ResourceStrings.DecodeString("", 60731);
				break;
			case LineStyle.SlantedMediumDashDotted:
				result = ResourceStrings.DecodeString("", 60731);
				break;
			case LineStyle.ThinDashDotDoted:
				result = ResourceStrings.DecodeString("", 58436);
				break;
			case LineStyle.ThinDashDotted:
				result = ResourceStrings.DecodeString("", 58436);
				break;
			default:
				result = ResourceStrings.DecodeString("", 62799);
				break;
		}
		result += SpreadsheetConversions.ToHtmlColor(color);
		return result;
	}
	/// <summary>
	/// 	Writes the navigation between sheets.
	/// </summary>
	/// <param name="writer">Output writer.</param>
	/// <param name="sheetNames">Names of the sheets.</param>
	/// <param name="fileNames">Files of the sheets.</param>
	/// <param name="currentIndex">Index of the current sheet.</param>
	private void WriteNavigation(StreamWriter writer, string[] sheetNames, string[] fileNames, int currentIndex)
	{
		writer.WriteLine(ResourceStrings.DecodeString("", 57800));
		writer.WriteLine(ResourceStrings.DecodeString("", 60943));
		for (int i = 0; i < fileNames.Length; i++)
		{
			if (i == currentIndex)
				writer.Write(WebUtility.HtmlEncode(sheetNames[i]));
			else
				writer.Write(ResourceStrings.DecodeString("", 61374) + WebUtility.HtmlEncode(Path.GetFileName(fileNames[i])) + ResourceStrings.DecodeString("", 58116) + WebUtility.HtmlEncode(sheetNames[i]) + ResourceStrings.DecodeString("", 63572));
			if (i < fileNames.Length - 1)
				writer.Write(ResourceStrings.DecodeString("", 57761));
		}
		writer.WriteLine("");
		writer.WriteLine(ResourceStrings.DecodeString("", 61015));
		writer.WriteLine(ResourceStrings.DecodeString("", 61857));
	}

	/// <summary>
	/// 	Exports the worksheet to HTML to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	public void SaveAsHtml(Stream stream)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.Default);
		WriteHtml(sw);
	}
	/// <summary>
	/// 	Exports the worksheet to HTML to the specified <see cref="T:System.IO.StreamWriter"/>.
	/// </summary>
	/// <param name="sw">The <see cref="T:System.IO.StreamWriter"/> instance.</param>
	public void SaveAsHtml(StreamWriter sw)
	{
		WriteHtml(sw);
	}
	/// <summary>
	/// 	Exports the worksheet to HTML to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	public void SaveAsHtml(string fileName)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default);
		try
		{
			WriteHtml(sw, null, null, -1);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Writes Worksheet's contents as XML
	/// </summary>
	/// <param name="writer">Writer to write to</param>
	private void WriteXml(StreamWriter writer)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 60912));

		writer.Write(ResourceStrings.DecodeString("", 60469));
		writer.WriteLine(ResourceStrings.DecodeString("", 62982) + Name + ResourceStrings.DecodeString("", 60911));
		writer.WriteLine(ResourceStrings.DecodeString("", 63023));
		for (int row = FirstRow; row <= LastRow; row++)
		{
			writer.WriteLine(ResourceStrings.DecodeString("", 63530));
			if (rowCollection[row].FirstMarkedRow > -1)
			{
				for (int col = rowCollection[row].FirstMarkedRow; col <= rowCollection[row].LastMarkedRow; col++)
				{
					if (GetCell(row, col).Value != null)
					{
						string dtType = GetCell(row, col).Value.GetType().ToString();
						if (dtType == ResourceStrings.DecodeString("", 58914))
						{
							writer.Write(ResourceStrings.DecodeString("", 59007) + GetCell(row, col).Value.ToString());
						}
						else if (dtType == ResourceStrings.DecodeString("", 58204)
							|| dtType == ResourceStrings.DecodeString("", 63536)
							|| dtType == ResourceStrings.DecodeString("", 63740)
							|| dtType == ResourceStrings.DecodeString("", 59377)
							|| dtType == ResourceStrings.DecodeString("", 61974)
							|| dtType == ResourceStrings.DecodeString("", 61479))
						{
							if (GetCell(row, col).BorderKind == BorderStyleKind.Currency)
								writer.Write(ResourceStrings.DecodeString("", 60769) + GetCell(row, col).ValueAsDecimal.ToString(ResourceStrings.DecodeString("", 58449)));
							else
								writer.Write(ResourceStrings.DecodeString("", 58212) + GetCell(row, col).Value.ToString());
						}
						else if (dtType == ResourceStrings.DecodeString("", 63735))
						{
							writer.Write(ResourceStrings.DecodeString("", 60485));
						}
						writer.WriteLine(ResourceStrings.DecodeString("", 60601));
					}
				}
				if (!Workbook.Cache.Settings.IsLicenseValid && row % 15 == 0)
					writer.Write(ResourceStrings.DecodeString("", 59007) + LicenseInfo2.BuildProductString() + ResourceStrings.DecodeString("", 60601));
			}
			writer.WriteLine(ResourceStrings.DecodeString("", 58729));
		}
		writer.WriteLine(ResourceStrings.DecodeString("", 58391));
		writer.WriteLine(ResourceStrings.DecodeString("", 63703));
		writer.WriteLine(ResourceStrings.DecodeString("", 62093));
		writer.Flush();
	}
	/// <summary>
	/// 	Exports the worksheet to UTF-8 XML to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	public void SaveAsXml(Stream stream)
	{
		StreamWriter sw = new StreamWriter(stream, Encoding.UTF8);
		WriteXml(sw);
	}

	/// <summary>
	/// 	Exports the worksheet to XML to the specified stream.
	/// </summary>
	/// <param name="stream">The stream.</param>
	/// <param name="encoding">Encoding for the XML file</param>
	public void SaveAsXml(Stream stream, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(stream, encoding);
		WriteXml(sw);
	}

	/// <summary>
	/// 	Exports the worksheet to UTF-8 XML to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	public void SaveAsXml(string fileName)
	{
		StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8);
		try
		{
			WriteXml(sw);
		}
		finally
		{
			sw.Close();
		}
	}
	/// <summary>
	/// 	Exports the worksheet to XML to the specified file.
	/// </summary>
	/// <param name="fileName">Output filename.</param>
	/// <param name="encoding">Encoding for the XML file</param>
	public void SaveAsXml(string fileName, Encoding encoding)
	{
		StreamWriter sw = new StreamWriter(fileName, false, encoding);
		try
		{
			WriteXml(sw);
		}
		finally
		{
			sw.Close();
		}
	}

	/// <summary>
	/// 	Gets new array containing bytes of the used cell range
	/// 	in CSV file format.
	/// </summary>
	/// <returns>An array containing bytes.</returns>
	public byte[] ToBytes()
	{
		byte[] bytes = null;
		using (MemoryStream ms = new MemoryStream())
		{
			SaveRangeAsCsv(ms);
			bytes = ms.ToArray();
		}
		return bytes;
	}
	/// <summary>
	/// 	Gets new array containing bytes that correspond to current worksheet
	/// 	in CSV file format.
	/// </summary>
	/// <returns>An array containing bytes.</returns>
	public byte[] ToPng()
	{
		byte[] bytes = null;
		using (MemoryStream ms = new MemoryStream())
		{
			SaveAsCsv(ms);
			bytes = ms.ToArray();
		}
		return bytes;
	}
	/// <summary>
	/// 	Gets new array containing bytes that correspond to current worksheet
	/// 	in XML file format.
	/// </summary>
	/// <returns>An array containing bytes.</returns>
	public byte[] ToJpeg()
	{
		byte[] bytes = null;
		using (MemoryStream ms = new MemoryStream())
		{
			SaveAsXml(ms);
			bytes = ms.ToArray();
		}
		return bytes;
	}
	/// <summary>
	/// 	Gets new array containing bytes that correspond to current worksheet
	/// 	in HTML file format.
	/// </summary>
	/// <returns>An array containing bytes.</returns>
	public byte[] ToTiff()
	{
		byte[] bytes = null;
		using (MemoryStream ms = new MemoryStream())
		{
			SaveAsHtml(ms);
			bytes = ms.ToArray();
		}
		return bytes;
	}
	/// <summary>
	/// 	Clones the object, creates a deep copy.
	/// </summary>
	/// <returns>A new Worksheet based on the object.</returns>
	internal Worksheet Clone()
	{
		Worksheet dest = (Worksheet)MemberwiseClone();
		if (Workbook != null)
		{
			dest.SheetId = Workbook.Sheets.GetNextId();
		}
		dest.rowCollection = rowCollection.Clone(dest);
		dest.columnCollection = columnCollection.Clone(dest);
		if (ArrayFormulas != null)
			dest.ArrayFormulas = new CellPositionRecordsByName(ArrayFormulas);
		if (SortState != null)
			dest.SortState = new RecordHeadersByName(SortState);
		RangeList shapes = new RangeList();
		for (int shape = 0; shape < Shapes.Count; shape++)
			shapes.Add(Shapes[shape]);
		dest.Shapes = shapes;

		return dest;
	}
	/// <summary>
	/// 	Sets the search options and finds the first cell
	/// 	whose value matches the specified pattern.
	/// </summary>
	/// <param name="pattern">The text or regular expression pattern to find.</param>
	/// <param name="caseSensitive">Match case.</param>
	/// <param name="useRegExp">Treat the pattern as a regular expression.</param>
	/// <param name="searchBackward">Search from the last cell backwards.</param>
	/// <returns>An instance of cell if found, otherwise null.</returns>
	public Cell Find(string pattern, bool caseSensitive, bool useRegExp, bool searchBackward)
	{
		TextOptions options = Workbook.Cache.Settings2;
		options.Separator = pattern;
		options.IncludeHeader = caseSensitive;
		options.QuoteValues = useRegExp;
		options.TrimValues = searchBackward;
		return Find();
	}

	/// <summary>
	/// 	Finds the first cell whose value matches the current search options.
	/// </summary>
	/// <returns>An instance of cell if found, otherwise null.</returns>
	public Cell Find()
	{
		TextOptions options = Workbook.Cache.Settings2;
		lastFoundCell = null;
		if (options.Separator == null || options.Separator.Length == 0)
			return null;
		Cell cell = null;

		Regex regex1 = options.QuoteValues ? new Regex(options.Separator, options.IncludeHeader ? RegexOptions.None : RegexOptions.IgnoreCase) : null;
		int lastCol = StoredLastColumn + 10 < LastColumn ? StoredLastColumn : LastColumn;
		int rowIndex = options.TrimValues ? LastRow : 0;
		while (options.TrimValues ? rowIndex >= 0 : rowIndex <= LastRow)
		{
			int colIndex = options.TrimValues ? lastCol : 0;
			while (options.TrimValues ? colIndex >= 0 : colIndex <= lastCol)
			{
				Cell elementCell = this[rowIndex, colIndex];
				string cellValue = elementCell.ValueAsString;
				if (cellValue != null && cellValue.Length > 0)
				{
					if (options.QuoteValues)
					{
						if (regex1.IsMatch(cellValue))
						{
							cell = elementCell;
							break;
						}
					}
					else if (options.IncludeHeader)
					{
						if (cellValue.IndexOf(options.Separator) != -1)
						{
							cell = elementCell;
							break;
						}
					}
					else if (cellValue.ToLower().IndexOf(options.Separator.ToLower()) != -1)
					{
						cell = elementCell;
						break;
					}
				}
				colIndex = options.TrimValues ? colIndex - 1 : colIndex + 1;
			}
			if (cell != null)
				break;
			rowIndex = options.TrimValues ? rowIndex - 1 : rowIndex + 1;
		}
		if (cell != null)
			lastFoundCell = cell;
		return cell;
	}

	/// <summary>
	/// 	Finds the next cell after the last found cell
	/// 	whose value matches the current search options.
	/// </summary>
	/// <returns>An instance of cell if found, otherwise null.</returns>
	public Cell GetDefaultStyle()
	{
		if (lastFoundCell == null)
			return null;

		TextOptions options = Workbook.Cache.Settings2;
		Cell foundCell = null;
		Regex regex1 = options.QuoteValues ? new Regex(options.Separator, options.IncludeHeader ? RegexOptions.None : RegexOptions.IgnoreCase) : null;
		int lastCol = StoredLastColumn + 10 < LastColumn ? StoredLastColumn : LastColumn;
		CellAddress address = lastFoundCell.GetAddress();
		int row = address.Row;
		int col = address.Column;
		int rowIndex = row;
		while (options.TrimValues ? rowIndex >= 0 : rowIndex <= LastRow)
		{
			int colIndex;
			if (col != -1)
			{
				colIndex = options.TrimValues ? col - 1 : col + 1;
				col = -1;
			}
			else
				colIndex = options.TrimValues ? lastCol : 0;
			while (options.TrimValues ? colIndex >= 0 : colIndex <= lastCol)
			{
				Cell elementCell = this[rowIndex, colIndex];
				string cellValue = elementCell.ValueAsString;
				if (cellValue != null && cellValue.Length > 0)
				{
					if (options.QuoteValues)
					{
						if (regex1.IsMatch(cellValue))
						{
							foundCell = elementCell;
							break;
						}
					}
					else if (options.IncludeHeader)
					{
						if (cellValue.IndexOf(options.Separator) != -1)
						{
							foundCell = elementCell;
							break;
						}
					}
					else if (cellValue.ToLower().IndexOf(options.Separator.ToLower()) != -1)
					{
						foundCell = elementCell;
						break;
					}
				}
				colIndex = options.TrimValues ? colIndex - 1 : colIndex + 1;
			}
			if (foundCell != null)
				break;
			rowIndex = options.TrimValues ? rowIndex - 1 : rowIndex + 1;
		}
		if (foundCell != null)
			lastFoundCell = foundCell;
		return foundCell;
	}
	/// <summary>
	/// Worksheet background image
	/// </summary>
	public Image BackgroundImage
	{
		get
		{
			return backgroundImage;
		}
		set
		{
			backgroundImage = value;
		}
	}
	/// <summary>
	/// Sets or gets worksheet visual state.
	/// </summary>
	public Justification Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			if (value != Justification.Visible && IsHidden)
			{
				int index = Workbook.Sheets.IndexOfWorksheet(name);
				for (int i = index - 1; i > -1; i--)
				{
					if (Workbook.Sheets[i].visibility == Justification.Visible)
					{
						Workbook.Sheets[i].IsHidden = true;
						break;
					}
				}
				if (IsHidden)
				{
					for (int i = index + 1; i < Workbook.Sheets.Count; i++)
					{
						if (Workbook.Sheets[i].visibility == Justification.Visible)
						{
							Workbook.Sheets[i].IsHidden = true;
							break;
						}
					}
				}
				if (IsHidden)
					throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 57698));
			}
			visibility = value;
		}
	}
	/// <summary>
	/// Gets or sets the print options of the worksheet.
	/// </summary>
	public ExportOptions PrintOptions
	{
		get
		{
			return printOptions;
		}
		set
		{
			printOptions = value;
		}
	}
	/// <summary>
	/// Comments of the worksheet.
	/// </summary>
	internal ValueContent Comments
	{
		get
		{
			return comments;
		}
		set
		{
			comments = value;
		}
	}

	/// <summary>
	/// Calculates all formula cells of the worksheet.
	/// </summary>
	public void Compact()
	{
		if (!Workbook.Cache.Settings.CanUseEnvironment)
			throw new Exception(ResourceStrings.DecodeString("", 63597));
		for (int row = 0; row <= LastRow; row++)
		{
			for (int col = 0; col <= Rows[row].LastMarkedRow; col++)
			{
				if (GetCell(row, col).Value != null && GetCell(row, col).Kind == CellKind.Formula)
					GetCell(row, col).Calculate();
			}
		}
	}

	/// <summary>
	/// Resets the rows holding cells whose flag 64 is not set.
	/// </summary>
	public void ResetRowFlags()
	{
		for (int row = StoredFirstRow; row <= StoredLastRow; row++)
		{
			if ((Rows[row].flags & 64) != 64)
				Rows[row].AutoFitHeight();
		}
	}

	public void Export(string fileName)
	{
		using (FileStream fs = new FileStream(fileName, FileMode.Create))
		{
			Export(fs, true, null);
		}
	}

	public void Export(string fileName, bool option)
	{
		using (FileStream fs = new FileStream(fileName, FileMode.Create))
		{
			Export(fs, option, null);
		}
	}

	public void Export(Stream stream)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 59001));
	}

	public void Export(Stream stream, bool option)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 58473));
	}

	public void Export(string fileName, bool option, string text)
	{
		using (FileStream fs = new FileStream(fileName, FileMode.Create))
		{
			Export(fs, option, text);
		}
	}

	public void Export(Stream stream, bool option, string text)
	{
		if (!Workbook.Cache.Settings.CanRead)
			throw new Exception(ResourceStrings.DecodeString("", 63461));
	}

	internal ushort MaxOutlineLevel
	{
		get
		{
			return maxOutlineLevel;
		}
		set
		{
			maxOutlineLevel = value;
		}
	}

	internal Font2 DefinedName
	{
		get
		{
			return definedName;
		}
		set
		{
			definedName = value;
		}
	}

	internal BorderFormat2 DefinedNameRef
	{
		get
		{
			return definedNameRef;
		}
		set
		{
			definedNameRef = value;
		}
	}

	internal WorksheetOptionsCollection ViewSettings
	{
		get
		{
			return viewSettings;
		}
		set
		{
			viewSettings = value;
		}
	}

	internal EntryList ProtectedRanges
	{
		get
		{
			return protectedRanges;
		}
		set
		{
			protectedRanges = value;
		}
	}

	/// <summary>
	/// Checks whether the cell lies in a protected range without password.
	/// </summary>
	internal bool IsInProtectedRange(int row, int col)
	{
		EntryList ranges = ProtectedRanges;
		if (ranges == null)
			return false;
		for (int i = 0; i < ProtectedRanges.Count; i++)
		{
			if (ProtectedRanges[i].Value == string.Empty)
			{
				for (int j = 0; j < ProtectedRanges[i].Owner.Count; j++)
				{
					CellRange2 range = ProtectedRanges[i].Owner[j];
					if (range.FirstRow <= row && range.LastRow >= row && range.FirstColumn <= col && range.LastColumn >= col)
						return true;
				}
			}
		}
		return false;
	}

	internal string Caption
	{
		get
		{
			return caption;
		}
		set
		{
			caption = value;
		}
	}

	internal string Remark
	{
		get
		{
			return remark;
		}
		set
		{
			remark = value;
		}
	}

	internal string Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	internal uint SheetId
	{
		get
		{
			return sheetId;
		}
		set
		{
			sheetId = value;
		}
	}

	/// <summary>
	/// Assigns the first sheet id that no sheet of the workbook uses.
	/// </summary>
	private void AssignSheetId()
	{
		uint id = 0;
		bool taken = true;
		while (taken)
		{
			id++;
			taken = false;
			for (int k = 0; k < Workbook.Sheets.Count; k++)
			{
				if (id == Workbook.Sheets[k].SheetId)
				{
					taken = true;
					break;
				}
			}
		}
		sheetId = id;
	}
}
