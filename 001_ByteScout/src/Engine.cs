/// <summary>
/// Four members valued 0 to 3; default(Engine) is Full.
/// </summary>
internal enum Engine
{
	Full,
	Compact,
	Rune,
	Option3
}
