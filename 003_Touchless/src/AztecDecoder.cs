/*
 * Turns corrected Aztec data bits into values by running a mode state machine over fixed-width
 * codes. DecodeBits looks up each code in CharTable, appends plain characters to a text run,
 * follows mode latches and one-item shifts, and passes special entries to DecodeSpecial.
 * DecodeSpecial reads binary byte runs, numbers and fixed-text items.
 */
using System;
using System.Collections;
using System.Text;

internal class AztecDecoder
{
	private enum ControlCode
	{
		SwitchMixed = -1,
		SwitchLower = -2,
		SwitchPunct = -3,
		SwitchUpper = -4,
		SwitchDigit = -5,
		ShiftMode = -6,
		ShiftUpper = -9,
		BinaryShift = -10,
		Terminator = 0
	}

	/// <summary>
	/// Width of each mode's slice of CharTable; DecodeBits uses the literal 32 for the same stride.
	/// </summary>
	public const int ModeTableOffset = 32;

	/// <summary>
	/// Four 32-entry slices for modes 0 to 3, then a 16-entry slice from index 128 for mode 4; 0
	/// marks a special code, negative values change mode and positive values are character codes.
	/// </summary>
	public static readonly int[] CharTable = new int[144]
	{
		-9, 32, 65, 66, 67, 68, 69, 70, 71, 72,
		73, 74, 75, 76, 77, 78, 79, 80, 81, 82,
		83, 84, 85, 86, 87, 88, 89, 90, -2, -3,
		-5, 0, -9, 32, 97, 98, 99, 100, 101, 102,
		103, 104, 105, 106, 107, 108, 109, 110, 111, 112,
		113, 114, 115, 116, 117, 118, 119, 120, 121, 122,
		-6, -3, -5, 0, -9, 32, 1, 2, 3, 4,
		5, 6, 7, 8, 9, 10, 11, 12, 13, 27,
		28, 29, 30, 31, 64, 92, 94, 95, 96, 124,
		126, 127, -2, -1, -4, 0, 0, 13, 0, 0,
		0, 0, 33, 34, 35, 36, 37, 38, 39, 40,
		41, 42, 43, 44, 45, 46, 47, 58, 59, 60,
		61, 62, 63, 91, 93, 123, 125, -1, -9, 32,
		48, 49, 50, 51, 52, 53, 54, 55, 56, 57,
		44, 46, -1, -6
	};

	public static Value[] DecodeBits(BitArray bits, Encoding encoding)
	{
		ArrayList arrayList = new ArrayList();
		StringBuilder stringBuilder = new StringBuilder();
		int shiftMode = -1;
		int mode = 0;
		int length = 5;
		int position = 0;
		// Stops when fewer bits remain than the current code width, so trailing padding is
		// ignored.
		while (position <= bits.Length - length)
		{
			int code = AztecUtils.ReadBits(bits, ref position, length);
			int num = CharTable[code + 32 * mode];
			if (num == 0)
			{
				if (stringBuilder.Length > 0)
				{
					arrayList.Add(new TextValue(stringBuilder.ToString()));
					stringBuilder = new StringBuilder();
				}
				Value[] array = DecodeSpecial(code, mode, bits, ref position, encoding);
				if (array.Length != 0)
				{
					arrayList.AddRange(array);
				}
				if (shiftMode >= 0)
				{
					mode = shiftMode;
					shiftMode = -1;
				}
			}
			else if (num < 0)
			{
				// Values below -5 are shifts: the current mode is saved and restored after one
				// item, and adding 5 turns the shift into its latch code.
				if (num < -5)
				{
					shiftMode = mode;
					num += 5;
				}
				// -1 maps to mode 0, -2 to mode 1 and so on; e.g. -9 saves the mode, becomes -4
				// and selects mode 3.
				mode = -1 - num;
			}
			else
			{
				stringBuilder.Append((char)num);
				if (shiftMode >= 0)
				{
					mode = shiftMode;
					shiftMode = -1;
				}
			}
			// Mode 4 and mode 9 read 4-bit codes; every other mode reads 5-bit codes.
			length = (-1 - mode == -10 || -1 - mode == -5) ? 4 : 5;
		}
		if (stringBuilder.Length > 0)
		{
			arrayList.Add(new TextValue(stringBuilder.ToString()));
		}
		Value[] array2 = new Value[arrayList.Count];
		arrayList.CopyTo(array2);
		return array2;
	}

	/// <summary>
	/// Binary runs are allowed in modes 0 to 2: a 5-bit count, or if that is 0 an 11-bit count plus
	/// 31, followed by that many 8-bit bytes, so 0 then 10 reads 41 bytes. Every other special is
	/// valid only in mode 3.
	/// </summary>
	private static Value[] DecodeSpecial(int code, int mode, BitArray bits, ref int position, Encoding encoding)
	{
		if (mode < 3 && code == 31)
		{
			int count = AztecUtils.ReadBits(bits, ref position, 5);
			if (count == 0)
			{
				count = AztecUtils.ReadBits(bits, ref position, 11) + 31;
			}
			byte[] array = new byte[count];
			for (int k = 0; k < count; k++)
			{
				array[k] = (byte)AztecUtils.ReadBits(bits, ref position, 8);
			}
			return new Value[1]
			{
				new EncodedValue(array, encoding)
			};
		}
		if (mode != 3)
		{
			throw new Exception(StringTable.Get(348086));
		}
		switch (code)
		{
		case 0:
		{
			// A 3-bit digit count; 0 yields the single byte 29. Otherwise each 4-bit digit code is
			// mapped through the mode-4 slice, 48 is subtracted, and the result is added to the
			// number.
			int digits = AztecUtils.ReadBits(bits, ref position, 3);
			if (digits == 0)
			{
				return new Value[1]
				{
					new TextValue(new byte[1]
					{
						29
					})
				};
			}
			int number = 0;
			for (int j = 0; j < digits; j++)
			{
				int digitCode = AztecUtils.ReadBits(bits, ref position, 4);
				int digit = CharTable[128 + digitCode] - 48;
				number = number * 10 + digit;
			}
			return new Value[1]
			{
				new NumberValue(number)
			};
		}
		case 2:
			return new Value[1]
			{
				new TextValue(StringTable.Get(348066))
			};
		case 3:
			return new Value[1]
			{
				new TextValue(StringTable.Get(348093))
			};
		case 4:
			return new Value[1]
			{
				new TextValue(StringTable.Get(348088))
			};
		case 5:
			return new Value[1]
			{
				new TextValue(StringTable.Get(348091))
			};
		default:
			throw new Exception(StringTable.Get(348086));
		}
	}
}
