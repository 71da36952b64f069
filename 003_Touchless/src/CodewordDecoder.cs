/*
 * Decodes runs of PDF417 data codewords (values below 900) into Value objects. It handles text
 * through a four-mode character table, bytes in groups of five codewords, numbers in blocks of
 * fifteen through BaseConverter, and raw copying. Each decoder starts at position and advances it
 * past what it consumes. It stops at the first codeword of 900 or more, leaving the caller to act
 * on that one. The text mode reached by one DecodeText call is kept in savedMode for the next call
 * made with resumeMode.
 */
using System;
using System.Collections;
using System.Text;

internal class CodewordDecoder
{
    /// <summary>
    /// Four rows of 30 entries, one per text mode, indexed by value + 30 × mode. Non-negative
    /// entries are appended as characters. Of the negative entries, -2, -3 and -4 latch to modes 1,
    /// 2 and 3, and -1 latches to mode 0. The entries -5 and -8 switch to modes 0 and 3 for one
    /// character only.
    /// </summary>
    public static readonly int[] TextCharacters = new int[]
    {
        65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 32,
        -2, -3, -8,
        97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 32,
        -5, -3, -8,
        48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 38, 13, 9, 44, 58, 35, 45, 46, 36, 47, 43, 37, 42, 61, 94,
        -4, 32, -2, -1, -8,
        59, 60, 62, 64, 91, 92, 93, 95, 96, 126, 33, 13, 9, 44, 58, 10, 45, 46, 36, 47, 34, 124, 42, 40, 41, 63, 123, 125, 39,
        -1
    };
    public const int RowWidth = 30;
    private int savedMode;

    public Value[] DecodeText(int[] codewords, ref int position, bool resumeMode)
    {
        int[] values = this.ReadTextValues(codewords, ref position);
        StringBuilder stringBuilder = new StringBuilder();
        int shiftReturn = -1;
        int mode = resumeMode ? this.savedMode : 0;
        for (int v = 0; v < values.Length; ++v)
        {
            int num = TextCharacters[values[v] + 30 * mode];
            if (num < 0)
            {
                if (num < -4)
                {
                    shiftReturn = mode;
                    num += 4;
                }
                mode = -1 - num;
            }
            else
            {
                stringBuilder.Append((char)num);
                if (shiftReturn >= 0)
                {
                    mode = shiftReturn;
                    shiftReturn = -1;
                }
            }
        }
        // When the run ends right before codeword 913, its last value was 29 and the mode is not
        // 0, the mode from before the pending one-character switch is saved instead.
        if (position >= codewords.Length || codewords[position] != 913 || values.Length == 0 || values[values.Length - 1] != 29 || mode == 0)
            this.savedMode = mode;
        else
            this.savedMode = shiftReturn;

        if (stringBuilder.Length > 0)
        {
            TextValue result = new TextValue(stringBuilder.ToString());
            return new Value[] { result };
        }
        return null;
    }

    private int[] ReadTextValues(int[] codewords, ref int position)
    {
        ArrayList arrayList = new ArrayList();
        // Each codeword holds two base-30 values, high first: 437 gives 14 and 17.
        while (position < codewords.Length && codewords[position] < 900)
        {
            arrayList.Add(codewords[position] / 30);
            arrayList.Add(codewords[position] % 30);
            position++;
        }
        int[] numArray = new int[arrayList.Count];
        arrayList.CopyTo(numArray);
        return numArray;
    }

    public Value[] ReadRawSegment(int[] codewords, ref int position, int count)
    {
        int start = position;
        // A negative count never reaches zero, so reading then stops only at a codeword of 900 or
        // more or at the end.
        while (position < codewords.Length && codewords[position] < 900 && count != 0)
        {
            position++;
            count--;
        }
        int[] numArray = new int[position - start];
        Array.Copy(codewords, start, numArray, 0, position - start);
        return new Value[]
        {
            new IntArrayValue(numArray)
        };
    }

    public Value[] DecodeByteCompaction(int[] codewords, ref int position, bool fullGroups, Encoding encoding)
    {
        ArrayList arrayList = new ArrayList();
        while (position < codewords.Length && codewords[position] < 900)
        {
            arrayList.Add(codewords[position++]);
        }
        if (arrayList.Count == 0)
            return null;
        // With fullGroups, every codeword must belong to a five-codeword group. Otherwise the last
        // five are kept as single bytes even when the count divides evenly. For example, 10
        // codewords give one group plus 5 bytes (11 bytes), and 7 give one group plus 2 (8 bytes).
        if (fullGroups && arrayList.Count % 5 != 0)
            throw new Exception(StringTable.bdnr(310858));
        int groups = arrayList.Count / 5;
        if (!fullGroups && arrayList.Count % 5 == 0)
            --groups;
        int remainder = arrayList.Count - 5 * groups;
        var bytes = new byte[6 * groups + remainder];
        for (int index1 = 0; index1 < groups; ++index1)
        {
            long value = 0;
            // Five base-900 codewords form one number, written big-endian as six bytes from its
            // low 48 bits.
            for (int index2 = 0; index2 < 5; ++index2)
                value = value * 900L + (int)arrayList[5 * index1 + index2];
            for (int index2 = 0; index2 < 6; ++index2)
            {
                bytes[6 * index1 + 5 - index2] = (byte)(value % 256L);
                value /= 256L;
            }
        }
        int source = 5 * groups;
        int target = 6 * groups;
        while (source < arrayList.Count)
        {
            bytes[target] = (byte)(int)arrayList[source];
            ++source;
            ++target;
        }
        return new Value[]
        {
            new EncodedValue(bytes, encoding)
        };
    }

    public Value[] DecodeNumericCompaction(int[] codewords, ref int position, int count)
    {
        int[] group = new int[15];
        int groupLength = 0;
        ArrayList arrayList = new ArrayList();
        while (position < codewords.Length && codewords[position] < 900 && count != 0)
        {
            // Codewords are converted in blocks of 15, and the last, possibly shorter, block is
            // flushed after the loop.
            if (groupLength >= 15)
            {
                arrayList.AddRange(this.ConvertGroup(group, groupLength));
                groupLength = 0;
            }
            group[groupLength++] = codewords[position++];
            count--;
        }
        arrayList.AddRange(this.ConvertGroup(group, groupLength));
        byte[] digits = new byte[arrayList.Count];
        arrayList.CopyTo(digits);
        return new Value[]
        {
            new BytesValue(digits)
        };
    }

    private ArrayList ConvertGroup(int[] group, int count)
    {
        int[] digits = new int[count];
        Array.Copy(group, digits, count);
        // The block is reversed to put the least significant digit first, as ConvertBase expects.
        // The decimal result's top digit is dropped and the rest reversed, giving digit values
        // 0–9, most significant first.
        Array.Reverse(digits);
        var arrayList = new ArrayList(BaseConverter.ConvertBase(900, 10, digits));
        if (arrayList.Count > 0)
            arrayList.RemoveAt(arrayList.Count - 1);
        arrayList.Reverse();
        return arrayList;
    }

    private enum ModeCode
    {
        Stop = -1,
        LatchB = -2,
        ShiftB = -3,
        LatchC = -4,
        ShiftA = -5,
        ShiftC = -8,
    }
}
