/// <summary>
/// Values read and written by AnnotationConverters.IntentToName/NameToIntent.
/// </summary>
internal enum Intent
{
	None,
	AllCaps,
	Caption,
	Normal,
	SmallCaps
}
