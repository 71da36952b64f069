/// <summary>
/// A value of the PDF object model: number, name, string, boolean, null, array, dictionary, stream
/// or reference. Depth holds the object number under which a dictionary or stream is written as an
/// indirect object (-1 while it has none; the direct kinds always give -1).
/// </summary>
internal interface PdfObject
{
	int Depth { get; set; }

	void Accept(WriteContext context);

	PdfObject Clone();

	void Visit(ResourceBuilder builder);
}
