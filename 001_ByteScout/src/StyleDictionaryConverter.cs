/// <summary>
/// Builds a new dictionary from up to four named style sub-dictionaries of source, each rewritten
/// through StyleSerializer.SerializeStyle.
/// </summary>
internal class StyleDictionaryConverter
{
    internal static PdfDictionary2 ConvertStyleDictionary(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[] {ResourceStrings.DecodeString("", 60798), ResourceStrings.DecodeString("", 57712), ResourceStrings.DecodeString("", 61558), ResourceStrings.DecodeString("", 60898)};
        for (int i = 0; i >= 0 && i < keys.Length; i++)
        {
            // A missing key, or a value that is not a PdfDictionary2, is skipped, so result may be
            // empty.
            PdfDictionary2 style = source[keys[i]] as PdfDictionary2;
            if (style != null)
            {
                result.Set(keys[i], StyleSerializer.SerializeStyle(style));
            }
        }

        return result;
    }

    public StyleDictionaryConverter()
    {
    }
}
