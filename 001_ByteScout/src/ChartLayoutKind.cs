/// <summary>
/// The tick marks of a chart axis (majorTickMark, minorTickMark): crossing the axis, inside or
/// outside the plot area, or none.
/// </summary>
internal enum ChartLayoutKind
{
	Cross,
	Inside,
	None,
	Outside
}
