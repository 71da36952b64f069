/// <summary>
/// Values read and written by AnnotationConverters.FlagToName/NameToFlag.
/// </summary>
internal enum Flag
{
	Off,
	On
}
