/// <summary>
/// Sets backend to Backend.FirstVariant on construction and reports Token.Itf14 from GetIterator.
/// </summary>
internal class FirstVariantReader : UpcEanReaderBase
{
    public FirstVariantReader() : this(null) { }

    public FirstVariantReader(IMatcher a) : base(a)
    {
        backend = Backend.FirstVariant;
    }

    public override Token GetIterator()
    {
        return Token.Itf14;
    }
}
