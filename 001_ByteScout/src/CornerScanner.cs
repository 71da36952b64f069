/// <summary>
/// Reader for the Dutch KIX code: the characters of the Royal Mail code, four bars each, with no
/// start or stop bar and no check character.
/// </summary>
internal class CornerScanner : ArcScanner
{
    public override Token GetIterator()
    {
        return Token.RoyalMailKIX;
    }

    protected override bool IsValidCount(int count)
    {
        return count >= 8 && count % 4 == 0;
    }

    public override string Serialize(bool[][] bars, out float confidence)
    {
        string text = ReadCharacters(bars, 0, bars.Length);
        confidence = text == null ? 0f : 1f;
        return text;
    }
}
