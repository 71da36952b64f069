/// <summary>
/// Kind read and written by PdfEnumMapper (BoolKindToName, NameToBoolKind). Default is what a
/// missing or unknown value reads as.
/// </summary>
internal enum BoolKind
{
	Default,
	Count
}
