/// <summary>
/// Three members valued 0 to 2; default(Gravity) is Option0.
/// </summary>
internal enum Gravity
{
	Option0,
	Option1,
	Option2
}
