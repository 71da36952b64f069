/*
 * Turns a string of '0'/'1' characters into readable element text. Create matches the characters
 * after the first bit against five prefixes and builds the matching subclass, whose constructor
 * does all the work. Each subclass reads fixed bit fields with ReadBits and EncodeFields, appends
 * a check digit from ComputeCheckDigit, and often adds a variable-length tail from DecodeText. The
 * result is left in output and read through Output. A field that runs past the end raises
 * DecodeException, which Create turns into a null result.
 */
using System;

//base class for the element parsers
class ElementParser {
    protected string rawData;
    protected bool linkage;
    protected String symbolCharacters;
    protected String output;

    private const String numControl59 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ*,-./";
    private const String alphaControl59 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    private const String isoControl59 = "!\"%&\'()*+,-./:;<=>?_ ";

    public ElementParser(String b) {
        rawData = b;
        // Substring(0, 1) throws on an empty string, so input must hold at least one bit.
        linkage = b.Substring(0, 1) == "1";
    }

    /// <summary>
    /// Reads consecutive fields starting at startBit, each segmentSizes[j] bits wide, and renders
    /// each as a decimal number left-padded to oneUnitSizes[j] digits. For GtinElement, bits 4–7
    /// give one digit and four 10-bit fields give three digits each, 13 digits in all. PadLeft
    /// never truncates, so a value above 999 yields four digits.
    /// </summary>
    protected String EncodeFields(int startBit, int[] segmentSizes, int[] oneUnitSizes) {
        String result = "";

        for (int j = 0; j < segmentSizes.Length; j++) {
            int segmentStartBit = startBit;
            int segmentSize = segmentSizes[j];
            int segmentValue = this.ReadBits(segmentStartBit, segmentSize);

            var partCharacters = Convert.ToString(segmentValue).PadLeft(oneUnitSizes[j], '0');
            result = result + partCharacters;

            startBit += segmentSize;
        }

        return result;
    }

    /* Big-Endian transform: binary string to integer */
    protected int ReadBits(int startBit, int numberSize) {
        // Fields that reach past the end raise DecodeException rather than letting Substring fail.
        if (startBit + numberSize > rawData.Length) {
            throw new ElementParser.DecodeException();
        }
        return Convert.ToInt32(rawData.Substring(startBit, numberSize), 2);
    }

    /* integer to decimal string padded with zeros */
    protected String PadNumber(int value, int length) {
        return Convert.ToString(value).PadLeft(length, '0');
    }

    /// <summary>
    /// Weights the first 13 characters alternately 3,1,3,… starting at index 0, and returns the
    /// amount that brings the sum to a multiple of 10. Example: twelve '0' then '1' gives sum 3, so
    /// the result is 7. Fewer than 13 characters, or a non-digit, makes Substring or Convert throw.
    /// </summary>
    public static int ComputeCheckDigit(String binary) {
        int sum = 0;
        for (int i = 0; i < 13; i++) {
            sum += Convert.ToInt32(binary.Substring(i, 1)) * ((i%2 == 0) ? 3 : 1);
        }
        sum = sum % 10;
        return (sum == 0) ? 0 : 10 - sum;
    }

    /// <summary>
    /// Value 10 appears in numeric pairs because each digit position has 11 values; it prints as
    /// "*".
    /// </summary>
    private String numareRep(int x) {
        if (x == 10) return "*";
        else return Convert.ToString(x);
    }

    /// <summary>
    /// Advances pos past str only when the bits at pos match it exactly; if too few bits remain, it
    /// returns false and leaves pos unchanged.
    /// </summary>
    private bool partialMove(ref int pos, String str) {
        int length = rawData.Length;
        int minlen = pos + str.Length;

        if (length >= minlen) {
            if (rawData.Substring(pos, str.Length) == str) {
                pos += str.Length;
                return true;
            }
        }

        return false;
    }

    private enum ParseMode {
        Numeric = 0, Alphabetic = 1, Extended = 2
    }

