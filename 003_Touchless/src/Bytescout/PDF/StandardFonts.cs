namespace Bytescout.PDF
{
	/// <summary>
	/// The fourteen standard Type 1 fonts that every PDF reader has, so they are never embedded.
	/// </summary>
	internal enum StandardFonts
	{
		Times,
		TimesBold,
		TimesItalic,
		TimesBoldItalic,
		Helvetica,
		HelveticaBold,
		HelveticaOblique,
		HelveticaBoldOblique,
		Courier,
		CourierBold,
		CourierOblique,
		CourierBoldOblique,
		Symbol,
		ZapfDingbats
	}
}
