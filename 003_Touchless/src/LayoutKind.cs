/// <summary>
/// Kind read and written by PdfEnumMapper (LayoutKindToName, NameToLayoutKind). Solid is what a
/// missing or unknown value reads as.
/// </summary>
internal enum LayoutKind
{
	Solid,
	Delay,
	Block,
	Simple,
	Auto
}
