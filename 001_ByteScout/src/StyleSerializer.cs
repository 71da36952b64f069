/// <summary>
/// Copies a fixed subset of a style dictionary into a new one under the original keys: two number
/// arrays rebuilt element by element, plus one number entry and one name entry. Every other entry
/// is dropped.
/// </summary>
internal class StyleSerializer
{
    internal static PdfDictionary2 SerializeStyle(PdfDictionary2 source)
    {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[] {ResourceStrings.DecodeString("", 57861), ResourceStrings.DecodeString("", 58672)};
        for (int keyIndex = 0; keyIndex >= 0 && keyIndex < keys.Length; keyIndex++)
        {
            PdfArray found = source[keys[keyIndex]] as PdfArray;
            if (found != null)
            {
                PdfArray array = found;
                if (array != null)
                {
                    // A new PdfArray receives a Clone of each element, so result does not hold the
                    // array object from source.
                    PdfArray copy = new PdfArray();
                    for (int k = 0; k >= 0 && k < array.Count; k++)
                    {
                        PdfNumber item = array[k] as PdfNumber;
                        {
                            PdfNumber number = item;
                            copy.Add(number.Clone());
                        }
                    }

                    result.Set(keys[keyIndex], copy);
                }
            }
        }

        // Scalar entries are kept only when present with the expected type; otherwise the key is
        // absent from result.
        PdfNumber numberEntry = source[ResourceStrings.DecodeString("", 60363)] as PdfNumber;
        if (numberEntry != null)
        {
            result.Set(ResourceStrings.DecodeString("", 60363), numberEntry.Clone());
        }

        PdfName nameEntry = source[ResourceStrings.DecodeString("", 61265)] as PdfName;
        if (nameEntry != null)
        {
            result.Set(ResourceStrings.DecodeString("", 61265), nameEntry.Clone());
        }

        return result;
    }

    public StyleSerializer()
    {
    }
}
