/// <summary>
/// Three members valued 0 to 2; default(Trace) is Option0.
/// </summary>
internal enum Trace
{
	Option0,
	Option1,
	Option2
}
