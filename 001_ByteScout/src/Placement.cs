/// <summary>
/// Border styles read and written by AnnotationConverters.PlacementToName/NameToPlacement.
/// </summary>
internal enum Placement
{
	Solid,
	Dashed,
	Beveled,
	Inset,
	Underline
}
