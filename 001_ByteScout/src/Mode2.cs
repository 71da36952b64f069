/// <summary>
/// Two members valued 1 and 2; default(Mode2) is 0, which names no member.
/// </summary>
internal enum Mode2
{
	Option1 = 1,
	Option2
}
