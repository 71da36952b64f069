/*
 * Decodes the two states of each of 65 bars into a digit string with a check-based confidence. A
 * shared table lists every 13-bit value with five set bits, then every one with two. Serialize
 * reads the bars forward, or reversed if that fails, and gathers ten 13-bit characters through the
 * four position tables. Each character becomes its table index. The codewords are then put in
 * order and combined into one large number. An 11-bit CRC of that number is compared with bits
 * collected while reading, and the number is split into the output fields.
 */
using System;
using System.Globalization;

/// <summary>
/// Turns the bar states of a 65-bar four-state symbol into digits.
/// </summary>
class FourStateCodec : ITextWriter
{
    static int[] codewordTable;

    /// <summary>
    /// For bar n, firstCharIndex[n] and firstBitIndex[n] give the character and bit set by the
    /// bar's first state; the second pair does the same for its second state.
    /// </summary>
    static readonly int[] firstCharIndex = new int[] { 4, 0, 2, 6, 3, 5, 1, 9, 8, 7, 1, 2, 0, 6, 4, 8, 2, 9, 5, 3, 0, 1, 3, 7, 4, 6, 8, 9, 2, 0, 5, 1, 9, 4, 3, 8, 6, 7, 1, 2, 4, 3, 9, 5, 7, 8, 3, 0, 2, 1, 4, 0, 9, 1, 7, 0, 2, 4, 6, 3, 7, 1, 9, 5, 8 };
    static readonly int[] firstBitIndex = new int[] { 3, 0, 8, 11, 1, 12, 8, 11, 10, 6, 4, 12, 2, 7, 9, 6, 7, 9, 2, 8, 4, 0, 12, 7, 10, 9, 0, 7, 10, 5, 7, 9, 6, 8, 2, 12, 1, 4, 2, 0, 1, 5, 4, 6, 12, 1, 0, 9, 4, 7, 5, 10, 2, 6, 9, 11, 2, 12, 6, 7, 5, 11, 0, 3, 2 };
    static readonly int[] secondCharIndex = new int[] { 7, 1, 9, 5, 8, 0, 2, 4, 6, 3, 5, 8, 9, 7, 3, 0, 6, 1, 7, 4, 6, 8, 9, 2, 5, 1, 7, 5, 4, 3, 8, 7, 6, 0, 2, 5, 4, 9, 3, 0, 1, 6, 8, 2, 0, 4, 5, 9, 6, 7, 5, 2, 6, 3, 8, 5, 1, 9, 8, 7, 4, 0, 2, 6, 3 };
    static readonly int[] secondBitIndex = new int[] { 2, 10, 12, 5, 9, 1, 5, 4, 3, 9, 11, 5, 10, 1, 6, 3, 4, 1, 10, 0, 2, 11, 8, 6, 1, 12, 3, 8, 6, 4, 4, 11, 0, 6, 1, 9, 11, 5, 3, 7, 3, 10, 7, 11, 8, 2, 10, 3, 5, 8, 0, 3, 12, 11, 8, 4, 5, 1, 3, 0, 7, 12, 9, 8, 10 };

    /// <summary>
    /// Constructs, building the shared codeword table on first use.
    /// </summary>
    public FourStateCodec()
    {
        // The table is static and built by the first constructor call, so an instance must exist
        // before any lookup.
        if (codewordTable == null)
        {
            codewordTable = new int[1365];
            // 1287 and 78 are the counts of 13-bit values with exactly five and exactly two bits
            // set, so together they fill all 1365 entries.
            int[] fiveOfThirteen = BuildCodewordTable(5, 1287);
            int[] twoOfThirteen = BuildCodewordTable(2, 78);
            fiveOfThirteen.CopyTo(codewordTable, 0);
            twoOfThirteen.CopyTo(codewordTable, 1287);
        }
    }

