/// <summary>
/// Reads one encoding record (platform id, encoding id and offset), loads the subtable it points
/// to, and answers glyph lookups through that subtable. ReadSubtable puts the reader back where the
/// record ended, so records can be read one after another.
/// </summary>
internal class CmapEncodingRecord {
    private ushort platformId;
    private ushort encodingId;
    private uint offset;
    private CmapSubtable subtable;

    public ushort PlatformId {
        get {
            return this.platformId;
        }
    }

    public ushort EncodingId {
        get {
            return this.encodingId;
        }
    }

    public void ReadSubtable(BigEndianReader reader, long tableStart) {
        this.platformId = (ushort)reader.ReadInt16();
        this.encodingId = (ushort)reader.ReadInt16();
        this.offset = (uint)reader.ReadInt32();
        int position = reader.Position;
        // The offset is relative to tableStart. For example, a table start of 100 and an offset of
        // 20 put the subtable at 120.
        reader.Position = (int)(tableStart + (long)((ulong)this.offset));
        this.subtable = new CmapSubtable();
        int format = (ushort)reader.ReadInt16();
        // Rewinds over the peeked format so the subtable's own header read sees it again. Formats
        // other than 0, 4 and 6 keep the base subtable, which maps every code to 0.
        reader.Position -= 2;
        if (format != 0) {
            if (format != 4) {
                if (format == 6) {
                    this.subtable = new CmapFormat6Subtable();
                }
            } else {
                this.subtable = new CmapFormat4Subtable();
            }
        } else {
            this.subtable = new ByteCmapSubtable();
        }
        if (this.subtable != null) {
            this.subtable.ReadSubtableHeader(reader);
        }
        reader.Position = position;
    }

    public ushort GetGlyphIndex(ushort code) {
        ushort result;
        if (this.subtable == null) {
            result = 0;
        } else {
            result = this.subtable.GetGlyphIndex(code);
        }
        return result;
    }
}
