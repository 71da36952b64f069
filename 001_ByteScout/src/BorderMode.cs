/// <summary>
/// Four modes valued 0 to 3; default(BorderMode) is Option0.
/// </summary>
internal enum BorderMode
{
	Option0,
	Option1,
	Option2,
	Option3
}
