/// <summary>
/// Sets backend to Backend.SecondVariant on construction and reports Token.Gtin14 from GetIterator.
/// </summary>
internal class SecondVariantReader : UpcEanReaderBase
{
    public SecondVariantReader() : this(null) { }

    public SecondVariantReader(IMatcher a) : base(a)
    {
        backend = Backend.SecondVariant;
    }

    public override Token GetIterator()
    {
        return Token.Gtin14;
    }
}
