/// <summary>
/// Values read and written by AnnotationConverters.TextStyleToName/NameToTextStyle.
/// </summary>
internal enum TextStyle2
{
	Multiline,
	Widget,
	Sig,
	FFTextField,
	Tx
}
