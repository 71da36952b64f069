/// <summary>
/// cmap subtable format 4 (segment mapping to delta values): segments of codes, each mapped
/// through an id delta or through the glyph id array.
/// </summary>
internal class CmapFormat4Subtable : CmapSubtable
{
    private ushort[] endCodes = new ushort[0];
    private ushort[] startCodes = new ushort[0];
    private short[] idDeltas = new short[0];
    private ushort[] idRangeOffsets = new ushort[0];
    private ushort[] glyphIds = new ushort[0];

    public override void ReadSubtableHeader(BigEndianReader reader) {
        int start = reader.Position;
        base.ReadSubtableHeader(reader);
        reader.Position = start + 2;
        int length = (ushort)reader.ReadInt16();
        reader.Position = start + 6;
        int segmentCount = (ushort)reader.ReadInt16() / 2;
        // searchRange, entrySelector and rangeShift only speed up a binary search.
        reader.ReadInt16();
        reader.ReadInt16();
        reader.ReadInt16();
        this.endCodes = new ushort[segmentCount];
        this.startCodes = new ushort[segmentCount];
        this.idDeltas = new short[segmentCount];
        this.idRangeOffsets = new ushort[segmentCount];
        for (int i = 0; i < segmentCount; i++) {
            this.endCodes[i] = (ushort)reader.ReadInt16();
        }
        reader.ReadInt16();
        for (int i = 0; i < segmentCount; i++) {
            this.startCodes[i] = (ushort)reader.ReadInt16();
        }
        for (int i = 0; i < segmentCount; i++) {
            this.idDeltas[i] = reader.ReadInt16();
        }
        for (int i = 0; i < segmentCount; i++) {
            this.idRangeOffsets[i] = (ushort)reader.ReadInt16();
        }
        // The glyph id array fills the rest of the subtable: 16 header bytes and four arrays of
        // segmentCount words come before it.
        int glyphCount = (length - 16 - 8 * segmentCount) / 2;
        if (glyphCount < 0) {
            glyphCount = 0;
        }
        this.glyphIds = new ushort[glyphCount];
        for (int i = 0; i < glyphCount; i++) {
            this.glyphIds[i] = (ushort)reader.ReadInt16();
        }
    }

    /// <summary>
    /// 0 (the missing glyph) for a code in no segment. With a range offset of 0 the glyph is code
    /// + idDelta modulo 65536; otherwise the glyph array entry the offset points at, plus idDelta
    /// when it is not 0.
    /// </summary>
    public override ushort GetGlyphIndex(ushort code) {
        for (int i = 0; i < this.endCodes.Length; i++) {
            if (code > this.endCodes[i]) {
                continue;
            }
            if (code < this.startCodes[i]) {
                return 0;
            }
            if (this.idRangeOffsets[i] == 0) {
                return (ushort)(code + this.idDeltas[i]);
            }
            // The offset counts bytes from this segment's idRangeOffset word; the words after the
            // idRangeOffset array start the glyph id array.
            int index = this.idRangeOffsets[i] / 2 + (code - this.startCodes[i]) - (this.endCodes.Length - i);
            if (index < 0 || index >= this.glyphIds.Length) {
                return 0;
            }
            ushort glyph = this.glyphIds[index];
            if (glyph == 0) {
                return 0;
            }
            return (ushort)(glyph + this.idDeltas[i]);
        }
        return 0;
    }
}
