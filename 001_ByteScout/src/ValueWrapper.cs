/// <summary>
/// Copies the activation dictionary of a movie element (Source) when the element is copied for
/// another page; a boolean activation is cloned by the caller itself.
/// </summary>
internal static class ValueWrapper
{
	internal static PdfDictionary2 Wrap(PdfDictionary2 source)
	{
		return ValueCloner.Clone(source);
	}
}
