/// <summary>
/// Values written by AnnotationConverters.GlyphToString.
/// </summary>
internal enum Glyph3
{
	None,
	U_,
	SpecialTypeNameR,
	SpecialTypeNameF,
	WinAnsiEncoding,
	ISO_8859_1,
	ISO_8859_2,
	ISO_8859_3,
	ISO_8859_4,
	ISO_8859_5,
	ISO_8859_6,
	ISO_8859_7,
	ISO_8859_8,
	ISO_8859_9,
	Greek,
	Turkish,
	Yugoslav
}
