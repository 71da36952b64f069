/// <summary>
/// What the annotations, form fields and shapes of a document ask of the document that owns them:
/// its annotations by key or index, the document-wide font registry of the form fields, and named
/// style families.
/// </summary>
internal interface Context
{
	Annotation GetItemByKey(PdfDictionary2 key);

	Annotation GetItemAt(int index);

	PdfArray FindFamily(string name);

	void RegisterFont(FormField field);

	void UnregisterFont(FormField field);

	string DescribeFont(PdfFont2 font);

	PdfString GetFontCatalog();
}
