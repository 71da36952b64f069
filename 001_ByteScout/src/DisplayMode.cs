/// <summary>
/// The kind of a chart axis (Axis2.Scaling): the category axis, the value axis, the label axis of
/// a chart panel, or the series axis of a 3-D chart. It decides where the axis and its title sit.
/// </summary>
internal enum DisplayMode
{
	Category,
	Value,
	Label,
	Series
}