    /// <summary>
    /// Collects the ten characters from the bars and maps them to codewords.
    /// </summary>
    int[] ReadCharacters(bool[][] bars, bool forward, out int fcsBits)
    {
        int[] characters = new int[10];
        for (int bar = 0; bar < 65; bar++)
        {
            if (forward)
            {
                if (bars[bar][0])
                {
                    characters[firstCharIndex[bar]] |= 1 << firstBitIndex[bar];
                }
                if (bars[bar][1])
                {
                    characters[secondCharIndex[bar]] |= 1 << secondBitIndex[bar];
                }
            }
            else
            {
                // Reversed reading takes bars from the far end and swaps each bar's two states, as
                // if the symbol were turned upside down.
                if (bars[64 - bar][1])
                {
                    characters[firstCharIndex[bar]] |= 1 << firstBitIndex[bar];
                }
                if (bars[64 - bar][0])
                {
                    characters[secondCharIndex[bar]] |= 1 << secondBitIndex[bar];
                }
            }
        }

        int[] codewords = new int[10];
        fcsBits = 0;
        int bit = 1;
        for (int i = 0; i < 10; i++)
        {
            int index = IndexOfCodeword(characters[i]);
            if (index < 0)
            {
                // A character not found is retried with its 13 bits inverted. Bit i of fcsBits
                // records that codeword i was inverted; for example, inversions at characters 0
                // and 3 give 1 + 8 = 9.
                index = IndexOfCodeword(~characters[i] & 8191);
                if (index < 0)
                {
                    return null;
                }
                fcsBits += bit;
            }
            codewords[i] = index;
            bit *= 2;
        }
        return codewords;
    }

    /// <summary>
    /// Decodes the bar states into a digit string.
    /// </summary>
    public string Serialize(bool[][] bars, out float confidence)
    {
        confidence = 1f;
        int fcsBits;
        // Only a null forward result leads to the reversed reading, and null from both directions
        // ends decoding.
        int[] codewords = ReadCharacters(bars, true, out fcsBits);
        if (codewords == null)
        {
            codewords = ReadCharacters(bars, false, out fcsBits);
        }
        if (codewords == null)
        {
            return null;
        }

        // Codeword 9 must be even. If it is odd, the codewords are reversed in order, and an odd
        // new last codeword rejects the symbol.
        if ((codewords[9] & 1) == 1)
        {
            for (int i = 0; i < 5; i++)
            {
                int swap = codewords[i];
                codewords[i] = codewords[9 - i];
                codewords[9 - i] = swap;
            }
            if ((codewords[9] & 1) == 1)
            {
                return null;
            }
        }
        // Halving drops that flag. A codeword 0 of 659 or more is reduced by 659 and sets bit 10
        // of fcsBits.
        codewords[9] /= 2;
        if (codewords[0] >= 659)
        {
            codewords[0] -= 659;
            fcsBits += 1024;
        }

        // Each step multiplies by the radix, then adds a codeword. Codewords 1 to 8 thus act as
        // base-1365 digits and codeword 9 as a base-636 digit.
        BitSequence value = new BitSequence(140, 0);
        for (int i = 0; i < 10; i++)
        {
            value *= new BitSequence(i < 9 ? 1365 : 636);
            value += new BitSequence(codewords[i]);
        }
        // A CRC mismatch still returns the string, only with confidence 0.
        if (fcsBits != ComputeCrc(value))
        {
            confidence = 0f;
        }

        BitSequence tracking, secondDigit, firstDigit;
        // The remainder modulo 10^18 is the tracking field. Remainders of 5 and then 10 give the
        // second and first digits, and the rest is the routing value.
        value.Divide(new BitSequence(1000000000000000000m), out value, out tracking);
        value.Divide(new BitSequence(5), out value, out secondDigit);
        value.Divide(new BitSequence(10), out value, out firstDigit);

        decimal routing = value.ToDecimal();
        decimal routingNumber = 0m;
        int routingLength = 0;
        // Routing 0 gives no field, from 1 five digits, from 100001 nine, from 1000100001 eleven.
        // For example, 112346 yields 12345, padded to 000012345.
        if (routing >= 1000100001m)
        {
            routingNumber = routing - 1000100001m;
            routingLength = 11;
        }
        else if (routing >= 100001m)
        {
            routingNumber = routing - 100001m;
            routingLength = 9;
        }
        else if (routing >= 1m)
        {
            routingNumber = routing - 1m;
            routingLength = 5;
        }

        string trackingText = tracking.ToDecimal().ToString(CultureInfo.InvariantCulture).PadLeft(18, '0');
        string routingText = routingLength != 0
            ? ResourceStrings.DecodeString("", 59799) + routingNumber.ToString(CultureInfo.InvariantCulture).PadLeft(routingLength, '0')
            : "";
        // The two leading digits come first, then a separator from ResourceStrings.DecodeString,
        // the tracking digits, and the routing digits with the same separator in front when
        // present.
        return firstDigit.ToInt().ToString() + secondDigit.ToInt().ToString() + ResourceStrings.DecodeString("", 59799) + trackingText + routingText;
    }

