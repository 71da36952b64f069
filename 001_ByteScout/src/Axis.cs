/// <summary>
/// Two members valued 1 and 2; default(Axis) is 0, which names no member.
/// </summary>
internal enum Axis
{
	Option1 = 1,
	Option2 = 2
}
