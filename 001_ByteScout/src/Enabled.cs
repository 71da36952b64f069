/// <summary>
/// Values read and written by AnnotationConverters.EnabledToName/NameToEnabled.
/// </summary>
internal enum Enabled
{
	Non,
	Flat
}
