using System.IO;

/// <summary>
/// One operator of a content stream being written, with its operands.
/// </summary>
internal interface IContentOperator
{
	OperatorType Type { get; }

	/// <summary>
	/// Writes the operands and the operator itself.
	/// </summary>
	void WriteContent(MemoryStream stream);

	/// <summary>
	/// Appends the operator to a content stream through GraphicsWriter.WriteSegment.
	/// </summary>
	void WriteTo(MemoryStream stream);
}
