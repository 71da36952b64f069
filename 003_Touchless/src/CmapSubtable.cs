internal class CmapSubtable {
    private ushort format;
    private ushort length;
    private ushort language;

    public virtual void ReadSubtableHeader(BigEndianReader reader) {
        this.format = (ushort)reader.awlw();
        this.length = (ushort)reader.awlw();
        this.language = (ushort)reader.awlw();
    }

    public virtual ushort GetGlyphIndex(ushort code) {
        return (ushort)0;
    }
}
