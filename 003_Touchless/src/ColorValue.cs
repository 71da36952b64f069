/// <summary>
/// Kind read and written by PdfEnumMapper (SymbolKindToText).
/// </summary>
internal enum ColorValue
{
	General,
	Appearance,
	Action,
	Pages
}
