/*
 * Holds a rectangular range as zero-based first and last rows and columns, each with its own
 * relative flag. ParseRange reads A1 text such as "B2:D5", "1:3" or "A:C"; if it throws
 * SpreadsheetReferenceException, the whole string is parsed again as R1C1 by ParseRangeLenient,
 * whose own exception reaches the caller. Both parsers commit the text before a colon to the First
 * fields, parse what follows into the Last fields, then fill each First field still at -1 from its
 * Last partner, or with 0 for a whole-row or whole-column span.
 */
using System.Text;

internal struct CellRange3
{
	public int FirstRow;

	public int LastRow;

	public int FirstColumn;

	public int LastColumn;

	public bool FirstRowRelative;

	public bool LastRowRelative;

	public bool FirstColumnRelative;

	public bool LastColumnRelative;

	/// <summary>
	/// All four corners start relative; the parsers pass -1 everywhere to mean not yet parsed.
	/// </summary>
	public CellRange3(int firstRow, int lastRow, int firstColumn, int lastColumn)
	{
		FirstRow = firstRow;
		LastRow = lastRow;
		FirstColumn = firstColumn;
		LastColumn = lastColumn;
		FirstRowRelative = true;
		LastRowRelative = true;
		FirstColumnRelative = true;
		LastColumnRelative = true;
	}

