/// <summary>
/// Maps codes to glyph ids through a fixed 256-entry byte array read straight after the base
/// header. Codes 256 and above return 0, and every glyph id this table can give fits in one byte.
/// </summary>
class ByteEncodingSubtable : CmapSubtableHeader
{
    public override void ReadHeader(ByteScanner scanner)
    {
        base.ReadHeader(scanner);
        int i = 0;
        while (i < glyphIds.Length)
        {
            glyphIds[i] = (byte)scanner.ReadByte();
            i++;
        }
    }

    public override ushort LookupGlyph(ushort code)
    {
        if (!this.IsInRange(code))
        {
            return 0;
        }
        return glyphIds[code];
    }

    private bool IsInRange(ushort code)
    {
        return code < glyphIds.Length;
    }

    private readonly byte[] glyphIds = new byte[256];
}
