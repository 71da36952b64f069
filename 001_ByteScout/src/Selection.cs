/// <summary>
/// Five levels valued 0 to 4; default(Selection) is Low.
/// </summary>
internal enum Selection
{
	Low,
	Medium,
	Quartile,
	High,
	DetectionOnly
}
