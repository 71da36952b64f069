/// <summary>
/// Kind read and written by PdfEnumMapper (NameToTagKind, TagKindToName). Image is what a
/// missing or unknown value reads as.
/// </summary>
internal enum PdfColor
{
	Image,
	Document,
	Form,
	Tag
}
