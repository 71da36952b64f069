/// <summary>
/// Unit of a page size given to Page: points (1/72 inch), inches, millimetres, centimetres,
/// pixels at 96, 120 or 20 dpi, and document units of 1/300 inch.
/// </summary>
internal enum Units
{
	Point,
	Inch,
	Millimeter,
	Centimeter,
	Pixel,
	Pixel120Dpi,
	Pixel20Dpi,
	Document
}
