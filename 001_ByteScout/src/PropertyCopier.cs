/// <summary>
/// Builds a new dictionary from a source by cloning up to ten listed entries and rebuilding one
/// child dictionary through ReencodeStreams. ReencodeStreams keeps only the stream values found
/// under three keys, or inside dictionaries under those keys, and passes each one through
/// PageTemplate.ReencodeContent. Non-stream entries inside those nested dictionaries are dropped.
/// </summary>
internal static class PropertyCopier
{
    internal static PdfDictionary2 ExtractProperties(PdfDictionary2 root)
    {
        var array = new PdfDictionary2();

        // Copy attributes:
        string[] keys = new string[] { ResourceStrings.DecodeString("", 60493), ResourceStrings.DecodeString("", 59155), ResourceStrings.DecodeString("", 57680), ResourceStrings.DecodeString("", 63508), ResourceStrings.DecodeString("", 57727), ResourceStrings.DecodeString("", 58300), ResourceStrings.DecodeString("", 60085), ResourceStrings.DecodeString("", 57836), ResourceStrings.DecodeString("", 62437), ResourceStrings.DecodeString("", 62466) };

        for (int i = 0; i < keys.Length; i++)
        {
            // Keys missing from the source are left out instead of being set to null.
            var val = root[keys[i]];

            if (val != null)
            {
                array.Set(keys[i], val.Clone());
            }
        }

        // Clone children:
        var child = root[ResourceStrings.DecodeString("", 62212)] as PdfDictionary2;

        if (child != null)
        {
            array.Set(ResourceStrings.DecodeString("", 62212), ReencodeStreams(child));
        }

        return array;
    }

    private static PdfDictionary2 ReencodeStreams(PdfDictionary2 root)
    {
        var array = new PdfDictionary2();

        string[] keys = new string[] { ResourceStrings.DecodeString("", 57707), ResourceStrings.DecodeString("", 59786), ResourceStrings.DecodeString("", 60629) };

        for (int i = 0; i < keys.Length; i++)
        {
            var val = root[keys[i]];

            // Values that are neither streams nor dictionaries are not carried over.
            if (val is PdfStream)
            {
                array.Set(keys[i], PageTemplate.ReencodeContent((val as PdfStream)));
            }
            else if (val is PdfDictionary2)
            {
                var ary = new PdfDictionary2();

                foreach (var key in (val as PdfDictionary2).GetKeys())
                {
                    if ((val as PdfDictionary2)[key] is PdfStream)
                    {
                        ary.Set(key, PageTemplate.ReencodeContent(((val as PdfDictionary2)[key] as PdfStream)));
                    }
                }

                array.Set(keys[i], ary);
            }
        }

        return array;
    }
}
