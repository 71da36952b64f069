/// <summary>
/// Facts of this build of the library. A licence key dated before BuildDate (yyyyMMdd) has expired.
/// </summary>
internal static class BuildInfo
{
	internal const string BuildDate = "20260801";
}
