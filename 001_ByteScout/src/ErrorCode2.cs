/// <summary>
/// The layout's OCR mode (BlockLayout.FieldKind, set from the extractor's OCRMode, with
/// AutoRepairFonts passed as Auto). None leaves the page to its content stream; the modes that read
/// text from images recognise the page image when it holds images.
/// </summary>
internal enum ErrorCode2
{
	None,
	Auto,
	AutoRepairFonts,
	Forced,
	TextFromImagesOnly,
	TextFromVectorsOnly,
	TextFromImagesAndVectorsOnly,
	TextFromRepairedFontsOnly,
	TextFromImagesAndFonts,
	TextFromImagesAndRepairedFonts,
	TextFromImagesAndVectorsAndFonts,
	TextFromImagesAndVectorsAndRepairedFonts,
	TextFromVectorsAndFonts,
	TextFromVectorsAndRepairedFonts
}
