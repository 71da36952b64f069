/// <summary>
/// Reads the three big-endian header fields shared by cmap subtables and maps every code to glyph
/// 0. Format subclasses extend the read and override the lookup.
/// </summary>
internal class CmapSubtable {
    private ushort format;
    private ushort length;
    private ushort language;

    public virtual void ReadSubtableHeader(BigEndianReader reader) {
        this.format = (ushort)reader.ReadInt16();
        this.length = (ushort)reader.ReadInt16();
        this.language = (ushort)reader.ReadInt16();
    }

    public virtual ushort GetGlyphIndex(ushort code) {
        return 0;
    }
}
