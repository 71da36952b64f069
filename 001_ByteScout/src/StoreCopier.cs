/// <summary>
/// Builds a new dictionary holding clones of up to four entries from the source: two kept only when
/// boolean, one only when a name, and one of any type. Absent or differently typed entries are
/// skipped, and no other source entries are copied.
/// </summary>
internal class StoreCopier
{

    internal static PdfDictionary2 CloneStore(PdfDictionary2 srcDict)
    {

        PdfDictionary2 retDict = new PdfDictionary2();

        PdfBoolean kids = srcDict[ResourceStrings.DecodeString("", 63124)] as PdfBoolean;

        if (kids != null)
        {

            retDict.Set(ResourceStrings.DecodeString("", 63124), kids.Clone());
        }

        PdfBoolean first = srcDict[ResourceStrings.DecodeString("", 60632)] as PdfBoolean;

        if (first != null)
            retDict.Set(ResourceStrings.DecodeString("", 60632), first.Clone());

        PdfName count = srcDict[ResourceStrings.DecodeString("", 59982)] as PdfName;

        if (count != null)
            retDict.Set(ResourceStrings.DecodeString("", 59982), count.Clone());

        PdfObject dest = srcDict[ResourceStrings.DecodeString("", 57427)];

        if (dest != null)
            retDict.Set(ResourceStrings.DecodeString("", 57427), dest.Clone());

        return retDict;
    }

}
