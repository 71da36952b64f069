using System.Collections.Generic;
using System.Text;

/// <summary>
/// Glyph names of simple fonts and the characters they stand for, and the base encodings that
/// give each code of a simple font its glyph name. A name is taken with or without its leading
/// slash. Besides the named glyphs below, a name is understood when it is a single letter or
/// digit, "uniXXXX" or "uXXXX[XX]", or a Latin letter followed by the name of its accent
/// ("Eacute", "ccedilla", "Scaron"...), which is composed to the accented character.
/// </summary>
internal static class GlyphList
{
	/// <summary>
	/// The named glyphs other than plain letters, digits and accented letters, as pairs of name
	/// and character.
	/// </summary>
	private static readonly string[] NamedGlyphs = new string[]
	{
		"space", "\u0020", "exclam", "\u0021", "quotedbl", "\u0022", "numbersign", "\u0023",
		"dollar", "\u0024", "percent", "\u0025", "ampersand", "\u0026", "quotesingle", "\u0027",
		"parenleft", "\u0028", "parenright", "\u0029", "asterisk", "\u002A", "plus", "\u002B",
		"comma", "\u002C", "hyphen", "\u002D", "period", "\u002E", "slash", "\u002F",
		"zero", "0", "one", "1", "two", "2", "three", "3", "four", "4", "five", "5", "six", "6",
		"seven", "7", "eight", "8", "nine", "9", "colon", "\u003A", "semicolon", "\u003B",
		"less", "\u003C", "equal", "\u003D", "greater", "\u003E", "question", "\u003F", "at", "\u0040",
		"bracketleft", "\u005B", "backslash", "\u005C", "bracketright", "\u005D",
		"asciicircum", "\u005E", "underscore", "\u005F", "grave", "\u0060", "braceleft", "\u007B",
		"bar", "\u007C", "braceright", "\u007D", "asciitilde", "\u007E",
		"nbspace", "\u00A0", "exclamdown", "\u00A1", "cent", "\u00A2", "sterling", "\u00A3",
		"currency", "\u00A4", "yen", "\u00A5", "brokenbar", "\u00A6", "section", "\u00A7",
		"dieresis", "\u00A8", "copyright", "\u00A9", "ordfeminine", "\u00AA", "guillemotleft", "\u00AB",
		"logicalnot", "\u00AC", "sfthyphen", "\u00AD", "registered", "\u00AE", "macron", "\u00AF",
		"degree", "\u00B0", "plusminus", "\u00B1", "twosuperior", "\u00B2", "threesuperior", "\u00B3",
		"acute", "\u00B4", "mu", "\u00B5", "paragraph", "\u00B6", "periodcentered", "\u00B7",
		"cedilla", "\u00B8", "onesuperior", "\u00B9", "ordmasculine", "\u00BA", "guillemotright", "\u00BB",
		"onequarter", "\u00BC", "onehalf", "\u00BD", "threequarters", "\u00BE", "questiondown", "\u00BF",
		"AE", "\u00C6", "Eth", "\u00D0", "multiply", "\u00D7", "Oslash", "\u00D8", "Thorn", "\u00DE",
		"germandbls", "\u00DF", "ae", "\u00E6", "eth", "\u00F0", "divide", "\u00F7", "oslash", "\u00F8",
		"thorn", "\u00FE", "dotlessi", "\u0131", "Lslash", "\u0141", "lslash", "\u0142",
		"OE", "\u0152", "oe", "\u0153", "florin", "\u0192", "circumflex", "\u02C6", "caron", "\u02C7",
		"breve", "\u02D8", "dotaccent", "\u02D9", "ring", "\u02DA", "ogonek", "\u02DB", "tilde", "\u02DC",
		"hungarumlaut", "\u02DD", "endash", "\u2013", "emdash", "\u2014", "quoteleft", "\u2018",
		"quoteright", "\u2019", "quotesinglbase", "\u201A", "quotedblleft", "\u201C",
		"quotedblright", "\u201D", "quotedblbase", "\u201E", "dagger", "\u2020", "daggerdbl", "\u2021",
		"bullet", "\u2022", "ellipsis", "\u2026", "perthousand", "\u2030", "guilsinglleft", "\u2039",
		"guilsinglright", "\u203A", "fraction", "\u2044", "Euro", "\u20AC", "trademark", "\u2122",
		"Omega", "\u2126", "partialdiff", "\u2202", "Delta", "\u2206", "product", "\u220F",
		"summation", "\u2211", "minus", "\u2212", "radical", "\u221A", "infinity", "\u221E",
		"integral", "\u222B", "approxequal", "\u2248", "notequal", "\u2260", "lessequal", "\u2264",
		"greaterequal", "\u2265", "lozenge", "\u25CA", "ff", "\uFB00", "fi", "\uFB01", "fl", "\uFB02",
		"ffi", "\uFB03", "ffl", "\uFB04", "pi", "\u03C0"
	};

