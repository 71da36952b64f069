/// <summary>
/// Row reader for Code 128 (the GS1-128 form included); each pixel row is handed on to ZXing.Net's reader.
/// </summary>
internal class Code128AltReader : DecoderBase
{
    private readonly ZXing.OneD.OneDReader reader = new ZXing.OneD.Code128Reader();

    public Code128AltReader() : this(null) { }

    public Code128AltReader(IMatcher matcher) : base(matcher)
    {
    }

    public override Token GetIterator()
    {
        return Token.Code128;
    }

    public override DecodeResult[] DecodeRow(int row, BitRow bits)
    {
        DecodeResult result = ZXingRowBridge.ReadRow(reader, row, bits, GetIterator(), null);
        return result == null ? null : new DecodeResult[] { result };
    }
}
