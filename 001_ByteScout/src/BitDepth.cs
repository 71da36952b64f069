/// <summary>
/// Each value is the number in the member's name (1, 2, 4); 0 names no member.
/// </summary>
internal enum BitDepth
{
	Option1 = 1,
	Option2 = 2,
	Option4 = 4
}
