/// <summary>
/// Negative is -1 and the others are 1, 2 and 4, so 0 names no member.
/// </summary>
internal enum Polarity
{
	Negative = -1,
	Option1 = 1,
	Option2 = 2,
	Option4 = 4
}
