/// <summary>
/// Turns codewords into DataValues by walking them with one position shared with a Pdf417Decoder.
/// Each decoder call advances the position past what it consumed. Codewords of 900 and above select
/// a decoder, add markers or are skipped. Codewords below 900 go to a decoder chosen by the mode
/// argument, which never changes inside the loop, and the results are returned in order.
/// </summary>
internal class SegmentParser {
    public static DataValue[] ParseSegments(int[] codewords, System.Text.Encoding encoding, int mode) {
        int position = 0;
        bool byteShift = false;
        System.Collections.ArrayList values = new System.Collections.ArrayList();
        Pdf417Decoder decoder = new Pdf417Decoder();
        while (position < codewords.Length) {
            int codeword = codewords[position];
            // Below 900, the mode picks the decoder: 900 uses DecodeText with the current
            // byteShift, and 901 uses DecodeNumericCompaction with its flag false. The loop only
            // advances if that decoder moves the position.
            if (codeword < 900) {
                switch (mode) {
                case 900:
                    DataValue[] text = decoder.DecodeText(codewords, ref position, byteShift);
                    if (text != null && text.Length > 0) {
                        values.AddRange(text);
                    }
                    break;
                case 901:
                    DataValue[] numeric = decoder.DecodeNumericCompaction(codewords, ref position, false, encoding);
                    if (numeric != null && numeric.Length > 0) {
                        values.AddRange(numeric);
                    }
                    break;
                }
                continue;
            }
            // Every codeword of 900 or more clears byteShift, so the true value set by 913 reaches
            // only the mode-driven DecodeText call above.
            byteShift = false;
            switch (codeword) {
            case 900:
                position = position + 1;
                DataValue[] textValues = decoder.DecodeText(codewords, ref position, byteShift);
                if (textValues != null && textValues.Length > 0) {
                    values.AddRange(textValues);
                }
                break;
            case 913:
                position = position + 1;
                byteShift = true;
                // 913 emits exactly one following codeword as a single byte in the given encoding.
                values.Add(new EncodedTextValue(new byte[] {(byte)codewords[position++]}, encoding));
                break;
            case 924:
                position = position + 1;
                // 924 and 901 both use DecodeNumericCompaction and differ only in its boolean
                // flag.
                DataValue[] fullValues = decoder.DecodeNumericCompaction(codewords, ref position, true, encoding);
                if (fullValues != null && fullValues.Length > 0) {
                    values.AddRange(fullValues);
                }
                break;
            case 901:
                position = position + 1;
                DataValue[] partialValues = decoder.DecodeNumericCompaction(codewords, ref position, false, encoding);
                if (partialValues != null && partialValues.Length > 0) {
                    values.AddRange(partialValues);
                }
                break;
            case 902:
                position = position + 1;
                DataValue[] compactedValues = decoder.DecodeByteCompaction(codewords, ref position, -1);
                if (compactedValues != null && compactedValues.Length > 0) {
                    values.AddRange(compactedValues);
                }
                break;
            case 926:
                // 926 is skipped together with the two codewords after it.
                position = position + 3;
                break;
            case 928:
                position = position + 1;
                // 928 adds a marker, reads through DecodeByteCompaction with 2, then reads a raw
                // segment, and then handles any run of 923 fields.
                values.Add(new TextValue(ResourceStrings.DecodeString("", 59766)));
                values.AddRange(decoder.DecodeByteCompaction(codewords, ref position, 2));
                values.AddRange(decoder.ReadRawSegment(codewords, ref position, -1));
                while (position < codewords.Length && codewords[position] == 923) {
                    position = position + 1;
                    values.Add(new TextValue(ResourceStrings.DecodeString("", 63628)));
                    // The field number follows 923 and is labelled with three digits, so 5 becomes
                    // 005. Fields above 6 add only the label and the trailing raw segment.
                    int field = codewords[position++];
                    values.Add(new TextValue(ResourceStrings.DecodeString("", 61796) + field.ToString().PadLeft(3, '0')));
                    switch (field) {
                    case 0:
                        values.AddRange(decoder.DecodeText(codewords, ref position, false));
                        break;
                    case 1:
                        values.AddRange(decoder.DecodeByteCompaction(codewords, ref position, 4));
                        break;
                    case 2:
                        values.AddRange(decoder.DecodeByteCompaction(codewords, ref position, 6));
                        break;
                    case 3:
                        values.AddRange(decoder.DecodeText(codewords, ref position, false));
                        break;
                    case 4:
                        values.AddRange(decoder.DecodeText(codewords, ref position, false));
                        break;
                    case 5:
                        values.AddRange(decoder.DecodeByteCompaction(codewords, ref position, -1));
                        break;
                    case 6:
                        values.AddRange(decoder.DecodeByteCompaction(codewords, ref position, 4));
                        break;
                    }
                    // After each field, a raw segment is read with argument 1 before the loop
                    // checks for another 923.
                    values.AddRange(decoder.ReadRawSegment(codewords, ref position, 1));
                }
                break;
            case 922:
                position = position + 1;
                values.Add(new TextValue(ResourceStrings.DecodeString("", 62688)));
                break;
            default:
                // Any other codeword of 900 or more is skipped on its own.
                position = position + 1;
                break;
            }
        }
        DataValue[] result = new DataValue[values.Count];
        values.CopyTo(result);
        return result;
    }
}
