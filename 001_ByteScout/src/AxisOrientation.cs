/// <summary>
/// The direction of an axis scale (Axis2.Orientation): from the minimum to the maximum, or reversed.
/// The chart writer writes the name with its first letter lowered.
/// </summary>
internal enum AxisOrientation
{
	MinMax,
	MaxMin
}
