/// <summary>
/// Where an axis draws its tick labels (Axis2.LabelPosition): at the high or low end of the crossing
/// axis, next to the axis, or nowhere. The chart writer writes the name with its first letter lowered.
/// </summary>
internal enum TickLabelPosition
{
	High,
	Low,
	NextTo,
	None
}
