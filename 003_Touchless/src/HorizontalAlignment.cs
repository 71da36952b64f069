/// <summary>
/// Where the lines sit from top to bottom of a RenderSettings box (the box's Style).
/// </summary>
internal enum HorizontalAlignment
{
	Top,
	Center
}
