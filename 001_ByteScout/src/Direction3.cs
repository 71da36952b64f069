/// <summary>
/// Values read and written by AnnotationConverters.DirectionToName/NameToDirection.
/// </summary>
internal enum Direction3
{
	Unknown,
	Office2007,
	Other,
	Office2010
}
