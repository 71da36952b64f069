/*
 * Decodes a GIF-style LZW code stream into bytes, returning 0 on the end code and -1 on malformed
 * input. Codes come from BitReader, and the string table and next free code live in static fields
 * shared by every call.
 */
using System.IO;

internal static class LzwDecoder {
	private static Sequence<byte>[] table;
	private static int nextCode;
	private const int MaxCodeSize = 12;
	public static int Decode(Stream input, int minimumCodeSize, Stream output) {
		if (minimumCodeSize < 1 || minimumCodeSize >= MaxCodeSize) {
			return -1;
		}
		input.Position = 0L;
		BitReader reader = new BitReader(input);
		// With minimumCodeSize 2, the clear code is 4, the end code is 5, the first free code is 6
		// and the starting width is 3 bits.
		int clearCode = 1 << minimumCodeSize;
		int endCode = clearCode + 1;
		int codeSize = minimumCodeSize + 1;
		InitializeTable(minimumCodeSize);
		int code = reader.ReadBits(codeSize);
		if (code != 1 << minimumCodeSize) {
			return -1;
		}
		code = reader.ReadBits(codeSize);
		if (code < 0 || code >= nextCode) {
			return -1;
		}
		for (int i = 0; i < table[code].Length; i++) {
			output.WriteByte(table[code][i]);
		}
		int previous = code;
		code = reader.ReadBits(codeSize);
		while (code != endCode) {
			// Width grows one step early, when nextCode reaches 2^codeSize - 1. At width 3 this
			// happens at nextCode 7, and the width stays capped at 12.
			if (nextCode == (1 << codeSize) - 1) {
				codeSize++;
			}
			if (codeSize > 12) {
				codeSize = 12;
			}
			if (code < 0 || code > nextCode) {
				return -1;
			}
			if (code != clearCode && nextCode >= table.Length) {
				return -1;
			}
			if (code == clearCode) {
				ResetCodes(minimumCodeSize);
				codeSize = minimumCodeSize + 1;
				code = reader.ReadBits(codeSize);
				if (code < 0 || code >= nextCode) {
					return -1;
				}
				for (int i = 0; i < table[code].Length; i++) {
					output.WriteByte(table[code][i]);
				}
			} else if (code == nextCode) {
				Sequence<byte> entry = table[previous];
				entry += entry[0];
				for (int i = 0; i < entry.Length; i++) {
					output.WriteByte(entry[i]);
				}
				AddEntry(entry);
			} else {
				for (int i = 0; i < table[code].Length; i++) {
					output.WriteByte(table[code][i]);
				}
				AddEntry(table[previous] + table[code][0]);
			}
			previous = code;
			code = reader.ReadBits(codeSize);
		}
		return 0;
	}
	private static void ResetCodes(int minimumCodeSize) {
		nextCode = (1 << minimumCodeSize) + 2;
	}
	private static void InitializeTable(int minimumCodeSize) {
		// Codes below the clear code map to their single byte value, and the clear and end codes
		// also get one-byte entries.
		table = new Sequence<byte>[10000];
		int count = (1 << minimumCodeSize) + 2;
		for (int i = 0; i < count; i++) {
			table[i] = new Sequence<byte>((byte)i);
		}
		nextCode = count;
	}
	private static void AddEntry(Sequence<byte> entry) {
		// No entry is added once 4096 codes exist, and later codes reuse the full table.
		if (nextCode < 1 << MaxCodeSize) {
			table[nextCode++] = entry;
		}
	}
}
