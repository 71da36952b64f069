/// <summary>
/// Rotation in quarter turns (a page's or field's Rotate entry); PdfEnumMapper maps it to and
/// from degrees, and any other angle reads as Rotate0.
/// </summary>
internal enum IconType
{
	Rotate0,
	Rotate90,
	Rotate180,
	Rotate270
}