	public static CellRange3 ParseRange(string reference)
	{
		string key = reference.ToUpper();
		bool afterColon = false;
		bool missingColumn = false;
		bool missingRow = false;
		StringBuilder rowDigits = new StringBuilder();
		StringBuilder columnLetters = new StringBuilder();
		CellRange3 result = new CellRange3(-1, -1, -1, -1);
		FormulaParser.TokenClass state = FormulaParser.TokenClass.Start;
		try
		{
			for (int i = 0; i < key.Length; i++)
			{
				// On ':' the first part is committed and the buffers cleared; a part lacking
				// digits or letters sets missingRow or missingColumn. The i++ skips the colon, so
				// the character after it is handled in this same pass by the Start state.
				if (key[i] == ':')
				{
					if (rowDigits.Length > 0)
					{
						result.FirstRow = int.Parse(rowDigits.ToString()) - 1;
					}
					else
					{
						missingRow = true;
					}
					if (columnLetters.Length > 0)
					{
						result.FirstColumn = SpreadsheetConversions.ColumnNameToIndex(columnLetters.ToString());
					}
					else
					{
						missingColumn = true;
					}
					afterColon = true;
					rowDigits.Remove(0, rowDigits.Length);
					columnLetters.Remove(0, columnLetters.Length);
					state = FormulaParser.TokenClass.Start;
					i++;
				}
				switch (state)
				{
				case FormulaParser.TokenClass.Start:
					// Unlike CellAddress.ParseA1, the start state also takes a digit, which is
					// what lets whole-row text such as "1:3" through.
					if (key[i] > '@' && key[i] < '[')
					{
						columnLetters.Append(key[i]);
						state = FormulaParser.TokenClass.ColumnLetters;
					}
					else if (char.IsDigit(key, i))
					{
						rowDigits.Append(key[i]);
						state = FormulaParser.TokenClass.Row;
					}
					else
					{
						if (key[i] != '$')
						{
							throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
						}
						state = FormulaParser.TokenClass.LeadingDollar;
					}
					break;
				case FormulaParser.TokenClass.ColumnLetters:
					if (key[i] > '@' && key[i] < '[')
					{
						columnLetters.Append(key[i]);
						state = FormulaParser.TokenClass.ColumnLetters;
						break;
					}
					if (char.IsDigit(key, i))
					{
						rowDigits.Append(key[i]);
						state = FormulaParser.TokenClass.Row;
						break;
					}
					if (key[i] == '$')
					{
						state = FormulaParser.TokenClass.RowDollar;
						break;
					}
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
				case FormulaParser.TokenClass.LeadingDollar:
					if (key[i] > '@' && key[i] < '[')
					{
						// afterColon decides whether this '$' makes the first or the last corner
						// absolute.
						if (afterColon)
						{
							result.LastColumnRelative = false;
						}
						else
						{
							result.FirstColumnRelative = false;
						}
						columnLetters.Append(key[i]);
						state = FormulaParser.TokenClass.ColumnLetters;
					}
					else if (char.IsDigit(key, i))
					{
						if (afterColon)
						{
							result.LastRowRelative = false;
						}
						else
						{
							result.FirstRowRelative = false;
						}
						rowDigits.Append(key[i]);
						state = FormulaParser.TokenClass.Row;
					}
					else
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
					}
					break;
				case FormulaParser.TokenClass.RowDollar:
					if (char.IsDigit(key, i))
					{
						if (afterColon)
						{
							result.LastRowRelative = false;
						}
						else
						{
							result.FirstRowRelative = false;
						}
						rowDigits.Append(key[i]);
						state = FormulaParser.TokenClass.Row;
						break;
					}
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
				case FormulaParser.TokenClass.Row:
					if (char.IsDigit(key, i))
					{
						rowDigits.Append(key[i]);
						break;
					}
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
				}
			}
			// A row in the last part needs one in the first, so "A:B5" throws here and again in
			// the R1C1 fallback. With no first column the span reaches column 255: "1:3" gives
			// rows 0 to 2 and columns 0 to 255.
			if (rowDigits.Length > 0)
			{
				if (missingRow)
				{
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
				}
				result.LastRow = int.Parse(rowDigits.ToString()) - 1;
				if (missingColumn)
				{
					result.LastColumn = 255;
				}
			}
			// A column in the last part likewise needs one in the first; column-only text such as
			// "A:C" gets LastRow 65535 and, below, FirstRow 0.
			if (columnLetters.Length > 0)
			{
				if (missingColumn)
				{
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
				}
				result.LastColumn = SpreadsheetConversions.ColumnNameToIndex(columnLetters.ToString());
				if (missingRow)
				{
					result.LastRow = 65535;
				}
			}
			// With no colon the range collapses to one cell: "B3" gives FirstRow and LastRow 2
			// with the same relative flag. Empty input gets here with every position -1 and
			// returns that without throwing.
			if (result.FirstRow == -1)
			{
				if (result.LastRow == 65535)
				{
					result.FirstRow = 0;
				}
				else
				{
					result.FirstRow = result.LastRow;
				}
				result.FirstRowRelative = result.LastRowRelative;
			}
			if (result.FirstColumn == -1)
			{
				if (result.LastColumn == 255)
				{
					result.FirstColumn = 0;
				}
				else
				{
					result.FirstColumn = result.LastColumn;
				}
				result.FirstColumnRelative = result.LastColumnRelative;
			}
			return result;
		}
		catch (Bytescout.Spreadsheet.SpreadsheetReferenceException)
		{
			// Any reference error in the A1 pass discards its partial result and reparses the
			// original text.
			return ParseRangeLenient(reference);
		}
	}

	/// <summary>
	/// Relative flags come from brackets here, so R[2] is relative and R2 absolute; whole spans use
	/// 1048576 and 16384 in place of 65535 and 255.
	/// </summary>
	internal static CellRange3 ParseRangeLenient(string reference)
	{
		string key = reference.ToUpper();
		bool missingRow = false;
		bool missingColumn = false;
		bool rowBracket = false;
		bool columnBracket = false;
		StringBuilder rowDigits = new StringBuilder();
		StringBuilder columnDigits = new StringBuilder();
		CellRange3 result = new CellRange3(-1, -1, -1, -1);
		FormulaParser.TokenClass state = FormulaParser.TokenClass.Start;
		// For "R1C1:R[2]C[3]" the colon commits FirstRow 0 and FirstColumn 0, both absolute, and
		// the rest ends as LastRow 1 and LastColumn 2, both relative.
		for (int i = 0; i < key.Length; i++)
		{
			if (key[i] == ':')
			{
				if (rowDigits.Length > 0)
				{
					result.FirstRow = int.Parse(rowDigits.ToString()) - 1;
					result.FirstRowRelative = rowBracket;
				}
				else
				{
					missingRow = true;
				}
				if (columnDigits.Length > 0)
				{
					result.FirstColumn = int.Parse(columnDigits.ToString()) - 1;
					result.FirstColumnRelative = columnBracket;
				}
				else
				{
					missingColumn = true;
				}
				// Bracket flags belong to one part, so they are cleared with the buffers before
				// the part after the colon.
				columnBracket = false;
				rowBracket = false;
				rowDigits.Remove(0, rowDigits.Length);
				columnDigits.Remove(0, columnDigits.Length);
				state = FormulaParser.TokenClass.Start;
				i++;
			}
			switch (state)
			{
			case FormulaParser.TokenClass.Start:
				if (key[i] == 'C')
				{
					state = FormulaParser.TokenClass.Column;
					break;
				}
				if (key[i] == 'R')
				{
					state = FormulaParser.TokenClass.Row;
					break;
				}
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
			case FormulaParser.TokenClass.Row:
				if (char.IsDigit(key, i))
				{
					rowDigits.Append(key[i]);
				}
				else if (key[i] == '[' && rowDigits.Length == 0)
				{
					rowBracket = true;
				}
				else if (key[i] == '-' && rowDigits.Length == 0 && rowBracket)
				{
					rowDigits.Append(key[i]);
				}
				else if (key[i] == ']' && rowDigits.Length > 0 && rowBracket)
				{
					state = FormulaParser.TokenClass.Start;
				}
				else
				{
					// A 'C' right after row digits goes straight to the column part, as in "R2C3";
					// after "R[2]" the ']' has already returned to Start, which takes the 'C'.
					if (key[i] != 'C' || rowDigits.Length <= 0)
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
					}
					state = FormulaParser.TokenClass.Column;
				}
				break;
			case FormulaParser.TokenClass.Column:
				if (char.IsDigit(key, i))
				{
					columnDigits.Append(key[i]);
				}
				else if (key[i] == '[' && columnDigits.Length == 0)
				{
					columnBracket = true;
				}
				else if (key[i] == '-' && columnDigits.Length == 0 && columnBracket)
				{
					columnDigits.Append(key[i]);
				}
				else
				{
					if (key[i] != ']' || columnDigits.Length <= 0 || !columnBracket)
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
					}
					state = FormulaParser.TokenClass.Start;
				}
				break;
			}
		}
		if (rowDigits.Length > 0)
		{
			if (missingRow)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
			}
			result.LastRow = int.Parse(rowDigits.ToString()) - 1;
			result.LastRowRelative = rowBracket;
			// A row-only last part, as in "R1:R3", spans columns up to 16384, and FirstColumn
			// becomes 0 below.
			if (missingColumn)
			{
				result.LastColumn = 16384;
			}
		}
		if (columnDigits.Length > 0)
		{
			if (missingColumn)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can't be parsed");
			}
			result.LastColumn = int.Parse(columnDigits.ToString()) - 1;
			result.LastColumnRelative = columnBracket;
			if (missingRow)
			{
				result.LastRow = 1048576;
			}
		}
		if (result.FirstRow == -1)
		{
			if (result.LastRow == 1048576)
			{
				result.FirstRow = 0;
			}
			else
			{
				result.FirstRow = result.LastRow;
			}
			result.FirstRowRelative = result.LastRowRelative;
		}
		if (result.FirstColumn == -1)
		{
			if (result.LastColumn == 16384)
			{
				result.FirstColumn = 0;
			}
			else
			{
				result.FirstColumn = result.LastColumn;
			}
			result.FirstColumnRelative = result.LastColumnRelative;
		}
		return result;
	}
}
