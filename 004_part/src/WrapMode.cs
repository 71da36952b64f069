/// <summary>
/// The language whose keywords, strings and comments a <see cref="CodeHighlightBox"/> colors.
/// </summary>
internal enum WrapMode
{
	Cs,
	VB,
	LUA,
	Html,
	SQL,
	Json
}
