/// <summary>
/// Four members valued 0 to 3; default(Orientation2) is Option0.
/// </summary>
internal enum Orientation2
{
	Option0,
	Option1,
	Option2,
	Option3
}
