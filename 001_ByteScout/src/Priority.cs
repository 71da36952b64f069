/// <summary>
/// Six members valued 0 to 5 in declared order; default is Unary.
/// </summary>
internal enum Priority
{
	Unary,
	Binary,
	Function,
	Operand,
	Constant,
	Control
}
