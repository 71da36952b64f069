/// <summary>
/// Three members valued 0 to 2; default(ScanMode) is Option0.
/// </summary>
internal enum ScanMode
{
	Option0,
	Option1,
	Option2
}
