/// <summary>
/// Abstract ChartSeries subtype that adds no members and passes its cell range to the base
/// constructor.
/// </summary>
internal abstract class BaseElement : ChartSeries
{

    public BaseElement(CellRange a) : base(a) { }
}
