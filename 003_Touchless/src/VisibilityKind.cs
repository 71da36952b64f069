/// <summary>
/// Kind read and written by PdfEnumMapper (NameToVisibilityKind). GoTo is what a missing or
/// unknown value reads as.
/// </summary>
internal enum VisibilityKind
{
	GoTo,
	Find,
	NamedAction,
	ResetForm,
	SetOCGState,
	ImportData,
	GoToR,
	JavaScript
}
