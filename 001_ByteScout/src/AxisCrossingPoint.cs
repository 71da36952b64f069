/// <summary>
/// Where the other axis crosses this one (Axis2.CrossingPoint). ExactValue (0) is set by
/// Axis2.CrossingValue and makes the chart writer write that value; the others are written by name
/// with the first letter lowered.
/// </summary>
internal enum AxisCrossingPoint
{
	ExactValue,
	AutoZero,
	Max,
	Min
}
