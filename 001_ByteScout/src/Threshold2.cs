/// <summary>
/// Three members valued 0 to 2; default(Threshold2) is Option0.
/// </summary>
internal enum Threshold2
{
	Option0,
	Option1,
	Option2
}
