/// <summary>
/// Two members valued 0 and 1; default(ScanFlag) is Option0.
/// </summary>
internal enum ScanFlag
{
	Option0,
	Option1
}
