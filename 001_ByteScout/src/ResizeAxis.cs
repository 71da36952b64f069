/// <summary>
/// Four kinds valued 0 to 3; default(ResizeAxis) is Boolean.
/// </summary>
internal enum ResizeAxis
{
	Boolean,
	Number,
	Procedure,
	Operator
}
