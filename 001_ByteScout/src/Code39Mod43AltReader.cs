/// <summary>
/// Row reader for Code 39 with its modulo 43 check character; each pixel row is handed on to ZXing.Net's reader.
/// </summary>
internal class Code39Mod43AltReader : DecoderBase
{
    private readonly ZXing.OneD.OneDReader reader = new ZXing.OneD.Code39Reader(true, false);

    public Code39Mod43AltReader() : this(null) { }

    public Code39Mod43AltReader(IMatcher matcher) : base(matcher)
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
