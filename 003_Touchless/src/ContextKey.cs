/// <summary>
/// Kind of an entry an ExportProfile stores and names. Image is 5: ImageContent asks for it by
/// number, and PdfDocument2 as RemoveText | RemoveTextLines, so those two are 1 and 4.
/// </summary>
internal enum ContextKey
{
	GraphicsState = 0,
	RemoveText = 1,
	ColorSpace = 2,
	Pattern = 3,
	RemoveTextLines = 4,
	Image = 5,
	Font = 6,
	Fields = 7,
	AChar = 8,
	APosition = 9,
	Apply = 10,
	BStyle = 11,
	Colors = 12,
	Data = 13
}
