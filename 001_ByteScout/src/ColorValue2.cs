/// <summary>
/// Values written by AnnotationConverters.UnitToString.
/// </summary>
internal enum ColorValue2
{
	Default,
	None,
	V2,
	V4,
	AESV2
}
