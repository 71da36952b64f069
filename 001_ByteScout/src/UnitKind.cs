/// <summary>
/// Unit of the size given to a new page (Point: the size is used as it is).
/// </summary>
internal enum UnitKind
{
	Point,
	Inch,
	Milimeter,
	Centimeter,
	Pica,
	Pixel,
	DeviceIndependentPixel,
	Twip
}
