/*
 * Turns the text of single formula operands into tokens, checks and converts constant literals,
 * and writes constant arrays as bytes. Sheet references go to ParseExternalReference, which finds
 * or appends an entry in workbook.ExternalSheets and returns a LabelRecord2 holding that entry's
 * index. Along the way it may add a Descriptor to workbook.FunctionNames. TryParseOperand tests a
 * string against each operand form in a fixed order, and the first form that matches wins. The
 * static IsEnabled flag decides whether an unknown word becomes a new defined name. The two
 * AllowingNewNames wrappers switch that flag on for one parse.
 */
using System;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;

internal partial class FormulaParser
{
	/// <summary>
	/// The reference is either a bare sheet name or a bracketed book plus sheet or sheet range. For
	/// example, "'[Book.xls]Sheet1'" gives sheetPart "Sheet1" and book text "Book.xls", because
	/// only the first single quote of each part is removed.
	/// </summary>
	internal static Token3 ParseExternalReference(string reference, Workbook workbook)
	{
		if (reference.IndexOf('[') > -1)
		{
			string sheetPart = reference.Substring(reference.IndexOf(']') + 1);
			if (sheetPart.IndexOf('\'') > -1)
			{
				sheetPart = sheetPart.Remove(sheetPart.IndexOf('\''), 1);
			}
			string text = reference.Substring(0, reference.IndexOf(']'));
			text = text.Remove(text.IndexOf('['), 1);
			if (text.IndexOf('\'') > -1)
			{
				text = text.Remove(text.IndexOf('\''), 1);
			}
			ushort firstSheet;
			ushort lastSheet;
			int existingEntry;
			bool flag = false;
			int bookNumber = 0;
			// A book part that parses as an integer is a 1-based index into
			// workbook.FunctionNames. Any other book part is treated as a file name that must be
			// loaded.
			try
			{
				bookNumber = int.Parse(text);
				flag = true;
			}
			catch
			{
				flag = false;
			}
			if (flag)
			{
				text = workbook.FunctionNames[bookNumber - 1].RawText;
				// ushort.MaxValue stays in place whenever no sheet name in the descriptor matches.
				firstSheet = ushort.MaxValue;
				lastSheet = ushort.MaxValue;
				existingEntry = -1;
				if (sheetPart.IndexOf(':') > -1)
				{
					string firstName = sheetPart.Substring(0, sheetPart.IndexOf(':'));
					string lastName = sheetPart.Substring(sheetPart.IndexOf(':') + 1);
					// This loop has no break, so if a name appears more than once, the last
					// matching index wins for that end of the range.
					for (ushort index = 0; index < workbook.FunctionNames[bookNumber - 1].EntryCount; index += 1)
					{
						if (firstName == workbook.FunctionNames[bookNumber - 1].GetStringAt(index))
						{
							firstSheet = index;
						}
						if (lastName == workbook.FunctionNames[bookNumber - 1].GetStringAt(index))
						{
							lastSheet = index;
						}
					}
				}
				else
				{
					for (ushort index = 0; index < workbook.FunctionNames[bookNumber - 1].EntryCount; index += 1)
					{
						if (sheetPart == workbook.FunctionNames[bookNumber - 1].GetStringAt(index))
						{
							firstSheet = index;
							lastSheet = index;
							break;
						}
					}
				}
				if (workbook.ExternalSheets == null)
				{
					workbook.ExternalSheets = new LookupTableRecord();
				}
				// An ExternalSheets entry is reused only when all three values match: book index,
				// first sheet and last sheet. Otherwise a new entry is appended, and its index is
				// the new EntryCount minus one.
				for (ushort entry = 0; entry < workbook.ExternalSheets.EntryCount; entry += 1)
				{
					if (workbook.ExternalSheets.GetFirstValue(entry) == bookNumber - 1 && workbook.ExternalSheets.GetSecondValue(entry) == firstSheet && workbook.ExternalSheets.GetThirdValue(entry) == lastSheet)
					{
						existingEntry = entry;
						break;
					}
				}
				if (existingEntry > -1)
				{
					return new LabelRecord2((ushort)existingEntry);
				}
				workbook.ExternalSheets.InsertEntry((ushort)(bookNumber - 1), firstSheet, lastSheet);
				return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
			}
			CacheEvents externalBook = new CacheEvents();
			// The cache texts are copied to the new CacheEvents before LoadFile is called, so the
			// loaded book gets them during loading.
			externalBook.PrimaryText = workbook.Cache.PrimaryText;
			externalBook.SecondaryText = workbook.Cache.SecondaryText;
			externalBook.LoadFile(text);
			if (sheetPart.IndexOf(':') > -1)
			{
				firstSheet = externalBook.Worksheets.Sheets.IndexOfWorksheet(sheetPart.Substring(0, sheetPart.IndexOf(':')));
				lastSheet = externalBook.Worksheets.Sheets.IndexOfWorksheet(sheetPart.Substring(sheetPart.IndexOf(':') + 1));
			}
			else
			{
				firstSheet = externalBook.Worksheets.Sheets.IndexOfWorksheet(sheetPart);
				lastSheet = firstSheet;
			}
			int bookIndex;
			// FindSheetByName reports either an ExternalSheets entry that already exists, or only
			// the index of a book descriptor that already exists (bookIndex).
			FormulaParser.FindSheetByName(text, firstSheet, lastSheet, workbook, externalBook.Worksheets, out existingEntry, out bookIndex);
			if (existingEntry > -1)
			{
				return new LabelRecord2((ushort)existingEntry);
			}
			if (bookIndex > -1)
			{
				workbook.ExternalSheets.InsertEntry((ushort)bookIndex, firstSheet, lastSheet);
				return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
			}
			// No descriptor exists yet for this file, so one is built from the loaded worksheets
			// and appended. The new ExternalSheets entry points at that last position.
			Descriptor descriptor = new Descriptor(text, externalBook.Worksheets);
			workbook.FunctionNames.Add(descriptor);
			if (workbook.ExternalSheets == null)
			{
				workbook.ExternalSheets = new LookupTableRecord();
			}
			workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), firstSheet, lastSheet);
			return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
		}
		// Without brackets the reference names a sheet in this workbook. The surrounding single
		// quotes are trimmed before the lookup.
		ushort sheetIndex = workbook.Sheets.IndexOfWorksheet(reference.Trim(new char[]
		{
			'\''
		}));
		int existing;
		int freeIndex;
		FormulaParser.FindSheetRange(sheetIndex, sheetIndex, workbook, out existing, out freeIndex);
		if (existing > -1)
		{
			return new LabelRecord2((ushort)existing);
		}
		if (freeIndex > -1)
		{
			workbook.ExternalSheets.InsertEntry((ushort)freeIndex, sheetIndex, sheetIndex);
			return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
		}
		// If no usable descriptor exists, a Descriptor built from the current sheet count is
		// added, and the entry refers to it.
		workbook.FunctionNames.Add(new Descriptor((ushort)workbook.Sheets.Count));
		if (workbook.ExternalSheets == null)
		{
			workbook.ExternalSheets = new LookupTableRecord();
		}
		workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), sheetIndex, sheetIndex);
		return new LabelRecord2((ushort)(workbook.ExternalSheets.EntryCount - 1));
	}

	/// <summary>
	/// Invariant culture is tried first and en-US second. Only when both fail does the method throw
	/// SpreadsheetFormulaException.
	/// </summary>
	private static double ParseDouble(string text)
	{
		double result;
		try
		{
			result = double.Parse(text, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			try
			{
				result = double.Parse(text, new CultureInfo("en-US").NumberFormat);
			}
			catch (Exception)
			{
				throw new SpreadsheetFormulaException("Incorrect formula term (can't parse number): ");
			}
		}
		return result;
	}

	/// <summary>
	/// The order of the checks matters. Quoted text, '#' codes, sheet-qualified text, areas,
	/// booleans, defined names, numbers and then cell addresses are tried in turn, and a later form
	/// is never tested once an earlier one matches.
	/// </summary>
	private static bool TryParseOperand(string text, Workbook workbook, out Token3 token)
	{
		token = null;
		if (text[0] == '"' && text[text.Length - 1] == '"')
		{
			token = new TextRecord4(text.Substring(1, text.Length - 2));
			return true;
		}
		if (text[0] == '#')
		{
			// Text that starts with '#' but is shorter than four characters is rejected at once.
			if (text.Length < 4)
			{
				return false;
			}
			// The text is compared with the string from ColorIndexCodes.GetIconGlyph for each
			// index below ColorIndexCodes.DefaultIndex.
			for (byte index = 0; index < ColorIndexCodes.DefaultIndex; index += 1)
			{
				string errorText = ColorIndexCodes.GetIconGlyph(index);
				if (text == errorText)
				{
					token = new ErrorToken(ColorIndexCodes.ParseColorIndex(errorText));
					return true;
				}
			}
			if (text == "#N/A")
			{
				token = new NilToken();
				return true;
			}
		}
		int bang = text.IndexOf('!');
		if (bang > -1)
		{
			// The text after the first '!' must be exactly REF, in any letter case, for only the
			// part before it to be resolved as a sheet reference.
			if (text.Substring(bang).ToUpper() == "!REF")
			{
				token = FormulaParser.ParseExternalReference(text.Substring(0, bang), workbook);
				return true;
			}
			// The split is at the last '!', so a '!' inside the sheet part stays there. Dollar
			// signs are dropped, so absolute and relative addresses parse the same way.
			string sheetPart = text.Substring(0, text.LastIndexOf('!'));
			string cellPart = text.Substring(text.LastIndexOf('!') + 1);
			cellPart = cellPart.Replace("$", "");
			int colon = sheetPart.IndexOf(':');
			// IndexOf('[') gives -1 when there is no bracket, so any colon then counts. For
			// example, "Sheet1:Sheet3!A1" and "Sheet1!A1:B2" both become range tokens.
			if ((colon > -1 && colon > sheetPart.IndexOf('[')) || cellPart.IndexOf(':') > -1)
			{
				token = FormulaParser.ParseRangeToken(sheetPart, cellPart, workbook);
				return true;
			}
			token = FormulaParser.ParseNamedReference(sheetPart, cellPart, workbook);
			return true;
		}
		if (text.IndexOf(':') > -1)
		{
			token = new AreaToken(CellRange3.ParseRange(text));
			return true;
		}
		if (text.ToUpper() == "TRUE")
		{
			token = new BoolToken(true);
			return true;
		}
		if (text.ToUpper() == "FALSE")
		{
			token = new BoolToken(false);
			return true;
		}
		int nameIndex = workbook.Formulas.IndexOfName(text);
		if (nameIndex > -1)
		{
			// Defined names are referred to by a 1-based index, so nameIndex 0 becomes 1.
			token = new ShortRecord((ushort)(nameIndex + 1));
			return true;
		}
		if (char.IsDigit(text, 0))
		{
			try
			{
				// Whole numbers that fit in a short become IntegerToken. Text such as "40000" or
				// "1.5" fails short.Parse and goes through ParseDouble instead, which throws if
				// that parse fails too.
				token = new IntegerToken(short.Parse(text));
				return true;
			}
			catch (Exception)
			{
				token = new NumberRecord(FormulaParser.ParseDouble(text));
				return true;
			}
		}
		try
		{
			token = new RangeEntry(CellAddress.ParseA1(text));
			return true;
		}
		catch (Exception)
		{
			// When IsEnabled is set, text that is not a valid A1 address is added as a new name.
			// Its 1-based index is the new Formulas.Count.
			if (FormulaParser.IsEnabled)
			{
				workbook.Formulas.Add(new BiffNameRecord(text, workbook));
				token = new ShortRecord((ushort)workbook.Formulas.Count);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Only classifies the text, without changing the workbook, and fills value for literal, cell
	/// and area kinds only. Empty text throws from text[0].
	/// </summary>
	private static FormulaParser.OperandKind ClassifyLiteral(string text, out object value)
	{
		value = null;
		switch (text[0])
		{
		case '"':
			if (text[text.Length - 1] == '"')
			{
				value = text.Substring(1, text.Length - 2);
				return FormulaParser.OperandKind.String;
			}
			return FormulaParser.OperandKind.Invalid;
		case '#':
		{
			// ParseColorIndex returns 255 when the text matches nothing, and that value is read as
			// Invalid.
			byte errorCode = ColorIndexCodes.ParseColorIndex(text);
			if (errorCode != 255)
			{
				value = errorCode;
				return FormulaParser.OperandKind.Error;
			}
			return FormulaParser.OperandKind.Invalid;
		}
		case '{':
			if (text[text.Length - 1] == '}')
			{
				return FormulaParser.OperandKind.Array;
			}
			return FormulaParser.OperandKind.Invalid;
		case 'F':
		case 'f':
			if (text.ToUpper() == "FALSE")
			{
				value = false;
				return FormulaParser.OperandKind.Boolean;
			}
			// Text that starts with F or T but is not a boolean falls through to the checks below.
			// For example, "F5" ends up as a cell.
			break;
		case 'T':
		case 't':
			if (text.ToUpper() == "TRUE")
			{
				value = true;
				return FormulaParser.OperandKind.Boolean;
			}
			break;
		}
		if (char.IsDigit(text, 0))
		{
			try
			{
				value = short.Parse(text);
				return FormulaParser.OperandKind.Integer;
			}
			catch (Exception)
			{
				try
				{
					// Unlike ParseDouble, the first attempt here uses the current culture and
					// en-US is the fallback.
					value = double.Parse(text);
				}
				catch (Exception)
				{
					try
					{
						value = double.Parse(text, new CultureInfo("en-US").NumberFormat);
					}
					catch (Exception)
					{
						return FormulaParser.OperandKind.Invalid;
					}
				}
				return FormulaParser.OperandKind.Number;
			}
		}
		// Sheet-qualified text gets a kind but no value. The colon tests mirror those in
		// TryParseOperand.
		if (text.IndexOf('!') > -1)
		{
			string sheetPart = text.Substring(0, text.LastIndexOf('!'));
			string cellPart = text.Substring(text.LastIndexOf('!') + 1);
			int colon = sheetPart.IndexOf(':');
			if (colon > -1 && colon > sheetPart.IndexOf('['))
			{
				return FormulaParser.OperandKind.SheetArea;
			}
			if (cellPart.IndexOf(':') > -1)
			{
				return FormulaParser.OperandKind.SheetArea;
			}
			return FormulaParser.OperandKind.SheetReference;
		}
		if (text.IndexOf(':') > -1)
		{
			try
			{
				value = new AreaToken(CellRange3.ParseRange(text));
				return FormulaParser.OperandKind.Area;
			}
			catch (Exception)
			{
				return FormulaParser.OperandKind.Invalid;
			}
		}
		try
		{
			value = new RangeEntry(CellAddress.ParseA1(text));
			return FormulaParser.OperandKind.Cell;
		}
		catch (Exception)
		{
			return FormulaParser.OperandKind.Invalid;
		}
	}

	/// <summary>
	/// Accepts only constant literals. Any text that is not a string, a '#' code or a boolean is
	/// handed to ParseDouble, so a cell reference throws from there.
	/// </summary>
	internal static object ParseLiteral(string text)
	{
		switch (text[0])
		{
		case '"':
			if (text[text.Length - 1] != '"')
			{
				throw new SpreadsheetFormulaException("This element can't be used as const expression");
			}
			return text.Substring(1, text.Length - 2);
		case '#':
			return ColorIndexCodes.ParseColorIndexOrThrow(text);
		case 'F':
		case 'f':
			if (text.ToUpper() == "FALSE")
			{
				return false;
			}
			throw new SpreadsheetFormulaException("This element can't be used as const expression");
		case 'T':
		case 't':
			if (text.ToUpper() == "TRUE")
			{
				return true;
			}
			throw new SpreadsheetFormulaException("This element can't be used as const expression");
		default:
			return FormulaParser.ParseDouble(text);
		}
	}

	/// <summary>
	/// The row and column separators come from the workbook locale. Each cell goes through
	/// ParseLiteral, so a non-constant cell throws.
	/// </summary>
	private static object[,] ParseArrayConstant(string text, Workbook workbook)
	{
		ArrayListSeparators separators = ArrayConstantToken.GetListSeparators(workbook.Locale);
		string[] rows = SpreadsheetConversions.SplitStrings(text, separators.RowSeparator.ToCharArray(), false);
		object[][] values = new object[rows.Length][];
		for (int i = 0; i < rows.Length; i++)
		{
			string[] cells = SpreadsheetConversions.SplitStrings(rows[i], separators.ColumnSeparator.ToCharArray(), false);
			values[i] = new object[cells.Length];
			for (int j = 0; j < cells.Length; j++)
			{
				values[i][j] = FormulaParser.ParseLiteral(cells[j]);
			}
		}
		// Ragged rows are padded to the widest row. For example, rows of 2 and 1 cells give a 2x2
		// array whose [1,1] is null.
		int columnCount = values[0].Length;
		for (int k = 1; k < values.Length; k++)
		{
			if (columnCount < values[k].Length)
			{
				columnCount = values[k].Length;
			}
		}
		object[,] result = new object[values.Length, columnCount];
		for (int row = 0; row < values.Length; row++)
		{
			for (int column = 0; column < columnCount; column++)
			{
				if (column < values[row].Length)
				{
					result[row, column] = values[row][column];
				}
				else
				{
					result[row, column] = null;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Every non-string item takes 9 bytes: one tag byte and eight data bytes. A number's eight
	/// bytes are its double, while a boolean or error code uses one byte plus seven zero bytes. A
	/// string uses tag 2 followed by EncodeWordLengthUnicode output.
	/// </summary>
	private static byte[] SerializeArray(object[,] values)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		ushort rows = (ushort)values.GetLength(0);
		byte columns = (byte)values.GetLength(1);
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				object item = values[i, j];
				if (item is string)
				{
					string text = (string)item;
					buffer.Add(2);
					buffer.AddRange(StringCodec.EncodeWordLengthUnicode(text));
				}
				else if (item is bool)
				{
					bool flag = (bool)item;
					buffer.Add(4);
					if (flag)
					{
						buffer.Add(1);
					}
					else
					{
						buffer.Add(0);
					}
					buffer.AddRange(new byte[7]);
				}
				else if (item is FormulaError)
				{
					byte errorCode = (byte)((FormulaError)item);
					buffer.Add(16);
					buffer.Add(errorCode);
					buffer.AddRange(new byte[7]);
				}
				else
				{
					double number = (double)item;
					buffer.Add(1);
					buffer.AddRange(BitConverter.GetBytes(number));
				}
			}
		}
		// The row bytes are inserted first and the column byte second, both at position 0. The
		// header therefore reads column count minus one, then row count minus one. A 2x3 array
		// starts with byte 2 followed by the two BitConverter bytes of 1.
		buffer.InsertRange(0, BitConverter.GetBytes((ushort)(rows - 1)));
		buffer.Insert(0, (byte)(columns - 1));
		return buffer.ToArray();
	}

	/// <summary>
	/// Writes one array item in the same tagged layout SerializeArray uses, and throws for text
	/// that cannot be a constant.
	/// </summary>
	internal static byte[] SerializeLiteral(string text)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		switch (text[0])
		{
		case '"':
			if (text[text.Length - 1] == '"')
			{
				string value = text.Substring(1, text.Length - 2);
				buffer.Add(2);
				buffer.AddRange(StringCodec.EncodeWordLengthUnicode(value));
				break;
			}
			throw new SpreadsheetFormulaException("This element can't be used as const expression");
		case '#':
		{
			byte errorCode = ColorIndexCodes.ParseColorIndex(text);
			if (errorCode == 255)
			{
				throw new SpreadsheetFormulaException("This element can't be used as const expression");
			}
			buffer.Add(16);
			buffer.Add(errorCode);
			buffer.AddRange(new byte[7]);
			break;
		}
		case 'F':
		case 'f':
			if (text.ToUpper() == "FALSE")
			{
				buffer.Add(4);
				buffer.Add(0);
				buffer.AddRange(new byte[7]);
				break;
			}
			throw new SpreadsheetFormulaException("This element can't be used as const expression");
		case 'T':
		case 't':
			if (text.ToUpper() == "TRUE")
			{
				buffer.Add(4);
				buffer.Add(1);
				buffer.AddRange(new byte[7]);
				break;
			}
			throw new SpreadsheetFormulaException("This element can't be used as const expression");
		default:
		{
			double number = FormulaParser.ParseDouble(text);
			buffer.Add(1);
			buffer.AddRange(BitConverter.GetBytes(number));
			break;
		}
		}
		return buffer.ToArray();
	}

	private static byte[] SerializeArrayConstant(string text, Workbook workbook)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		byte lastColumn = 0;
		ArrayListSeparators separators = ArrayConstantToken.GetListSeparators(workbook.Locale);
		string[] rows = SpreadsheetConversions.SplitStrings(text, separators.RowSeparator.ToCharArray(), false);
		for (int i = 0; i < rows.Length; i++)
		{
			string[] cells = SpreadsheetConversions.SplitStrings(rows[i], separators.ColumnSeparator.ToCharArray(), false);
			// lastColumn is overwritten on every row, so the header gets the last row's cell count
			// minus one.
			lastColumn = (byte)(cells.Length - 1);
			for (int j = 0; j < cells.Length; j++)
			{
				// Items are written straight from the text, without padding, so the bytes hold
				// only the cells actually present in each row.
				buffer.AddRange(FormulaParser.SerializeLiteral(cells[j]));
			}
		}
		ushort lastRow = (ushort)(rows.Length - 1);
		buffer.InsertRange(0, BitConverter.GetBytes(lastRow));
		buffer.Insert(0, lastColumn);
		return buffer.ToArray();
	}

	/// <summary>
	/// Removes spaces outside quotes. For example, "'My Sheet'!A1 + 1" becomes "'My Sheet'!A1+1".
	/// The two quote flags toggle on their own, so a space is kept while either flag is open.
	/// </summary>
	public static string RemoveUnquotedSpaces(string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		bool inSingleQuotes = false;
		bool inDoubleQuotes = false;
		for (int i = 0; i < text.Length; i++)
		{
			switch (text[i])
			{
			case ' ':
				if (inSingleQuotes || inDoubleQuotes)
				{
					stringBuilder.Append(text[i]);
				}
				break;
			case '\'':
				inSingleQuotes = !inSingleQuotes;
				stringBuilder.Append(text[i]);
				break;
			case '"':
				inDoubleQuotes = !inDoubleQuotes;
				stringBuilder.Append(text[i]);
				break;
			default:
				stringBuilder.Append(text[i]);
				break;
			}
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// IsEnabled is switched on so that TryParseOperand may add unknown words as new names. It is
	/// restored only when ParseTokens returns normally.
	/// </summary>
	public static CloneableList ParseAllowingNewNames(string formula, Workbook workbook)
	{
		bool flag = FormulaParser.IsEnabled;
		FormulaParser.IsEnabled = true;
		CloneableList result = FormulaParser.ParseTokens(formula, workbook);
		FormulaParser.IsEnabled = flag;
		return result;
	}

	/// <summary>
	/// Same pattern as ParseAllowingNewNames, but the formula is compiled to bytes.
	/// </summary>
	public static byte[] CompileAllowingNewNames(string formula, Workbook workbook)
	{
		bool flag = FormulaParser.IsEnabled;
		FormulaParser.IsEnabled = true;
		byte[] result = FormulaParser.CompileFormula(formula, workbook);
		FormulaParser.IsEnabled = flag;
		return result;
	}
}
