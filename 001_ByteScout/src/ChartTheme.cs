/// <summary>
/// What a bubble's size stands for (SeriesOptions.Theme): its area (0, the default, which the chart
/// writer leaves out) or its width.
/// </summary>
internal enum ChartTheme
{
	Area,
	Width
}
