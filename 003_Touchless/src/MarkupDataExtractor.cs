/// <summary>
/// Builds a new PdfDictionary2 from a source. Five plain entries are cloned when present. Under six
/// array keys, each dictionary element is reduced by ColorDataExtractor.ExtractColorData into a
/// fresh array.
/// </summary>
internal class MarkupDataExtractor {
    internal static PdfDictionary2 ExtractMarkupData(PdfDictionary2 source) {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[]{StringTable.GetString(280423), StringTable.GetString(280444), StringTable.GetString(280436), StringTable.GetString(280438), StringTable.GetString(280434)};
        for (int i = 0; i < keys.Length; i++) {
            PdfObject value = source[keys[i]];
            if (value != null) {
                result.Set(keys[i], value.Clone());
            }
        }
        string[] arrayKeys = new string[]{StringTable.GetString(280396), StringTable.GetString(280398), StringTable.GetString(280392), StringTable.GetString(280394), StringTable.GetString(280388), StringTable.GetString(280390)};
        for (int i = 0; i < arrayKeys.Length; i++) {
            PdfArray array = source[arrayKeys[i]] as PdfArray;
            if (array == null) {
                continue;
            }
            PdfArray copy = new PdfArray();
            for (int n = 0; n < array.Count; n++) {
                PdfDictionary2 item = array[n] as PdfDictionary2;
                // Non-dictionary elements are dropped, so [dict, 5, dict] becomes a two-element
                // array; an array with no dictionaries still yields an empty array under its key.
                if (item != null) {
                    copy.Add(ColorDataExtractor.ExtractColorData(item));
                }
            }
            result.Set(arrayKeys[i], copy);
        }
        return result;
    }
}
