/*
 * Guesses a text encoding name for a byte array, and maps "x-mac-" prefixed names to Encoding
 * objects. DetectCharset scans the bytes once and tests three hypotheses side by side: UTF-8
 * structure, a high-byte range check held in isASCII, and Shift-JIS lead and trail structure. It
 * then picks a name from the flags that survived and the counters. Its results depend on static
 * state that the static constructor fills once: defCharset, fallbackEncodingName and hasHebrew.
 * ParseEncoding works apart from the detector and returns null for any name it cannot map.
 */
using System;
using System.Text;

/// <summary>
/// A class for determining the best encoding for a byte[].
/// </summary>
static class Charset
{
    /// <summary>
    /// Web name of the runtime's Encoding.Default, captured once by the static constructor;
    /// returned when the byte statistics favour no other choice.
    /// </summary>
    private static readonly string defCharset;
    /// <summary>
    /// Public and writable, and starts as CPS_MYANMAR; DetectCharset returns it for the Shift-JIS
    /// outcomes, but hasHebrew is computed from its initial value only, so reassigning it later
    /// does not change hasHebrew.
    /// </summary>
    public static string fallbackEncodingName;
    public static string altEncodingName;
    private const string CPS_MYANMAR = "EUC-JP";
    private const string CP_UTF8 = "UTF-8";
    private const string CP_ISO8859_1 = "ISO-8859-1";

    /// <summary>
    /// True when the default charset equals the initial fallbackEncodingName or ISO-8859-1; when
    /// set, any input that passes the Shift-JIS checks and has not already returned UTF-8 gets
    /// fallbackEncodingName.
    /// </summary>
    private static readonly bool hasHebrew;