    /// <summary>
    /// Decodes from bit pos to the end with a three-mode state machine that starts in Numeric.
    /// Latch codes switch the mode. Decoding stops quietly once fewer bits remain than the current
    /// mode needs.
    /// </summary>
    protected String DecodeText(int pos) {
        bool outflag = false;
        String outval = "";

        ParseMode states = ParseMode.Numeric;  /* Actual table to use for processing */

        while (pos < rawData.Length && !outflag) {
            switch (states) {
            case ParseMode.Numeric:
                if (partialMove(ref pos, "0000")) { states = ParseMode.Alphabetic; continue; }  /* latch to alphanumeric mode */

                if (rawData.Length < pos + 4) {
                    outflag = true;
                    continue;
                }

                // With 4 to 6 bits left, a final 4-bit value minus one is one digit; value 0 adds
                // nothing.
                if (rawData.Length < pos + 7) {  /* a single digit left */
                    int digit = ReadBits(pos, 4);
                    if (digit >= 1) {
                        outval += numareRep(digit - 1);
                    }
                    outflag = true;
                    continue;
                }

                // Seven bits hold a pair as 8 + 11·first + second. Example: 1111111 = 127, minus 8
                // is 119, giving 10 and 9, so "*9".
                int pair = ReadBits(pos, 7) - 8;  /* two digits in 7 bits */
                outval = outval + numareRep(pair / 11) + numareRep(pair % 11);
                pos += 7;
                continue;
            case ParseMode.Alphabetic:
                // A leading 1 starts a 5-bit code unless it is a latch. The four bits after it map
                // 5–14 to digits 0–9, 15 to "*", and others to ".".
                if (rawData.Substring(pos, 1) == "1") {  /* Latch to other character mode */
                    if (partialMove(ref pos, "11100")) { states = ParseMode.Numeric;  continue;  } /* num mode */
                    if (partialMove(ref pos, "11101")) { states = ParseMode.Extended; continue;  } /* extended mode */

                    if (rawData.Length < pos + 5) {
                        outflag = true;
                        continue;
                    }

                    int bit = ReadBits(pos+1, 4);
                    if (bit >= 5 && bit <= 14) {
                        outval += PadNumber(bit - 5, 1);
                    }
                    else if (bit == 15) {
                        outval += "*";
                    }
                    else {
                        outval += ".";
                    }

                    pos += 5;
                    continue;
                }

                if (rawData.Length < pos + 6) {
                    outflag = true;
                    continue;
                }

                // A leading 0 starts a 6-bit code whose low five bits index numControl59. Any
                // failure in the read or lookup is rethrown as DecodeException.
                try {
                    int bit = ReadBits(pos+1, 5);              /* read one character */
                    if (bit >= 0 && bit <= 31) {
                        outval += numControl59.Substring(bit, 1);
                    }
                    else {
                        outval += ".";
                    }
                    pos += 6;
                }
                catch {
                    throw new ElementParser.DecodeException();
                }
                continue;
            case ParseMode.Extended:
                if (rawData.Substring(pos, 1) == "1") {  /* Latch to other character mode */
                    // Same 5-bit codes as Alphabetic, but the latch 11101 here returns to
                    // Alphabetic.
                    if (partialMove(ref pos, "11100")) { states = ParseMode.Numeric;    continue;  } /* num mode */
                    if (partialMove(ref pos, "11101")) { states = ParseMode.Alphabetic; continue;  } /* alphanumeric mode */

                    if (rawData.Length < pos + 5) {
                        outflag = true;
                        continue;
                    }

                    int bit = ReadBits(pos+1, 4);
                    if (bit >= 5 && bit <= 14) {
                        outval += PadNumber(bit - 5, 1);
                    }
                    else if (bit == 15) {
                        outval += "*";
                    }
                    else {
                        outval += ".";
                    }

                    pos += 5;
                    continue;
                }

                if (rawData.Length < pos + 7) {
                    outflag = true;
                    continue;
                }

                // A 7-bit code whose six bits are 0–51 selects a letter. Values 52–63 fall through
                // to an 8-bit code instead.
                int alpha = ReadBits(pos+1, 6);                /* read one character of the letter set */
                if (alpha >= 0 && alpha <= 51) {
                    outval += alphaControl59.Substring(alpha, 1);
                    pos += 7;
                    continue;
                }

                if (rawData.Length < pos + 8) {
                    outflag = true;
                    continue;
                }
                // The low five bits of the 8-bit code, 8 to 28, index the 21 characters of
                // isoControl59.
                alpha = ReadBits(pos+3, 5);
                if (alpha >= 8 && alpha <= 28) {
                    outval += isoControl59.Substring(alpha-8, 1);
                }
                else {
                    outval += ".";
                }
                pos += 8;
                continue;
            }
        }

        return outval;
    }

    public string Output { get { return output; } }

    /// <summary>
    /// The first prefix that matches wins, so array order matters. str must be longer than each
    /// prefix, because Substring throws otherwise and that is not caught. The result is null when
    /// nothing matches or the chosen constructor raises DecodeException.
    /// </summary>
    public static ElementParser Create(String str) {
        String symb = null;
        String[] methods = new String[] {
            ResourceStrings.DecodeString("", 59873),
            ResourceStrings.DecodeString("", 60363),
            ResourceStrings.DecodeString("", 60518),
            ResourceStrings.DecodeString("", 60700),
            ResourceStrings.DecodeString("", 61985)
        };
        for (int i = 0; i < methods.Length; i++) {
            if (str.Substring(1, methods[i].Length) == methods[i]) {
                symb = methods[i];
                break;
            }
        }
        /* check which element it is */
        try {
            // The comparisons repeat the same calls in the same order as the array, so each prefix
            // maps to exactly one subclass.
            if (symb == ResourceStrings.DecodeString("", 59873)) return new GtinElement(str);
            if (symb == ResourceStrings.DecodeString("", 60363)) return new TextElement(str);
            if (symb == ResourceStrings.DecodeString("", 60518)) return new WeightElement(str);
            if (symb == ResourceStrings.DecodeString("", 60700)) return new DateElement(str);
            if (symb == ResourceStrings.DecodeString("", 61985)) return new ExpiryElement(str);
        }
        catch (DecodeException) {
        }
        return null;
    }

