/// <summary>
/// An Axis2 for a chart model that adds nothing to its base constructor.
/// </summary>
internal class ChartAxis : Axis2 {
    internal ChartAxis(ChartModel model) : base(model) {
    }
}
