/// <summary>
/// Six members valued 1 to 6; default(Style) is 0, which names no member.
/// </summary>
internal enum Style
{
	Option1 = 1,
	Option2,
	Option3,
	Option4,
	Option5,
	Option6
}
