/*
 * Resolves a font name, after folding aliases, to one of the names the switches below recognise,
 * and returns per-font data for it: a glyph width table, a top bounding value and a bottom
 * bounding value. Each lookup first passes the name through MapToStandardFontName, which maps
 * Arial, TimesNewRoman and hyphen-escaped names onto standard names and prefixes one slash. The
 * lookup then strips that slash and switches on the bare name. Names with no case give null from
 * GetMetrics and -1.0 from both bounding lookups, and IsKnownFont and HasFontMetrics test for that
 * -1.0. The Courier-BoldOblique width table is built here on first use and cached in a field.
 */
using System;

internal partial class StandardFontMetrics
{
	/// <summary>
	/// Cache for the table returned by StandardEncoding3; null until the getter first runs, then it
	/// holds that one instance for the life of the object.
	/// </summary>
	private GlyphMetrics spareWidthsThirteen;

	/// <summary>
	/// Width table that GetMetrics returns for Courier-BoldOblique. Every glyph added here has
	/// width 600, so a string's total width depends only on its glyph count; for example five
	/// glyphs sum to 3000.
	/// </summary>
	public GlyphMetrics StandardEncoding3
	{
		get
		{
			GlyphMetrics metrics = this.spareWidthsThirteen;
			// Builds the table only while the cache is empty. The new instance is stored in the
			// field before it is filled, so the return at the end reads this same object.
			if (metrics == null)
			{
				metrics = new GlyphMetrics();
				this.spareWidthsThirteen = metrics;
				// Codes 32 through 126 are filled without gaps, one entry per code, in code order.
				metrics.Add(600, 32, "/space");
				metrics.Add(600, 33, "/exclam");
				metrics.Add(600, 34, "/quotedbl");
				metrics.Add(600, 35, "/numbersign");
				metrics.Add(600, 36, "/dollar");
				metrics.Add(600, 37, "/percent");
				metrics.Add(600, 38, "/ampersand");
				metrics.Add(600, 39, "/quoteright");
				metrics.Add(600, 40, "/parenleft");
				metrics.Add(600, 41, "/parenright");
				metrics.Add(600, 42, "/asterisk");
				metrics.Add(600, 43, "/plus");
				metrics.Add(600, 44, "/comma");
				metrics.Add(600, 45, "/hyphen");
				metrics.Add(600, 46, "/period");
				metrics.Add(600, 47, "/slash");
				metrics.Add(600, 48, "/zero");
				metrics.Add(600, 49, "/one");
				metrics.Add(600, 50, "/two");
				metrics.Add(600, 51, "/three");
				metrics.Add(600, 52, "/four");
				metrics.Add(600, 53, "/five");
				metrics.Add(600, 54, "/six");
				metrics.Add(600, 55, "/seven");
				metrics.Add(600, 56, "/eight");
				metrics.Add(600, 57, "/nine");
				metrics.Add(600, 58, "/colon");
				metrics.Add(600, 59, "/semicolon");
				metrics.Add(600, 60, "/less");
				metrics.Add(600, 61, "/equal");
				metrics.Add(600, 62, "/greater");
				metrics.Add(600, 63, "/question");
				metrics.Add(600, 64, "/at");
				metrics.Add(600, 65, "/A");
				metrics.Add(600, 66, "/B");
				metrics.Add(600, 67, "/C");
				metrics.Add(600, 68, "/D");
				metrics.Add(600, 69, "/E");
				metrics.Add(600, 70, "/F");
				metrics.Add(600, 71, "/G");
				metrics.Add(600, 72, "/H");
				metrics.Add(600, 73, "/I");
				metrics.Add(600, 74, "/J");
				metrics.Add(600, 75, "/K");
				metrics.Add(600, 76, "/L");
				metrics.Add(600, 77, "/M");
				metrics.Add(600, 78, "/N");
				metrics.Add(600, 79, "/O");
				metrics.Add(600, 80, "/P");
				metrics.Add(600, 81, "/Q");
				metrics.Add(600, 82, "/R");
				metrics.Add(600, 83, "/S");
				metrics.Add(600, 84, "/T");
				metrics.Add(600, 85, "/U");
				metrics.Add(600, 86, "/V");
				metrics.Add(600, 87, "/W");
				metrics.Add(600, 88, "/X");
				metrics.Add(600, 89, "/Y");
				metrics.Add(600, 90, "/Z");
				metrics.Add(600, 91, "/bracketleft");
				metrics.Add(600, 92, "/backslash");
				metrics.Add(600, 93, "/bracketright");
				metrics.Add(600, 94, "/asciicircum");
				metrics.Add(600, 95, "/underscore");
				metrics.Add(600, 96, "/quoteleft");
				metrics.Add(600, 97, "/a");
				metrics.Add(600, 98, "/b");
				metrics.Add(600, 99, "/c");
				metrics.Add(600, 100, "/d");
				metrics.Add(600, 101, "/e");
				metrics.Add(600, 102, "/f");
				metrics.Add(600, 103, "/g");
				metrics.Add(600, 104, "/h");
				metrics.Add(600, 105, "/i");
				metrics.Add(600, 106, "/j");
				metrics.Add(600, 107, "/k");
				metrics.Add(600, 108, "/l");
				metrics.Add(600, 109, "/m");
				metrics.Add(600, 110, "/n");
				metrics.Add(600, 111, "/o");
				metrics.Add(600, 112, "/p");
				metrics.Add(600, 113, "/q");
				metrics.Add(600, 114, "/r");
				metrics.Add(600, 115, "/s");
				metrics.Add(600, 116, "/t");
				metrics.Add(600, 117, "/u");
				metrics.Add(600, 118, "/v");
				metrics.Add(600, 119, "/w");
				metrics.Add(600, 120, "/x");
				metrics.Add(600, 121, "/y");
				metrics.Add(600, 122, "/z");
				metrics.Add(600, 123, "/braceleft");
				metrics.Add(600, 124, "/bar");
				metrics.Add(600, 125, "/braceright");
				metrics.Add(600, 126, "/asciitilde");
				// From 161 on the codes have gaps: 176, 181, 190, 192, 201, 204, 209 through 224,
				// 226 and 228 through 231, among others, get no entry.
				metrics.Add(600, 161, "/exclamdown");
				metrics.Add(600, 162, "/cent");
				metrics.Add(600, 163, "/sterling");
				metrics.Add(600, 164, "/fraction");
				metrics.Add(600, 165, "/yen");
				metrics.Add(600, 166, "/florin");
				metrics.Add(600, 167, "/section");
				metrics.Add(600, 168, "/currency");
				metrics.Add(600, 169, "/quotesingle");
				metrics.Add(600, 170, "/quotedblleft");
				metrics.Add(600, 171, "/guillemotleft");
				metrics.Add(600, 172, "/guilsinglleft");
				metrics.Add(600, 173, "/guilsinglright");
				metrics.Add(600, 174, "/fi");
				metrics.Add(600, 175, "/fl");
				metrics.Add(600, 177, "/endash");
				metrics.Add(600, 178, "/dagger");
				metrics.Add(600, 179, "/daggerdbl");
				metrics.Add(600, 180, "/periodcentered");
				metrics.Add(600, 182, "/paragraph");
				metrics.Add(600, 183, "/bullet");
				metrics.Add(600, 184, "/quotesinglbase");
				metrics.Add(600, 185, "/quotedblbase");
				metrics.Add(600, 186, "/quotedblright");
				metrics.Add(600, 187, "/guillemotright");
				metrics.Add(600, 188, "/ellipsis");
				metrics.Add(600, 189, "/perthousand");
				metrics.Add(600, 191, "/questiondown");
				metrics.Add(600, 193, "/grave");
				metrics.Add(600, 194, "/acute");
				metrics.Add(600, 195, "/circumflex");
				metrics.Add(600, 196, "/tilde");
				metrics.Add(600, 197, "/macron");
				metrics.Add(600, 198, "/breve");
				metrics.Add(600, 199, "/dotaccent");
				metrics.Add(600, 200, "/dieresis");
				metrics.Add(600, 202, "/ring");
				metrics.Add(600, 203, "/cedilla");
				metrics.Add(600, 205, "/hungarumlaut");
				metrics.Add(600, 206, "/ogonek");
				metrics.Add(600, 207, "/caron");
				metrics.Add(600, 208, "/emdash");
				metrics.Add(600, 225, "/AE");
				metrics.Add(600, 227, "/ordfeminine");
				metrics.Add(600, 232, "/Lslash");
				metrics.Add(600, 233, "/Oslash");
				metrics.Add(600, 234, "/OE");
				metrics.Add(600, 235, "/ordmasculine");
				metrics.Add(600, 241, "/ae");
				metrics.Add(600, 245, "/dotlessi");
				metrics.Add(600, 248, "/lslash");
				metrics.Add(600, 249, "/oslash");
				metrics.Add(600, 250, "/oe");
				metrics.Add(600, 251, "/germandbls");
				// The remaining glyphs are all added with code -1 instead of a distinct code; each
				// still has its own name and width 600.
				metrics.Add(600, -1, "/Idieresis");
				metrics.Add(600, -1, "/eacute");
				metrics.Add(600, -1, "/abreve");
				metrics.Add(600, -1, "/uhungarumlaut");
				metrics.Add(600, -1, "/ecaron");
				metrics.Add(600, -1, "/Ydieresis");
				metrics.Add(600, -1, "/divide");
				metrics.Add(600, -1, "/Yacute");
				metrics.Add(600, -1, "/Acircumflex");
				metrics.Add(600, -1, "/aacute");
				metrics.Add(600, -1, "/Ucircumflex");
				metrics.Add(600, -1, "/yacute");
				metrics.Add(600, -1, "/scommaaccent");
				metrics.Add(600, -1, "/ecircumflex");
				metrics.Add(600, -1, "/Uring");
				metrics.Add(600, -1, "/Udieresis");
				metrics.Add(600, -1, "/aogonek");
				metrics.Add(600, -1, "/Uacute");
				metrics.Add(600, -1, "/uogonek");
				metrics.Add(600, -1, "/Edieresis");
				metrics.Add(600, -1, "/Dcroat");
				metrics.Add(600, -1, "/commaaccent");
				metrics.Add(600, -1, "/copyright");
				metrics.Add(600, -1, "/Emacron");
				metrics.Add(600, -1, "/ccaron");
				metrics.Add(600, -1, "/aring");
				metrics.Add(600, -1, "/Ncommaaccent");
				metrics.Add(600, -1, "/lacute");
				metrics.Add(600, -1, "/agrave");
				metrics.Add(600, -1, "/Tcommaaccent");
				metrics.Add(600, -1, "/Cacute");
				metrics.Add(600, -1, "/atilde");
				metrics.Add(600, -1, "/Edotaccent");
				metrics.Add(600, -1, "/scaron");
				metrics.Add(600, -1, "/scedilla");
				metrics.Add(600, -1, "/iacute");
				metrics.Add(600, -1, "/lozenge");
				metrics.Add(600, -1, "/Rcaron");
				metrics.Add(600, -1, "/Gcommaaccent");
				metrics.Add(600, -1, "/ucircumflex");
				metrics.Add(600, -1, "/acircumflex");
				metrics.Add(600, -1, "/Amacron");
				metrics.Add(600, -1, "/rcaron");
				metrics.Add(600, -1, "/ccedilla");
				metrics.Add(600, -1, "/Zdotaccent");
				metrics.Add(600, -1, "/Thorn");
				metrics.Add(600, -1, "/Omacron");
				metrics.Add(600, -1, "/Racute");
				metrics.Add(600, -1, "/Sacute");
				metrics.Add(600, -1, "/dcaron");
				metrics.Add(600, -1, "/Umacron");
				metrics.Add(600, -1, "/uring");
				metrics.Add(600, -1, "/threesuperior");
				metrics.Add(600, -1, "/Ograve");
				metrics.Add(600, -1, "/Agrave");
				metrics.Add(600, -1, "/Abreve");
				metrics.Add(600, -1, "/multiply");
				metrics.Add(600, -1, "/uacute");
				metrics.Add(600, -1, "/Tcaron");
				metrics.Add(600, -1, "/partialdiff");
				metrics.Add(600, -1, "/ydieresis");
				metrics.Add(600, -1, "/Nacute");
				metrics.Add(600, -1, "/icircumflex");
				metrics.Add(600, -1, "/Ecircumflex");
				metrics.Add(600, -1, "/adieresis");
				metrics.Add(600, -1, "/edieresis");
				metrics.Add(600, -1, "/cacute");
				metrics.Add(600, -1, "/nacute");
				metrics.Add(600, -1, "/umacron");
				metrics.Add(600, -1, "/Ncaron");
				metrics.Add(600, -1, "/Iacute");
				metrics.Add(600, -1, "/plusminus");
				metrics.Add(600, -1, "/brokenbar");
				metrics.Add(600, -1, "/registered");
				metrics.Add(600, -1, "/Gbreve");
				metrics.Add(600, -1, "/Idotaccent");
				metrics.Add(600, -1, "/summation");
				metrics.Add(600, -1, "/Egrave");
				metrics.Add(600, -1, "/racute");
				metrics.Add(600, -1, "/omacron");
				metrics.Add(600, -1, "/Zacute");
				metrics.Add(600, -1, "/Zcaron");
				metrics.Add(600, -1, "/greaterequal");
				metrics.Add(600, -1, "/Eth");
				metrics.Add(600, -1, "/Ccedilla");
				metrics.Add(600, -1, "/lcommaaccent");
				metrics.Add(600, -1, "/tcaron");
				metrics.Add(600, -1, "/eogonek");
				metrics.Add(600, -1, "/Uogonek");
				metrics.Add(600, -1, "/Aacute");
				metrics.Add(600, -1, "/Adieresis");
				metrics.Add(600, -1, "/egrave");
				metrics.Add(600, -1, "/zacute");
				metrics.Add(600, -1, "/iogonek");
				metrics.Add(600, -1, "/Oacute");
				metrics.Add(600, -1, "/oacute");
				metrics.Add(600, -1, "/amacron");
				metrics.Add(600, -1, "/sacute");
				metrics.Add(600, -1, "/idieresis");
				metrics.Add(600, -1, "/Ocircumflex");
				metrics.Add(600, -1, "/Ugrave");
				metrics.Add(600, -1, "/Delta");
				metrics.Add(600, -1, "/thorn");
				metrics.Add(600, -1, "/twosuperior");
				metrics.Add(600, -1, "/Odieresis");
				metrics.Add(600, -1, "/mu");
				metrics.Add(600, -1, "/igrave");
				metrics.Add(600, -1, "/ohungarumlaut");
				metrics.Add(600, -1, "/Eogonek");
				metrics.Add(600, -1, "/dcroat");
				metrics.Add(600, -1, "/threequarters");
				metrics.Add(600, -1, "/Scedilla");
				metrics.Add(600, -1, "/lcaron");
				metrics.Add(600, -1, "/Kcommaaccent");
				metrics.Add(600, -1, "/Lacute");
				metrics.Add(600, -1, "/trademark");
				metrics.Add(600, -1, "/edotaccent");
				metrics.Add(600, -1, "/Igrave");
				metrics.Add(600, -1, "/Imacron");
				metrics.Add(600, -1, "/Lcaron");
				metrics.Add(600, -1, "/onehalf");
				metrics.Add(600, -1, "/lessequal");
				metrics.Add(600, -1, "/ocircumflex");
				metrics.Add(600, -1, "/ntilde");
				metrics.Add(600, -1, "/Uhungarumlaut");
				metrics.Add(600, -1, "/Eacute");
				metrics.Add(600, -1, "/emacron");
				metrics.Add(600, -1, "/gbreve");
				metrics.Add(600, -1, "/onequarter");
				metrics.Add(600, -1, "/Scaron");
				metrics.Add(600, -1, "/Scommaaccent");
				metrics.Add(600, -1, "/Ohungarumlaut");
				metrics.Add(600, -1, "/degree");
				metrics.Add(600, -1, "/ograve");
				metrics.Add(600, -1, "/Ccaron");
				metrics.Add(600, -1, "/ugrave");
				metrics.Add(600, -1, "/radical");
				metrics.Add(600, -1, "/Dcaron");
				metrics.Add(600, -1, "/rcommaaccent");
				metrics.Add(600, -1, "/Ntilde");
				metrics.Add(600, -1, "/otilde");
				metrics.Add(600, -1, "/Rcommaaccent");
				metrics.Add(600, -1, "/Lcommaaccent");
				metrics.Add(600, -1, "/Atilde");
				metrics.Add(600, -1, "/Aogonek");
				metrics.Add(600, -1, "/Aring");
				metrics.Add(600, -1, "/Otilde");
				metrics.Add(600, -1, "/zdotaccent");
				metrics.Add(600, -1, "/Ecaron");
				metrics.Add(600, -1, "/Iogonek");
				metrics.Add(600, -1, "/kcommaaccent");
				metrics.Add(600, -1, "/minus");
				metrics.Add(600, -1, "/Icircumflex");
				metrics.Add(600, -1, "/ncaron");
				metrics.Add(600, -1, "/tcommaaccent");
				metrics.Add(600, -1, "/logicalnot");
				metrics.Add(600, -1, "/odieresis");
				metrics.Add(600, -1, "/udieresis");
				metrics.Add(600, -1, "/notequal");
				metrics.Add(600, -1, "/gcommaaccent");
				metrics.Add(600, -1, "/eth");
				metrics.Add(600, -1, "/zcaron");
				metrics.Add(600, -1, "/ncommaaccent");
				metrics.Add(600, -1, "/onesuperior");
				metrics.Add(600, -1, "/imacron");
				metrics.Add(600, -1, "/Euro");
			}
			// Returns the cached field, which the branch above has set if it was null.
			return this.spareWidthsThirteen;
		}
	}

