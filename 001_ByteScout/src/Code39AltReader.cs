/// <summary>
/// Row reader for Code 39; each pixel row is handed on to ZXing.Net's reader.
/// </summary>
internal class Code39AltReader : DecoderBase
{
    private readonly ZXing.OneD.OneDReader reader = new ZXing.OneD.Code39Reader(false, false);

    public Code39AltReader() : this(null) { }

    public Code39AltReader(IMatcher matcher) : base(matcher)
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
