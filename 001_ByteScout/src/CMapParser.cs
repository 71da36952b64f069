/*
 * Parses the text of a PDF CMap into a ByteMap from source code bytes to mapped bytes, then
 * translates character codes through that map. The constructor normalizes line breaks and calls
 * Parse. Parse reads the ordering name, CMapType and codespace width, then fills the map from the
 * bfrange, cidchar, cidrange and finally bfchar sections. Because ByteMap.Add overwrites, a later
 * section wins for a code that is defined twice. NextCode is fed one byte at a time and keeps
 * pending bytes and a shift offset between calls, so its calls must follow the order of the bytes
 * in the source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Management;

internal class CMapParser {
    private int codeSpaceWidth;
    private int valueWidth;
    private ByteMap map = new ByteMap();
    /// <summary>
    /// Holds the bytes of the code NextCode is building; it is cleared once a full code has been
    /// translated.
    /// </summary>
    private List<byte> pending = new List<byte>();
    /// <summary>
    /// offset is a shift added to the first code byte when a direct lookup fails, and it carries
    /// over between NextCode calls. lastFirstByte, the first byte of the last code that resolved,
    /// decides when offset is reset.
    /// </summary>
    private int offset;
    private int lastFirstByte;
    private string cmapName;
    internal int CMapType;

    internal int CodeSpaceWidth {
        get {
            return codeSpaceWidth;
        }
        set {
            codeSpaceWidth = value;
        }
    }

    internal int ValueWidth {
        get {
            return valueWidth;
        }
        set {
            valueWidth = value;
        }
    }
    public string CMapName {
        get {
            return cmapName;
        }
        set {
            cmapName = value;
        }
    }

    internal int MappingCount {
        get {
            if (map != null) {
                return map.Count;
            }
            return 0;
        }
    }
    public CMapParser(string data) {
        data = Normalize(data);
        Parse(data);
    }

    public byte[] LookupByte(byte code) {
        return map[new byte[] { code }];
    }

    public byte[] LookupBytes(byte[] code) {
        return map[code];
    }

    /// <summary>
    /// Finds the code whose value is two bytes with a zero high byte; for example, 0x41 looks for
    /// {0x00, 0x41}.
    /// </summary>
    public byte[] LookupPaddedByte(byte value) {
        return map.FindKeyByValue(new byte[] { 0, value });
    }

    public byte[] ReverseLookup(byte[] value) {
        return map.FindKeyByValue(value);
    }

    /// <summary>
    /// Returns null until CodeSpaceWidth bytes have been collected, so with a width of 0 it never
    /// returns a buffer. The full code is tried as is, then with zeros inserted in front, then
    /// shifted by offsets. If every lookup fails, CMapType 2 yields {0, code} and any other type
    /// yields the pending bytes.
    /// </summary>
    public ByteBuffer NextCode(byte code) {
        pending.Add(code);
        if (pending.Count == CodeSpaceWidth) {
            byte[] bytes = map[pending.ToArray()];
            byte firstByte = pending[0];
            // With CodeSpaceWidth 1 and keys of length 2, {0x41} becomes {0x00, 0x41} before the
            // second lookup.
            if (bytes == null && map.Count > 0 && pending.Count < map.CodeLength) {
                for (int i = 0; i < (map.CodeLength - pending.Count); i++) {
                    pending.Insert(0, 0);
                }
                bytes = map[pending.ToArray()];
            }
            if (bytes == null) {
                // A first byte below the first byte of the last resolved code drops the carried
                // offset, so the shift is reused only while codes keep rising.
                if (pending[0] < lastFirstByte) {
                    offset = 0;
                    lastFirstByte = 0;
                }
                pending[0] = (byte)(pending[0] + offset);
                bytes = map[pending.ToArray()];
            }
            // Each step raises the shared offset. A one-byte code is also shifted up by one and
            // looked up again, up to an offset of 255.
            while (bytes == null && offset < 255) {
                offset++;
                if (pending.Count == 1)
                    pending[0] = (byte)(pending[0] + 1);
                bytes = map[pending.ToArray()];
            }
            if (bytes != null) {
                // The first byte is stored before any padding or shift, and the next call compares
                // against it.
                lastFirstByte = firstByte;
            } else if (CMapType == 2) {
                bytes = new byte[2];
                bytes[0] = 0;
                bytes[1] = code;
            } else {
                bytes = pending.ToArray();
            }

            pending.Clear();

            // The second argument is the result length halved with integer division, so a one-byte
            // result passes 0.
            return new ByteBuffer(bytes, bytes.Length / 2);
        }
        return null;
    }

    /// <summary>
    /// Reads each block as pairs of code and CID tokens. A space is added after each '&gt;' so
    /// adjacent tokens such as &lt;01&gt;&lt;02&gt; still split. A decimal CID such as 65 becomes
    /// {0x00, 0x41} through ParseHex.
    /// </summary>
    private void ParseCidChars(string contentString, string start, string ending) {
        int i = contentString.IndexOf(start, StringComparison.Ordinal);
        while (i > -1) {
            int a = contentString.IndexOf(ending, i, StringComparison.Ordinal);
            string s = contentString.Substring(i + start.Length, a - i - start.Length);

            byte[] key = null;
            byte[] value = null;

            string[] split = s.Replace(">", "> ").Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < split.Length; j += 2) {
                byte[] kk = ParseHex(split[j]);
                key = kk;

                value = ParseHex(split[j + 1]);
                map.Add(key, value);
            }

            i = contentString.IndexOf(start, a, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Reads triples of low code, high code and starting CID, then gives each code the next CID. A
    /// shorter CID is left-padded with zeros to the code length. For &lt;0020&gt; &lt;0022&gt; 1,
    /// the CID becomes {0x00, 0x01}, giving 0020→0001, 0021→0002 and 0022→0003.
    /// </summary>
    private void ParseCidRanges(string contentString, string start, string ending) {
        int i = contentString.IndexOf(start, StringComparison.Ordinal);
        while (i > -1) {
            int a = contentString.IndexOf(ending, i, StringComparison.Ordinal);
            string s = contentString.Substring(i + start.Length, a - i - start.Length);

            byte[] from = null;
            byte[] to = null;
            byte[] cid = null;

            byte[] kk = null;

            string[] split = s.Replace(">", "> ").Replace("<", " <").Split(new char[] { '\n', '\r', '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < split.Length; j += 3) {
                byte[] ff = ParseHex(split[j]);
                from = ff;

                to = ParseHex(split[j + 1]);
                cid = ParseHex(split[j + 2]);
                if (cid.Length < from.Length) {
                    byte[] t = new byte[from.Length];
                    cid.CopyTo(t, from.Length - cid.Length);
                    cid = t;
                }
                kk = new byte[from.Length];
                Array.Copy(from, 0, kk, 0, kk.Length);
                map.Add(kk, cid);
                while (HasNext(from, to)) {
                    from = Increment(from);

                    kk = new byte[from.Length];
                    Array.Copy(from, 0, kk, 0, kk.Length);

                    cid = Increment(cid);
                    map.Add(kk, cid);
                }
            }

            i = contentString.IndexOf(start, a, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Scans each block character by character. The first bracketed token is the low code and the
    /// second is the high code. The third is either a start value, which is incremented alongside
    /// the code, or, inside square brackets, a list with one value per code. maxCount tracks the
    /// largest source code as an integer, and after the loop it sets ValueWidth, which becomes 1
    /// when there are no blocks.
    /// </summary>
    private void ParseBfRanges(string contentString, string start, string ending) {
        int i = contentString.IndexOf(start, StringComparison.Ordinal);
        int maxCount = 0;
        while (i > -1) {
            int a = contentString.IndexOf(ending, i, StringComparison.Ordinal);
            string s = contentString.Substring(i + start.Length, a - i - start.Length);
            bool open = false;
            bool extraInBracket = false;
            StringBuilder builder = new StringBuilder(8);
            byte[] from = null;
            byte[] to = null;
            byte[] k = null;
            int keyLookupCount = 0;
            List<byte[]> extraValues = new List<byte[]>();
            for (int j = 0; j < s.Length; j++) {
                if (s[j] == '<') {
                    open = true;
                } else if (s[j] == '>') {
                    open = false;
                    if (from == null) {
                        from = ParseHex("<" + builder.ToString() + ">");
                    } else if (to == null) {
                        to = ParseHex("<" + builder.ToString() + ">");
                    } else if (extraInBracket) {
                        extraValues.Add(ParseHex("<" + builder.ToString() + ">"));
                    } else {
                        k = ParseHex("<" + builder.ToString() + ">");
                        map.Add(from, k);
                        keyLookupCount = PdfUtil.BytesToInt(from);
                        if (keyLookupCount > maxCount) {
                            maxCount = keyLookupCount;
                        }
                        // Codes of differing length both go through PdfUtil.ToTwoByteCode before
                        // the range is walked; the first entry has already been added under the
                        // original low code.
                        if (from.Length != to.Length) {
                            from = PdfUtil.ToTwoByteCode(from);
                            to = PdfUtil.ToTwoByteCode(to);
                        }
                        // <0041> <0043> <0061> maps 0041→0061, 0042→0062 and 0043→0063.
                        while (HasNext(from, to)) {
                            from = Increment(from);
                            k = Increment(k);
                            map.Add(from, k);
                            keyLookupCount = PdfUtil.BytesToInt(from);
                            if (keyLookupCount > maxCount) {
                                maxCount = keyLookupCount;
                            }
                        }
                        from = null;
                        to = null;
                        k = null;
                    }
                    builder.Length = 0;
                } else if (s[j] == '[') {
                    extraInBracket = true;
                } else if (s[j] == ']') {
                    extraInBracket = false;
                    for (int e = 0; e < extraValues.Count; e++) {
                        map.Add(from, extraValues[e]);
                        keyLookupCount = PdfUtil.BytesToInt(from);
                        if (keyLookupCount > maxCount) {
                            maxCount = keyLookupCount;
                        }
                        from = Increment(from);
                    }
                    // After one value per code, the low code must equal the high code or one past
                    // it, or an exception is thrown. For <01> <03> [<41> <42> <43>], it ends at
                    // 04, one past 03.
                    if (!BytesEqual(from, to) && !BytesEqual(from, Increment(to))) {
                        throw new Exception();
                    }
                    from = null;
                    to = null;
                    k = null;
                    extraValues.Clear();
                } else if (open) {
                    builder.Append(s[j]);
                }
            }

            i = contentString.IndexOf(start, a, StringComparison.Ordinal);
        }

        // The width follows the magnitude of the largest source code; for example, 0x01FF = 511
        // gives 2.
        if (maxCount < 256)
            ValueWidth = 1;
        else if (maxCount < 65536)
            ValueWidth = 2;
        else if (maxCount < 16777216)
            ValueWidth = 3;
        else
            ValueWidth = 4;
    }

    private void Parse(string contentString) {
        // For /Ordering (Identity) def, the trimmed text before def is cut to the part inside the
        // parentheses, Identity. Without parentheses, the trimmed text itself becomes CMapName.
        int i = contentString.IndexOf("/Ordering", StringComparison.Ordinal);
        if (i > -1) {
            int j = contentString.IndexOf("def", i + 9, StringComparison.Ordinal);
            string tempString = contentString.Substring(i + 10, j - i - 11).Trim();
            i = tempString.IndexOf('(');
            if (i > -1) {
                j = tempString.IndexOf(')', i);
                tempString = tempString.Substring(i + 1, j - i - 1);
            }
            CMapName = tempString;
        }

        // /CMapType has nine characters, so offset 10 skips one separator, and a parenthesis or
        // newline there moves one character further. Only that single character is parsed, so the
        // type must be one digit.
        int ii = contentString.IndexOf("/CMapType", StringComparison.Ordinal);
        if (ii > -1) {
            string v = contentString[ii + 10].ToString();
            if (v == "(" || v == "\n")
                v = contentString[ii + 11].ToString();
            CMapType = int.Parse(v);
        }

        List<string> hex = new List<string>();
        int f = contentString.IndexOf("begincodespacerange", StringComparison.Ordinal);
        if (f > -1) {
            int e = contentString.IndexOf("endcodespacerange", StringComparison.Ordinal);
            int b = contentString.LastIndexOfAny(new char[] { '\n', ' ' }, f - 2) + 1;
            int.Parse(contentString.Substring(b, f - b - 1));

            string s = contentString.Substring(f, e - f);
            bool open = false;
            StringBuilder builder = new StringBuilder(8);
            for (int j = 0; j < s.Length; j++) {
                if (s[j] == '<') {
                    open = true;
                } else if (s[j] == '>') {
                    open = false;
                    hex.Add(builder.ToString());
                    builder.Length = 0;
                } else if (open) {
                    builder.Append(s[j]);
                }
            }

            // Every second token is the upper bound of a range. The largest valid hex bound sets
            // the width by magnitude, not digit count: <0000> <00FF> gives 1 and <0000> <FFFF>
            // gives 2. With fewer than two tokens, the width stays 0.
            if (hex.Count > 1) {
                int m = 0;
                for (int j = 1; j < hex.Count; j += 2) {
                    int n = 0;
                    if (int.TryParse(hex[j], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n)) {
                        if (n > m)
                            m = n;
                    }
                }
                if (m < 256) {
                    CodeSpaceWidth = 1;
                } else if (m < 65536) {
                    CodeSpaceWidth = 2;
                } else if (m < 16777216) {
                    CodeSpaceWidth = 3;
                } else {
                    CodeSpaceWidth = 4;
                }
            }
        }

        // The order of these steps matters, because for a repeated code the later Add wins, so
        // bfchar entries override the other sections.
        ParseBfRanges(contentString, "beginbfrange", "endbfrange");
        ParseCidChars(contentString, "begincidchar", "endcidchar");
        ParseCidRanges(contentString, "begincidrange", "endcidrange");

        int g = contentString.IndexOf("beginbfchar", StringComparison.Ordinal);
        int maxCount = 0;
        int keyLookupCount = 0;
        // bfchar tokens alternate code and value, and a block with no endbfchar after it ends the
        // scan.
        while (g > -1) {
            int h = contentString.IndexOf("endbfchar", g, StringComparison.Ordinal);
            if (h == -1) {
                break;
            }
            string s = contentString.Substring(g, h - g);
            bool open = false;
            StringBuilder builderk = new StringBuilder(8);
            byte[] defaultK = null;
            for (int j = 0; j < s.Length; j++) {
                if (s[j] == '<') {
                    open = true;
                } else if (s[j] == '>') {
                    open = false;
                    if (defaultK == null) {
                        defaultK = ParseHex("<" + builderk.ToString() + ">");
                    } else {
                        map.Add(defaultK, ParseHex("<" + builderk.ToString() + ">"));
                        keyLookupCount = PdfUtil.BytesToInt(defaultK);
                        if (keyLookupCount > maxCount) {
                            maxCount = keyLookupCount;
                        }
                        defaultK = null;
                    }
                    builderk.Length = 0;
                } else if (open) {
                    builderk.Append(s[j]);
                }
            }

            g = contentString.IndexOf("beginbfchar", h, StringComparison.Ordinal);
        }

        if (maxCount > 0) {
            if (maxCount < 256)
                ValueWidth = 1;
            else if (maxCount < 65536)
                ValueWidth = 2;
            else if (maxCount < 16777216)
                ValueWidth = 3;
            else
                ValueWidth = 4;
        }
    }

    /// <summary>
    /// Converts all line endings to CRLF and moves beginbfchar, endbfchar and endcmap onto their
    /// own lines. It also joins a lone '&gt;' that was broken onto a new line back to its token.
    /// The closing replacements convert the endings made by the earlier steps to CRLF again.
    /// </summary>
    private string Normalize(string data) {
        return data.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n")
            .Replace("beginbfchar<", "beginbfchar\n<").Replace(">endbfchar", ">\nendbfchar")
            .Replace(">endcmap", ">\nendcmap").Replace("endcmap ", "endcmap\n").Replace(" endcmap", "\nendcmap")
            .Replace(" endbfchar", "\nendbfchar").Replace("\r\n> <", "> <").Replace("\r\n><", ">\r\n<")
            .Replace("\r\n>\r\n", ">\r\n").Replace("\r\n>\n", ">\r\n").Replace("\r\n> \r\n", ">\r\n")
            .Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
    }

    private bool BytesEqual(byte[] b1, byte[] b2) {
        int l1 = b1.Length;
        int l2 = b2.Length;

        if (l1 != l2) {
            return false;
        }

        for (int i = 0; i < b1.Length; i++) {
            byte oct1 = b1[i];
            byte oct2 = b2[i];
            if (oct1 != oct2) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true while from is below to, so range walks stop at the high code. A code made
    /// entirely of 0xFF bytes returns false, because Increment would wrap it to zeros. The shorter
    /// array counts as left-padded with zeros, so {0x00, 0x05} and {0x07} compare as 0005 &lt;
    /// 0007.
    /// </summary>
    private bool HasNext(byte[] from, byte[] to) {
        bool atMax = true;
        for (int i = 0; i < from.Length; i++) {
            if (from[i] != 0xFF) {
                atMax = false;
                break;
            }
        }
        if (atMax) {
            return false;
        }
        int n = Math.Max(from.Length, to.Length);
        for (int i = 0; i < n; i++) {
            int fi = i - (n - from.Length);
            int ti = i - (n - to.Length);
            byte x = fi >= 0 ? from[fi] : (byte)0;
            byte y = ti >= 0 ? to[ti] : (byte)0;
            if (x != y) {
                return x < y;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds one to a big-endian code in a new array, carrying to the left. {0x00, 0xFF} becomes
    /// {0x01, 0x00}, and a code of all 0xFF wraps to all zeros.
    /// </summary>
    private byte[] Increment(byte[] key) {
        byte[] output = new byte[key.Length];
        Array.Copy(key, 0, output, 0, key.Length);

        bool addOne = true;
        for (int i = output.Length - 1; i >= 0; i--) {
            if (addOne) {
                addOne = output[i] + 1 == 256;
                output[i] = (byte)((output[i] + 1) & 0xFF);
            }
        }
        return output;
    }

    /// <summary>
    /// Bracketed text is read two hex digits per byte, so &lt;0041&gt; gives {0x00, 0x41}. An odd
    /// final digit becomes its own byte, as in &lt;abc&gt; → {0xAB, 0x0C}, and any pair that fails
    /// to parse is dropped. Other text goes through PdfUtil.ParseInt, keeping one byte for a single
    /// character and two otherwise, so 65 gives {0x00, 0x41}.
    /// </summary>
    private byte[] ParseHex(string hex) {
        hex = hex.Trim();
        if (PdfUtil.StartsWithChar(hex, '<')) {
            List<byte> list = new List<byte>();
            hex = hex.Replace(" ", "");
            hex = PdfUtil.StripAngleBrackets(hex);
            for (int i = 0; i < hex.Length; i += 2) {
                try {
                    int len = 2;
                    if (i + 2 > hex.Length) {
                        len = 1;
                    }
                    string ss = hex.Substring(i, len);
                    if (len == 2) {
                        if (ss[0] == '>' && ss[1] == '<') {
                            continue;
                        }
                    }

                    list.Add((byte)int.Parse(hex.Substring(i, len), System.Globalization.NumberStyles.AllowHexSpecifier));
                } catch { }
            }
            return list.ToArray();
        }
        byte[] outp = hex.Length > 1 ? new byte[2] : new byte[1];

        // On little-endian platforms BitConverter puts the low byte first, so reversing the kept
        // bytes gives big-endian order.
        Array.Copy(BitConverter.GetBytes(PdfUtil.ParseInt(hex)), 0, outp, 0, outp.Length);
        Array.Reverse(outp);
        return outp;
    }
}
