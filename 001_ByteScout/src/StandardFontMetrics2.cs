/// <summary>
/// The width tables of the standard fonts, by font, built once and shared by all callers.
/// Helvetica-Oblique has the widths of Helvetica.
/// </summary>
internal static class StandardFontMetrics2
{
	/// <summary>
	/// Every property reads from this single instance, so all callers share its tables instead of
	/// each building its own.
	/// </summary>
	private static readonly StandardFontMetrics Tables = new StandardFontMetrics();

	public static GlyphMetrics Courier
	{
		get { return Tables.StandardEncoding; }
	}

	public static GlyphMetrics CourierBold
	{
		get { return Tables.CourierWidths; }
	}

	public static GlyphMetrics CourierBoldOblique
	{
		get { return Tables.StandardEncoding3; }
	}

	public static GlyphMetrics CourierOblique
	{
		get { return Tables.StandardEncoding2; }
	}

	public static GlyphMetrics Helvetica
	{
		get { return Tables.GlyphWidths2; }
	}

	public static GlyphMetrics HelveticaBold
	{
		get { return Tables.Metrics2; }
	}

	public static GlyphMetrics HelveticaBoldOblique
	{
		get { return Tables.Metrics4; }
	}

	public static GlyphMetrics HelveticaOblique
	{
		// This returns the same object as Helvetica, so anything done to one table shows in both.
		get { return Tables.GlyphWidths2; }
	}

	public static GlyphMetrics Symbol
	{
		get { return Tables.SymbolEncoding; }
	}

	public static GlyphMetrics Times
	{
		get { return Tables.GlyphWidths; }
	}

	public static GlyphMetrics TimesBold
	{
		get { return Tables.Metrics; }
	}

	public static GlyphMetrics TimesBoldItalic
	{
		get { return Tables.Metrics3; }
	}

	public static GlyphMetrics TimesItalic
	{
		get { return Tables.GlyphMetrics; }
	}
}
