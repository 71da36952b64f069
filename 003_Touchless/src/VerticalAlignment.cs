/// <summary>
/// Where text sits across a line of a RenderSettings box: left, centred or right (the box's
/// Alignment).
/// </summary>
internal enum VerticalAlignment
{
	Left,
	Center,
	Right
}
