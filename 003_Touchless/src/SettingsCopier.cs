/// <summary>
/// Builds a new dictionary from selected source entries, each kind handled differently. /Max is
/// always set to the name /Max, and eight keys are cloned whatever their type. /DecodeParms,
/// /Color, /FontDesc and /V go through their own copiers. Five keys are rebuilt as arrays of cloned
/// numbers, and /DP is cloned as a stream or as an array that keeps only its streams. Entries that
/// are missing, or of a type not handled, are left out.
/// </summary>
internal class SettingsCopier
{
    internal static PdfDictionary2 CopySettings(PdfDictionary2 source)
    {
        PdfDictionary2 toReturn = new PdfDictionary2();
        toReturn.Set("/Max", new PdfName("/Max"));
        string[] array = new string[]
            {
                "/FrF",
                "/MaxLen",
                "/Rotation",
                "/StemV",
                "/Widths",
                "/FontBBox",
                "/Length1",
                "/Subtype"
            };
        for (int i = 0; i < array.Length; i++)
        {
            PdfObject value = source[array[i]];
            if (value != null)
            {
                toReturn.Set(array[i], value.Clone());
            }
        }
        var iApDct = source["/DecodeParms"] as PdfDictionary2;
        if (iApDct != null)
        {
            toReturn.Set("/DecodeParms", DictionaryCopier.CopyDictionary(iApDct));
        }
        string[] array2 = new string[]
        {
                "/F",
                "/FT",
                "/DA",
                "/Kids",
                "/Type"
        };
        for (int j = 0; j < array2.Length; j++)
        {
            var array3 = source[array2[j]] as PdfArray;
            if (array3 != null)
            {
                PdfArray copy = new PdfArray();
                for (int k = 0; k < array3.Count; k++)
                {
                    // Every element must be a PdfNumber. Any other element makes the cast give
                    // null, and the Clone call then throws NullReferenceException.
                    var number = array3[k] as PdfNumber;
                    copy.Add(number.Clone());
                }
                toReturn.Set(array2[j], copy);
            }
        }
        var iApDct2 = source["/Color"] as PdfDictionary2;
        if (iApDct2 != null)
        {
            toReturn.Set("/Color", PdfDictionaryConverter.CopyDictionary(iApDct2));
        }
        PdfObject dpEntry = source["/DP"];
        if (dpEntry != null)
        {
            PdfObject dpCopy = null;
            if (dpEntry is PdfStream2)
            {
                dpCopy = dpEntry.Clone();
            }
            else if (dpEntry is PdfArray)
            {
                // Elements that are not streams are dropped. For example, [stream, number, stream]
                // becomes a two-element array.
                dpCopy = new PdfArray();
                for (int l = 0; l < (dpEntry as PdfArray).Count; l++)
                {
                    var stream = (dpEntry as PdfArray)[l] as PdfStream2;
                    if (stream != null)
                    {
                        (dpCopy as PdfArray).Add(stream.Clone());
                    }
                }
            }
            toReturn.Set("/DP", dpCopy);
        }
        var iApDct3 = source["/FontDesc"] as PdfDictionary2;
        if (iApDct3 != null)
        {
            toReturn.Set("/FontDesc", PropertyCloner.CloneProperties(iApDct3));
        }
        var iApDct4 = source["/OCProperties"] as PdfStream2;
        if (iApDct4 != null)
        {
            // Stores the same stream instance, not a copy, so changes to it show in both
            // dictionaries.
            toReturn.Set("/OCProperties", iApDct4);
        }
        var iApDct5 = source["/V"] as PdfDictionary2;
        if (iApDct5 != null)
        {
            toReturn.Set("/V", OptionsCopier.CopyOptions(iApDct5));
        }
        return toReturn;
    }
}
