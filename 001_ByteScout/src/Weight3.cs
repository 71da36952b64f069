/// <summary>
/// Values read and written by AnnotationConverters.WeightToName/NameToWeight.
/// </summary>
internal enum Weight3
{
	Highlight,
	None,
	Invert,
	Outline,
	Push,
	Toggle
}