	/// <summary>
	/// Returns the mapped standard name without its leading slash. For example, "Arial,Italic" and
	/// "/Arial,Italic" both give "Helvetica-Oblique", while an unmapped name such as "Verdana"
	/// comes back as "Verdana". fontName must not be null, because MapToStandardFontName calls
	/// StartsWith on it.
	/// </summary>
	public string GetStandardFontName(string fontName)
	{
		string knownStandardFontMap = StandardFontMetrics.MapToStandardFontName(fontName);
		string text;
		// MapToStandardFontName prefixes a slash to its result, so this removes exactly that one
		// slash and no more.
		if (knownStandardFontMap.StartsWith("/"))
		{
			text = knownStandardFontMap.Substring(1);
		}
		else
		{
			text = knownStandardFontMap;
		}
		return text;
	}

	/// <summary>
	/// Returns the width table for a font name after alias mapping, or null when the mapped name
	/// has no case below. A name that passes HasFontMetrics always reaches a case here, because
	/// this switch and the one in GetFontBBoxTop list the same names.
	/// </summary>
	public GlyphMetrics GetMetrics(string fontName)
	{
		string knownStandardFontMap = StandardFontMetrics.MapToStandardFontName(fontName);
		// Strips the slash added by MapToStandardFontName so that the bare names in the cases can
		// match.
		if (knownStandardFontMap.StartsWith("/"))
		{
			knownStandardFontMap = knownStandardFontMap.Substring(1);
		}
		GlyphMetrics result;
		// Example: "TimesNewRoman,Bold" maps to "/Times-Bold", is stripped to "Times-Bold" and
		// selects Metrics. "CourierNew,Italic" has no alias, so it passes through unchanged and
		// falls to the default.
		switch (knownStandardFontMap)
		{
			case "Courier":
			// Courier and CourierNew share one table. CourierNew reaches this case by passing
			// through the mapping's default unchanged.
			case "CourierNew":
				result = this.StandardEncoding;
				break;
			case "Courier-Bold":
				result = this.CourierWidths;
				break;
			case "Courier-BoldOblique":
				result = this.StandardEncoding3;
				break;
			case "Courier-Oblique":
				result = this.StandardEncoding2;
				break;
			case "Helvetica":
				result = this.GlyphWidths2;
				break;
			case "Helvetica-Bold":
				result = this.Metrics2;
				break;
			case "Helvetica-BoldOblique":
				result = this.Metrics4;
				break;
			case "Helvetica-Oblique":
				// Helvetica-Oblique has the same widths as Helvetica; no table of its own is kept.
				result = this.GlyphWidths2;
				break;
			case "Symbol":
				result = this.SymbolEncoding;
				break;
			case "Times-Bold":
				result = this.Metrics;
				break;
			case "Times-BoldItalic":
				result = this.Metrics3;
				break;
			case "Times-Italic":
				result = this.GlyphMetrics;
				break;
			case "Times-Roman":
				result = this.GlyphWidths;
				break;
			case "ZapfDingbats":
				result = this.ZapfDingbatsWidths;
				break;
			// An unrecognised name returns null rather than a fallback table, so callers must
			// check for null or test HasFontMetrics first.
			default:
				result = null;
				break;
		}
		return result;
	}

