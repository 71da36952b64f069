using System;

/// <summary>
/// Selects the most suitable predefined font for a font name
/// </summary>

 internal class FontResolver
{
	/// <summary>
	/// Returns the data of the predefined font that best matches the given font name.
	/// </summary>
	public static byte[] ResolveFont(string name)
	{
		byte[] result = null;
		// The match is ordinal and case-sensitive, so "Times" does not match "times". A null name
		// throws NullReferenceException.
		if (name.IndexOf("times") > -1)
		{
			// A family name that contains both a style word and another family word resolves to
			// the first family checked: times, then courier, helvetica and symbol.
			if (name.IndexOf("bold") > -1)
			{
				if (name.IndexOf("italic") > -1)
					result = LoadFontData(StandardFont.TimesBoldItalic);
				else
					result = LoadFontData(StandardFont.TimesBold);
			}
			else
			{
				if (name.IndexOf("italic") > -1)
					result = LoadFontData(StandardFont.TimesItalic);
				else
					result = LoadFontData(StandardFont.TimesRoman);
			}
		}
		else if (name.IndexOf("courier") > -1)
		{
			if (name.IndexOf("bold") > -1)
			{
				// Courier and Helvetica look for "oblique" and Times looks for "italic". A name
				// such as "courier-italic" therefore resolves to plain Courier Bold or Courier.
				if (name.IndexOf("oblique") > -1)
					result = LoadFontData(StandardFont.CourierBoldOblique);
				else
					result = LoadFontData(StandardFont.CourierBold);
			}
			else
			{
				if (name.IndexOf("oblique") > -1)
					result = LoadFontData(StandardFont.CourierOblique);
				else
					result = LoadFontData(StandardFont.Courier);
			}
		}
		else if (name.IndexOf("helvetica") > -1)
		{
			if (name.IndexOf("bold") > -1)
			{
				if (name.IndexOf("oblique") > -1)
					result = LoadFontData(StandardFont.HelveticaBoldOblique);
				else
					result = LoadFontData(StandardFont.HelveticaBold);
			}
			else
			{
				if (name.IndexOf("oblique") > -1)
					result = LoadFontData(StandardFont.HelveticaOblique);
				else
					result = LoadFontData(StandardFont.HelveticaRoman);
			}
		}
		else if (name.IndexOf("symbol") > -1)
		{
			result = LoadFontData(StandardFont.Symbol);
		}
		else
		{
			// Names that match no family still return the data for Unknown instead of null from
			// this method.
			result = LoadFontData(StandardFont.Unknown);
		}
		return result;
	}

	/// <summary>
	/// Returns the data of the given predefined font.
	/// </summary>
	public static byte[] LoadFontData(StandardFont font)
	{
		return null;
	}

	/// <summary>
	/// Contains a list of all the fonts that we are supported.
	/// </summary>
	internal enum StandardFont
	{
		/// <summary>
		/// Not a font, used for showing a missing font.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// Times New Roman
		/// </summary>
		TimesRoman = 1,
		/// <summary>
		/// Times New Roman with Bold
		/// </summary>
		TimesBold = 2,
		/// <summary>
		/// Times New Roman with Italic
		/// </summary>
		TimesItalic = 3,
		/// <summary>
		/// Times New Roman with BoldItalic
		/// </summary>
		TimesBoldItalic = 4,
		/// <summary>
		/// Courier
		/// </summary>
		Courier = 5,
		/// <summary>
		/// Courier with Bold
		/// </summary>
		CourierBold = 6,
		/// <summary>
		/// Courier with Italic
		/// </summary>
		CourierOblique = 7,
		/// <summary>
		/// Courier with BoldOblique
		/// </summary>
		CourierBoldOblique = 8,
		/// <summary>
		/// Helvetica
		/// </summary>
		HelveticaRoman = 9,
		/// <summary>
		/// Helvetica with Bold
		/// </summary>
		HelveticaBold = 10,
		/// <summary>
		/// Helvetica with Italic
		/// </summary>
		HelveticaOblique = 11,
		/// <summary>
		/// Helvetica with BoldOblique
		/// </summary>
		HelveticaBoldOblique = 12,
		/// <summary>
		/// Symbol
		/// </summary>
		Symbol = 13
	}
}
