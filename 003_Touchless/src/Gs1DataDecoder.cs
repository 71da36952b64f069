/*
 * Decodes a string of '0' and '1' characters into a text result, choosing a subclass from the
 * characters after the first and letting that subclass's constructor fill resultText. Create tests
 * five table prefixes in order and builds the matching decoder. Each constructor reads fixed-width
 * bit groups with BuildPackedDigits and ReadBits, often appends a mod-10 check digit from
 * ComputeCheckDigit, and some pass the remaining bits to DecodeGeneralFields. All decoding happens
 * in the constructors, so Result is ready once an instance exists, and a read past the end raises
 * BitOverrunException, which Create turns into null.
 */
using System;

class Gs1DataDecoder
{
    /// <summary>
    /// The encoded bits, one '0' or '1' character per bit; every read indexes this string by
    /// character position.
    /// </summary>
    protected string input;
    protected bool hasLinkage;
    // result fields
    protected string packedData;
    protected string resultText;

    public Gs1DataDecoder(string data)
    {
        input = data;
        // Only the first character is compared with a table string; an empty input makes Substring
        // throw here.
        hasLinkage = data.Substring(0, 1) == StringTable.bdnr(344761);
    }

    /// <summary>
    /// Private, so only code inside Gs1DataDecoder can name it; it signals a bit read beyond the
    /// end of input.
    /// </summary>
    private class BitOverrunException : Exception
    {
    }

    // Parse methods
    protected string BuildPackedDigits(int pos, int[] lengths, int[] padDesc)
    {
        // Reads lengths.Length consecutive bit groups from pos and concatenates each value in
        // decimal, left-padded with zeros to padDesc[i] digits; pos is a local copy, so the
        // caller's position is unchanged. Example: lengths {4,10} and pads {1,3} over bits 0001
        // 0000000111 give "1" + "007" = "1007".
        string arg = "";
        for (int i = 0; i < lengths.Length; i++) {
            int value = lengths[i];

            string num = Convert.ToString(ReadBits(pos, value)).PadLeft(padDesc[i], '0');
            arg += num;

            pos += value;
        }
        return arg;
    }

    /// <summary>
    /// Parses len characters at pos as a base-2 integer; pos + len equal to input.Length is
    /// allowed, and anything beyond throws BitOverrunException before Substring can fail.
    /// Characters other than '0' and '1' make Convert.ToInt32 throw FormatException, which is not
    /// converted.
    /// </summary>
    protected int ReadBits(int pos, int len) {
        if (pos + len > input.Length)
            throw new BitOverrunException();
        return Convert.ToInt32(input.Substring(pos, len), 2);
    }

    /// <summary>
    /// PadLeft never truncates, so a value with more digits than pad keeps them all, e.g.
    /// PadNumber(1234, 3) is "1234".
    /// </summary>
    protected string PadNumber(int val, int pad) {
        return Convert.ToString(val).PadLeft(pad, '0');
    }

    /// <summary>
    /// Weights the first 13 digits 3,1,3,1... from index 0, takes the sum mod 10 and returns its
    /// complement to 10, or 0. Example: "1234567890123" sums to 109, 109 mod 10 = 9, check digit 1.
    /// Fewer than 13 characters make Substring throw.
    /// </summary>
    public static int ComputeCheckDigit(string str) {
        int wsum = 0;
        for (int i = 0; i < 13; i++) {
            wsum += Convert.ToInt32(str.Substring(i, 1)) * (( i % 2 == 0 ) ? 3 : 1);
        }
        wsum %= 10;
        if (wsum != 0) {
            wsum = 10 - wsum;
        }
        return wsum;
    }

    /// <summary>
    /// Values 0 to 9 become their digit and 10 becomes a table string; numeric decoding yields 0 to
    /// 10 per digit, so this covers its whole range.
    /// </summary>
    private string FormatNumericValue(int val) {
        if (val == 10)
            return StringTable.bdnr(344763);
        return Convert.ToString(val);
    }

