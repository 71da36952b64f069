/// <summary>
/// Kind read and written by PdfEnumMapper (FontKindToText).
/// </summary>
internal enum CapStyle
{
	Annotation,
	Binding,
	Direction,
	Encrypt,
	Import,
	Music,
	Named,
	Option,
	PageMode,
	ReadOnly,
	Viewer,
	Common,
	Doc,
	Page,
	Event,
	Link
}
