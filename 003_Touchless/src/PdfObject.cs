/// <summary>
/// A value of the PDF object model: dictionaries, arrays, names, numbers, strings, booleans,
/// streams, references and null.
/// </summary>
internal interface PdfObject
{
	/// <summary>
	/// Object number given when the object is registered in a RecordTable for writing; -1 for an
	/// object that is written in place (direct objects always report -1).
	/// </summary>
	int ObjectNumber { get; set; }

	/// <summary>
	/// Writes the object's PDF syntax to the context's output.
	/// </summary>
	void Write(PdfWriteContext context);

	/// <summary>
	/// Registers the object, and the objects it holds, in the table of objects to write.
	/// </summary>
	void Accept(RecordTable table);

	PdfObject Clone();
}
