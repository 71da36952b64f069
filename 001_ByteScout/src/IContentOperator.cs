using System.IO;

/// <summary>
/// One operator of a page content stream. EncodeToStream writes the operator with its operands;
/// DecodeFromStream hands the operator to PathEmitter, which adds it to an existing content stream
/// inside a saved graphics state.
/// </summary>
internal interface IContentOperator
{
	OperatorKind Kind { get; }

	void EncodeToStream(MemoryStream stream);

	void DecodeFromStream(MemoryStream stream);
}
