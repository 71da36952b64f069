/// <summary>
/// Three members valued 0 to 2; default(Scheme) is Option0.
/// </summary>
internal enum Scheme
{
	Option0,
	Option1,
	Option2
}
