/// <summary>
/// Line join style; LineJoinOperator writes its numeric value as the operand of "j".
/// </summary>
internal enum LineJoinStyle : byte
{
	Miter = 0,
	Round = 1,
	Bevel = 2
}
