/// <summary>
/// Line cap styles; the values are the operands of the "J" operator.
/// </summary>
internal enum LineCapStyle
{
	Butt = 0,
	Round = 1,
	Square = 2
}
