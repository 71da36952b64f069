/// <summary>
/// Tests the first four bytes of font data, read big-endian, against fixed signature values. It
/// also scans the table directory for one tag and reads the matching table as a CmapTable.
/// </summary>
internal static class FontFileParser {
    internal static bool IsTrueTypeSignature(byte[] data) {
        uint version = (uint)new BigEndianReader(data).ReadInt32();
        return version == 65536u || version == 1953784678u;
    }

    internal static bool IsOpenTypeSignature(byte[] data) {
        bool result;
        if ((uint)new BigEndianReader(data).ReadInt32() != 1330926671u) {
            result = false;
        } else {
            result = true;
        }
        return result;
    }

    internal static CmapTable ParseTableDirectory(BigEndianReader reader) {
        // Position 4 is absolute, so the reader's earlier position does not matter. The three
        // 16-bit values after the table count are read and discarded.
        reader.Position = 4;
        ushort tableCount = (ushort)reader.ReadInt16();
        reader.ReadInt16();
        reader.ReadInt16();
        reader.ReadInt16();
        // Both stay -1 when no record's tag matches, and are then passed on to CmapTable.Read
        // unchanged.
        int offset = -1;
        int length = -1;
        for (int i = 0; i < tableCount; i = 1 + i) {
            TableRecord record = new TableRecord();
            record.ReadFrom(reader);
            if (record.Tag == StringTable.bdnr(276366)) {
                offset = (int)record.Offset;
                length = (int)record.Length;
                break;
            }
        }
        CmapTable table = new CmapTable();
        table.Read(reader, offset, length);
        return table;
    }
}
