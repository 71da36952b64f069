/// <summary>
/// Placement of a text watermark on a page (see PdfDocument2.ApplyStamp).
/// </summary>
internal enum TextAlignment
{
	Custom,
	Tiled,
	TopLeft,
	BottomLeft,
	Center,
	Vertical,
	VerticalReversed,
	Diagonal,
	DiagonalReversed
}
