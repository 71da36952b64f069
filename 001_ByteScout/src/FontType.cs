namespace PDFCore.Font
{
	/// <summary>
	/// The /Subtype of a font dictionary. Unknown (0) is the kind of a font whose subtype is
	/// missing or not one of these.
	/// </summary>
	internal enum FontType
	{
		Unknown,
		Type0,
		Type1,
		Type3,
		TrueType,
		CIDFontType0,
		CIDFontType2
	}
}
