/*
 * Specialises FontSubsetter to map each character to a single glyph and to write a reduced font.
 * At load time it attaches parsers to a fixed list of required tables and rejects the font if any
 * of them is missing. When writing a subset, it emits only those tables from a shorter list that
 * are present in Tables, recomputing each one's length, checksum and offset.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class TrueTypeFont : FontSubsetter {
    public TrueTypeFont(byte[] fontData)
        : base(fontData, 0) {
    }

    /// <summary>
    /// Glyph index 0 is treated as "no glyph" and gives null, so RegisterText skips the character.
    /// </summary>
    public override ushort[] GetGlyphComponents(char text) {
        ushort index = CharToGlyph(text);
        if (index != 0) {
            return new ushort[] { index };
        }

        return null;
    }

    /// <summary>
    /// Writes the offset table, then one 16-byte directory record for each table present, then the
    /// table bodies in the same order. Every offset is computed before any table data is written.
    /// </summary>
    public override void WriteFontSubset(Stream stream, ushort[] glyphIndices, FontFile usedCharacters) {
        string[] tags = new string[] { 
            "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "prep" };

        WriteOffsetTable(stream, 0x4F54544F);

        byte[][] tableDatum = new byte[tags.Length][];

        // Table data starts after the 12-byte header and 16 bytes per listed tag; with 7 tags that
        // is 12 + 112 = 124.
        long offset = 12 + 16 * tags.Length;
        int count = 0;
        for (int j = 0; j < tags.Length; j++) {
            if (Tables.ContainsKey(tags[j])) {
                FontTableEntry table = Tables[tags[j]];
                byte[] data;
                // A cmap table is rebuilt from the used characters, while every other handler
                // serialises itself for the chosen glyph indices.
                if (table.Handler is CmapTable) {
                    data = (table.Handler as CmapTable).BuildTable(usedCharacters);
                } else {
                    data = table.Handler.ToBytes(glyphIndices);
                }

                tableDatum[count] = data;

                table.Length = data.Length;
                // These values overwrite the shared entry in Tables, so the parsed length,
                // checksum and offset are replaced once a subset has been written.
                table.Checksum = ComputeChecksum(data);

                table.Offset = offset;
                table.WriteTo(stream);

                offset += data.Length;
                count++;
            }
        }

        // Table bodies go out in the same order as their records; unfilled slots at the end stay
        // null and are skipped.
        for (int j = 0; j < tableDatum.Length; j++) {
            byte[] data = tableDatum[j];

            if (data != null) {
                stream.Write(data, 0, data.Length);
            }
        }
    }

    /// <summary>
    /// Looks up each required tag in the parsed directory and throws FontFormatException if one is
    /// missing. It then attaches the matching handler, parses the table bytes at an offset relative
    /// to baseOffset and registers the entry in Tables.
    /// </summary>
    protected override void LoadTables(List<FontTableEntry> tables, ByteScanner scanner, long baseOffset) {
        string[] tags = new string[] {
            ResourceStrings.Decode("", 63001), ResourceStrings.Decode("", 61965),
            ResourceStrings.Decode("", 63187), ResourceStrings.Decode("", 62175),
            ResourceStrings.Decode("", 63156), ResourceStrings.Decode("", 61863),
            ResourceStrings.Decode("", 57946), ResourceStrings.Decode("", 59230) };

        for (int i = 0; i < tags.Length; i++) {
            int index = IndexOfTable(tables, tags[i]);
            if (index == -1) {
                throw new FontFormatException();
            }

            FontTableEntry table = tables[index];
            string tag = tags[i];
            if (tag == tags[0]) {
                table.Handler = new FontDataTable();
            } else if (tag == tags[1]) {
                table.Handler = new HeadTable();
            } else if (tag == tags[2]) {
                table.Handler = new HheaTable();
            } else if (tag == tags[3]) {
                table.Handler = new FontHeader();
            } else if (tag == tags[4]) {
                table.Handler = new CmapTable();
            } else if (tag == tags[5]) {
                // This relies on the entries for tags[3] and tags[2] already being in Tables,
                // which holds because both come earlier in the tag list.
                ushort version = (Tables[tags[3]].Handler as FontHeader).Version;
                ushort numberOfHMetrics = (Tables[tags[2]].Handler as HheaTable).NumberOfHMetrics;
                table.Handler = new HorizontalMetricsTable(numberOfHMetrics, version);
            } else if (tag == tags[6]) {
                table.Handler = new NameTable3();
            } else if (tag == tags[7]) {
                table.Handler = new BoundingTable();
            }

            // The file offset is turned into a position relative to baseOffset; for example,
            // offset 300 with a base of 12 reads from 288.
            table.Handler.Read(scanner, (int)(table.Offset - baseOffset), (int)table.Length);
            Tables.Add(tags[i], table);
        }
    }
}
