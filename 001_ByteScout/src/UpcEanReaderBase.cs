/// <summary>
/// Row reader for Interleaved 2 of 5 and the symbols built on it; backend picks which. Each pixel row
/// is handed on to ZXing.Net's ITF reader: Interleaved2of5 takes any length that reader allows,
/// FirstVariant (ITF-14) and SecondVariant (GTIN-14) need 14 digits with a right GS1 check digit.
/// ChinaPost has no reader here, so such a backend reads nothing.
/// </summary>
internal class UpcEanReaderBase : DecoderBase
{
    protected Backend backend = Backend.Interleaved2of5;

    /// <summary>
    /// Width ratio tolerances a subclass sets for its symbol. ZXing's ITF reader applies its own
    /// tolerances, so these are kept only as the subclass's settings.
    /// </summary>
    protected float bbet;
    protected float bbeu;
    protected float bbev;
    protected float bbew;

    private readonly ZXing.OneD.ITFReader reader = new ZXing.OneD.ITFReader();

    public UpcEanReaderBase() : this(null) { }

    public UpcEanReaderBase(IMatcher a) : base(a)
    {
    }

    public override Token GetIterator()
    {
        return Token.Interleaved2of5;
    }

    public override DecodeResult[] DecodeRow(int row, BitRow bits)
    {
        if (backend == Backend.ChinaPost)
            return null;
        DecodeResult result = ZXingRowBridge.ReadRow(reader, row, bits, GetIterator(), Validate);
        return result == null ? null : new DecodeResult[] { result };
    }

    /// <summary>
    /// The text as read, or null when the backend needs 14 digits with a GS1 check digit and the
    /// text is not so: the first 13 digits weigh 3 and 1 by turns from the left, and the check
    /// digit brings the sum to a multiple of 10.
    /// </summary>
    private string Validate(string text)
    {
        if (backend != Backend.FirstVariant && backend != Backend.SecondVariant)
            return text;
        if (text.Length != 14)
            return null;
        int sum = 0;
        for (int i = 0; i < 13; i++)
        {
            sum += (text[i] - '0') * (i % 2 == 0 ? 3 : 1);
        }
        return (10 - sum % 10) % 10 == text[13] - '0' ? text : null;
    }
}
