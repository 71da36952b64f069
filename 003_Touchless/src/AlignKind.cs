/// <summary>
/// Kind read and written by PdfEnumMapper (AlignKindToName, NameToAlignKind). Full is what a
/// missing or unknown value reads as.
/// </summary>
internal enum AlignKind
{
	Full,
	Half,
	Line,
	Tick
}
