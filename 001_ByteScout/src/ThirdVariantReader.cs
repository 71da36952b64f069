/// <summary>
/// Sets backend to Backend.ChinaPost, assigns four inherited float fields bbet through bbew, and
/// reports Token.ChinaPost from GetIterator.
/// </summary>
internal class ThirdVariantReader : UpcEanReaderBase
{
    public ThirdVariantReader() : this(null) { }

    public ThirdVariantReader(IMatcher a) : base(a)
    {
        backend = Backend.ChinaPost;
        bbet = 2.2f;
        bbeu = 0.1f;
        bbev = 0.5f;
        bbew = 0.7f;
    }

    public override Token GetIterator()
    {
        return Token.ChinaPost;
    }
}
