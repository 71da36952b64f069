/// <summary>
/// Three members valued 0 to 2; default(Wrap) is Option0.
/// </summary>
internal enum Wrap
{
	Option0,
	Option1,
	Option2
}
