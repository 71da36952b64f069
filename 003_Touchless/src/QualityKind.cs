/// <summary>
/// Kind read and written by PdfEnumMapper (NameToQualityKind, QualityKindToName). Hide is what
/// a missing or unknown value reads as.
/// </summary>
internal enum QualityKind
{
	Hide,
	Steps,
	Title,
	Tree
}
