/// <summary>
/// Holds a PdfDictionary2, creating an empty one by default, and hands that same instance back from
/// GetDictionary.
/// </summary>
internal class DictionaryWrapper
{
	private readonly PdfDictionary2 dictionary;

	internal DictionaryWrapper()
	{
		dictionary = new PdfDictionary2();
	}

	internal DictionaryWrapper(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}
}
