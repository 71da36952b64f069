/// <summary>
/// Three members valued 0 to 2; default(Mode4) is Option0.
/// </summary>
internal enum Mode4
{
	Option0,
	Option1,
	Option2
}
