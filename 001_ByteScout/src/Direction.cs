/// <summary>
/// Two members valued 1 and 2; default(Direction) is 0, which names no member.
/// </summary>
internal enum Direction
{
	Option1 = 1,
	Option2 = 2
}
