/// <summary>
/// Negative is -1, so default(Offset2) is Option0.
/// </summary>
internal enum Offset2
{
	Negative = -1,
	Option0,
	Option1,
	Option2,
	Option3,
	Option4,
	Option5,
	Option6
}
