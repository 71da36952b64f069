/// <summary>
/// Kind read and written by PdfEnumMapper (BoolFlagKindToName, NameToBoolFlagKind). Visible is
/// what a missing or unknown value reads as.
/// </summary>
internal enum BoolFlagKind
{
	Visible,
	Invisible
}
