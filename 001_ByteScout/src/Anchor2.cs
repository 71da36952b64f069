/// <summary>
/// Values start at 1, so default(Anchor2), which is 0, names no member.
/// </summary>
internal enum Anchor2
{
	Option1 = 1,
	Option2,
	Option3
}
