/// <summary>
/// The type of a cell value in a sheet part (the t attribute of a c element). None is -1, so
/// default(Offset2) is Boolean.
/// </summary>
internal enum Offset2
{
	None = -1,
	Boolean,
	Number,
	Error,
	SharedString,
	FormulaString,
	RichString,
	Text
}
