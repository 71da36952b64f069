/*
 * Guesses a text encoding name from raw bytes. It checks the bytes in one pass against UTF-8,
 * single-byte Latin-style and Shift_JIS rules at once, then picks among the readings that survive
 * using counts and run lengths gathered along the way. The result is "UTF-8", "EUC-JP",
 * FallbackEncoding or the platform default's web name. GetEncodingFromName separately turns a
 * "CodePage"-prefixed name into an Encoding object through a fixed table, or returns null.
 */
using System;
using System.Text;

static class EncodingDetector {
    /// <summary>
    /// Each candidate flag drops to false on the first byte its rule rejects, and the scan stops
    /// early once all three are false; null data throws on Length.
    /// </summary>
    public static string DetectEncoding(byte[] data) {
        int length = data.Length;
        bool latinValid = true;
        bool shiftJisValid = true;
        bool utf8Valid = true;
        int utf8Pending = 0;
        int utf8TwoByte = 0;
        int sjisPending = 0;
        int utf8ThreeByte = 0;
        int utf8FourByte = 0;
        int halfWidthCount = 0;
        int doubleByteRun = 0;
        int maxDoubleByteRun = 0;
        int maxHalfWidthRun = 0;
        int latinSymbolCount = 0;
        int latinHighCount = 0;
        int halfWidthRun = 0;
        // Checks for the UTF-8 byte order mark EF BB BF; the data must be longer than three bytes,
        // so a buffer holding only the mark isn't flagged.
        bool hasBom = data.Length > 3 && data[0] == 239 && data[1] == 187 && data[2] == 191;
        for (int index = 0; index < length && (latinValid || shiftJisValid || utf8Valid); index++) {
            int value = data[index] & 255;
            if (utf8Valid) {
                // Inside a multi-byte sequence a continuation byte only needs its top bit set; any
                // byte below 128 breaks the sequence.
                if (utf8Pending > 0) {
                    if ((value & 128) == 0) { utf8Valid = false; }
                    else { utf8Pending--; }
                } else if ((value & 128) != 0) {
                    // A lead byte of the form 10xxxxxx is rejected; otherwise each further leading
                    // 1 bit adds one expected continuation byte, so 110xxxxx expects one, 1110xxxx
                    // two and 11110xxx three, and five or more leading ones are rejected.
                    if ((value & 64) == 0) { utf8Valid = false; }
                    else {
                        utf8Pending++;
                        if ((value & 32) == 0) { utf8TwoByte++; }
                        else {
                            utf8Pending++;
                            if ((value & 16) == 0) { utf8ThreeByte++; }
                            else {
                                utf8Pending++;
                                if ((value & 8) == 0) { utf8FourByte++; }
                                else { utf8Valid = false; }
                            }
                        }
                    }
                }
            }
            if (latinValid) {
                // Bytes 128-159 reject the single-byte reading; from 160 up every byte counts as
                // high, and 160-191, 215 and 247 also count as symbols.
                if (value > 127 && value < 160) { latinValid = false; }
                else if (value > 159) {
                    if (value < 192 || value == 215 || value == 247) { latinSymbolCount++; }
                    latinHighCount++;
                }
            }
            if (shiftJisValid) {
                if (sjisPending > 0) {
                    // A Shift_JIS trail byte must lie in 64-252 and not be 127.
                    if (value < 64 || value == 127 || value > 252) { shiftJisValid = false; }
                    else { sjisPending--; }
                } else {
                    // As a first byte, 128, 160 and anything above 239 are rejected. 161-223 are
                    // single half-width bytes, and the other bytes above 127 (129-159 and 224-239)
                    // open a two-byte character. ASCII resets both runs, and each kind resets the
                    // other kind's run, so the maxima count consecutive characters of one kind.
                    if (value == 128 || value == 160 || value > 239) {
                        shiftJisValid = false;
                    } else if (value > 160 && value < 224) {
                        halfWidthCount++;
                        doubleByteRun = 0;
                        halfWidthRun++;
                        if (halfWidthRun > maxHalfWidthRun) { maxHalfWidthRun = halfWidthRun; }
                    } else if (value > 127) {
                        sjisPending++;
                        halfWidthRun = 0;
                        doubleByteRun++;
                        if (doubleByteRun > maxDoubleByteRun) { maxDoubleByteRun = doubleByteRun; }
                    } else {
                        halfWidthRun = 0;
                        doubleByteRun = 0;
                    }
                }
            }
        }
        // Input that ends partway through a character invalidates that reading.
        if (utf8Valid && utf8Pending > 0) { utf8Valid = false; }
        if (shiftJisValid && sjisPending > 0) { shiftJisValid = false; }
        if (utf8Valid) {
            // UTF-8 is chosen here only when there is evidence for it: a mark or at least one
            // multi-byte sequence. Pure ASCII falls through to the later checks.
            if (hasBom || utf8TwoByte + utf8ThreeByte + utf8FourByte > 0) { return "UTF-8"; }
        }
        if (shiftJisValid) {
            // Three or more consecutive two-byte or half-width characters count as Shift_JIS
            // evidence.
            if (preferFallback || maxDoubleByteRun >= 3 || maxHalfWidthRun >= 3) { return FallbackEncoding; }
        }
        // When both the single-byte and Shift_JIS readings fit, a lone run of exactly two
        // half-width bytes picks the fallback. Otherwise symbols under a tenth of the length pick
        // "EUC-JP"; for example, 5 symbols in 100 bytes gives 50 < 100. An empty array ends at
        // FallbackEncoding on either path.
        if (latinValid && shiftJisValid) {
            if (maxHalfWidthRun == 2 && halfWidthCount == 2) { return FallbackEncoding; }
            if (latinSymbolCount * 10 < length) { return "EUC-JP"; }
            return FallbackEncoding;
        }
        else if (latinValid) {
            // Mostly high bytes, at least half the length, pick the platform default; for example,
            // 5 high bytes in 10 gives 10 >= 10.
            if (latinHighCount * 2 >= length) { return systemEncoding; }
            return "EUC-JP";
        } else if (shiftJisValid) {
            return FallbackEncoding;
        } else if (utf8Valid) {
            return "UTF-8";
        }
        // Reached only when none of the three readings survived.
        return systemEncoding;
    }

