/// <summary>
/// A gradient's style (Shape2.Position): OutlineArrowType (1, horizontal, the default), the
/// vertical DoubleOpenArrowType (angle -90), the diagonal NormalArrowType (-45) and OpenArrowType
/// (-135), RedArrowType (5, from a corner, four variants), the style from the title (6) and
/// GreenArrowType (7, from the centre, two variants).
/// </summary>
internal enum Thickness : byte
{
	OutlineArrowType = 1,
	DoubleOpenArrowType,
	NormalArrowType,
	OpenArrowType,
	RedArrowType,
	Option6,
	GreenArrowType,
	Option8
}
