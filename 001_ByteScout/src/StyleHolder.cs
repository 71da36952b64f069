/// <summary>
/// Holds a style dictionary and, on first access to RangeStyleCache, builds a RangeRule from one of
/// its sub-dictionaries.
/// </summary>
internal class StyleHolder
{
    private readonly PdfDictionary2 dictionary;

    private RangeRule rangeStyleCache;

    internal RangeRule RangeStyleCache
    {
        get
        {
            if (rangeStyleCache == null)
            {
                LoadRangeStyleCache();
            }
            return rangeStyleCache;
        }
    }

    internal StyleHolder()
    {
        dictionary = new PdfDictionary2();
    }

    internal StyleHolder(PdfDictionary2 source)
    {
        dictionary = source;
    }

    private void LoadRangeStyleCache()
    {
        PdfDictionary2 entry = dictionary[ResourceStrings.DecodeString("", 60829)] as PdfDictionary2;
        // When the sub-dictionary is absent, the rule is built without a property bag, so its
        // Evaluate returns null.
        rangeStyleCache = ((entry == null) ? new RangeRule() : new RangeRule(entry));
    }
}
