/// <summary>
/// Values run from 1 to 3; default(Join) is 0, which names no member.
/// </summary>
internal enum Join
{
	Option1 = 1,
	Option2,
	Option3
}
