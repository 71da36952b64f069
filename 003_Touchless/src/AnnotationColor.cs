/// <summary>
/// Kind read and written by PdfEnumMapper (FlagKindToName, NameToFlagKind). DownLeft is what a
/// missing or unknown value reads as.
/// </summary>
internal enum AnnotationColor
{
	DownLeft,
	On
}
