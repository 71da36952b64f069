/// <summary>
/// Decodes the segments of a QR bit stream, with one static method per mode. Each method reads its
/// fields from a BitArray at a shared ref position through BitReader.ReadBits and returns one
/// DataValue. All decoders share the RecognizeCallback shape, so the static constructor can
/// register them in tables keyed by mode number. The count tables are indexed by version - 1, so
/// callers must pass a version from 1 to 44.
/// </summary>
internal class QrSegmentDecoders {
    public static readonly char[] AlphanumericChars = ResourceStrings.DecodeString("", 59503).ToCharArray();
    /// <summary>
    /// Count field widths follow the QR bands for versions 1–9, 10–26 and 27–40. The four trailing
    /// entries serve version values 41 to 44, and the same indexing holds for the three tables
    /// below.
    /// </summary>
    public static readonly int[] NumericCountBits = new int[]{10, 10, 10, 10, 10, 10, 10, 10, 10, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 14, 3, 4, 5, 6};
    public static readonly int[] AlphanumericCountBits = new int[]{9, 9, 9, 9, 9, 9, 9, 9, 9, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 11, 13, 13, 13, 13, 13, 13, 13, 13, 13, 13, 13, 13, 13, 13, 0, 3, 4, 5};
    public static readonly int[] ByteCountBits = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 0, 0, 4, 5};
    public static readonly int[] KanjiCountBits = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 10, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 0, 0, 3, 4};
    /// <summary>
    /// This table is keyed by mode numbers 1, 2, 4, 8, 7, 5, 9 and 3. The other three tables use
    /// keys 0 to 3, and the Low table holds only the numeric and alphanumeric decoders.
    /// </summary>
    public static readonly System.Collections.Hashtable ModeDecodersByVersion = new System.Collections.Hashtable();
    public static readonly System.Collections.Hashtable ModeDecodersLow = new System.Collections.Hashtable();
    public static readonly System.Collections.Hashtable ModeDecodersMedium = new System.Collections.Hashtable();
    public static readonly System.Collections.Hashtable ModeDecodersHigh = new System.Collections.Hashtable();

    public static DataValue DecodeExtendedEci(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int lengthIndex = 0;
        // Each leading 1 bit before the first 0 selects a longer value field: 0 gives 7 bits, 10
        // gives 14 bits and 110 gives 21 bits. The terminating 0 is stepped over next.
        while (bits[position]) {
            position++;
            lengthIndex++;
        }
        position++;
        int[] lengths = new int[] {7, 14, 21};
        int value = BitReader.ReadBits(bits, ref position, lengths[lengthIndex]);
        string padded = ResourceStrings.DecodeString("", 59788) + value.ToString();
        // Keeps the final six characters of the decoded prefix followed by the number.
        return new TextValue(ResourceStrings.DecodeString("", 61614) + padded.Substring(padded.Length - 6));
    }

    public static DataValue DecodeEndOfMessage(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        return new TextValue(ResourceStrings.DecodeString("", 63459));
    }

    public static DataValue DecodeEciValue(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int value = BitReader.ReadBits(bits, ref position, 8);
        return new TextValue(ResourceStrings.DecodeString("", 58236) + value.ToString());
    }

    public static DataValue DecodeStructuredAppend(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int index = BitReader.ReadBits(bits, ref position, 4);
        int total = BitReader.ReadBits(bits, ref position, 4);
        // The 8 bits after the index and total are read and discarded so that the position moves
        // past them.
        BitReader.ReadBits(bits, ref position, 8);
        // Index and total are stored zero-based, so index 0 and total 2 are shown as 1 and 3.
        return new TextValue(ResourceStrings.DecodeString("", 58605) + (index + 1).ToString() + ResourceStrings.DecodeString("", 62962) + (total + 1).ToString() + ResourceStrings.DecodeString("", 62460));
    }

    public static DataValue DecodeNumeric(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int countBits = NumericCountBits[version - 1];
        int count = BitReader.ReadBits(bits, ref position, countBits);
        // Digits come in 10-bit groups of three, followed by a 7-bit field for two leftover digits
        // or a 4-bit field for one. For example, a count of 5 reads one group and one pair.
        int remainder = count % 3;
        int groups = count / 3;
        int index = 0;
        byte[] digits = new byte[count];
        for (int group = 0; group < groups; group++) {
            int value = BitReader.ReadBits(bits, ref position, 10);
            // Each group splits by place value, so 123 gives digits 1, 2 and 3. The digits are
            // stored as values 0–9, not as character codes.
            digits[index++] = (byte)(value / 100);
            value %= 100;
            digits[index++] = (byte)(value / 10);
            value %= 10;
            digits[index++] = (byte)value;
        }
        if (remainder == 2) {
            int pair = BitReader.ReadBits(bits, ref position, 7);
            digits[index++] = (byte)(pair / 10);
            pair %= 10;
            digits[index] = (byte)pair;
        }
        else if (remainder == 1) {
            int single = BitReader.ReadBits(bits, ref position, 4);
            digits[index] = (byte)single;
        }
        return new ByteValue(digits);
    }

    public static DataValue DecodeAlphanumeric(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int countBits = AlphanumericCountBits[version - 1];
        int count = BitReader.ReadBits(bits, ref position, countBits);
        int remainder = count % 2;
        int pairs = count / 2;
        int index = 0;
        char[] chars = new char[count];
        for (int pair = 0; pair < pairs; pair++) {
            int value = BitReader.ReadBits(bits, ref position, 11);
            // An 11-bit pair holds 45 * first + second, so 1000 gives indices 22 and 10. The extra
            // % 45 keeps the first index below 45.
            int charIndex = value / 45 % 45;
            char first = AlphanumericChars[charIndex];
            chars[index++] = first;
            charIndex = value % 45;
            char second = AlphanumericChars[charIndex];
            chars[index++] = second;
        }
        // An odd count leaves one character encoded alone in 6 bits.
        if (remainder > 0) {
            int charIndex = BitReader.ReadBits(bits, ref position, 6);
            char last = AlphanumericChars[charIndex];
            chars[index] = last;
        }
        return new TextValue(new string(chars));
    }

    public static DataValue DecodeByte(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int countBits = ByteCountBits[version - 1];
        int count = BitReader.ReadBits(bits, ref position, countBits);
        byte[] data = new byte[count];
        for (int index = 0; index < count; index++) {
            data[index] = (byte)BitReader.ReadBits(bits, ref position, 8);
        }
        // A supplied encoding takes precedence; otherwise the charset is detected from the bytes
        // themselves.
        if (encoding != null) {
            return new EncodedTextValue(data, encoding);
        }
        System.Text.Encoding detected = System.Text.Encoding.GetEncoding(Charset.DetectCharset(data));
        return new EncodedTextValue(data, detected);
    }

    public static DataValue DecodeKanji(int version, System.Collections.BitArray bits, System.Text.Encoding encoding, ref int position) {
        int countBits = KanjiCountBits[version - 1];
        int count = BitReader.ReadBits(bits, ref position, countBits);
        byte[] data = new byte[count * 2];
        for (int index = 0; index < count; index++) {
            // Each 13-bit value packs a double-byte code as high * 192 + low. Codes below 0x1F00
            // are shifted by 0x8140 and the rest by 0xC140. For example, 200 gives 8 + 256 = 264,
            // and adding 33088 gives 33352, which is bytes 0x82 0x48.
            int packed = BitReader.ReadBits(bits, ref position, 13);
            int code = packed % 192 + ((packed / 192) << 8);
            int offset = code < 7936 ? 33088 : 49472;
            code += offset;
            // The high byte is written first, which is the order code page 932 expects for
            // double-byte characters.
            data[2 * index + 1] = (byte)(code & 0xFF);
            data[2 * index] = (byte)((code >> 8) & 0xFF);
        }
        System.Text.Encoding shiftJis = System.Text.Encoding.GetEncoding(932);
        return new TextValue(new string(shiftJis.GetChars(data)));
    }

    /// <summary>
    /// Runs once before first use, so the tables are filled before any lookup. Medium and High
    /// register the same four decoders.
    /// </summary>
    static QrSegmentDecoders() {
        ModeDecodersByVersion.Add(1, new RecognizeCallback(DecodeNumeric));
        ModeDecodersByVersion.Add(2, new RecognizeCallback(DecodeAlphanumeric));
        ModeDecodersByVersion.Add(4, new RecognizeCallback(DecodeByte));
        ModeDecodersByVersion.Add(8, new RecognizeCallback(DecodeKanji));
        ModeDecodersByVersion.Add(7, new RecognizeCallback(DecodeExtendedEci));
        ModeDecodersByVersion.Add(5, new RecognizeCallback(DecodeEndOfMessage));
        ModeDecodersByVersion.Add(9, new RecognizeCallback(DecodeEciValue));
        ModeDecodersByVersion.Add(3, new RecognizeCallback(DecodeStructuredAppend));
        ModeDecodersLow.Add(0, new RecognizeCallback(DecodeNumeric));
        ModeDecodersLow.Add(1, new RecognizeCallback(DecodeAlphanumeric));
        ModeDecodersMedium.Add(0, new RecognizeCallback(DecodeNumeric));
        ModeDecodersMedium.Add(1, new RecognizeCallback(DecodeAlphanumeric));
        ModeDecodersMedium.Add(2, new RecognizeCallback(DecodeByte));
        ModeDecodersMedium.Add(3, new RecognizeCallback(DecodeKanji));
        ModeDecodersHigh.Add(0, new RecognizeCallback(DecodeNumeric));
        ModeDecodersHigh.Add(1, new RecognizeCallback(DecodeAlphanumeric));
        ModeDecodersHigh.Add(2, new RecognizeCallback(DecodeByte));
        ModeDecodersHigh.Add(3, new RecognizeCallback(DecodeKanji));
    }
}
