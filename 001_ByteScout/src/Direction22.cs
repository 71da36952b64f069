/// <summary>
/// Four members valued 0 to 3; default(Direction22) is Option0.
/// </summary>
internal enum Direction22
{
	Option0,
	Option1,
	Option2,
	Option3
}
