/// <summary>
/// Values read and written by AnnotationConverters.ModeToName/NameToMode.
/// </summary>
internal enum Mode
{
	None,
	Off,
	On,
	ToggleOff
}
