/// <summary>
/// Kind read and written by PdfEnumMapper (NameToRotationKind, RotationKindToName). Line is
/// what a missing or unknown value reads as.
/// </summary>
internal enum AnnotationKind2
{
	Line,
	Same,
	Set,
	Word
}
