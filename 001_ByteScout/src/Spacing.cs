/// <summary>
/// Values read and written by AnnotationConverters.SpacingToName/NameToSpacing.
/// </summary>
internal enum Spacing
{
	down,
	left,
	push,
	right,
	up,
	outline
}