	/// <summary>
	/// True when fontName is non-null and GetFontBBoxTop recognises it. The null test runs first,
	/// so MapToStandardFontName never receives null from here.
	/// </summary>
	internal bool IsKnownFont(string fontName)
	{
		return fontName != null && this.GetFontBBoxTop(fontName) != -1.0;
	}

	/// <summary>
	/// Folds alias names onto standard font names and returns the result with one leading slash.
	/// One leading slash is removed from the input first, so "/Arial" and "Arial" both map to
	/// "/Helvetica". A null input throws, because StartsWith is called on it.
	/// </summary>
	public static string MapToStandardFontName(string fontName)
	{
		string text = "/";
		if (fontName.StartsWith("/"))
		{
			fontName = fontName.Substring(1);
		}
		// Matching is exact and case-sensitive, so "arial" or "Arial Bold" fall to the default and
		// pass through unchanged.
		switch (fontName)
		{
			case "CourierNew,Bold":
				text += "Courier-Bold";
				break;
			case "Arial":
				text += "Helvetica";
				break;
			// Names that write the hyphen as #2D, the PDF name escape, are matched here in that
			// escaped form, alongside the comma-style Arial and TimesNewRoman names. The same
			// names written with a plain hyphen go to the default and already match the lookups.
			case "Helvetica#2DBold":
			case "Arial,Bold":
				text += "Helvetica-Bold";
				break;
			case "Helvetica#2DBoldOblique":
			case "Arial,BoldItalic":
				text += "Helvetica-BoldOblique";
				break;
			case "Helvetica#2DOblique":
			case "Arial,Italic":
				text += "Helvetica-Oblique";
				break;
			case "Times#2DRoman":
			case "TimesNewRoman":
				text += "Times-Roman";
				break;
			case "Times#2DBold":
			case "TimesNewRoman,Bold":
				text += "Times-Bold";
				break;
			case "Times#2DBoldItalic":
			case "TimesNewRoman,BoldItalic":
				text += "Times-BoldItalic";
				break;
			case "Times#2DItalic":
			case "TimesNewRoman,Italic":
				text += "Times-Italic";
				break;
			// Any other name passes through unchanged behind the slash, including the standard
			// names themselves and "CourierNew".
			default:
				text += fontName;
				break;
		}
		return text;
	}