    /// <summary>
    /// The loop body runs at most once, and each break ends in null. The number is taken from the
    /// name's last six characters, so "CodePage000003" gives 3; an index the switch doesn't list,
    /// such as 14 or 19, also yields null.
    /// </summary>
    public static System.Text.Encoding GetEncodingFromName(string name) {
        while (!string.IsNullOrEmpty(name)) {
            if (name.StartsWith("CodePage", StringComparison.Ordinal)) {
                int index;
                if (!int.TryParse(name.Substring(name.Length - 6, 6), out index)) {
                    break;
                }
                // Any exception from building an encoding is swallowed, so a code page the runtime
                // can't supply returns null.
                try {
                    switch (index) {
                        case 3:
                            return System.Text.Encoding.GetEncoding(850);
                        case 4:
                            return System.Text.Encoding.GetEncoding(936);
                        case 5:
                            return System.Text.Encoding.GetEncoding(949);
                        case 6:
                            return System.Text.Encoding.GetEncoding(866);
                        case 7:
                            return System.Text.Encoding.GetEncoding(932);
                        case 8:
                            return System.Text.Encoding.GetEncoding(852);
                        case 9:
                            return System.Text.Encoding.GetEncoding(950);
                        case 10:
                            return System.Text.Encoding.GetEncoding(858);
                        case 11:
                            return System.Text.Encoding.GetEncoding(862);
                        case 12:
                            return System.Text.Encoding.GetEncoding(1258);
                        case 13:
                            return System.Text.Encoding.GetEncoding(1252);
                        case 15:
                            return System.Text.Encoding.GetEncoding(1257);
                        case 16:
                            return System.Text.Encoding.GetEncoding(1255);
                        case 17:
                            return System.Text.Encoding.GetEncoding(1251);
                        case 18:
                            return System.Text.Encoding.GetEncoding(1247);
                        case 20:
                            return System.Text.Encoding.GetEncoding(1253);
                        case 21:
                            return System.Text.Encoding.GetEncoding(1249);
                        case 22:
                            return System.Text.Encoding.GetEncoding(861);
                        case 23:
                            return System.Text.Encoding.GetEncoding(865);
                        case 24:
                            return System.Text.Encoding.GetEncoding(437);
                        case 25:
                            return System.Text.Encoding.GetEncoding(863);
                        case 26:
                            return System.Text.Encoding.UTF8;
                        case 27:
                            return System.Text.Encoding.ASCII;
                        case 28:
                            return System.Text.Encoding.GetEncoding(65001);
                        case 29:
                            return System.Text.Encoding.GetEncoding(65000);
                        case 30:
                            return System.Text.Encoding.GetEncoding(1026);
                    }
                } catch (Exception) {
                }
            }
            break;
        }
        return null;
    }
    
    /// <summary>
    /// Read once at type initialization from the platform's default encoding.
    /// </summary>
    static readonly string systemEncoding = System.Text.Encoding.Default.WebName;
    const string EucJpName = "EUC-JP";
    const string Utf8Name = "UTF-8";
    const string Latin1Name = "ISO-8859-1";
    public static string FallbackEncoding = systemEncoding;
    public static string AlternateEncoding = Latin1Name;
    /// <summary>
    /// Evaluated once at type initialization, after FallbackEncoding's initializer has run, so
    /// later assignments to FallbackEncoding don't change it.
    /// </summary>
    static readonly bool preferFallback = string.Compare(FallbackEncoding, systemEncoding, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(EucJpName, systemEncoding, StringComparison.OrdinalIgnoreCase) == 0;
}