    /// <summary>
    /// Advances pos past val only when all of val fits and matches; on a short tail or a mismatch
    /// pos is left unchanged and false is returned.
    /// </summary>
    private bool TryConsume(ref int pos, string val) {
        int length = input.Length;
        int end = pos + val.Length;

        if (length >= end) {
            if (input.Substring(pos, val.Length) == val) {
                pos = pos + val.Length;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks the bits from pos in three modes, starting in Numeric, appending decoded characters
    /// until the input runs out or a mode finds too few bits for its next group. Table strings
    /// matched with TryConsume act as latches that switch mode without adding output.
    /// </summary>
    protected string DecodeGeneralFields(int pos)
    {
        bool done = false;
        string result = "";

        EncodingMode state = EncodingMode.Numeric;

        while (pos < input.Length && !done)
        {
            switch (state)
            {
                case EncodingMode.Numeric:
                    if (TryConsume(ref pos, StringTable.bdnr(344752)))
                    {
                        state = EncodingMode.Alphanumeric;
                    }
                    else 
                    {
                        // Under 4 bits left means nothing more can be decoded; 4 to 6 bits hold
                        // one final digit in a 4-bit group, where 0 adds nothing and n adds digit
                        // n - 1.
                        if (input.Length < pos + 4)
                        {
                            done = true;
                        } 
                        else if (input.Length < pos + 7) 
                        {
                            int size = ReadBits(pos, 4);
                            if (size >= 1) 
                            {
                                result += FormatNumericValue(size-1);
                            }
                            done = true;
                        }
                        else
                        {
                            // A 7-bit group holds two values offset by 8 and split in base 11.
                            // Example: bits 0011001 = 25, minus 8 = 17, giving 17 / 11 = 1 and 17
                            // % 11 = 6, output "16".
                            int pair = ReadBits(pos, 7) - 8;
                            int ch = pair / 11;
                            int dh = pair % 11;

                            result += FormatNumericValue(ch) + FormatNumericValue(dh);
                            pos += 7;
                        }
                    }
                        
                    break;
                case EncodingMode.Alphanumeric:
                    // A leading character matching this table string marks either a latch or a
                    // 5-bit group; otherwise the group is 6 bits wide.
                    if (input.Substring(pos, 1) == StringTable.bdnr(344717)) {
                        if (TryConsume(ref pos, StringTable.bdnr(344719))) {
                            state = EncodingMode.Numeric;
                            break;
                        }
                        if (TryConsume(ref pos, StringTable.bdnr(344715))) {
                            state = EncodingMode.Iso646;
                            break;
                        }
                        if (input.Length < pos + 5) {
                            done = true;
                            break;
                        }
                        // The 4 bits after the leading one give a digit for 5 to 14 (value minus
                        // 5), one table string for 15 and another for anything below 5.
                        int pex = ReadBits(pos+1, 4);
                        if (pex >= 5 && pex <= 14) {
                            result += PadNumber(pex-5, 1);
                        } else if (pex == 15) {
                            result += StringTable.bdnr(344705);
                        } else {
                            result += StringTable.bdnr(344734);
                        }
                        pos += 5;
                        break;
                    }
                    if (input.Length < pos + 6) {
                        done = true;
                        break;
                    }
                    try {
                        // The 5 bits after the leading one index a 32-character table string; any
                        // exception here is rethrown as BitOverrunException, so Create returns
                        // null.
                        int num12 = ReadBits(pos+1, 5);
                        if (num12 >= 0 && num12 <= 31) {
                            result += StringTable.bdnr(344728).Substring(num12, 1);
                        } else {
                            result += StringTable.bdnr(344734);
                        }
                        pos += 6;
                    } catch {
                        throw new BitOverrunException();
                    }
                    break;
                case EncodingMode.Iso646:
                    // Same latch and 5-bit rules as Alphanumeric, with the latches leading to
                    // Numeric and Alphanumeric instead.
                    if (input.Substring(pos, 1) == StringTable.bdnr(344717)) {
                        if (TryConsume(ref pos, StringTable.bdnr(344719))) {
                            state = EncodingMode.Numeric;
                            break;
                        }
                        if (TryConsume(ref pos, StringTable.bdnr(344715))) {
                            state = EncodingMode.Alphanumeric;
                            break;
                        }
                        if (input.Length < pos + 5) {
                            done = true;
                            break;
                        }
                        int pex = ReadBits(pos+1, 4);
                        if (pex >= 5 && pex <= 14) {
                            result += PadNumber(pex-5, 1);
                        } else if (pex == 15) {
                            result += StringTable.bdnr(344705);
                        } else {
                            result += StringTable.bdnr(344734);
                        }
                        pos += 5;
                    } else {
                        if (input.Length < pos + 7) {
                            done = true;
                            break;
                        }
                        // A 7-bit group uses the 6 bits after the leading one as an index 0 to 51;
                        // higher values fall through to an 8-bit group.
                        int num12 = ReadBits(pos+1, 6);
                        if (num12 >= 0 && num12 <= 51) {
                            result += StringTable.bdnr(344824).Substring(num12,1);
                            pos += 7;
                            break;
                        }

                        if (input.Length < pos + 8) {
                            done = true;
                            break;
                        }
                        // In the 8-bit form the last 5 bits accept 8 to 28, shifted down by 8 to
                        // index 0 to 20 of the table string.
                        num12 = ReadBits(pos+3, 5);
                        if (num12 >= 8 && num12 <= 28) {
                            result += StringTable.bdnr(344613).Substring(num12-8, 1);
                        } else {
                            result += StringTable.bdnr(344734);
                        }
                        pos += 8;
                    }
                    break;
            }
        }
        return result;
    }

    // Exposed members
    public string Result { get { return resultText; } }

    /// <summary>
    /// Compares the characters after the first with five table prefixes in the listed order and
    /// takes the first hit, then builds that decoder. No match, or a BitOverrunException from a
    /// constructor, gives null; a val too short for Substring throws, since only
    /// BitOverrunException is caught.
    /// </summary>
    public static Gs1DataDecoder Create(string val)
    {
        string kind = null;
        foreach (string vstart in new string[] { StringTable.bdnr(344627), StringTable.bdnr(344589), StringTable.bdnr(344584), StringTable.bdnr(344580), StringTable.bdnr(344577) })
        {
            if (val.Substring(1, vstart.Length) == vstart) {
                kind = vstart;
                break;
            }
        }

        try {
            if (kind == StringTable.bdnr(344627))
                return new GtinDecoder(val);
            if (kind == StringTable.bdnr(344589))
                return new GeneralDecoder(val);
            if (kind == StringTable.bdnr(344584))
                return new WeightDecoder(val);
            if (kind == StringTable.bdnr(344580))
                return new PriceDecoder(val);
            if (kind == StringTable.bdnr(344577))
                return new DateDecoder(val);
        } catch (BitOverrunException) { }
        
        return null;
    }

    private enum EncodingMode { Numeric, Alphanumeric, Iso646 }
}

class GtinDecoder : Gs1DataDecoder
{
    public GtinDecoder(string val) : base(val)
    {
        // A 4-bit group padded to one digit plus four 10-bit groups padded to three give 13 digits
        // from bits 4 to 47, so general fields begin at bit 48 right after them.
        packedData = BuildPackedDigits(4, new int[] { 4, 10, 10, 10, 10 }, new int[] { 1, 3, 3, 3, 3 });
        string data = DecodeGeneralFields(48);
        resultText = StringTable.bdnr(344606) + packedData + Gs1DataDecoder.ComputeCheckDigit(packedData).ToString() + data;
    }
}

class GeneralDecoder : Gs1DataDecoder
{
    public GeneralDecoder(string val) : base(val) {
        // Everything after the first 5 bits is decoded as general-field data.
        resultText = DecodeGeneralFields(5);
    }
}

class WeightDecoder : Gs1DataDecoder {
    public WeightDecoder(string val) : base(val) {
        // Four 10-bit groups from bit 5 end at bit 45, where the 15-bit value read below begins;
        // ComputeCheckDigit reads only the first 13 characters of packedData.
        packedData = StringTable.bdnr(344603) + BuildPackedDigits(5, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3 });
        resultText = StringTable.bdnr(344597) + packedData + Gs1DataDecoder.ComputeCheckDigit(packedData).ToString();
        // A matching character at index 4 takes the first branch; otherwise the 15-bit value is
        // split at 10000 between two table prefixes, e.g. 12345 takes the third prefix with 12345
        // - 10000 = 2345 written "002345".
        bool res = val.Substring(4, 1) == StringTable.bdnr(344594);
        int num = ReadBits(45, 15);
        if (res) {
            resultText = resultText + StringTable.bdnr(344684) + PadNumber(num, 6);
        } else if (num < 10000) {
            resultText = resultText + StringTable.bdnr(344683) + PadNumber(num, 6);
        } else {
            resultText = resultText + StringTable.bdnr(344674) + PadNumber(num - 10000, 6);
        }
    }
}

class PriceDecoder : Gs1DataDecoder {
    public PriceDecoder(string val) : base(val) {
        packedData = StringTable.bdnr(344697) + BuildPackedDigits(8, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3 });
        resultText = StringTable.bdnr(344699) + packedData + Gs1DataDecoder.ComputeCheckDigit(packedData).ToString();
        // A matching character at index 5 adds a 10-bit value from bits 50 to 59 and starts
        // general fields at 60; otherwise general fields start at 50, right after the 2-bit value
        // at 48.
        bool res = input.Substring(5, 1) == StringTable.bdnr(344688);
        int num = ((!res) ? 50 : 60);
        int num2 = ReadBits(48, 2);
        if (res) {
            resultText = resultText + StringTable.bdnr(344649) + PadNumber(num2, 1) + StringTable.bdnr(344655) + PadNumber(ReadBits(50, 10), 3);
        } else {
            resultText = resultText + StringTable.bdnr(344690) + PadNumber(num2, 1) + StringTable.bdnr(344655);            
        }
        resultText += DecodeGeneralFields(num);
    }
}

class DateDecoder : Gs1DataDecoder {
    public DateDecoder(string val) : base(val) {
        packedData = StringTable.bdnr(344646) + BuildPackedDigits(8, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3 });
        resultText = StringTable.bdnr(344640) + packedData + Gs1DataDecoder.ComputeCheckDigit(packedData).ToString();
        // The character at index 7 picks between two table strings placed before the 20-bit value,
        // which is padded to six digits and split after its first digit.
        string text = ((!(input.Substring(7, 1) == StringTable.bdnr(344669))) ? StringTable.bdnr(344671) : StringTable.bdnr(344667));
        string text2 = PadNumber(ReadBits(48, 20), 6);
        resultText = resultText + StringTable.bdnr(344663) + text + text2.Substring(0, 1) + StringTable.bdnr(344657) + text2.Substring(1);
        string text3 = StringTable.bdnr(345004);
        // The characters at indexes 5 and 6 select the label before the last three fields; an
        // unmatched pair keeps the default table string.
        string text4 = input.Substring(5, 2);
        if (text4 == StringTable.bdnr(345007))
            text3 = StringTable.bdnr(344995);
        else if (text4 == StringTable.bdnr(345002))
            text3 = StringTable.bdnr(345016);
        else if (text4 == StringTable.bdnr(344997))
            text3 = StringTable.bdnr(345013);
        else if (text4 == StringTable.bdnr(344992))
            text3 = StringTable.bdnr(345010);
        // The 16-bit value r becomes r / 384, then with rem = r % 384 the fields rem / 32 + 1 and
        // rem % 32. Example: 4000 gives 10, rem 160, then 6 and 0, written "100600".
        int num = ReadBits(68, 16);
        int num2 = num / 384;
        int num3 = num % 384;
        int num4 = num3 / 32 + 1;
        int num5 = num3 % 32;
        resultText = resultText + text3 + PadNumber(num2, 2) + PadNumber(num4, 2) + PadNumber(num5, 2);
    }
}
