/// <summary>
/// Three members valued 0 to 2; default(Phase) is Option0.
/// </summary>
internal enum Phase
{
	Option0,
	Option1,
	Option2
}
