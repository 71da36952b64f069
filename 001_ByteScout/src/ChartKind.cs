/// <summary>
/// The family a chart type belongs to (ChartModel.GetCategory): the chart group record the BIFF
/// writer emits and the plot element the OpenXML writer uses depend on it.
/// </summary>
internal enum ChartKind
{
    Area,
    Bar,
    Bubble,
    Column,
    Doughnut,
    Line,
    Pie,
    PieOfPie,
    Radar,
    Scatter,
    Stock,
    Surface
}
