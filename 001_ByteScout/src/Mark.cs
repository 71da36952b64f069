/// <summary>
/// Two members valued 0 and 1; default(Mark) is Option0.
/// </summary>
internal enum Mark
{
	Option0,
	Option1
}
