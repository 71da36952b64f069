/// <summary>
/// Five members valued 0 to 4; default(Stroke) is Option0.
/// </summary>
internal enum Stroke
{
	Option0,
	Option1,
	Option2,
	Option3,
	Option4
}
