/// <summary>
/// The document that annotations and fields belong to (ItemView over a DocumentCatalog): it keeps
/// the form's field list and its default appearance data.
/// </summary>
internal interface PdfDocument3
{
	/// <summary>
	/// Adds a field to the document's form.
	/// </summary>
	void Register(Annotation3 data);

	/// <summary>
	/// Removes a field from the document's form.
	/// </summary>
	void Unregister(Annotation3 data);

	/// <summary>
	/// The form's default appearance string (DA), or null.
	/// </summary>
	PdfString GetRootData();
}
