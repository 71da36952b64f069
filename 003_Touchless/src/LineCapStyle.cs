/// <summary>
/// Line cap style; LineCapOperator writes its numeric value as the operand of "J".
/// </summary>
internal enum LineCapStyle : byte
{
	Butt = 0,
	Round = 1,
	Square = 2
}
