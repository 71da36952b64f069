/// <summary>
/// How well an encrypted document may be printed: High allows faithful printing (permission bit
/// 12), Low only a degraded copy.
/// </summary>
internal enum PrintQuality
{
	Low,
	High
}
