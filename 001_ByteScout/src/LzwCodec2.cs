/// <summary>
/// Decodes variable-width LZW codes, read low bit first through BitReader2, into bytes written to
/// an output stream, returning 0 on reaching the end code and -1 on bad input. The code table and
/// the next free code are per-thread statics: InitTable builds them, a clear code resets the next
/// free code, and AddEntry grows the table up to 4096 entries.
/// </summary>
internal static class LzwCodec2
{
	[System.ThreadStatic]
	private static Vector<byte>[] _table;

	[System.ThreadStatic]
	private static int _nextCode;

	private const int MaxCodeBits = 12;

	public static int Decode(System.IO.Stream input, int minCodeSize, System.IO.Stream output)
	{
		if (minCodeSize < 0 || minCodeSize >= MaxCodeBits)
		{
			return -1;
		}
		input.Position = 0L;
		BitReader2 reader = new BitReader2(input);
		// E.g. minCodeSize 8: clear code 256, end code 257, first code size 9 bits, first free
		// code 258.
		int clearCode = 1 << minCodeSize;
		int endCode = clearCode + 1;
		int codeSize = minCodeSize + 1;
		InitTable(minCodeSize);
		int code = reader.ReadBits(codeSize);
		if (code != 1 << minCodeSize)
		{
			return -1;
		}
		code = reader.ReadBits(codeSize);
		if (code < 0 || code >= _nextCode)
		{
			return -1;
		}
		for (int i = 0; i < _table[code].Length; i++)
		{
			output.WriteByte(_table[code][i]);
		}
		int previous = code;
		code = reader.ReadBits(codeSize);
		while (code != endCode)
		{
			// The width grows one step early, when the next free code is one below the current
			// limit; e.g. at 511 with 9 bits, reads switch to 10 bits.
			if (_nextCode == (1 << codeSize) - 1)
			{
				codeSize++;
			}
			if (codeSize > MaxCodeBits)
			{
				codeSize = MaxCodeBits;
			}
			if (code < 0 || code > _nextCode)
			{
				return -1;
			}
			if (code == clearCode)
			{
				ResetTable(minCodeSize);
				codeSize = minCodeSize + 1;
				code = reader.ReadBits(codeSize);
				if (code < 0 || code >= _nextCode)
				{
					return -1;
				}
				for (int n = 0; n < _table[code].Length; n++)
				{
					output.WriteByte(_table[code][n]);
				}
			}
			else if (code == _nextCode)
			{
				// The code is not yet in the table, so its string is the previous string plus that
				// string's own first byte.
				Vector<byte> entry = _table[previous];
				entry += entry[0];
				for (int p = 0; p < entry.Length; p++)
				{
					output.WriteByte(entry[p]);
				}
				AddEntry(entry);
			}
			else
			{
				for (int q = 0; q < _table[code].Length; q++)
				{
					output.WriteByte(_table[code][q]);
				}
				AddEntry(_table[previous] + _table[code][0]);
			}
			previous = code;
			code = reader.ReadBits(codeSize);
		}
		return 0;
	}

	private static void ResetTable(int minCodeSize)
	{
		_nextCode = (1 << minCodeSize) + 2;
	}

	private static void InitTable(int minCodeSize)
	{
		_table = new Vector<byte>[10000];
		int count = (1 << minCodeSize) + 2;
		for (int c = 0; c < count; c++)
		{
			_table[c] = new Vector<byte>((byte)c);
		}
		_nextCode = count;
	}

	private static void AddEntry(Vector<byte> entry)
	{
		if (_nextCode < 1 << MaxCodeBits && _nextCode < _table.Length)
		{
			_table[_nextCode++] = entry;
		}
	}
}
