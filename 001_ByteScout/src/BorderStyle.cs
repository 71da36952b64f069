/// <summary>
/// Kinds read and written by AnnotationConverters.BorderStyleToName/NameToBorderStyle.
/// </summary>
internal enum BorderStyle
{
	Unknown,
	Highlight,
	Ink,
	Text,
	Free_Text,
	File_Attachment
}
