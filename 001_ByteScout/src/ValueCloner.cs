/// <summary>
/// Copies the media dictionary of a movie element (Source) when the element is copied for another
/// page: every entry is cloned, so the copy shares no object with the source.
/// </summary>
internal static class ValueCloner
{
	internal static PdfDictionary2 Clone(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = source.GetKeys();
		for (int i = 0; i < keys.Length; i++)
		{
			PdfObject value = source[keys[i]];
			if (value != null)
			{
				result.Set(keys[i], value.Clone());
			}
		}
		return result;
	}
}
