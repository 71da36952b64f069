namespace Bytescout.PDF
{
	/// <summary>
	/// The fourteen standard PDF fonts; PdfDocument2 matches a font name against the member names.
	/// </summary>
	internal enum StandardFonts
	{
		Courier,
		CourierBold,
		CourierBoldOblique,
		CourierOblique,
		Helvetica,
		HelveticaBold,
		HelveticaBoldOblique,
		HelveticaOblique,
		Symbol,
		Times,
		TimesBold,
		TimesBoldItalic,
		TimesItalic,
		ZapfDingbats
	}
}
