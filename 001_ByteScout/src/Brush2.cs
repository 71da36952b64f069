/// <summary>
/// Values read and written by AnnotationConverters.PositionToName/NameToPosition.
/// </summary>
internal enum Brush2
{
	Unknown,
	SuccessfullyCp,
	Internal,
	ErrorMem
}
