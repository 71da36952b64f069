/// <summary>
/// Pattern is 0 and Style is 1; default(ReadMode) is Pattern.
/// </summary>
internal enum ReadMode
{
	Pattern,
	Style
}
