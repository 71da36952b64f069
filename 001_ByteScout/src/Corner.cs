/// <summary>
/// Three members valued 0 to 2; default(Corner) is Option0.
/// </summary>
internal enum Corner
{
	Option0,
	Option1,
	Option2
}
