/// <summary>
/// Three members valued 0 to 2; default(Shape) is Option0.
/// </summary>
internal enum Shape
{
	Option0,
	Option1,
	Option2
}
