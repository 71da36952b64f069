/*
 * ReadAttributes scans every attribute of the current element, collecting a cell reference, an
 * unsigned number, a direction and a space-separated token list. It then fills one of four
 * FormulaState slots on the track, chosen by direction. WriteElement turns a state back into an
 * element and writes it only when its address, tokens or owner differ from the defaults.
 */
using System;



using System.Xml;

internal class RuleSerializer {
    public static void ReadAttributes(XmlReader reader, ClipTrack track) {
        // These defaults survive when the matching attribute is missing.
        Direction22 direction = Direction22.Option3;
        string reference = ResourceStrings.DecodeString("", 59896);
        uint flags = 0;
        string tokens = ResourceStrings.DecodeString("", 59896);
        while (reader.MoveToNextAttribute()) {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 62333)) {
                reference = reader.Value;
            } else if (name == ResourceStrings.DecodeString("", 61108)) {
                // Uses the invariant culture; a non-numeric, negative or too large value makes
                // uint.Parse throw and stops the read.
                flags = uint.Parse(reader.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
            } else if (name == ResourceStrings.DecodeString("", 63539)) {
                string value = reader.Value;
                // Any unrecognised value leaves the direction at Option3.
                if (value == ResourceStrings.DecodeString("", 59746)) {
                    direction = Direction22.Option2;
                } else if (value == ResourceStrings.DecodeString("", 61389)) {
                    direction = Direction22.Option0;
                } else if (value == ResourceStrings.DecodeString("", 62696)) {
                    direction = Direction22.Option1;
                }
            } else if (name == ResourceStrings.DecodeString("", 62477)) {
                tokens = reader.Value;
            }
        }
        // Returns the reader from the last attribute to the element node, so the caller continues
        // from the element.
        reader.MoveToElement();
        FormulaState state;
        // Option0 maps to slot 3, Option2 to 2 and Option1 to 1; Option3 and anything else fall to
        // slot 0.
        switch (direction) {
        case Direction22.Option0:
            state = track.GetFormulaState(3);
            break;
        case Direction22.Option2:
            state = track.GetFormulaState(2);
            break;
        case Direction22.Option1:
            state = track.GetFormulaState(1);
            break;
        default:
            state = track.GetFormulaState(0);
            break;
        }
         {
            state.Owner = direction;
            // The parsed row goes into StartIndex and the column into EndIndex.
            CellAddress address = CellAddress.ParseA1(reference);
            state.StartIndex = address.Row;
            state.EndIndex = address.Column;
            state.Flags = flags;
            // Splits on single spaces, so two spaces in a row give an empty part, which still
            // becomes a CellRange2.
            string[] parts = tokens.Split(new char[] { ' ' });
            state.Tokens = new CellRange2Collection();
            for (int index = 0; index < parts.Length; index++) {
                state.Tokens.Add(new CellRange2(parts[index]));
            }
        }
    }
    public static void WriteElement(XmlWriter writer, FormulaState state) {
        // Passes EndIndex (the stored column) first and StartIndex plus one (the stored row)
        // second.
        string address = ColorUtility.FormatCellAddress(state.EndIndex, state.StartIndex + 1);
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int index = 0; index < state.Tokens.Count; index++) {
            builder.Append(state.Tokens[index].FormatCell());
            // Spaces go only between tokens, so two tokens give "a b" with no trailing space.
            if (index < state.Tokens.Count - 1)
                builder.Append(' ');
        }
        string ranges = builder.ToString();
        // The element is skipped only when all three values equal their defaults.
        if (address != ResourceStrings.DecodeString("", 60965) || ranges != ResourceStrings.DecodeString("", 60965) || state.Owner != Direction22.Option3) {
            {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 60223));
                // Option3 writes no attribute, and reading a missing attribute gives Option3 back.
                switch (state.Owner) {
                case Direction22.Option0:
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 61571), ResourceStrings.DecodeString("", 59171));
                    break;
                case Direction22.Option1:
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 61571), ResourceStrings.DecodeString("", 63349));
                    break;
                case Direction22.Option2:
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 61571), ResourceStrings.DecodeString("", 58121));
                    break;
                }
                if (address != ResourceStrings.DecodeString("", 60965)) {
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 58781), address);
                }
                // Zero is omitted, and a missing attribute reads back as zero.
                if (state.Flags != 0) {
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 59829), state.Flags.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                // The token attribute is written only when the joined text differs from the
                // default string.
                if (ranges != ResourceStrings.DecodeString("", 60965))
                    writer.WriteAttributeString(ResourceStrings.DecodeString("", 58537), ranges);
                writer.WriteEndElement();
            }
        }
    }
}
