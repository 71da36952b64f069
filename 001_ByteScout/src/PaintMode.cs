/// <summary>
/// How text is painted; the value is the operand of the "Tr" operator.
/// </summary>
internal enum PaintMode
{
	Fill = 0,
	Stroke = 1,
	FillStroke = 2
}
