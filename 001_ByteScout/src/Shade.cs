/// <summary>
/// Negative is -1, then Option0 to Option3 continue implicitly at 0 to 3.
/// </summary>
internal enum Shade
{
	Negative = -1,
	Option0,
	Option1,
	Option2,
	Option3
}
