/// <summary>
/// Three modes valued 0 to 2; default(BinarizeMode) is Option0.
/// </summary>
internal enum BinarizeMode
{
	Option0,
	Option1,
	Option2
}