	/// <summary>
	/// The accents that follow a base letter in the name of an accented letter, as pairs of name
	/// and combining character.
	/// </summary>
	private static readonly string[] Accents = new string[]
	{
		"acute", "\u0301", "grave", "\u0300", "circumflex", "\u0302", "dieresis", "\u0308",
		"tilde", "\u0303", "ring", "\u030A", "cedilla", "\u0327", "caron", "\u030C", "breve", "\u0306",
		"macron", "\u0304", "dotaccent", "\u0307", "ogonek", "\u0328", "hungarumlaut", "\u030B",
		"commaaccent", "\u0326"
	};

	/// <summary>
	/// The Greek letters in alphabet order; their capitals start at U+0391 and their small letters
	/// at U+03B1, both with a gap where the final sigma stands among the small letters.
	/// </summary>
	private static readonly string[] GreekLetters = new string[]
	{
		"alpha", "beta", "gamma", "delta", "epsilon", "zeta", "eta", "theta", "iota", "kappa",
		"lambda", "mu", "nu", "xi", "omicron", "pi", "rho", null, "sigma", "tau", "upsilon", "phi",
		"chi", "psi", "omega"
	};

	/// <summary>
	/// WinAnsiEncoding's codes 128 to 159; the rest of it is ISO Latin-1. A zero is a code the
	/// encoding leaves empty.
	/// </summary>
	private const string WinAnsiHigh =
		"\u20AC\u0000\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\u0000\u017D\u0000" +
		"\u0000\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\u0000\u017E\u0178";

	/// <summary>
	/// MacRomanEncoding's codes 128 to 255; codes 32 to 126 are ASCII.
	/// </summary>
	private const string MacRomanHigh =
		"\u00C4\u00C5\u00C7\u00C9\u00D1\u00D6\u00DC\u00E1\u00E0\u00E2\u00E4\u00E3\u00E5\u00E7\u00E9\u00E8" +
		"\u00EA\u00EB\u00ED\u00EC\u00EE\u00EF\u00F1\u00F3\u00F2\u00F4\u00F6\u00F5\u00FA\u00F9\u00FB\u00FC" +
		"\u2020\u00B0\u00A2\u00A3\u00A7\u2022\u00B6\u00DF\u00AE\u00A9\u2122\u00B4\u00A8\u2260\u00C6\u00D8" +
		"\u221E\u00B1\u2264\u2265\u00A5\u00B5\u2202\u2211\u220F\u03C0\u222B\u00AA\u00BA\u2126\u00E6\u00F8" +
		"\u00BF\u00A1\u00AC\u221A\u0192\u2248\u2206\u00AB\u00BB\u2026\u00A0\u00C0\u00C3\u00D5\u0152\u0153" +
		"\u2013\u2014\u201C\u201D\u2018\u2019\u00F7\u25CA\u00FF\u0178\u2044\u00A4\u2039\u203A\uFB01\uFB02" +
		"\u2021\u00B7\u201A\u201E\u2030\u00C2\u00CA\u00C1\u00CB\u00C8\u00CD\u00CE\u00CF\u00CC\u00D3\u00D4" +
		"\u0000\u00D2\u00DA\u00DB\u00D9\u0131\u02C6\u02DC\u00AF\u02D8\u02D9\u02DA\u00B8\u02DD\u02DB\u02C7";

	private static readonly Dictionary<string, char> charsByName = new Dictionary<string, char>();

	private static readonly Dictionary<char, string> namesByChar = new Dictionary<char, string>();

	private static readonly Dictionary<string, string[]> encodings = new Dictionary<string, string[]>();

	static GlyphList()
	{
		for (int i = 0; i < NamedGlyphs.Length; i += 2)
		{
			Register(NamedGlyphs[i], NamedGlyphs[i + 1][0]);
		}
		for (int i = 0; i < GreekLetters.Length; i++)
		{
			if (GreekLetters[i] == null)
			{
				continue;
			}
			string capital = char.ToUpperInvariant(GreekLetters[i][0]) + GreekLetters[i].Substring(1);
			Register(capital, (char)(0x0391 + i));
			Register(GreekLetters[i], (char)(0x03B1 + i));
		}
		Register("sigma1", '\u03C2');
	}

	private static void Register(string name, char character)
	{
		if (!charsByName.ContainsKey(name))
		{
			charsByName.Add(name, character);
		}
		if (!namesByChar.ContainsKey(character))
		{
			namesByChar.Add(character, name);
		}
	}

