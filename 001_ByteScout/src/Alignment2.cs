/// <summary>
/// Values read by AnnotationConverters.NameToAlignment.
/// </summary>
internal enum Alignment2
{
	Unknown,
	ShowToolBar,
	ShowObjectsPanel,
	ShowStatusBar
}
