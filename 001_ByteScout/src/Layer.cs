/// <summary>
/// The byte base type limits values to 0 through 255.
/// The members are the OfficeArt fill types written as the fillType property: solid (0, written
/// as no property), pattern, texture, picture, shade, ShadeCenter (5, the gradient from a corner),
/// ShadeShape (6, from the centre), ShadeScale (7, the linear gradient with an angle), shade from
/// the title and background.
/// </summary>
internal enum Layer : byte
{
	NoneArrowType,
	Option1,
	Option2,
	Option3,
	Option4,
	ShadeCenter,
	ShadeShape,
	ShadeScale,
	Option8,
	Option9
}
