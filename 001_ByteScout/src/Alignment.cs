/// <summary>
/// Three options valued 0 to 2; default(Alignment) is Option0.
/// </summary>
internal enum Alignment
{
	Option0,
	Option1,
	Option2
}
