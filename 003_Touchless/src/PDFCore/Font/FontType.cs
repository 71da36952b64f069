namespace PDFCore.Font
{
	/// <summary>
	/// Subtype of a font dictionary: the simple fonts (Type1, TrueType, Type3), the composite
	/// Type0 font and the CID fonts a Type0 font descends to.
	/// </summary>
	internal enum FontType
	{
		Type1,
		TrueType,
		Type3,
		Type0,
		CIDFontType0,
		CIDFontType2
	}
}
