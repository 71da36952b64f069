/// <summary>
/// Values read and written by AnnotationConverters.TargetToName/NameToTarget.
/// </summary>
internal enum BlendMode2
{
	MouseDown,
	MouseEnter,
	MouseExit,
	MouseUp
}
