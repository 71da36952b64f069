/// <summary>
/// Kind read and written by PdfEnumMapper (NameToOrientationKind, OrientationKindToName). View
/// is what a missing or unknown value reads as.
/// </summary>
internal enum OrientationKind
{
	View,
	Add,
	Edit,
	Move
}
