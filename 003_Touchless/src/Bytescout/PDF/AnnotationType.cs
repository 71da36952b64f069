namespace Bytescout.PDF
{
	/// <summary>
	/// Kind of an annotation or form field, as its class reports it through Type.
	/// </summary>
	internal enum AnnotationType
	{
		Caret,
		EditBox,
		FileAttachment,
		Link,
		ListBox,
		Signature,
		U3D
	}
}