	/// <summary>
	/// Returns a fixed per-font bottom value for the mapped name, or -1.0 when the name is not
	/// listed. Each listed value is positive. For example, "Helvetica" and "Helvetica-Oblique" both
	/// give 225.0, and "Arial,Bold" maps to Helvetica-Bold and gives 228.0.
	/// </summary>
	public double GetFontBBoxBottom(string fontName)
	{
		string knownStandardFontMap = StandardFontMetrics.MapToStandardFontName(fontName);
		if (knownStandardFontMap.StartsWith("/"))
		{
			knownStandardFontMap = knownStandardFontMap.Substring(1);
		}
		// These cases list the same names as GetFontBBoxTop and GetMetrics. A name added to one
		// switch needs adding to the others, or the lookups will disagree on whether it is known.
		switch (knownStandardFontMap)
		{
			case "Times-Roman":
				return 218.0;
			case "Helvetica":
				return 225.0;
			case "Courier":
			case "CourierNew":
				return 250.0;
			case "Symbol":
				return 293.0;
			case "Times-Bold":
				return 218.0;
			case "Helvetica-Bold":
				return 228.0;
			case "Courier-Bold":
				return 250.0;
			case "ZapfDingbats":
				return 143.0;
			case "Times-Italic":
				return 217.0;
			case "Helvetica-Oblique":
				return 225.0;
			case "Courier-Oblique":
				return 250.0;
			case "Times-BoldItalic":
				return 218.0;
			case "Helvetica-BoldOblique":
				return 228.0;
			case "Courier-BoldOblique":
				return 250.0;
		}
		// -1.0 marks a name outside the switch. No listed value is negative, so it cannot be
		// mistaken for a real entry.
		return -1.0;
	}

