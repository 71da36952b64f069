/// <summary>
/// Kind read and written by PdfEnumMapper (NameToPositionKind, PositionKindToName). Right is
/// what a missing or unknown value reads as.
/// </summary>
internal enum PositionKind
{
	Right,
	Down,
	Left
}
