/// <summary>
/// Reader for MicroPDF417. Neither this library nor ZXing.Net holds a MicroPDF417 decoder, so
/// this reader finds no symbols: a scan that selects MicroPDF417 with other types still reads
/// the others.
/// </summary>
internal class MicroPdfReader : ShapeProvider
{
    public override Token GetIterator()
    {
        return Token.PDF417;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return new DecodeResult[0];
    }
}
