/// <summary>
/// Values read and written by AnnotationConverters.VisibilityToName/NameToVisibility.
/// </summary>
internal enum Visibility2
{
	Start,
	End
}
