/// <summary>
/// Builds a new dictionary from clones of selected entries of source. Seven fixed keys are copied
/// only when their value is itself a dictionary, and /Filter only when it is an array.
/// </summary>
internal class DictionaryCopier
{
    internal static PdfDictionary2 CopyDictionary(PdfDictionary2 source)
    {
        PdfDictionary2 toReturn = new PdfDictionary2();
        string[] array = new string[]
        {
            "/EarlyChange",
            "/K",
            "/BlackIs1",
            "/Colors",
            "/Columns",
            "/Predictor",
            "/DecodeParms"
        };
        for (int i = 0; i < array.Length; i++)
        {
            // A value of any other type under these keys, such as a name or number, is silently
            // dropped.
            var dictionary = source[array[i]] as PdfDictionary2;
            if (dictionary != null)
            {
                toReturn.Set(array[i], dictionary.Clone());
            }
        }
        var filter = source["/Filter"] as PdfArray;
        if (filter != null)
        {
            toReturn.Set("/Filter", filter.Clone());
        }
        return toReturn;
    }
}
