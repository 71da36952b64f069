using System;
using System.Collections;
using System.Text;

/// <summary>
/// Turns the data codewords of a Data Matrix symbol into values. ECC 200 codewords are read in
/// the encodation modes of the symbology (ASCII, C40, Text, X12, EDIFACT, Base 256; QrDecoder
/// switches between them); ECC 000-140 data is read from its packed bits in the base its
/// format gives.
/// </summary>
internal class CodewordDecoder
{
    /// <summary>
    /// The C40 sets: the basic set (values 0 to 2 shift to sets 1 to 3) and shift set 3.
    /// </summary>
    public static readonly string[] C40Set = new string[] {
        "\0\0\0 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ",
        "`abcdefghijklmnopqrstuvwxyz{|}~\u007f" };

    /// <summary>
    /// The Text sets: C40's with the cases of the letters swapped.
    /// </summary>
    public static readonly string[] TextSet = new string[] {
        "\0\0\0 0123456789abcdefghijklmnopqrstuvwxyz",
        "`ABCDEFGHIJKLMNOPQRSTUVWXYZ{|}~\u007f" };

    /// <summary>
    /// Shift set 2 of C40 and Text: punctuation; value 27 is FNC1 and 30 the upper shift.
    /// </summary>
    private const string ShiftTwoSet = "!\"#$%&'()*+,-./:;<=>?@[\\]^_";

    private const string X12Set = "\r*> 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    private const int Unlatch = 254;

    /// <summary>
    /// Reads ASCII mode codewords from position up to the next latch or pad codeword: 1 to 128
    /// are the characters 0 to 127, 130 to 229 the digit pairs 00 to 99, and 235 shifts the next
    /// codeword's character up by 128. Any other codeword below 230 is passed over.
    /// </summary>
    public static DataValue[] DecodeAscii(int[] codewords, ref int position)
    {
        StringBuilder text = new StringBuilder();
        while (position < codewords.Length)
        {
            int c = codewords[position];
            if (c >= 1 && c <= 128)
            {
                text.Append((char)(c - 1));
            }
            else if (c >= 130 && c <= 229)
            {
                text.Append((c - 130).ToString("00"));
            }
            else if (c == 235)
            {
                position++;
                if (position >= codewords.Length)
                    break;
                text.Append((char)(codewords[position] + 127));
            }
            else if (c == 129 || c >= 230)
            {
                break;
            }
            position++;
        }
        return text.Length == 0 ? new DataValue[0] : new DataValue[] { new TextValue(text.ToString()) };
    }

    /// <summary>
    /// Reads C40 or Text mode (set is C40Set or TextSet) from position: each pair of codewords
    /// holds three values, 1600 * v1 + 40 * v2 + v3 + 1. Reading stops after the unlatch
    /// codeword, or where fewer than two codewords are left.
    /// </summary>
    public static DataValue[] DecodeTriples(int[] codewords, ref int position, string[] set)
    {
        ArrayList values = new ArrayList();
        StringBuilder text = new StringBuilder();
        int shift = 0;
        bool upper = false;
        while (position < codewords.Length)
        {
            int first = codewords[position];
            if (first == Unlatch)
            {
                position++;
                break;
            }
            if (position + 1 >= codewords.Length)
                break;
            int packed = first * 256 + codewords[position + 1] - 1;
            position += 2;
            int[] triple = new int[] { packed / 1600, packed / 40 % 40, packed % 40 };
            foreach (int value in triple)
            {
                int character = -1;
                switch (shift)
                {
                    case 0:
                        if (value < 3)
                            shift = value + 1;
                        else if (value < set[0].Length)
                            character = set[0][value];
                        break;
                    case 1:
                        character = value;
                        shift = 0;
                        break;
                    case 2:
                        if (value < ShiftTwoSet.Length)
                        {
                            character = ShiftTwoSet[value];
                        }
                        else if (value == 27)
                        {
                            Flush(text, values);
                            values.Add(new FixedValueOne());
                        }
                        else if (value == 30)
                        {
                            upper = true;
                        }
                        shift = 0;
                        break;
                    default:
                        if (value < set[1].Length)
                            character = set[1][value];
                        shift = 0;
                        break;
                }
                if (character >= 0)
                {
                    text.Append((char)(upper ? character + 128 : character));
                    upper = false;
                }
            }
        }
        Flush(text, values);
        return (DataValue[])values.ToArray(typeof(DataValue));
    }

    /// <summary>
    /// Reads X12 mode from position: codeword pairs as in C40, each value one of CR, "*", ">",
    /// space, a digit or an upper case letter. Reading stops after the unlatch codeword.
    /// </summary>
    public static DataValue[] DecodeX12(int[] codewords, ref int position)
    {
        StringBuilder text = new StringBuilder();
        while (position < codewords.Length)
        {
            int first = codewords[position];
            if (first == Unlatch)
            {
                position++;
                break;
            }
            if (position + 1 >= codewords.Length)
                break;
            int packed = first * 256 + codewords[position + 1] - 1;
            position += 2;
            int[] triple = new int[] { packed / 1600, packed / 40 % 40, packed % 40 };
            foreach (int value in triple)
            {
                if (value < X12Set.Length)
                    text.Append(X12Set[value]);
            }
        }
        return text.Length == 0 ? new DataValue[0] : new DataValue[] { new TextValue(text.ToString()) };
    }

