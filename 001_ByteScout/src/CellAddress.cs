/*
 * Holds one cell position as a zero-based row and column, each with a relative flag, and builds
 * one from A1 or R1C1 text. Both parsers upper-case the input and walk it one character at a time
 * through FormulaParser.TokenClass states, throwing SpreadsheetReferenceException at the first
 * character a state rejects. Only ParseA1 caches its results; ToString writes A1 form.
 */
using System.Collections;
using System.Text;

internal class CellAddress : ReferenceBase
{
	/// <summary>
	/// Static and keyed by upper-cased text, so "b3" and "B3" return the very same CellAddress
	/// instance; nothing in this class removes entries.
	/// </summary>
	private static Hashtable cache = new Hashtable();

	private int row;

	private int column;

	private bool rowRelative;

	private bool columnRelative;

	/// <summary>
	/// Row and column -1 together mean neither part is set, which is exactly what IsUnset tests.
	/// </summary>
	public CellAddress()
		: this(-1, -1)
	{
	}

	public CellAddress(int row, int column)
	{
		this.row = row;
		this.column = column;
		rowRelative = true;
		columnRelative = true;
	}

	public int Row
	{
		get
		{
			return row;
		}
		set
		{
			row = value;
		}
	}

	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			column = value;
		}
	}

	public bool RowRelative
	{
		get
		{
			return rowRelative;
		}
		set
		{
			rowRelative = value;
		}
	}

	public bool ColumnRelative
	{
		get
		{
			return columnRelative;
		}
		set
		{
			columnRelative = value;
		}
	}

	/// <summary>
	/// Absolute is the negation of relative over the same field, so setting RowAbsolute through
	/// ReferenceBase also flips RowRelative.
	/// </summary>
	bool ReferenceBase.RowAbsolute
	{
		get
		{
			return !rowRelative;
		}
		set
		{
			rowRelative = !value;
		}
	}

	bool ReferenceBase.ColumnAbsolute
	{
		get
		{
			return !columnRelative;
		}
		set
		{
			columnRelative = !value;
		}
	}

	public static CellAddress ParseA1(string reference)
	{
		string key = reference.ToUpper();
		// A hit skips parsing and returns the shared cached instance, not a copy.
		if (cache.Contains(key))
		{
			return (CellAddress)cache[key];
		}
		StringBuilder rowDigits = new StringBuilder();
		StringBuilder columnLetters = new StringBuilder();
		CellAddress address = new CellAddress();
		FormulaParser.TokenClass state = FormulaParser.TokenClass.Start;
		for (int i = 0; i < key.Length; i++)
		{
			switch (state)
			{
			case FormulaParser.TokenClass.Start:
				// After ToUpper, the codes between '@' and '[' are exactly A to Z. The start state
				// also takes '$' but rejects a bare digit, so "5" fails while "$5" gives an
				// absolute row 4 with Column -1.
				if (key[i] > '@' && key[i] < '[')
				{
					columnLetters.Append(key[i]);
					state = FormulaParser.TokenClass.ColumnLetters;
				}
				else
				{
					if (key[i] != '$')
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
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
				// In "$B$3" the first '$' leads to LeadingDollar, which clears ColumnRelative on
				// B; this second '$' leads to RowDollar, which clears RowRelative on the 3.
				if (key[i] == '$')
				{
					state = FormulaParser.TokenClass.RowDollar;
					break;
				}
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			case FormulaParser.TokenClass.LeadingDollar:
				if (key[i] > '@' && key[i] < '[')
				{
					address.ColumnRelative = false;
					columnLetters.Append(key[i]);
					state = FormulaParser.TokenClass.ColumnLetters;
				}
				else if (char.IsDigit(key, i))
				{
					address.RowRelative = false;
					rowDigits.Append(key[i]);
					state = FormulaParser.TokenClass.Row;
				}
				else
				{
					throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
				}
				break;
			case FormulaParser.TokenClass.RowDollar:
				if (char.IsDigit(key, i))
				{
					address.RowRelative = false;
					rowDigits.Append(key[i]);
					state = FormulaParser.TokenClass.Row;
					break;
				}
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			case FormulaParser.TokenClass.Row:
				if (char.IsDigit(key, i))
				{
					rowDigits.Append(key[i]);
					break;
				}
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			}
		}
		// Empty input or a lone "$" ends here; letters alone, such as "C", pass and keep Row at
		// -1.
		if (rowDigits.Length < 1 && columnLetters.Length < 1)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
		}
		if (rowDigits.Length > 0)
		{
			// Text rows are one-based: "B3" gives Row 2 and "A0" gives -1. A digit run too long
			// for int makes int.Parse throw OverflowException instead of the reference exception.
			address.Row = int.Parse(rowDigits.ToString()) - 1;
			if (address.Row > 1048576)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			}
		}
		if (columnLetters.Length > 0)
		{
			address.Column = SpreadsheetConversions.ColumnNameToIndex(columnLetters.ToString());
			if (address.Column > 16384)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			}
		}
		cache[key] = address;
		return address;
	}

	/// <summary>
	/// Builds a new object on each call. Start accepts only 'R' or 'C'; a row part may begin with
	/// '[', then '-', and ']' returns to Start. A 'C' moves to the column part only after a row
	/// digit, so "RC" throws; "R2C3" gives Row 1, Column 2.
	/// </summary>
	internal static CellAddress ParseR1C1(string reference)
	{
		string key = reference.ToUpper();
		bool columnBracket = false;
		bool rowBracket = false;
		StringBuilder rowDigits = new StringBuilder();
		StringBuilder columnDigits = new StringBuilder();
		CellAddress address = new CellAddress();
		FormulaParser.TokenClass state = FormulaParser.TokenClass.Start;
		for (int i = 0; i < key.Length; i++)
		{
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
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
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
					if (key[i] != 'C' || rowDigits.Length <= 0)
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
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
					// Besides digits, '[' and '-', the column part accepts only ']' after a '['
					// and a digit; "R1C" ends with no column digits and keeps Column at -1.
					if (key[i] != ']' || columnDigits.Length <= 0 || !columnBracket)
					{
						throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
					}
					state = FormulaParser.TokenClass.Start;
				}
				break;
			}
		}
		if (rowDigits.Length < 1 && columnDigits.Length < 1)
		{
			throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
		}
		if (rowDigits.Length > 0)
		{
			address.Row = int.Parse(rowDigits.ToString()) - 1;
			if (address.Row > 1048576)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			}
		}
		if (columnDigits.Length > 0)
		{
			address.Column = int.Parse(columnDigits.ToString()) - 1;
			if (address.Column > 16384)
			{
				throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(StringTable.Text11 + "Expression \"" + reference + "\" can not be parsed");
			}
		}
		return address;
	}

	/// <summary>
	/// An address with only a row or only a column keeps -1 in the other part but does not count as
	/// unset.
	/// </summary>
	public bool IsUnset()
	{
		if (row == -1)
		{
			return column == -1;
		}
		return false;
	}

	/// <summary>
	/// Relative flags are dropped, so a parsed "$B$3" prints as B3, and Row -1 prints its number as
	/// 0.
	/// </summary>
	public override string ToString()
	{
		return SpreadsheetConversions.ColumnIndexToName(column) + (row + 1).ToString();
	}
}
