/// <summary>
/// Copies a byte range into memory after checking that its offset is positive and that it fits
/// within the reader. GetGlyphData returns that whole copy whatever ids are requested.
/// </summary>
internal class RawFontTable : FontTable {
    private byte[] data;

    public override void Read(BigEndianReader reader, int offset, int length) {
        if (length < 0 || offset <= 0 || offset >= reader.Length || length > reader.Length - offset) {
            throw new CacheErrorNine();
        }
        reader.Position = offset;
        this.data = new byte[length];
        reader.ReadBytes(this.data);
    }

    public override byte[] GetGlyphData(ushort[] glyphIds) {
        return this.data;
    }
}