	/// <summary>
	/// Returns a fixed per-font top value for the mapped name, or -1.0 when the name is not listed.
	/// IsKnownFont and HasFontMetrics use that -1.0 to decide whether a name is recognised.
	/// Example: "TimesNewRoman" maps to Times-Roman and gives 898.0.
	/// </summary>
	public double GetFontBBoxTop(string fontName)
	{
		string knownStandardFontMap = StandardFontMetrics.MapToStandardFontName(fontName);
		if (knownStandardFontMap.StartsWith("/"))
		{
			knownStandardFontMap = knownStandardFontMap.Substring(1);
		}
		switch (knownStandardFontMap)
		{
			case "Times-Roman":
				return 898.0;
			case "Helvetica":
				return 931.0;
			case "Courier":
			case "CourierNew":
				return 805.0;
			case "Symbol":
				return 1010.0;
			case "Times-Bold":
				return 935.0;
			case "Helvetica-Bold":
				return 962.0;
			case "Courier-Bold":
				return 801.0;
			case "ZapfDingbats":
				return 820.0;
			case "Times-Italic":
				return 883.0;
			case "Helvetica-Oblique":
				return 931.0;
			case "Courier-Oblique":
				return 805.0;
			case "Times-BoldItalic":
				return 921.0;
			case "Helvetica-BoldOblique":
				return 962.0;
			case "Courier-BoldOblique":
				return 801.0;
		}
		// Any name not listed above reaches this line. The exact comparison with -1.0 in
		// IsKnownFont and HasFontMetrics depends on this literal.
		return -1.0;
	}

	/// <summary>
	/// Applies the same test as IsKnownFont: the name must be non-null and recognised by
	/// GetFontBBoxTop. When this is true, GetMetrics also has a case for the name.
	/// </summary>
	internal bool HasFontMetrics(string fontName)
	{
		return fontName != null && this.GetFontBBoxTop(fontName) != -1.0;
	}
}
