/// <summary>
/// Evaluates a rule tree keyed by strings. It gives RuleBase an inclusive ordinal range test on a
/// child's two string limits and a linear lookup in a flat key/value array. Both constructors set
/// the entry name that RuleBase looks up in each node.
/// </summary>
internal class RangeRule : RuleBase
{
    internal RangeRule()
    {
        nameKey = ResourceStrings.DecodeString("", 60391);
    }

    internal RangeRule(PdfDictionary2 source) : base(source)
    {
        nameKey = ResourceStrings.DecodeString("", 60768);
    }

    protected override bool Matches(PdfArray limits, object value)
    {
        string text = value as string;
        if (text == null)
        {
            // Non-string lookup values are rejected before any limits are read.
            throw new System.ArgumentException(ResourceStrings.DecodeString("", 58078));
        }
        PdfString low = limits[0] as PdfString;
        PdfString high = limits[1] as PdfString;
        if (low == null || high == null)
        {
            return false;
        }
        int lower = string.Compare(low.GetText(), text, System.StringComparison.Ordinal);
        int upper = string.Compare(high.GetText(), text, System.StringComparison.Ordinal);
        // Inclusive ordinal test: with limits "a" and "m", "k" matches, as do "a" and "m"
        // themselves, while "n" and "B" fall outside under ordinal ordering.
        return lower <= 0 && upper >= 0;
    }

    protected override PdfObject Select(PdfArray entries, object value)
    {
        if (entries == null)
        {
            return null;
        }
        string text = (string)value;
        // Entries alternate key and value, so the loop steps by two and returns the value that
        // follows the first equal key.
        for (int i = 0; i < entries.Count; i += 2)
        {
            PdfString key = entries[i] as PdfString;
            if (key != null && key.GetText() == text)
            {
                return entries[i + 1];
            }
        }
        return null;
    }
}
