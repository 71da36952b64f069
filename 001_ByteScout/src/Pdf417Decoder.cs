/*
 * Decodes runs of PDF417-style codewords below 900 into DataValue objects. Each public method
 * starts at index and consumes codewords until one of 900 or more, the array end or a count limit.
 * It leaves index on the first codeword it did not consume. DecodeText keeps its final mode in
 * savedMode, so a later call with continueMode resumes it. DecodeByteCompaction relies on
 * BaseConverter for its base-900 to decimal step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

internal class Pdf417Decoder
{
    public const int AlphabetSize = 30;
    private int savedMode;

    /// <summary>
    /// Four rows of AlphabetSize entries, one row per mode, indexed by value + 30 × mode; negative
    /// entries are mode codes rather than characters.
    /// </summary>
    public static readonly int[] TextCodeTable = new int[] {65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77, 78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 32, -2, -3, -8, 97, 98, 99, 100, 101, 102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120, 121, 122, 32, -5, -3, -8, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 38, 13, 9, 44, 58, 35, 45, 46, 36, 47, 43, 37, 42, 61, 94, -4, 32, -2, -1, -8, 59, 60, 62, 64, 91, 92, 93, 95, 96, 126, 33, 13, 9, 44, 58, 10, 45, 46, 36, 47, 34, 124, 42, 40, 41, 63, 123, 125, 39, -1};

    /// <summary>
    /// Each value is the negative code stored in TextCodeTable for that switch.
    /// </summary>
    private enum TextMode
    {
        Upper = -1,
        Lower = -2,
        Mixed = -3,
        Punctuation = -4,
        Alpha = -5,
        Shift = -8,
    }

    public DataValue[] DecodeText(int[] codewords, ref int index, bool continueMode)
    {
        int[] values = ReadTextValues(codewords, ref index);
        StringBuilder text = new StringBuilder();
        int shiftedFrom = -1;
        int mode = continueMode ? savedMode : 0;
        for (int j = 0; j < values.Length; j++)
        {
            int code = TextCodeTable[values[j] + AlphabetSize * mode];
            if (code < 0)
            {
                // Codes -5 and -8 are one-character shifts: the current mode is remembered and the
                // code moves to -1 or -4, so -8 in mode 0 selects mode 3 for the next character
                // only. Other codes latch, with -1 to -4 selecting modes 0 to 3 through -1 - code.
                if (code < -4)
                {
                    shiftedFrom = mode;
                    code += 4;
                }
                mode = -1 - code;
            }
            else
            {
                text.Append((char)code);
                // After a shifted character, the remembered mode returns.
                if (shiftedFrom >= 0)
                {
                    mode = shiftedFrom;
                    shiftedFrom = -1;
                }
            }
        }
        // When the segment stops at codeword 913 right after a value of 29, the mode kept for a
        // continued call is 0 if the current mode is 0, and otherwise the mode held before a
        // pending shift.
        if (index < codewords.Length && codewords[index] == 913 && values.Length > 0 && values[values.Length - 1] == 29)
        {
            savedMode = mode == 0 ? mode : shiftedFrom;
        }
        else
        {
            savedMode = mode;
        }
        if (text.Length > 0)
        {
            return new DataValue[] { new TextValue(text.ToString()) };
        }
        return null;
    }

    /// <summary>
    /// Each codeword yields two values, codeword / 30 and then codeword % 30; 35 gives 1 and 5.
    /// </summary>
    private int[] ReadTextValues(int[] codewords, ref int index)
    {
        ArrayList values = new ArrayList();
        while (index < codewords.Length && codewords[index] < 900)
        {
            values.Add(codewords[index] / AlphabetSize);
            values.Add(codewords[index] % AlphabetSize);
            index++;
        }
        int[] result = new int[values.Count];
        values.CopyTo(result);
        return result;
    }

    /// <summary>
    /// A negative count never reaches zero, so only a codeword of 900 or more or the array end
    /// stops the copy.
    /// </summary>
    public DataValue[] ReadRawSegment(int[] codewords, ref int index, int count)
    {
        int start = index;
        while (index < codewords.Length && codewords[index] < 900 && count != 0)
        {
            index++;
            count--;
        }
        int[] raw = new int[index - start];
        Array.Copy(codewords, start, raw, 0, index - start);
        return new DataValue[] { new IntArrayValue(raw) };
    }

    public DataValue[] DecodeNumericCompaction(int[] codewords, ref int index, bool fullGroups, Encoding encoding)
    {
        ArrayList values = new ArrayList();
        while (index < codewords.Length && codewords[index] < 900)
        {
            values.Add(codewords[index++]);
        }
        if (values.Count == 0)
        {
            return null;
        }
        // With fullGroups the codeword count must be a multiple of 5 or it throws. Without it, a
        // final complete group of 5 is still left as single codewords, so 10 codewords give one
        // 6-byte group plus 5 single bytes.
        if (fullGroups && values.Count % 5 != 0)
        {
            throw new System.Exception(ResourceStrings.DecodeString("", 59904));
        }
        int groups = values.Count / 5;
        if (!fullGroups && values.Count % 5 == 0)
        {
            groups--;
        }
        int remainder = values.Count - 5 * groups;
        byte[] bytes = new byte[6 * groups + remainder];
        for (int group = 0; group < groups; group++)
        {
            // Five base-900 codewords are combined into one long and written out as six bytes,
            // most significant first.
            long value = 0L;
            for (int j = 0; j < 5; j++)
            {
                value = value * 900L + (int)values[5 * group + j];
            }
            for (int j = 0; j < 6; j++)
            {
                bytes[6 * group + 5 - j] = (byte)(value % 256L);
                value /= 256L;
            }
        }
        // Leftover codewords are cast straight to single bytes.
        for (int source = 5 * groups, target = 6 * groups; source < values.Count; source++, target++)
        {
            bytes[target] = (byte)(int)values[source];
        }
        return new DataValue[] { new EncodedTextValue(bytes, encoding) };
    }

    /// <summary>
    /// Collects codewords in groups of 15. Each full group is converted when a 16th codeword
    /// arrives, and the last partial group after the loop. The ByteValue holds decimal digit values
    /// 0 to 9, not characters. If no codeword is read, the final empty group reaches ConvertBase,
    /// which throws.
    /// </summary>
    public DataValue[] DecodeByteCompaction(int[] codewords, ref int index, int count)
    {
        int[] group = new int[15];
        int groupSize = 0;
        ArrayList digits = new ArrayList();
        while (index < codewords.Length && codewords[index] < 900 && count != 0)
        {
            if (groupSize >= 15)
            {
                digits.AddRange(ConvertGroup(group, groupSize));
                groupSize = 0;
            }
            group[groupSize++] = codewords[index++];
            count--;
        }
        digits.AddRange(ConvertGroup(group, groupSize));
        byte[] result = new byte[digits.Count];
        digits.CopyTo(result);
        return new DataValue[] { new ByteValue(result) };
    }

    /// <summary>
    /// Reverses the group so the last codeword is least significant, converts it to decimal, drops
    /// the most significant digit and returns the digits most significant first.
    /// </summary>
    private ArrayList ConvertGroup(int[] group, int groupSize)
    {
        int[] values = new int[groupSize];
        Array.Copy(group, values, groupSize);
        Array.Reverse(values);
        ArrayList digits = new ArrayList(BaseConverter.ConvertBase(900, 10, values));
        if (digits.Count > 0)
        {
            digits.RemoveAt(digits.Count - 1);
        }
        digits.Reverse();
        return digits;
    }
}
