/// <summary>
/// Holds a PdfDictionary2; the parameterless constructor creates one with a single string entry
/// preset, while the other constructor wraps a supplied dictionary as is.
/// </summary>
internal class ObjectHolder
{
	private readonly PdfDictionary2 dictionary;

	internal PdfDictionary2 Dictionary { get { return dictionary; } }

	public ObjectHolder()
	{
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.Get(278906), new PdfString(StringTable.Get(278901), false));
	}

	internal ObjectHolder(PdfDictionary2 dictionary)
	{
		this.dictionary = dictionary;
	}
}
