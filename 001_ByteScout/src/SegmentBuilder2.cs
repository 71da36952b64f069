using System.Collections;
using System.Text;

/// <summary>
/// Turns the corrected data bits of an Aztec symbol into values: 5-bit codes (4-bit in the digit
/// table) looked up in the upper, lower, mixed, punctuation and digit tables, with latches,
/// one-character shifts, binary runs and the FLG(n) escape. The tables are the engine's
/// (AztecDecoder.CharTable: a character code, a switch when negative, 0 for a code that
/// DecodeSpecial reads); the values are this library's.
/// </summary>
internal static class SegmentBuilder2
{
    /// <summary>
    /// The two-character entries of the punctuation table, codes 2 to 5.
    /// </summary>
    private static readonly string[] PunctuationPairs = new string[] {"\r\n", ". ", ", ", ": "};

    private const int PunctuationMode = 3;

    private const int DigitMode = 4;

    public static DataValue[] Decode(BitArray bits, Encoding encoding) {
        ArrayList values = new ArrayList();
        StringBuilder text = new StringBuilder();
        int shiftedFrom = -1;
        int mode = 0;
        int length = 5;
        int position = 0;
        while (position <= bits.Length - length) {
            int code = AztecUtils.ReadBits(bits, ref position, length);
            int entry = AztecDecoder.CharTable[code + 32 * mode];
            if (entry == 0) {
                if (text.Length > 0) {
                    values.Add(new TextValue(text.ToString()));
                    text = new StringBuilder();
                }

                values.AddRange(DecodeSpecial(code, mode, bits, ref position, encoding));
                if (shiftedFrom >= 0) {
                    mode = shiftedFrom;
                    shiftedFrom = -1;
                }
            }
            else if (entry < 0) {
                if (entry < -5) {
                    shiftedFrom = mode;
                    entry += 5;
                }

                mode = -1 - entry;
            }
            else {
                text.Append((char)entry);
                if (shiftedFrom >= 0) {
                    mode = shiftedFrom;
                    shiftedFrom = -1;
                }
            }

            length = mode == DigitMode ? 4 : 5;
        }

        if (text.Length > 0) {
            values.Add(new TextValue(text.ToString()));
        }

        DataValue[] result = new DataValue[values.Count];
        values.CopyTo(result);
        return result;
    }

    /// <summary>
    /// Code 31 of the upper, lower and mixed tables starts a binary run: 5 bits give its length in
    /// bytes, or 0 and then 11 bits give the length less 31. In the punctuation table code 0 is
    /// FLG(n): 3 bits give n, and n = 0 is FNC1, else n digits (4-bit digit codes) give an ECI
    /// number; codes 2 to 5 are two-character pairs.
    /// </summary>
    private static DataValue[] DecodeSpecial(int code, int mode, BitArray bits, ref int position, Encoding encoding) {
        if (mode < PunctuationMode) {
            int count = AztecUtils.ReadBits(bits, ref position, 5);
            if (count == 0) {
                count = AztecUtils.ReadBits(bits, ref position, 11) + 31;
            }

            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++) {
                bytes[i] = (byte)AztecUtils.ReadBits(bits, ref position, 8);
            }

            return new DataValue[] {new EncodedTextValue(bytes, encoding)};
        }

        if (code == 0) {
            int digits = AztecUtils.ReadBits(bits, ref position, 3);
            if (digits == 0) {
                return new DataValue[] {new TextValue(new byte[] {29})};
            }

            int number = 0;
            for (int i = 0; i < digits; i++) {
                int digit = AztecDecoder.CharTable[32 * DigitMode + AztecUtils.ReadBits(bits, ref position, 4)] - 48;
                number = number * 10 + digit;
            }

            return new DataValue[] {new IndexedValue(number)};
        }

        return new DataValue[] {new TextValue(PunctuationPairs[code - 2])};
    }
}
