internal class RawFontTable : FontTable {
    private byte[] data;

    public override void __n9edac098bcec1243e2ca9664(BigEndianReader reader, int offset, int length) {
        if (length < 0 || offset <= 0 || offset >= reader.Length || length > reader.Length - offset) {
            throw new CacheErrorNine();
        }
        reader.bkqd = offset;
        this.data = new byte[length];
        reader.awlu(this.data);
    }

    public override byte[] GetGlyphData(ushort[] glyphIds) {
        return this.data;
    }
}
