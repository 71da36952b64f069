/// <summary>
/// Line join styles; the values are the operands of the "j" operator.
/// </summary>
internal enum LineJoinStyle
{
	Miter = 0,
	Round = 1,
	Bevel = 2
}