	/// <summary>
	/// The character a glyph name stands for; '\0' for a name that is not understood.
	/// </summary>
	public static char ToChar(string glyphName)
	{
		if (string.IsNullOrEmpty(glyphName))
		{
			return '\0';
		}
		string name = glyphName[0] == '/' ? glyphName.Substring(1) : glyphName;
		if (name.Length == 0)
		{
			return '\0';
		}
		char character;
		if (charsByName.TryGetValue(name, out character))
		{
			return character;
		}
		if (name.Length == 1 && char.IsLetterOrDigit(name[0]))
		{
			return name[0];
		}
		int value;
		if (name.Length == 7 && name.StartsWith("uni", System.StringComparison.Ordinal) && TryParseHex(name.Substring(3), out value))
		{
			return (char)value;
		}
		if (name.Length >= 5 && name.Length <= 7 && name[0] == 'u' && TryParseHex(name.Substring(1), out value) && value <= 0xFFFF)
		{
			return (char)value;
		}
		for (int i = 0; i < Accents.Length; i += 2)
		{
			if (name.Length == Accents[i].Length + 1 && name.EndsWith(Accents[i], System.StringComparison.Ordinal))
			{
				string composed = (name[0] + Accents[i + 1]).Normalize(NormalizationForm.FormC);
				if (composed.Length == 1)
				{
					return composed[0];
				}
			}
		}
		return '\0';
	}

	/// <summary>
	/// The glyph name of a character, without a leading slash; null when it has none here.
	/// </summary>
	public static string ToName(char character)
	{
		if (character == '\0')
		{
			return null;
		}
		string name;
		if (namesByChar.TryGetValue(character, out name))
		{
			return name;
		}
		if (character < 128 && char.IsLetterOrDigit(character))
		{
			return character.ToString();
		}
		string decomposed = character.ToString().Normalize(NormalizationForm.FormD);
		if (decomposed.Length == 2 && decomposed[0] < 128 && char.IsLetter(decomposed[0]))
		{
			for (int i = 0; i < Accents.Length; i += 2)
			{
				if (Accents[i + 1][0] == decomposed[1])
				{
					return decomposed[0] + Accents[i];
				}
			}
		}
		return "uni" + ((int)character).ToString("X4");
	}

	/// <summary>
	/// The glyph names of the 256 codes of a base encoding ("StandardEncoding", "WinAnsiEncoding",
	/// "MacRomanEncoding", or the built-in encoding of "Symbol"), with a null where the encoding
	/// leaves a code empty. An unknown name gives StandardEncoding.
	/// </summary>
	public static string[] GetEncoding(string encodingName)
	{
		string name = encodingName == null ? "" : encodingName.TrimStart('/');
		lock (encodings)
		{
			string[] names;
			if (encodings.TryGetValue(name, out names))
			{
				return names;
			}
			switch (name)
			{
				case "WinAnsiEncoding":
					names = FromCharacters(WinAnsiHigh, 128, true);
					break;
				case "MacRomanEncoding":
					names = FromCharacters(MacRomanHigh, 128, false);
					break;
				case "Symbol":
					names = FromMetrics(StandardFontMetrics2.Symbol);
					break;
				default:
					// The Courier metrics give their glyphs the codes of StandardEncoding.
					names = FromMetrics(StandardFontMetrics2.Courier);
					break;
			}
			encodings[name] = names;
			return names;
		}
	}

	/// <summary>
	/// An encoding that is ASCII from 32 to 126 and takes the characters from the given code on
	/// from the table; with latin1Rest the codes after the table are ISO Latin-1.
	/// </summary>
	private static string[] FromCharacters(string table, int firstCode, bool latin1Rest)
	{
		string[] names = new string[256];
		for (int code = 32; code < 127; code++)
		{
			names[code] = ToName((char)code);
		}
		for (int i = 0; i < table.Length; i++)
		{
			names[firstCode + i] = ToName(table[i]);
		}
		if (latin1Rest)
		{
			for (int code = firstCode + table.Length; code < 256; code++)
			{
				names[code] = ToName((char)code);
			}
			// WinAnsiEncoding also shows a space at 160 and a hyphen at 173.
			names[160] = "space";
			names[173] = "hyphen";
		}
		return names;
	}

	/// <summary>
	/// The built-in encoding of a standard font, from the codes its metrics give the glyphs.
	/// </summary>
	private static string[] FromMetrics(GlyphMetrics metrics)
	{
		string[] names = new string[256];
		for (int code = 0; code < 256; code++)
		{
			string name = metrics.GetName(code);
			names[code] = name == null ? null : name.TrimStart('/');
		}
		return names;
	}

	private static bool TryParseHex(string text, out int value)
	{
		return int.TryParse(text, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out value);
	}
}
