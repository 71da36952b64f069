/// <summary>
/// Two members valued 0 and 1; default(Visibility) is Option0.
/// </summary>
internal enum Visibility
{
	Option0,
	Option1
}