    /// <summary>
    /// Determines what encoding the incoming data is in.  
    /// </summary>
    /// <param name="rawData">The raw data encoded as plain bytes.</param>
    /// <returns></returns>
    public static string DetectCharset(byte[] rawData)
    {
        int analyzeLen = rawData.Length;

        // read through input assume utf-8 unless proven otherwise
        bool isASCII = true;
        // Each flag starts true and is cleared the first time a byte breaks its pattern; the loop
        // stops early once all three are false.
        bool isSJIS = true;
        bool isValidUTF8 = true;

        // Continuation bytes still owed to the current UTF-8 sequence; it must be back to zero at
        // the end for the input to count as UTF-8.
        int utf8CharBytesToFollow = 0;

        int utf8BigThreeByteCount = 0;
        int utf8BigTwoByteCount = 0;
        int utf8BigFourByteCount = 0;

        // nSJISBytesToProcess is 1 while a trail byte is owed. nSJISDoubleByteStr counts
        // consecutive bytes in 161–223, nSJISLastDoubleByte counts consecutive lead/trail pairs,
        // and the two Max fields keep the longest run of each.
        int nSJISBytesToProcess = 0;
        int nSJISDoubleBytes = 0;
        int nSJISDoubleByteStr = 0;
        int nSJISLastDoubleByte = 0;
        int nSJISDoubleByteStrMax = 0;
        int nSJISSingleByteStrMax = 0;

        int nLengthTotal2ByteChars = 0;
        int nHighChars = 0;

        // UTF-8 byte order mark
        bool hasBom = rawData.Length > 3 && rawData[0] == 0xef && rawData[1] == 0xbb && rawData[2] == 0xbf;
        for (int i = 0; i < analyzeLen && (isASCII || isSJIS || isValidUTF8); i++)
        {
            int curVal = rawData[i] & 255;

            // first do UTF-8:
            if (isValidUTF8)
            {
                if (utf8CharBytesToFollow > 0)
                {
                    // Only the high bit is tested, so any byte of 128 or more, including one
                    // shaped like a lead byte, is accepted as a continuation.
                    if ((curVal & 128) == 0)
                    {
                        // expecting a byte with high bit set - 10xx xxxx but didn't see it
                        isValidUTF8 = false;
                    }
                    else
                    {
                        utf8CharBytesToFollow--;
                    }
                }
                else
                {
                    // A lead byte is classified by its leading one bits, and each further set bit
                    // adds one owed continuation. Example: 0xE3 is 1110 0011, with bits 128, 64
                    // and 32 set and 16 clear, so two continuations are owed and the three-byte
                    // count rises.
                    if ((curVal & 128) != 0)
                    {
                        if ((curVal & 64) == 0)
                        {
                            // expected 11xx high bits got high bit followed by low bit -> illegal
                            isValidUTF8 = false;
                        }
                        else
                        {
                            // upcoming char has at least 2 bytes, check for more
                            utf8CharBytesToFollow++;
                            if ((curVal & 32) == 0)
                            {
                                // definitely a double byte character
                                utf8BigTwoByteCount++;
                            }
                            else
                            {
                                utf8CharBytesToFollow++;
                                if ((curVal & 16) == 0)
                                {
                                    // definitely a three byte character
                                    utf8BigThreeByteCount++;
                                }
                                else
                                {
                                    utf8CharBytesToFollow++;
                                    if ((curVal & 8) == 0)
                                    {
                                        // definitely a four byte character
                                        utf8BigFourByteCount++;
                                    }
                                    else
                                    {
                                        // can't have a five byte or six byte character, invalid utf-8
                                        isValidUTF8 = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (isASCII)
            {
                // now try ANSI:
                if (curVal > 127 && curVal < 160)
                {
                    isASCII = false;
                }
                else if (curVal > 159)
                {
                    // Every byte of 160 or more adds to nHighChars; those in 160–191, or equal to
                    // 215 or 247, also add to nLengthTotal2ByteChars.
                    if (curVal < 192 || curVal == 215 || curVal == 247)
                    {
                        nLengthTotal2ByteChars++;
                    }
                    nHighChars++;
                }
            }
            // try Shift-JIS
            if (isSJIS)
            {
                if (nSJISBytesToProcess > 0)
                {
                    // A trail byte must lie in 64–252 and must not be 127.
                    if (curVal < 64 || curVal == 127 || curVal > 252)
                    {
                        // end of valid sequence of bytes, fail out
                        isSJIS = false;
                    }
                    else
                    {
                        nSJISBytesToProcess--;
                    }
                }
                else
                {
                    // As a first byte, 128, 160 and 240–255 rule out Shift-JIS; the continue only
                    // ends this iteration early.
                    if (curVal == 128 || curVal == 160 || curVal > 239)
                    {
                        isSJIS = false;
                        continue;
                    }

                    // Bytes 161–223 stand alone: they extend the run counted in nSJISDoubleByteStr
                    // and reset nSJISLastDoubleByte.
                    if (curVal > 160 && curVal < 224)
                    {
                        nSJISDoubleBytes++;
                        nSJISLastDoubleByte = 0;
                        nSJISDoubleByteStr++;
                        if (nSJISDoubleByteStr > nSJISDoubleByteStrMax)
                            nSJISDoubleByteStrMax = nSJISDoubleByteStr;
                    }
                    else if (curVal > 127)
                    {
                        // lead byte, one more byte follows
                        nSJISBytesToProcess++;
                        nSJISDoubleByteStr = 0;
                        nSJISLastDoubleByte++;
                        if (nSJISLastDoubleByte > nSJISSingleByteStrMax)
                            nSJISSingleByteStrMax = nSJISLastDoubleByte;
                    }
                    else
                    {
                        // Bytes below 128 end both runs.
                        nSJISDoubleByteStr = 0;
                        nSJISLastDoubleByte = 0;
                    }
                }
            }
        }
        // Input that ends partway through a multi-byte sequence fails the UTF-8 check; the same
        // rule applies to Shift-JIS just below.
        if (isValidUTF8 && utf8CharBytesToFollow > 0)
        {
            isValidUTF8 = false;
        }

        if (isSJIS && nSJISBytesToProcess > 0)
        {
            isSJIS = false;
        }

        //use heuristic to determine:
        if (isValidUTF8)
        {
            // Valid UTF-8 wins only with a BOM or at least one multi-byte sequence; pure 7-bit
            // input falls through to the later checks.
            if (hasBom || utf8BigTwoByteCount + utf8BigThreeByteCount + utf8BigFourByteCount > 0)
            {
                return "UTF-8";
            }
        }
        if (isSJIS)
        {
            if (hasHebrew || nSJISDoubleByteStrMax >= 3 || nSJISSingleByteStrMax >= 3)
            {
                return fallbackEncodingName;
            }
        }

        // Both flags reach this point only when neither run reached 3 and hasHebrew is false.
        // Unless the run maximum and the count of 161–223 bytes are both exactly 2, the result is
        // ISO-8859-1 when fewer than a tenth of the bytes were counted in nLengthTotal2ByteChars;
        // otherwise it is fallbackEncodingName. Example: "abc" has no high bytes and 10*0 < 3, so
        // the result is ISO-8859-1.
        if (isASCII && isSJIS)
        {
            if (nSJISDoubleByteStrMax != 2 || nSJISDoubleBytes != 2)
            {
                if (10 * nLengthTotal2ByteChars < analyzeLen)
                {
                    //its probably ISO-...
                    return CP_ISO8859_1;
                }
            }
            return fallbackEncodingName;
        }
        else if (isASCII)
        {
            // defCharset is chosen when at least half the bytes are 160 or more. Example: 5 such
            // bytes out of 10 give 10 >= 10, so the result is defCharset.
            if (2 * nHighChars >= analyzeLen)
            {
                return defCharset;
            }
            return CP_ISO8859_1;
        }

        // From here on isASCII has failed, so some byte lies in 128–159.
        if (isSJIS)
        {
            return fallbackEncodingName;
        }
        if (isValidUTF8)
        {
            return "UTF-8";
        }

        return defCharset;
    }

    /// <summary>
    /// Maps an x-mac- encoding name to an encoding, or null.
    /// </summary>
    /// <param name="inEncoding"></param>
    /// <returns></returns>
    public static System.Text.Encoding ParseEncoding(String inEncoding)
    {
        bool hasData = !string.IsNullOrEmpty(inEncoding);

        while (hasData)
        {
            if (!inEncoding.StartsWith("x-mac-", StringComparison.Ordinal))
            {
                break;
            }

            int data;
            if (!int.TryParse(inEncoding.Substring(6), out data))
            {
                break;
            }
            // GetEncoding throws for names the runtime does not know, and the empty catch turns
            // that into a null result.
            try
            {
                // we have to manually map each one 
                switch (data)
                {
                    case 3:
                        return System.Text.Encoding.GetEncoding("MYANMAR_WIN");
                    case 4:
                        return System.Text.Encoding.GetEncoding("KANNADA_WIN");
                    case 5:
                        return System.Text.Encoding.GetEncoding("GUJARATI_WIN");
                    case 6:
                        return System.Text.Encoding.GetEncoding("ORIYA_WIN");
                    case 7:
                        return System.Text.Encoding.GetEncoding("MALAYAM_WIN");
                    case 8:
                        return System.Text.Encoding.GetEncoding("BENGALI_WIN");
                    case 9:
                        return System.Text.Encoding.GetEncoding("GURMUKHI_WIN");
                    case 10:
                        return System.Text.Encoding.GetEncoding("MAC-MAC-KEYBOARD_WIN");
                    case 11:
                        return System.Text.Encoding.GetEncoding("DEVANAGARI_WIN");
                    case 12:
                        return System.Text.Encoding.GetEncoding("TAMIL_WIN");
                    case 13:
                        return System.Text.Encoding.GetEncoding("TELUGU_WIN");
                    case 15:
                        return System.Text.Encoding.GetEncoding("THAI_WIN");
                    case 16:
                        return System.Text.Encoding.GetEncoding("ARABIC_WIN");
                    case 17:
                        return System.Text.Encoding.GetEncoding("ICELANDIC_WIN");
                    case 18:
                        return System.Text.Encoding.GetEncoding("JOHAB_WIN");
                    case 20:
                        return System.Text.Encoding.GetEncoding("ROMANIAN_WIN");
                    case 21:
                        return System.Text.Encoding.GetEncoding("KOREAN_WIN");
                    case 22:
                        return System.Text.Encoding.GetEncoding("ARABIC-ARABIC_WIN");
                    case 23:
                        return System.Text.Encoding.GetEncoding("HEBREW-HEBREW_WIN");
                    case 24:
                        return System.Text.Encoding.GetEncoding("GREEK2_WIN");
                    case 25:
                        return System.Text.Encoding.GetEncoding("FARSI_WIN");
                    case 26:
                        return System.Text.Encoding.UTF8;
                    case 27:
                        return System.Text.Encoding.ASCII;
                    case 28:
                        return System.Text.Encoding.GetEncoding("X-MAC-SYMBOL_WIN");
                    case 29:
                        return System.Text.Encoding.GetEncoding("X-MAC-DINGBATS_WIN");
                    case 30:
                        return System.Text.Encoding.GetEncoding("X-MAC-COMPLEX_WIN");
                }
            }
            catch (Exception)
            {
            }

            break;
        }

        return null;
    }

    /// <summary>
    /// Runs once before the class is first used, so DetectCharset sees defCharset and hasHebrew
    /// already set.
    /// </summary>
    static Charset()
    {
        string sysEncoding = System.Text.Encoding.Default.WebName;

        defCharset = sysEncoding;

        fallbackEncodingName = CPS_MYANMAR;
        altEncodingName = CP_UTF8;

        // Both comparisons are ordinal and ignore case, so a lower-case web name matches as well.
        hasHebrew = string.Compare(fallbackEncodingName, defCharset, StringComparison.OrdinalIgnoreCase) == 0
            || string.Compare("ISO-8859-1", defCharset, StringComparison.OrdinalIgnoreCase) == 0;
    }
}
