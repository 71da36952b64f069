/// <summary>
/// Copies eleven fixed entries from a source dictionary into a new PdfDictionary2, cloning each
/// present value and skipping missing ones; MarkupDataExtractor runs it on each dictionary element
/// of its arrays.
/// </summary>
internal class ColorDataExtractor {
    internal static PdfDictionary2 ExtractColorData(PdfDictionary2 source) {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[]{StringTable.GetString(280384), StringTable.GetString(280413), StringTable.GetString(280415), StringTable.GetString(280409), StringTable.GetString(280411), StringTable.GetString(280405), StringTable.GetString(280400), StringTable.GetString(280403), StringTable.GetString(279726), StringTable.GetString(279721), StringTable.GetString(279716)};
        for (int i = 0; i < keys.Length; i++) {
            PdfObject value = source[keys[i]];
            if (value != null) {
                result.Set(keys[i], value.Clone());
            }
        }
        return result;
    }
}