    /// <summary>
    /// Position of a character in the codeword table, or -1.
    /// </summary>
    int IndexOfCodeword(int value)
    {
        for (int i = 0; i < codewordTable.Length; i++)
        {
            if (codewordTable[i] == value)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Lists all 13-bit values with the given number of set bits.
    /// </summary>
    int[] BuildCodewordTable(int bitCount, int size)
    {
        int[] table = new int[size];
        int lower = 0;
        int upper = size - 1;
        for (int candidate = 0; candidate < 8192; candidate++)
        {
            int bits = 0;
            for (int k = 0; k < 13; k++)
            {
                bits += (candidate & 1 << k) == 0 ? 0 : 1;
            }
            if (bits == bitCount)
            {
                // Reversing 16 bits and shifting right by 3 mirrors the low 13 bits; for example,
                // 1 becomes 4096.
                int reversed = ReverseBits(candidate) >> 3;
                // A value is taken only if it is not above its mirror, so each pair is stored
                // once. Pairs fill from the front side by side, and self-mirrored values fill from
                // the back.
                if (reversed >= candidate)
                {
                    if (candidate == reversed)
                    {
                        table[upper] = candidate;
                        upper--;
                    }
                    else
                    {
                        table[lower] = candidate;
                        lower++;
                        table[lower] = reversed;
                        lower++;
                    }
                }
            }
        }
        // The two ends meet only when every slot was filled.
        if (lower != upper + 1)
        {
            return null;
        }
        return table;
    }

    /// <summary>
    /// Reverses the lower 16 bits.
    /// </summary>
    int ReverseBits(int value)
    {
        int result = 0;
        for (int i = 0; i < 16; i++)
        {
            result <<= 1;
            result |= value & 1;
            value >>= 1;
        }
        return result;
    }

    /// <summary>
    /// 11-bit frame check value of the binary data.
    /// </summary>
    int ComputeCrc(BitSequence value)
    {
        // This is an 11-bit shift register starting at 2047 with polynomial 3893. Each step tests
        // bit 10 of crc xor data and masks the result to 11 bits.
        int polynomial = 3893;
        int crc = 2047;
        // Only the low six bits of GetByte(12) are used: shifting by 5 aligns bit 5 with bit 10.
        int data = value.GetByte(12);
        data <<= 5;
        for (int bit = 2; bit < 8; bit++)
        {
            if (((crc ^ data) & 1024) != 0)
            {
                crc = crc << 1 ^ polynomial;
            }
            else
            {
                crc <<= 1;
            }
            crc &= 2047;
            data <<= 1;
        }
        // GetByte(11) down to GetByte(0) then feed eight bits each, 102 bits in all.
        for (int i = 1; i < 13; i++)
        {
            data = value.GetByte(12 - i);
            data <<= 3;
            for (int bit = 0; bit < 8; bit++)
            {
                if (((crc ^ data) & 1024) != 0)
                {
                    crc = crc << 1 ^ polynomial;
                }
                else
                {
                    crc <<= 1;
                }
                crc &= 2047;
                data <<= 1;
            }
        }
        return crc;
    }
}
