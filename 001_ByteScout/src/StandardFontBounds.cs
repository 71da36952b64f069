using System.Drawing;

/// <summary>
/// The font bounding boxes of the 14 standard fonts in thousandths of the em, in the form the
/// fonts read a /FontBBox: X and Y hold the lower left corner, Width and Height the upper right.
/// </summary>
internal static class StandardFontBounds
{
	public static Rectangle GetBounds(Bytescout.PDF.StandardFonts font)
	{
		switch (font)
		{
			case Bytescout.PDF.StandardFonts.Courier:
				return new Rectangle(-23, -250, 715, 805);
			case Bytescout.PDF.StandardFonts.CourierBold:
				return new Rectangle(-113, -250, 749, 801);
			case Bytescout.PDF.StandardFonts.CourierBoldOblique:
				return new Rectangle(-57, -250, 869, 801);
			case Bytescout.PDF.StandardFonts.CourierOblique:
				return new Rectangle(-27, -250, 849, 805);
			case Bytescout.PDF.StandardFonts.Helvetica:
				return new Rectangle(-166, -225, 1000, 931);
			case Bytescout.PDF.StandardFonts.HelveticaBold:
				return new Rectangle(-170, -228, 1003, 962);
			case Bytescout.PDF.StandardFonts.HelveticaBoldOblique:
				return new Rectangle(-174, -228, 1114, 962);
			case Bytescout.PDF.StandardFonts.HelveticaOblique:
				return new Rectangle(-170, -225, 1116, 931);
			case Bytescout.PDF.StandardFonts.Symbol:
				return new Rectangle(-180, -293, 1090, 1010);
			case Bytescout.PDF.StandardFonts.Times:
				return new Rectangle(-168, -218, 1000, 898);
			case Bytescout.PDF.StandardFonts.TimesBold:
				return new Rectangle(-168, -218, 1000, 935);
			case Bytescout.PDF.StandardFonts.TimesBoldItalic:
				return new Rectangle(-200, -218, 996, 921);
			case Bytescout.PDF.StandardFonts.TimesItalic:
				return new Rectangle(-169, -217, 1010, 883);
			case Bytescout.PDF.StandardFonts.ZapfDingbats:
				return new Rectangle(-1, -143, 981, 820);
		}
		return default(Rectangle);
	}
}
