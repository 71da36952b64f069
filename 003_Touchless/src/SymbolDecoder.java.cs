/// <summary>
/// Turns bit rows into text four rows per symbol: the first two entries of each row build two 4-bit
/// patterns that pick a row and column in a 6x6 symbol table. Decode treats one trailing group as a
/// check on the index sums of the data groups.
/// </summary>
internal class SymbolDecoder : Decoder
{
	/// <summary>
	/// Only the six 4-bit values with exactly two bits set map to indices 0 to 5; every other value
	/// maps to -1.
	/// </summary>
	private static readonly int[] patternIndex = new int[16]
	{
		-1, -1, -1, 1, -1, 2, 3, -1, -1, 4, 5, -1, 0, -1, -1, -1
	};

	private string[][] symbols = new string[6][]
	{
		new string[6]
		{
			StringTable.Get(309613),
			StringTable.Get(309615),
			StringTable.Get(309609),
			StringTable.Get(309611),
			StringTable.Get(309605),
			StringTable.Get(309607)
		},
		new string[6]
		{
			StringTable.Get(309601),
			StringTable.Get(309603),
			StringTable.Get(309629),
			StringTable.Get(309631),
			StringTable.Get(309625),
			StringTable.Get(309627)
		},
		new string[6]
		{
			StringTable.Get(309621),
			StringTable.Get(309623),
			StringTable.Get(309617),
			StringTable.Get(309619),
			StringTable.Get(309581),
			StringTable.Get(309583)
		},
		new string[6]
		{
			StringTable.Get(309577),
			StringTable.Get(309579),
			StringTable.Get(309573),
			StringTable.Get(309575),
			StringTable.Get(309569),
			StringTable.Get(309571)
		},
		new string[6]
		{
			StringTable.Get(309597),
			StringTable.Get(309599),
			StringTable.Get(309593),
			StringTable.Get(309595),
			StringTable.Get(309589),
			StringTable.Get(309591)
		},
		new string[6]
		{
			StringTable.Get(309585),
			StringTable.Get(309587),
			StringTable.Get(310957),
			StringTable.Get(310959),
			StringTable.Get(310953),
			StringTable.Get(310955)
		}
	};

	public SymbolDecoder()
	{
	}

	protected string ReadSymbol(bool[][] array, int offset)
	{
		int row;
		int column;
		return ReadSymbolAt(array, offset, out row, out column);
	}

	protected string ReadSymbolAt(bool[][] array, int offset, out int row, out int column)
	{
		int rowBits = 0;
		int columnBits = 0;
		// Rows are read top to bottom, most significant bit first: first entries 1, 1, 0, 0 give
		// 12, which is index 0.
		for (int i = 0; i < 4; i++)
		{
			rowBits = (rowBits << 1) + (array[offset + i][0] ? 1 : 0);
			columnBits = (columnBits << 1) + (array[offset + i][1] ? 1 : 0);
		}
		row = patternIndex[rowBits];
		column = patternIndex[columnBits];
		if (row == -1 || column == -1)
		{
			return null;
		}
		return symbols[row][column];
	}

	public virtual string Decode(bool[][] array, out float confidence)
	{
		confidence = 1f;
		string text = "";
		int rowSum = 0;
		int columnSum = 0;
		// Groups start at row 1 and stop before the last row; with 14 rows they begin at 1, 5 and
		// 9, and 9 equals 14-5, so that group is the check.
		for (int i = 1; i < array.Length - 1; i += 4)
		{
			int row;
			int column;
			string value = ReadSymbolAt(array, i, out row, out column);
			if (i == array.Length - 5)
			{
				// A failed check zeroes confidence but still returns the text.
				if (row != rowSum % 6 || column != columnSum % 6)
				{
					confidence = 0f;
				}
			}
			else
			{
				text += value;
				rowSum += row;
				columnSum += column;
			}
		}
		return text;
	}
}
