/// <summary>
/// Kind read and written by PdfEnumMapper (NameToStyleKind, StyleKindToName). On is what a
/// missing or unknown value reads as.
/// </summary>
internal enum PdfRectangle
{
	On,
	Off,
	Document
}
