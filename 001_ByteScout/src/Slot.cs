/// <summary>
/// Byte-backed; the members are declared out of order but still hold 1 to 3, and 0 names no member.
/// </summary>
internal enum Slot : byte
{
	Option2 = 2,
	Option1 = 1,
	Option3 = 3
}
