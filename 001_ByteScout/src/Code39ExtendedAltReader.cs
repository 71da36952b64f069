/// <summary>
/// Row reader for Code 39 with the full ASCII (extended) character set; each pixel row is handed on to ZXing.Net's reader.
/// </summary>
internal class Code39ExtendedAltReader : DecoderBase
{
    private readonly ZXing.OneD.OneDReader reader = new ZXing.OneD.Code39Reader(false, true);

    public Code39ExtendedAltReader() : this(null) { }

    public Code39ExtendedAltReader(IMatcher matcher) : base(matcher)
    {
    }

    public override Token GetIterator()
    {
        return Token.Code39;
    }

    public override DecodeResult[] DecodeRow(int row, BitRow bits)
    {
        DecodeResult result = ZXingRowBridge.ReadRow(reader, row, bits, GetIterator(), null);
        return result == null ? null : new DecodeResult[] { result };
    }
}
