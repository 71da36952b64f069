/// <summary>
/// Reads a cmap subtable that stores a fixed 256-entry table of one-byte glyph ids after the shared
/// header. Codes 0 to 255 map to their entry, and every larger code maps to glyph 0.
/// </summary>
internal class ByteCmapSubtable : CmapSubtable {
    private readonly byte[] glyphIds = new byte[256];

    public override void ReadSubtableHeader(BigEndianReader reader) {
        base.ReadSubtableHeader(reader);
        for (int i = 0; i < this.glyphIds.Length; i = 1 + i) {
            this.glyphIds[i] = (byte)reader.ReadByte();
        }
    }

    public override ushort GetGlyphIndex(ushort code) {
        if (!this.IsInRange(code)) {
            return 0;
        }
        return this.glyphIds[code];
    }

    private bool IsInRange(ushort code) {
        return (code < this.glyphIds.Length);
    }
}