    /// <summary>
    /// Reads EDIFACT mode from position: three codewords hold four six-bit values; a value with
    /// bit 5 clear stands for the character with bit 6 set (64 to 95), and 31 returns to ASCII
    /// mode at the next codeword.
    /// </summary>
    public static DataValue[] DecodeEdifact(int[] codewords, ref int position)
    {
        StringBuilder text = new StringBuilder();
        bool done = false;
        while (!done && position < codewords.Length)
        {
            int count = Math.Min(3, codewords.Length - position);
            int bits = 0;
            for (int i = 0; i < 3; i++)
            {
                bits = (bits << 8) | (i < count ? codewords[position + i] : 0);
            }
            position += count;
            for (int i = 0; i < 4; i++)
            {
                int value = (bits >> (18 - 6 * i)) & 0x3F;
                if (value == 0x1F)
                {
                    done = true;
                    break;
                }
                text.Append((char)((value & 0x20) == 0 ? value | 0x40 : value));
            }
        }
        return text.Length == 0 ? new DataValue[0] : new DataValue[] { new TextValue(text.ToString()) };
    }

    /// <summary>
    /// Reads Base 256 mode from position: a length (0 for the rest of the symbol, up to 249 in one
    /// codeword, else two), then that many bytes. Every codeword of the mode is randomized by its
    /// own 1-based place in the symbol.
    /// </summary>
    public static DataValue[] DecodeBase256(int[] codewords, ref int position, Encoding encoding)
    {
        if (position >= codewords.Length)
            return new DataValue[0];
        int length = Unrandomize(codewords[position], position + 1);
        position++;
        if (length == 0)
        {
            length = codewords.Length - position;
        }
        else if (length >= 250)
        {
            if (position >= codewords.Length)
                return new DataValue[0];
            length = (length - 249) * 250 + Unrandomize(codewords[position], position + 1);
            position++;
        }
        length = Math.Min(length, codewords.Length - position);
        byte[] bytes = new byte[length];
        for (int i = 0; i < length; i++)
        {
            bytes[i] = (byte)Unrandomize(codewords[position], position + 1);
            position++;
        }
        return new DataValue[] { new EncodedTextValue(bytes, encoding) };
    }

    /// <summary>
    /// Reads the ECI number after the ECI codeword: one codeword up to 127, two up to 16382,
    /// three beyond.
    /// </summary>
    public static DataValue DecodeExtended(int[] codewords, ref int position)
    {
        int first = Next(codewords, ref position);
        int value;
        if (first <= 127)
        {
            value = first - 1;
        }
        else if (first <= 191)
        {
            value = (first - 128) * 254 + 127 + Next(codewords, ref position) - 1;
        }
        else
        {
            int second = Next(codewords, ref position);
            value = (first - 192) * 64516 + 16383 + (second - 1) * 254 + Next(codewords, ref position) - 1;
        }
        return new IndexedValue(value);
    }

    /// <summary>
    /// Reads the three codewords after the structured append codeword: the symbol's place and
    /// count, and the two bytes of the file identification.
    /// </summary>
    public static DataValue DecodeStructuredAppend(int[] codewords, ref int position)
    {
        int sequence = Next(codewords, ref position);
        int firstId = Next(codewords, ref position);
        int secondId = Next(codewords, ref position);
        return new CompositeValue(sequence, firstId, secondId);
    }

    /// <summary>
    /// The count characters of ECC 000-140 data packed in the base its format gives (tag is
    /// QRCode, DataMatrix, UPCEAN or OTHER): groups of 6 base 11, 5 base 27, 4 base 41 or
    /// 4 base 37 characters, the first character the most significant, in the fewest bits that
    /// hold the group, low bit first; a short last group takes the fewest bits for its size.
    /// Null when the bits run out.
    /// </summary>
    public static byte[] ReadCodewords(BitArray bits, int count, Tag tag)
    {
        string alphabet;
        int groupSize;
        switch (tag)
        {
            case Tag.QRCode:
                alphabet = " 0123456789";
                groupSize = 6;
                break;
            case Tag.DataMatrix:
                alphabet = " ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                groupSize = 5;
                break;
            case Tag.UPCEAN:
                alphabet = " 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ,-./";
                groupSize = 4;
                break;
            default:
                alphabet = " 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                groupSize = 4;
                break;
        }
        byte[] output = new byte[count];
        int bitPosition = 0;
        for (int start = 0; start < count; start += groupSize)
        {
            int size = Math.Min(groupSize, count - start);
            long range = 1;
            for (int i = 0; i < size; i++)
            {
                range *= alphabet.Length;
            }
            int width = 0;
            while ((1L << width) < range)
            {
                width++;
            }
            if (bitPosition + width > bits.Length)
                return null;
            long value = 0;
            for (int i = 0; i < width; i++)
            {
                if (bits[bitPosition + i])
                    value |= 1L << i;
            }
            bitPosition += width;
            if (value >= range)
                return null;
            for (int i = size - 1; i >= 0; i--)
            {
                output[start + i] = (byte)alphabet[(int)(value % alphabet.Length)];
                value /= alphabet.Length;
            }
        }
        return output;
    }

    /// <summary>
    /// Undoes the 255-state randomizing of Base 256 codeword value at 1-based place.
    /// </summary>
    private static int Unrandomize(int value, int place)
    {
        int result = value - (149 * place % 255 + 1);
        return result >= 0 ? result : result + 256;
    }

    private static int Next(int[] codewords, ref int position)
    {
        if (position >= codewords.Length)
            return 0;
        return codewords[position++];
    }

    private static void Flush(StringBuilder text, ArrayList values)
    {
        if (text.Length == 0)
            return;
        values.Add(new TextValue(text.ToString()));
        text.Length = 0;
    }
}
