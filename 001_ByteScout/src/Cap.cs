/// <summary>
/// Values run from 1 to 3, so default(Cap), which is 0, names no member.
/// </summary>
internal enum Cap
{
	Option1 = 1,
	Option2,
	Option3
}
