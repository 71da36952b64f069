/// <summary>
/// Row reader for Codabar; each pixel row is handed on to ZXing.Net's reader.
/// </summary>
internal class CodabarReader : DecoderBase
{
    private readonly ZXing.OneD.OneDReader reader = new ZXing.OneD.CodaBarReader();

    public CodabarReader() : this(null) { }

    public CodabarReader(IMatcher matcher) : base(matcher)
    {
    }

    public override Token GetIterator()
    {
        return Token.Codabar;
    }

    public override DecodeResult[] DecodeRow(int row, BitRow bits)
    {
        DecodeResult result = ZXingRowBridge.ReadRow(reader, row, bits, GetIterator(), null);
        return result == null ? null : new DecodeResult[] { result };
    }
}