    /// <summary>
    /// ReadBits and DecodeText raise this; Create catches it by type.
    /// </summary>
    private class DecodeException : Exception { }
}

class GtinElement: ElementParser {
    public GtinElement(String str) : base(str) {
        // Thirteen digits come from bits 4–47, then the check digit, then text decoded from bit
        // 48.
        symbolCharacters = this.EncodeFields(4, new int[] { 4, 10, 10, 10, 10 }, new int[] { 1, 3, 3, 3, 3 });

        String pureData = this.DecodeText(48);

        output = "01" + symbolCharacters + ElementParser.ComputeCheckDigit(symbolCharacters).ToString() + pureData;
    }
}

class TextElement: ElementParser {
    public TextElement(String str) : base(str) {
        // Only text follows, starting right after the five header bits.
        output = DecodeText(5);
    }
}

class WeightElement: ElementParser {
    public WeightElement(String str) : base(str) {
        //partial data block on position 5
        symbolCharacters = ResourceStrings.DecodeString("", 60206) + EncodeFields(5, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3 });

        output = "(01)" + symbolCharacters + ElementParser.ComputeCheckDigit(symbolCharacters).ToString();

        // Bit 4 chooses the label. Otherwise a value of 10000 or more takes "(3103)" after
        // subtracting 10000. Example: 12345 gives "(3103)002345".
        bool is82833 = rawData.Substring(4, 1) == "1";

        // The 15-bit value occupies bits 45–59, immediately after the four 10-bit fields at bits
        // 5–44.
        int variation = ReadBits(45, 15);
        if (is82833)                 output += "(310d)" + PadNumber(variation, 6);
        else if (variation >= 10000) output += "(3103)" + PadNumber(variation - 10000, 6);
        else                         output += "(3202)" + PadNumber(variation, 6);
    }
}

class DateElement: ElementParser {
    public DateElement(String str) : base(str) {
        symbolCharacters = "8"+EncodeFields(8, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3});

        output = "(01)" + symbolCharacters + ElementParser.ComputeCheckDigit(symbolCharacters).ToString();

        // With bit 5 set, a 2-bit digit at bit 48 and a 3-digit value at bits 50–59 follow, and
        // text starts at bit 60. Otherwise text starts at bit 50. Example: digit 2 and value 7
        // give "(302)007".
        bool is82818 = rawData.Substring(5, 1) == "1";
        int units = is82818 ? 60 : 50;
        int leadingDigit = ReadBits(48, 2);

        if (is82818) {
            output += "(30" + PadNumber(leadingDigit, 1) + ")" + PadNumber(ReadBits(50, 10), 3);
        } else {
            output += "(30" + PadNumber(leadingDigit, 1) + ")";
        }
        output += DecodeText(units);
    }
}

class ExpiryElement: ElementParser {
    public ExpiryElement(String str) : base(str) {
        symbolCharacters = ResourceStrings.DecodeString("", 61446) + EncodeFields(8, new int[] { 10, 10, 10, 10 }, new int[] { 3, 3, 3, 3});

        output = "(01)" + symbolCharacters + ElementParser.ComputeCheckDigit(symbolCharacters).ToString();

        // Bit 7 picks the third label digit.
        String indicator = (rawData.Substring(7, 1) == "1") ? "3" : "4";

        // The 20-bit value at bits 48–67 is padded to six digits. Its first digit goes inside the
        // parentheses, so 123456 with indicator 3 gives "(3931)23456".
        String weight = PadNumber(ReadBits(48, 20), 6);

        output += "(39" + indicator + weight.Substring(0, 1) + ")" + weight.Substring(1);

        String ai = ResourceStrings.DecodeString("", 61695);
        // Bits 5–6 choose the next label. The fourth comparison is against a resource string, and
        // the default comes from another.
        String aiBits = rawData.Substring(5, 2);
        if (aiBits == "00") ai = "10";
        else if (aiBits == "01") ai = "21";
        else if (aiBits == "10") ai = "421";
        else if (aiBits == ResourceStrings.DecodeString("", 60567)) ai = "422";

        // Splits 16 bits at 68–83 by 384, then the remainder by 32, adding 1 to the middle part.
        // Example: 1000 gives 2, remainder 232; 232/32 = 7, plus 1 is 8, and 232%32 = 8, so
        // "020808".
        int hundredsvar = ReadBits(68,16);
        int hundreds = hundredsvar / 384;
        int thousands = hundredsvar % 384;
        int tenthousands = thousands / 32 + 1;
        int rest = thousands % 32;

        output += ai + PadNumber(hundreds, 2) + PadNumber(tenthousands, 2) + PadNumber(rest, 2);
    }
}
