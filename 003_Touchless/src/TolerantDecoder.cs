/// <summary>
/// Decodes every four-row group from row 0 with no check group, writing a marker for each
/// unreadable group and setting confidence to 0.
/// </summary>
internal class TolerantDecoder : SymbolDecoder
{
    private const int MaxMisses = 2;

    public override string Decode(bool[][] array, out float confidence)
    {
        confidence = 1f;
        int misses = 0;
        string text = "";
        for (int i = 0; i < array.Length; i += 4)
        {
            string text2 = ReadSymbol(array, i);
            if (text2 == null)
            {
                text += StringTable.Get(310949);
                confidence = 0f;
                // The post-increment tolerates three misses; the fourth returns null.
                if (misses++ > MaxMisses)
                {
                    return null;
                }
            }
            else
            {
                text += text2;
            }
        }
        return text;
    }
}
