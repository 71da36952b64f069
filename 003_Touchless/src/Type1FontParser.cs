/*
 * Reads a Type 1 font program in hex or binary encrypted form and extracts what Type1Font needs:
 * family name, leading, font box, encoding entries or an encoding name, and a width per glyph.
 * Parse runs three stages in order. FindEncryptedSection fixes where the encrypted part starts and
 * how long it is, ParseHeader searches the cleartext before that start, and DecryptPrivatePart
 * decrypts the rest and scans its charstrings. Each charstring is decrypted again with its own
 * key, and subroutines it calls are indexed lazily by ReadSubrs. Any structural mismatch throws
 * CacheErrorNine.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal class Type1FontParser
{
    /// <summary>
    /// Locates one subroutine in the decrypted private data: Offset is where its still-encrypted
    /// bytes start, and Length is how many bytes it has.
    /// </summary>
    private struct SubrEntry
    {
        public int Offset;

        public int Length;

        public SubrEntry(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }
    }

    /// <summary>
    /// Set by FindEncryptedSection; header searches stop at encryptedStart.
    /// </summary>
    private int encryptedStart;

    private int encryptedLength;

    private int leading;

    /// <summary>
    /// Code and glyph-name pairs in file order. This stays null when the encoding is given by name,
    /// in which case fontName holds that name.
    /// </summary>
    private List<KeyValuePair<ushort, string>> encodingEntries;

    private string fontName;

    /// <summary>
    /// Maps each glyph name to the width taken from its charstring; a duplicated name makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, int> charStringIndexes;

    /// <summary>
    /// Null until the first subroutine call in a charstring triggers ReadSubrs.
    /// </summary>
    private SubrEntry[] subrs;

    /// <summary>
    /// Limits nested subroutine calls, so a subroutine that calls itself cannot recurse without
    /// bound.
    /// </summary>
    private const int MaxSubrDepth = 10;

    private int subrDepth;

    private string fontFamily = "";

    private Rectangle fontBox = Rectangle.Empty;

    internal string FontFamily => fontFamily;

    internal Rectangle FontBox => fontBox;

    internal int Leading => leading;

    internal string FontName => fontName;

    internal Type1FontParser(BigEndianReader reader)
    {
        Parse(reader);
    }

    internal List<KeyValuePair<ushort, string>> GetEncodingEntries()
    {
        return encodingEntries;
    }

    internal Dictionary<string, int> GetCharStringIndexes()
    {
        return charStringIndexes;
    }

    internal static bool IsPfbSegment(byte[] data)
    {
        // Reads data[0], so an empty array throws. The check accepts a leading '%' (37) or the
        // byte 128.
        var first = data[0];
        if (first == 37)
        {
            return true;
        }
        return data[0] == 128;
    }

    private void Parse(BigEndianReader reader)
    {
        // Order matters: the header readers bound their searches by encryptedStart, and decryption
        // uses both values found first.
        FindEncryptedSection(reader);
        ParseHeader(reader);
        DecryptPrivatePart(reader);
    }

    private void FindEncryptedSection(BigEndianReader reader)
    {
        // Both lookups start with the reader at its end.
        reader.Position = reader.Length;
        encryptedLength = reader.awmc(StringTable.bdnr(277329u));
        encryptedStart = reader.awmc(StringTable.bdnr(276645u));
        if (encryptedLength <= 0 || encryptedStart <= 0)
        {
            throw new CacheErrorNine();
        }
        // The start moves 7 bytes past the located position. The first result becomes a length by
        // subtracting the start and 519. Example: results 10000 and 1000 give start 1007 and
        // length 10000 − 1007 − 519 = 8474.
        encryptedStart += 7;
        encryptedLength = encryptedLength - encryptedStart - 519;
        // The hex branch of DecryptPrivatePart allocates encryptedLength − 8 bytes, so at least 8
        // are required.
        if (encryptedLength < 8)
        {
            throw new CacheErrorNine();
        }
    }

    private void ParseHeader(BigEndianReader reader)
    {
        ReadFamilyName(reader);
        ReadLeading(reader);
        ReadFontBox(reader);
        ReadEncoding(reader);
    }

    private void ReadFamilyName(BigEndianReader reader)
    {
        // Searches only the cleartext range before encryptedStart. A result of 0 or less, or a
        // value not opened by '(' (40), falls back to a default family name.
        var position = reader.awlz(StringTable.bdnr(276643u), 0, encryptedStart);
        if (position > 0)
        {
            reader.Position = position + 9;
            reader.awmg();
            if (reader.awmf() == 40)
            {
                var stringBuilder = new StringBuilder();
                reader.Position++;
                // Characters are copied until ')' (41), 0 or -1.
                while (reader.awmf() != 41 && reader.awmf() != -1 && reader.awmf() != 0)
                {
                    stringBuilder.Append((char)reader.ReadByte());
                }
                fontFamily = stringBuilder.ToString();
                return;
            }
        }
        fontFamily = StringTable.bdnr(276661u);
    }

    private void ReadLeading(BigEndianReader reader)
    {
        // A missing key leaves leading at 0; a found value is truncated to int.
        var position = reader.awlz(StringTable.bdnr(276657u), 0, encryptedStart);
        if (position <= 0)
        {
            return;
        }
        reader.Position = position + 12;
        reader.awmg();
        reader.awmd();
        bool isNumber;
        var value = (float)reader.bkqe.awiy(out isNumber);
        leading = (int)value;
    }

    private void ReadFontBox(BigEndianReader reader)
    {
        var position = reader.awlz(StringTable.bdnr(276614u), 0, encryptedStart);
        if (position <= 0)
        {
            return;
        }
        reader.Position = position + 9;
        reader.awmg();
        // The box may open with a brace (123) or a bracket (91); anything else leaves fontBox
        // empty.
        if (reader.awmf() != 123 && reader.awmf() != 91)
        {
            return;
        }
        reader.Position++;
        reader.awmd();
        bool isNumber;
        // Four numbers are read in order, and all are truncated to int. The third and fourth go
        // into Width and Height unchanged.
        var x = (int)reader.bkqe.awiy(out isNumber);
        reader.awmd();
        var y = (int)reader.bkqe.awiy(out isNumber);
        reader.awmd();
        var width = (int)reader.bkqe.awiy(out isNumber);
        reader.awmd();
        var height = (int)reader.bkqe.awiy(out isNumber);
        fontBox = new Rectangle(x, y, width, height);
    }

    private void ReadEncoding(BigEndianReader reader)
    {
        // Unlike the other header fields, the encoding key is required.
        var position = reader.awlz(StringTable.bdnr(276632u), 0, encryptedStart);
        if (position <= 0)
        {
            throw new CacheErrorNine();
        }
        reader.Position = position + 9;
        reader.awmg();
        reader.awmd();
        TokenReader token = reader.bkqe;
        bool isNumber;
        token.awiz(out isNumber);
        // A non-numeric value is taken as an encoding name. fontName gets it and encodingEntries
        // stays null, which Type1Font treats as the default 32–255 range.
        if (!isNumber)
        {
            fontName = token.ToString();
            return;
        }
        reader.awmd();
        position = reader.Position;
        reader.awmd();
        // If the token after the count already matches the entry marker, the reader is rewound so
        // the entry loop reads it again. Otherwise tokens are skipped up to the one matching
        // 276718, and an empty token throws.
        if (token.awja(StringTable.bdnr(276626u)))
        {
            reader.Position = position;
        }
        else
        {
            while (true)
            {
                reader.awmd();
                if (token.awja(StringTable.bdnr(276718u)))
                {
                    break;
                }
                if (token.awja(""))
                {
                    throw new CacheErrorNine();
                }
            }
            reader.awmg();
        }
        encodingEntries = new List<KeyValuePair<ushort, string>>();
        // Tokens not matching 276626 are skipped, and 276714 ends the list. Each matching entry
        // must be followed by a number, a '/' (47), a name and a token matching 276710; anything
        // else throws.
        while (true)
        {
            reader.awmd();
            if (token.awja(StringTable.bdnr(276714u)))
            {
                return;
            }
            if (!token.awja(StringTable.bdnr(276626u)))
            {
                continue;
            }
            reader.awmg();
            reader.awmd();
            var code = token.awiz(out isNumber);
            if (!isNumber)
            {
                throw new CacheErrorNine();
            }
            reader.awmg();
            if (reader.awmf() != 47)
            {
                throw new CacheErrorNine();
            }
            reader.Position++;
            reader.awmd();
            var name = token.ToString();
            reader.awmg();
            reader.awmd();
            if (!token.awja(StringTable.bdnr(276710u)))
            {
                throw new CacheErrorNine();
            }
            reader.awmg();
            // The code is cast to ushort, so values outside 0–65535 wrap.
            encodingEntries.Add(new KeyValuePair<ushort, string>((ushort)code, name));
        }
    }

    private void DecryptPrivatePart(BigEndianReader reader)
    {
        reader.Position = encryptedStart;
        byte[] data = null;
        // 55665 is the Type 1 eexec key for the encrypted private section.
        ushort key = 55665;
        if (reader.awmf() != 128)
        {
            data = new byte[encryptedLength - 8];
            // The first four decrypted bytes are discarded. They still pass through Decrypt
            // because each step advances the key.
            for (var i = 0; i < 4; i++)
            {
                Decrypt(ReadHexByte(reader), ref key);
            }
            var index = 0;
            // Each output byte consumes two hex digits, and decryption runs until the reader
            // passes encryptedStart + encryptedLength.
            while (reader.Position <= encryptedStart + encryptedLength)
            {
                data[index] = Decrypt(ReadHexByte(reader), ref key);
                index++;
            }
        }
        else
        {
            // Binary form skips the 6 bytes that begin with 128, then decrypts the next
            // encryptedLength − 6 bytes one by one.
            reader.Position += 6;
            data = new byte[encryptedLength - 6];
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = Decrypt(reader.ReadByte(), ref key);
            }
        }
        // A false result from the charstring scan throws.
        if (!ReadCharStrings(data))
        {
            throw new CacheErrorNine();
        }
    }

    private bool ReadCharStrings(byte[] data)
    {
        var reader = new BigEndianReader(data);
        if (!SeekCharStrings(reader))
        {
            return false;
        }
        charStringIndexes = new Dictionary<string, int>();
        while (true)
        {
            // Each entry starts with '/'. The first position without one ends the table, which
            // succeeds only if the token there matches 276706.
            if (reader.awmf() != 47)
            {
                reader.awmd();
                return reader.bkqe.awja(StringTable.bdnr(276706u));
            }
            reader.Position++;
            reader.awmd();
            var glyphName = reader.bkqe.ToString();
            reader.awmd();
            bool isNumber;
            var length = reader.bkqe.awiz(out isNumber);
            if (!isNumber)
            {
                return false;
            }
            reader.awmd();
            // After the name come the charstring byte length and one of two marker tokens. One
            // separator byte is then skipped, so ParseCharString starts at the first encrypted
            // byte.
            if (!reader.bkqe.awja(StringTable.bdnr(276734u)) && !reader.bkqe.awja(StringTable.bdnr(276729u)))
            {
                return false;
            }
            reader.Position++;
            // width stays 0 when the charstring reaches no command 13.
            var width = 0;
            ParseCharString(reader, length, ref width);
            charStringIndexes.Add(glyphName, width);
            reader.awmg();
            reader.awmd();
            // Each entry must close with one of two tokens before the next '/'.
            if (!reader.bkqe.awja(StringTable.bdnr(276724u)) && !reader.bkqe.awja(StringTable.bdnr(276727u)))
            {
                return false;
            }
            reader.awmg();
        }
    }

    private bool ParseCharString(BigEndianReader reader, int length, ref int result)
    {
        // Every charstring and subroutine is decrypted afresh with key 4330. Its first four bytes
        // are discarded but still advance the key.
        ushort key = 4330;
        for (var i = 0; i < 4; i++)
        {
            Decrypt(reader.ReadByte(), ref key);
        }
        // number holds only the most recently decoded operand. It serves as the subroutine index
        // for command 10 and as the result for command 13.
        var number = 0;
        for (var j = 4; j < length; j++)
        {
            var value = Decrypt(reader.ReadByte(), ref key);
            // Bytes 32 and above are operands. Bytes below 32 are commands; only 10 and 13 are
            // acted on, and the rest are passed over.
            if (value >= 32)
            {
                number = DecodeNumber(value, ref key, reader, ref j);
            }
            else if (value == 10)
            {
                // Command 10 (callsubr) runs subrs[number]. The position is saved so scanning
                // resumes here after the call.
                var position = reader.Position;
                if (subrs == null)
                {
                    ReadSubrs(reader);
                }
                // An index outside subrs, or nesting deeper than MaxSubrDepth, throws.
                if (number < 0 || number >= subrs.Length)
                {
                    throw new CacheErrorNine();
                }
                if (subrDepth >= MaxSubrDepth)
                {
                    throw new CacheErrorNine();
                }
                var subr = subrs[number];
                reader.Position = subr.Offset;
                bool finished;
                subrDepth++;
                try
                {
                    // number changes only if the subroutine finishes; otherwise it keeps the
                    // index, and scanning continues after the call.
                    finished = ParseCharString(reader, subr.Length, ref number);
                }
                finally
                {
                    subrDepth--;
                }
                if (finished)
                {
                    // When the subroutine reached command 13, its width becomes the result. The
                    // reader then moves forward by length − j from the call site, past the unread
                    // tail of this charstring.
                    result = number;
                    reader.Position = position;
                    reader.Position += length - j;
                    return true;
                }
                reader.Position = position;
            }
            else if (value == 13)
            {
                // Command 13 (hsbw) ends the scan, and its last operand, the width argument,
                // becomes the result.
                reader.Position += length - j;
                result = number;
                return true;
            }
        }
        // Running out of bytes without command 13 returns false and leaves result unchanged.
        return false;
    }

    private bool SeekCharStrings(BigEndianReader reader)
    {
        reader.Position = 0;
        // The search starts at the beginning of the decrypted data. A token matching 276679 must
        // follow, and an empty token before it means failure.
        var position = reader.awma(StringTable.bdnr(276722u));
        if (position <= 0)
        {
            return false;
        }
        reader.Position = position + 12;
        while (true)
        {
            reader.awmd();
            if (reader.bkqe.awja(StringTable.bdnr(276679u)))
            {
                reader.awmg();
                return true;
            }
            if (reader.bkqe.awja(""))
            {
                return false;
            }
        }
    }

    private int DecodeNumber(byte value, ref ushort key, BigEndianReader reader, ref int index)
    {
        // Type 1 charstring number encoding: byte 139 gives 0, 32 gives −107 and 246 gives 107.
        if (value >= 32 && value <= 246)
        {
            return value - 139;
        }
        if (value >= 247 && value <= 250)
        {
            // Example: byte 247 followed by decrypted byte 10 gives 0 × 256 + 108 + 10 = 118.
            // index advances for the extra byte, so the caller's loop stays in step.
            var positive = (value - 247) * 256 + 108 + Decrypt(reader.ReadByte(), ref key);
            index++;
            return positive;
        }
        if (value >= 251 && value <= 254)
        {
            // Example: byte 251 followed by decrypted byte 10 gives −118.
            var negative = -(value - 251) * 256 - 108 - Decrypt(reader.ReadByte(), ref key);
            index++;
            return negative;
        }
        // Byte 255 is followed by a 4-byte big-endian signed integer, so index advances by four.
        var number = (Decrypt(reader.ReadByte(), ref key) & 255) << 24;
        number |= (Decrypt(reader.ReadByte(), ref key) & 255) << 16;
        number |= (Decrypt(reader.ReadByte(), ref key) & 255) << 8;
        number |= Decrypt(reader.ReadByte(), ref key) & 255;
        index += 4;
        return number;
    }

    private byte ReadHexByte(BigEndianReader reader)
    {
        // Characters for which awmh returns true are skipped before each of the two digits.
        while (BigEndianReader.awmh(reader.awmf()))
        {
            reader.Position++;
        }
        var high = (byte)reader.ReadByte();
        if (!IsHexDigit(high))
        {
            throw new CacheErrorNine();
        }
        while (BigEndianReader.awmh(reader.awmf()))
        {
            reader.Position++;
        }
        var low = (byte)reader.ReadByte();
        if (!IsHexDigit(low))
        {
            throw new CacheErrorNine();
        }
        high = HexValue(high);
        low = HexValue(low);
        // Example: 'a' then 'F' give 10 × 16 + 15 = 175.
        return (byte)(high * 16 + low);
    }

    private byte Decrypt(int value, ref ushort key)
    {
        // The plain byte is the cipher byte XOR the key's high byte. The key then advances from
        // the cipher byte, so bytes must pass through in order. Example: with key 55665 the high
        // byte is 217, so cipher 0 decrypts to 217.
        var plain = (ushort)(value ^ (key >> 8));
        // The ushort cast truncates the product to 16 bits.
        key = (ushort)((value + key) * 52845 + 22719);
        return (byte)plain;
    }

    private byte HexValue(byte c)
    {
        // Non-hex input returns 0; ReadHexByte rejects such bytes before calling this.
        if (c >= 48 && c <= 57)
        {
            return (byte)(c - 48);
        }
        if (c >= 97 && c <= 102)
        {
            return (byte)(c - 97 + 10);
        }
        if (c >= 65 && c <= 70)
        {
            return (byte)(c - 65 + 10);
        }
        return 0;
    }

    private bool IsHexDigit(byte c)
    {
        if (c >= 48 && c <= 57)
        {
            return true;
        }
        if (c >= 97 && c <= 102)
        {
            return true;
        }
        if (c >= 65 && c <= 70)
        {
            return true;
        }
        return false;
    }

    private void ReadSubrs(BigEndianReader reader)
    {
        reader.Position = 0;
        // The search starts from the beginning of the decrypted data. The count must be a number
        // between 0 and the data length and be followed by a token matching 276692.
        var position = reader.awma(StringTable.bdnr(276701u));
        reader.Position = position + 6;
        reader.awmg();
        TokenReader token = reader.bkqe;
        reader.awmd();
        bool isNumber;
        var count = token.awiz(out isNumber);
        if (!isNumber || count < 0 || count > reader.Length)
        {
            throw new CacheErrorNine();
        }
        reader.awmd();
        if (!token.awja(StringTable.bdnr(276692u)))
        {
            throw new CacheErrorNine();
        }
        reader.awmg();
        subrs = new SubrEntry[count];
        // Entries must come in order: each starts with a token matching 276690 and an index equal
        // to its position, or it throws.
        for (var i = 0; i < count; i++)
        {
            reader.awmd();
            if (!token.awja(StringTable.bdnr(276690u)))
            {
                throw new CacheErrorNine();
            }
            reader.awmd();
            var index = token.awiz(out isNumber);
            if (!isNumber || index != i)
            {
                throw new CacheErrorNine();
            }
            reader.awmg();
            reader.awmd();
            var length = token.awiz(out isNumber);
            if (!isNumber)
            {
                throw new CacheErrorNine();
            }
            reader.awmg();
            reader.awmd();
            reader.awmg();
            // Offset is taken after the length and the following token, at the encrypted bytes
            // ParseCharString decrypts with key 4330. The reader then jumps past them.
            subrs[i] = new SubrEntry(reader.Position, length);
            reader.Position += length;
            reader.awmd();
            reader.awmg();
        }
    }
}
