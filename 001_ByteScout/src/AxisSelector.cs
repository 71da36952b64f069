/// <summary>
/// Selects one of a chart's axes for ChartModel.GetAxis: Vaxis the X axis, Haxis the Y axis and
/// Vaxis2 the Z (series) axis.
/// </summary>
internal enum AxisSelector
{
	Vaxis = 1,
	Haxis,
	Vaxis2
}
