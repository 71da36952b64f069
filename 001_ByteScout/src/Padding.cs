/// <summary>
/// Only the values 1 and 14 exist; default(Padding) is 0, which names no member.
/// </summary>
internal enum Padding
{
	Option1 = 1,
	Option14 = 14
}
