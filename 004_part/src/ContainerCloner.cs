/// <summary>
/// Copies up to four entries from a source PdfDictionary into a new one, using keys fetched from
/// StringLookup by numeric id. Two entries are copied only when they are PdfBool values and one
/// only when it is a PdfName, while the fourth is copied whatever its type. Each copied value is
/// cloned, and an entry whose lookup yields null or another type is left out.
/// </summary>
internal class ContainerCloner {
    internal static PdfDictionary CloneContainer(PdfDictionary source)
    {
        PdfDictionary result = new PdfDictionary(); 
        PdfBool first = source[StringLookup.GetString("", 58979)] as PdfBool; 
        if (first != null)
        {
            result.Set(StringLookup.GetString("", 58979), first.Clone());
        }
        PdfBool second = source[StringLookup.GetString("", 59227)] as PdfBool; 
        if (second != null)
        {
            result.Set(StringLookup.GetString("", 59227), second.Clone());
        }
        PdfName name = source[StringLookup.GetString("", 61313)] as PdfName;
        if (name != null)
        {
            result.Set(StringLookup.GetString("", 61313), name.Clone());
        }
        PdfObject value = source[StringLookup.GetString("", 60775)];
        if (value != null)
        {
            result.Set(StringLookup.GetString("", 60775), value.Clone());
        }
        return result;
    }
}
