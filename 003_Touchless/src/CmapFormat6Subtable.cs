/// <summary>
/// cmap subtable format 6 (trimmed table mapping): one dense range of codes starting at
/// firstCode.
/// </summary>
internal class CmapFormat6Subtable : CmapSubtable
{
    private ushort firstCode;
    private ushort[] glyphIds = new ushort[0];

    public override void ReadSubtableHeader(BigEndianReader reader) {
        base.ReadSubtableHeader(reader);
        this.firstCode = (ushort)reader.ReadInt16();
        int count = (ushort)reader.ReadInt16();
        this.glyphIds = new ushort[count];
        for (int i = 0; i < count; i++) {
            this.glyphIds[i] = (ushort)reader.ReadInt16();
        }
    }

    /// <summary>
    /// 0 (the missing glyph) for a code outside the range.
    /// </summary>
    public override ushort GetGlyphIndex(ushort code) {
        int index = code - this.firstCode;
        if (index < 0 || index >= this.glyphIds.Length) {
            return 0;
        }
        return this.glyphIds[index];
    }
}
