/// <summary>
/// Five members valued 1 to 5; default(Channel) is 0, which names no member.
/// </summary>
internal enum Channel
{
	Option1 = 1,
	Option2,
	Option3,
	Option4,
	Option5
}
