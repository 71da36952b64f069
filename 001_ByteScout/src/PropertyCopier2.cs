/// <summary>
/// Copies a fixed list of entries from source to target, storing a clone of each value found; keys
/// absent from source leave target unchanged.
/// </summary>
internal static class PropertyCopier2
{
    internal static void CopyProperties(PdfDictionary2 source, PdfDictionary2 target)
    {
        string[] keys = { "WinAnsiEncoding", "MacRomanEncoding", "MacExpertEncoding", "Widths", "FirstChar", "LastChar", "Subtype" };
        for (int i = 0; i < keys.Length; ++i)
        {
            PdfObject value = source[keys[i]];
            if (null != value)
            {
                target.Set(keys[i], value.Clone());
            }
        }
    }
}
