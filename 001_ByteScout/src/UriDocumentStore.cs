/// <summary>
/// The specification of a file given by its URL (/FS /URL), the absolute URI stored as bytes in
/// the system default code page.
/// </summary>
internal class UriDocumentStore : DocumentStore
{
	public UriDocumentStore(System.Uri uri)
	{
		ToPdfObject().Set("FS", new PdfName("URL"));
		ToPdfObject().Set("F", new PdfString(System.Text.Encoding.Default.GetBytes(uri.AbsoluteUri), false));
	}
}
