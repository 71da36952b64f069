/// <summary>
/// Copies a fixed subset of a resource dictionary into a new one: two number arrays, cloned element
/// by element, plus one number entry and one name entry, each cloned. Keys that are absent or hold
/// another type are skipped, and all other entries are left out.
/// </summary>
internal class ResourcesConverter
{
    internal static PdfDictionary2 CopyResources(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] arrayKeys = new string[] { StringTable.Get(281940), StringTable.Get(281942) };
        for (int i = 0; i < arrayKeys.Length; i++)
        {
            PdfArray array = source[arrayKeys[i]] as PdfArray;
            if (array == null)
            {
                continue;
            }
            PdfArray copy = new PdfArray();
            for (int k = 0; k < array.Count; k++)
            {
                // Each array element is taken as a number and cloned into the new array in the
                // same order.
                PdfNumber number = array[k] as PdfNumber;
                copy.Add(number.Clone());
            }
            result.Set(arrayKeys[i], copy);
        }

        PdfNumber value = source[StringTable.Get(281936)] as PdfNumber;
        if (value != null)
        {
            result.Set(StringTable.Get(281936), value.Clone());
        }

        PdfName name = source[StringTable.Get(281938)] as PdfName;
        if (name != null)
        {
            result.Set(StringTable.Get(281938), name.Clone());
        }
        return result;
    }
}
