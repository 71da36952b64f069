/// <summary>
/// Wraps a dictionary object.
/// </summary>
internal class DictionaryHolder
{
    private readonly PdfDictionary2 _tag;

    internal PdfDictionary2 Properties
    {
        get { return _tag; }
    }

    /// <summary>
    /// Starts a new dictionary holding one string entry, with both its key and its text taken from
    /// ResourceStrings.
    /// </summary>
    public DictionaryHolder()
    {
        _tag = new PdfDictionary2();
        _tag.Set(ResourceStrings.DecodeString("", 59648), new PdfString(ResourceStrings.DecodeString("", 57707)));
    }

    /// <summary>
    /// Wraps the given dictionary itself, without adding that entry.
    /// </summary>
    internal DictionaryHolder(PdfDictionary2 tag)
    {
        _tag = tag;
    }
}
