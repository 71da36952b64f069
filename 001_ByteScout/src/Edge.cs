/// <summary>
/// Values run from 1 to 3; default(Edge) is 0, which names no member.
/// </summary>
internal enum Edge
{
	Option1 = 1,
	Option2,
	Option3
}
