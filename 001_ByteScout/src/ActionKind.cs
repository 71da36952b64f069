/// <summary>
/// Kinds read and written by AnnotationConverters.ActionKindToName/NameToActionKind.
/// </summary>
internal enum ActionKind
{
	Unknown,
	Blowup,
	Strikeout
}
