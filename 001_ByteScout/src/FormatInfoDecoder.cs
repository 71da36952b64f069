using System.Collections;

// Stand-in for the missing Data Matrix ECC 000-140 codeword decoder: it decodes nothing.
// Decode leaves IsValid false, so QrSymbolReader takes its "not decodable" path and returns no segment;
// Data stays null.
internal class FormatInfoDecoder
{
    public FormatInfoDecoder(BitArray bits)
    {
    }

    public bool IsValid { get; private set; }

    public BitArray Data { get; private set; }

    public void Decode()
    {
        IsValid = false;
    }
}
