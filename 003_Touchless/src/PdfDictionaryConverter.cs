/// <summary>
/// Builds a new dictionary that holds only four fixed keys from the source, each copied through
/// ResourcesConverter.CopyResources and only when its value is a dictionary; every other entry is
/// left out.
/// </summary>
internal class PdfDictionaryConverter
{
    internal static PdfDictionary2 CopyDictionary(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[] { StringTable.Get(281972), StringTable.Get(281932), StringTable.Get(281925), StringTable.Get(281949) };
        for (int i = 0; i < keys.Length; i++)
        {
            PdfDictionary2 entry = source[keys[i]] as PdfDictionary2;
            if (entry != null)
            {
                result.Set(keys[i], ResourcesConverter.CopyResources(entry));
            }
        }
        return result;
    }
}
