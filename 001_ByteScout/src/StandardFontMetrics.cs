internal partial class StandardFontMetrics {
	private GlyphMetrics spareWidthsOne;

	/// <summary>
	/// Holds the table built by GlyphWidths. It stays null until that property is first read; after
	/// that, every read returns this same instance instead of building a new one.
	/// </summary>
	private GlyphMetrics standardWidths;

	private GlyphMetrics glyphWidths;

	private GlyphMetrics spareWidthsThree;

	private GlyphMetrics spareWidthsFour;

	private GlyphMetrics spareWidthsFive;

	private GlyphMetrics spareWidthsEight;

	private GlyphMetrics spareWidthsNine;

	private GlyphMetrics encoding;

	private GlyphMetrics spareWidthsEleven;

	private GlyphMetrics spareWidthsTwelve;

	/// <summary>
	/// Builds the width table lazily. The first read fills a new GlyphMetrics with one Add call per
	/// glyph, stores it in standardWidths and returns it; later reads return the stored object.
	/// Each Add passes a width first, then a character code, then a glyph name written with a
	/// leading slash. Because the cached object itself is handed out, any change a caller makes to
	/// it is seen by every later caller.
	/// </summary>
	public GlyphMetrics GlyphWidths {
		get {
			// This null check is the only guard. Nothing in this class resets the field once it is
			// set, so after one successful build the list below is not run again for this
			// instance.
			if (standardWidths != null) {
				return standardWidths;
			}
			// The table is filled in a local and only assigned to standardWidths after the last
			// Add. If an Add throws partway, the field stays null and the next read starts over
			// rather than returning a partly filled table.
			GlyphMetrics widths = new GlyphMetrics();
			// Codes 32 to 126 run without gaps, one entry per printable code. Code 39 is paired
			// with /quoteright and code 96 with /quoteleft, so the name attached to a code is not
			// always the usual ASCII character name.
			widths.Add(250, 32, "/space");
			widths.Add(333, 33, "/exclam");
			widths.Add(408, 34, "/quotedbl");
			widths.Add(500, 35, "/numbersign");
			widths.Add(500, 36, "/dollar");
			widths.Add(833, 37, "/percent");
			widths.Add(778, 38, "/ampersand");
			widths.Add(333, 39, "/quoteright");
			widths.Add(333, 40, "/parenleft");
			widths.Add(333, 41, "/parenright");
			widths.Add(500, 42, "/asterisk");
			widths.Add(564, 43, "/plus");
			widths.Add(250, 44, "/comma");
			widths.Add(333, 45, "/hyphen");
			widths.Add(250, 46, "/period");
			widths.Add(278, 47, "/slash");
			widths.Add(500, 48, "/zero");
			widths.Add(500, 49, "/one");
			widths.Add(500, 50, "/two");
			widths.Add(500, 51, "/three");
			widths.Add(500, 52, "/four");
			widths.Add(500, 53, "/five");
			widths.Add(500, 54, "/six");
			widths.Add(500, 55, "/seven");
			widths.Add(500, 56, "/eight");
			widths.Add(500, 57, "/nine");
			widths.Add(278, 58, "/colon");
			widths.Add(278, 59, "/semicolon");
			widths.Add(564, 60, "/less");
			widths.Add(564, 61, "/equal");
			widths.Add(564, 62, "/greater");
			widths.Add(444, 63, "/question");
			widths.Add(921, 64, "/at");
			// On the 1000-units-per-em scale common for PDF glyph widths, the 722 given to /A
			// would make a 12-point A 722 × 12 / 1000 = 8.664 points wide.
			widths.Add(722, 65, "/A");
			widths.Add(667, 66, "/B");
			widths.Add(667, 67, "/C");
			widths.Add(722, 68, "/D");
			widths.Add(611, 69, "/E");
			widths.Add(556, 70, "/F");
			widths.Add(722, 71, "/G");
			widths.Add(722, 72, "/H");
			widths.Add(333, 73, "/I");
			widths.Add(389, 74, "/J");
			widths.Add(722, 75, "/K");
			widths.Add(611, 76, "/L");
			widths.Add(889, 77, "/M");
			widths.Add(722, 78, "/N");
			widths.Add(722, 79, "/O");
			widths.Add(556, 80, "/P");
			widths.Add(722, 81, "/Q");
			widths.Add(667, 82, "/R");
			widths.Add(556, 83, "/S");
			widths.Add(611, 84, "/T");
			widths.Add(722, 85, "/U");
			widths.Add(722, 86, "/V");
			widths.Add(944, 87, "/W");
			widths.Add(722, 88, "/X");
			widths.Add(722, 89, "/Y");
			widths.Add(611, 90, "/Z");
			widths.Add(333, 91, "/bracketleft");
			widths.Add(278, 92, "/backslash");
			widths.Add(333, 93, "/bracketright");
			widths.Add(469, 94, "/asciicircum");
			widths.Add(500, 95, "/underscore");
			widths.Add(333, 96, "/quoteleft");
			widths.Add(444, 97, "/a");
			widths.Add(500, 98, "/b");
			widths.Add(444, 99, "/c");
			widths.Add(500, 100, "/d");
			widths.Add(444, 101, "/e");
			widths.Add(333, 102, "/f");
			widths.Add(500, 103, "/g");
			widths.Add(500, 104, "/h");
			widths.Add(278, 105, "/i");
			widths.Add(278, 106, "/j");
			widths.Add(500, 107, "/k");
			widths.Add(278, 108, "/l");
			widths.Add(778, 109, "/m");
			widths.Add(500, 110, "/n");
			widths.Add(500, 111, "/o");
			widths.Add(500, 112, "/p");
			widths.Add(500, 113, "/q");
			widths.Add(333, 114, "/r");
			widths.Add(389, 115, "/s");
			widths.Add(278, 116, "/t");
			widths.Add(500, 117, "/u");
			widths.Add(500, 118, "/v");
			widths.Add(722, 119, "/w");
			widths.Add(500, 120, "/x");
			widths.Add(500, 121, "/y");
			widths.Add(444, 122, "/z");
			widths.Add(480, 123, "/braceleft");
			widths.Add(200, 124, "/bar");
			widths.Add(480, 125, "/braceright");
			widths.Add(541, 126, "/asciitilde");
			// After 126 the codes jump to 161, so codes 127 to 160 get no entry. From 161 to 251
			// the codes are sparse: 176, 181 and 190, for example, are skipped, and a code in such
			// a gap has no row here.
			widths.Add(333, 161, "/exclamdown");
			widths.Add(500, 162, "/cent");
			widths.Add(500, 163, "/sterling");
			widths.Add(167, 164, "/fraction");
			widths.Add(500, 165, "/yen");
			widths.Add(500, 166, "/florin");
			widths.Add(500, 167, "/section");
			widths.Add(500, 168, "/currency");
			// The straight quote /quotesingle sits under code 169 with width 180, while code 39
			// carries /quoteright at 333. Measuring by code 39 therefore uses the curly quote's
			// width, not the straight one's.
			widths.Add(180, 169, "/quotesingle");
			widths.Add(444, 170, "/quotedblleft");
			widths.Add(500, 171, "/guillemotleft");
			widths.Add(333, 172, "/guilsinglleft");
			widths.Add(333, 173, "/guilsinglright");
			widths.Add(556, 174, "/fi");
			widths.Add(556, 175, "/fl");
			widths.Add(500, 177, "/endash");
			widths.Add(500, 178, "/dagger");
			widths.Add(500, 179, "/daggerdbl");
			widths.Add(250, 180, "/periodcentered");
			widths.Add(453, 182, "/paragraph");
			widths.Add(350, 183, "/bullet");
			widths.Add(333, 184, "/quotesinglbase");
			widths.Add(444, 185, "/quotedblbase");
			widths.Add(444, 186, "/quotedblright");
			widths.Add(500, 187, "/guillemotright");
			// /ellipsis, /perthousand and /emdash share the widest value in the table, 1000. The
			// narrowest is /fraction at 167.
			widths.Add(1000, 188, "/ellipsis");
			widths.Add(1000, 189, "/perthousand");
			widths.Add(444, 191, "/questiondown");
			widths.Add(333, 193, "/grave");
			widths.Add(333, 194, "/acute");
			widths.Add(333, 195, "/circumflex");
			widths.Add(333, 196, "/tilde");
			widths.Add(333, 197, "/macron");
			widths.Add(333, 198, "/breve");
			widths.Add(333, 199, "/dotaccent");
			widths.Add(333, 200, "/dieresis");
			widths.Add(333, 202, "/ring");
			widths.Add(333, 203, "/cedilla");
			widths.Add(333, 205, "/hungarumlaut");
			widths.Add(333, 206, "/ogonek");
			widths.Add(333, 207, "/caron");
			// /emdash at 208 is the last coded entry below 225. Codes 209 to 224 are all absent,
			// and only a handful of codes between 225 and 251 are used after it.
			widths.Add(1000, 208, "/emdash");
			widths.Add(889, 225, "/AE");
			widths.Add(276, 227, "/ordfeminine");
			widths.Add(611, 232, "/Lslash");
			widths.Add(722, 233, "/Oslash");
			widths.Add(889, 234, "/OE");
			widths.Add(310, 235, "/ordmasculine");
			widths.Add(667, 241, "/ae");
			widths.Add(278, 245, "/dotlessi");
			widths.Add(278, 248, "/lslash");
			widths.Add(500, 249, "/oslash");
			widths.Add(722, 250, "/oe");
			widths.Add(500, 251, "/germandbls");
			// From here to the end, every entry passes -1 in place of a code, so within this table
			// these glyphs are identified only by name and width. Accented letters, math signs,
			// fractions and other symbols fall in this block, in no sorted order.
			widths.Add(333, -1, "/Idieresis");
			widths.Add(444, -1, "/eacute");
			widths.Add(444, -1, "/abreve");
			widths.Add(500, -1, "/uhungarumlaut");
			widths.Add(444, -1, "/ecaron");
			widths.Add(722, -1, "/Ydieresis");
			widths.Add(564, -1, "/divide");
			widths.Add(722, -1, "/Yacute");
			widths.Add(722, -1, "/Acircumflex");
			widths.Add(444, -1, "/aacute");
			widths.Add(722, -1, "/Ucircumflex");
			widths.Add(500, -1, "/yacute");
			widths.Add(389, -1, "/scommaaccent");
			widths.Add(444, -1, "/ecircumflex");
			widths.Add(722, -1, "/Uring");
			widths.Add(722, -1, "/Udieresis");
			widths.Add(444, -1, "/aogonek");
			widths.Add(722, -1, "/Uacute");
			widths.Add(500, -1, "/uogonek");
			widths.Add(611, -1, "/Edieresis");
			// /Dcroat here and /Eth further down both get 722 as separate entries. Glyphs that
			// look alike are still listed once under each of their names.
			widths.Add(722, -1, "/Dcroat");
			widths.Add(250, -1, "/commaaccent");
			widths.Add(760, -1, "/copyright");
			widths.Add(611, -1, "/Emacron");
			widths.Add(444, -1, "/ccaron");
			widths.Add(444, -1, "/aring");
			widths.Add(722, -1, "/Ncommaaccent");
			widths.Add(278, -1, "/lacute");
			widths.Add(444, -1, "/agrave");
			widths.Add(611, -1, "/Tcommaaccent");
			widths.Add(667, -1, "/Cacute");
			widths.Add(444, -1, "/atilde");
			widths.Add(611, -1, "/Edotaccent");
			widths.Add(389, -1, "/scaron");
			widths.Add(389, -1, "/scedilla");
			widths.Add(278, -1, "/iacute");
			widths.Add(471, -1, "/lozenge");
			widths.Add(667, -1, "/Rcaron");
			widths.Add(722, -1, "/Gcommaaccent");
			widths.Add(500, -1, "/ucircumflex");
			widths.Add(444, -1, "/acircumflex");
			widths.Add(722, -1, "/Amacron");
			widths.Add(333, -1, "/rcaron");
			widths.Add(444, -1, "/ccedilla");
			widths.Add(611, -1, "/Zdotaccent");
			widths.Add(556, -1, "/Thorn");
			widths.Add(722, -1, "/Omacron");
			widths.Add(667, -1, "/Racute");
			widths.Add(556, -1, "/Sacute");
			// /dcaron is 588 while /d is 500, because every width is a literal value for its own
			// glyph rather than one derived from the base letter. The same holds for /tcaron at
			// 326 against /t at 278, and /lcaron at 344 against /l at 278.
			widths.Add(588, -1, "/dcaron");
			widths.Add(722, -1, "/Umacron");
			widths.Add(500, -1, "/uring");
			// Glyph names such as "/threesuperior", "/twosuperior" and "/onesuperior" are stored
			// exactly as written. A lookup by name only matches when the caller supplies the
			// identical string.
			widths.Add(300, -1, "/threesuperior");
			widths.Add(722, -1, "/Ograve");
			widths.Add(722, -1, "/Agrave");
			widths.Add(722, -1, "/Abreve");
			widths.Add(564, -1, "/multiply");
			widths.Add(500, -1, "/uacute");
			widths.Add(611, -1, "/Tcaron");
			widths.Add(476, -1, "/partialdiff");
			widths.Add(500, -1, "/ydieresis");
			widths.Add(722, -1, "/Nacute");
			widths.Add(278, -1, "/icircumflex");
			widths.Add(611, -1, "/Ecircumflex");
			widths.Add(444, -1, "/adieresis");
			widths.Add(444, -1, "/edieresis");
			widths.Add(444, -1, "/cacute");
			widths.Add(500, -1, "/nacute");
			widths.Add(500, -1, "/umacron");
			widths.Add(722, -1, "/Ncaron");
			widths.Add(333, -1, "/Iacute");
			widths.Add(564, -1, "/plusminus");
			widths.Add(200, -1, "/brokenbar");
			widths.Add(760, -1, "/registered");
			widths.Add(722, -1, "/Gbreve");
			widths.Add(333, -1, "/Idotaccent");
			widths.Add(600, -1, "/summation");
			widths.Add(611, -1, "/Egrave");
			widths.Add(333, -1, "/racute");
			widths.Add(500, -1, "/omacron");
			widths.Add(611, -1, "/Zacute");
			widths.Add(611, -1, "/Zcaron");
			widths.Add(549, -1, "/greaterequal");
			widths.Add(722, -1, "/Eth");
			widths.Add(667, -1, "/Ccedilla");
			widths.Add(278, -1, "/lcommaaccent");
			widths.Add(326, -1, "/tcaron");
			widths.Add(444, -1, "/eogonek");
			widths.Add(722, -1, "/Uogonek");
			widths.Add(722, -1, "/Aacute");
			widths.Add(722, -1, "/Adieresis");
			widths.Add(444, -1, "/egrave");
			widths.Add(444, -1, "/zacute");
			widths.Add(278, -1, "/iogonek");
			widths.Add(722, -1, "/Oacute");
			widths.Add(500, -1, "/oacute");
			widths.Add(444, -1, "/amacron");
			widths.Add(389, -1, "/sacute");
			widths.Add(278, -1, "/idieresis");
			widths.Add(722, -1, "/Ocircumflex");
			widths.Add(722, -1, "/Ugrave");
			// /Delta at 612 shares the table with letters and punctuation. Nothing here separates
			// entries by kind, so one table serves letters, punctuation and math signs alike.
			widths.Add(612, -1, "/Delta");
			widths.Add(500, -1, "/thorn");
			widths.Add(300, -1, "/twosuperior");
			widths.Add(722, -1, "/Odieresis");
			widths.Add(500, -1, "/mu");
			widths.Add(278, -1, "/igrave");
			widths.Add(500, -1, "/ohungarumlaut");
			widths.Add(611, -1, "/Eogonek");
			widths.Add(500, -1, "/dcroat");
			widths.Add(750, -1, "/threequarters");
			widths.Add(556, -1, "/Scedilla");
			widths.Add(344, -1, "/lcaron");
			widths.Add(722, -1, "/Kcommaaccent");
			widths.Add(611, -1, "/Lacute");
			widths.Add(980, -1, "/trademark");
			widths.Add(444, -1, "/edotaccent");
			widths.Add(333, -1, "/Igrave");
			widths.Add(333, -1, "/Imacron");
			widths.Add(611, -1, "/Lcaron");
			// The fractions /onehalf, /onequarter and /threequarters all use 750, and the three
			// superior digits all use 300. /onehalf followed by /onequarter therefore measures 750
			// + 750 = 1500.
			widths.Add(750, -1, "/onehalf");
			widths.Add(549, -1, "/lessequal");
			widths.Add(500, -1, "/ocircumflex");
			widths.Add(500, -1, "/ntilde");
			widths.Add(722, -1, "/Uhungarumlaut");
			widths.Add(611, -1, "/Eacute");
			widths.Add(444, -1, "/emacron");
			widths.Add(500, -1, "/gbreve");
			widths.Add(750, -1, "/onequarter");
			widths.Add(556, -1, "/Scaron");
			widths.Add(556, -1, "/Scommaaccent");
			widths.Add(722, -1, "/Ohungarumlaut");
			widths.Add(400, -1, "/degree");
			widths.Add(500, -1, "/ograve");
			widths.Add(667, -1, "/Ccaron");
			widths.Add(500, -1, "/ugrave");
			widths.Add(453, -1, "/radical");
			widths.Add(722, -1, "/Dcaron");
			widths.Add(333, -1, "/rcommaaccent");
			widths.Add(722, -1, "/Ntilde");
			widths.Add(500, -1, "/otilde");
			widths.Add(667, -1, "/Rcommaaccent");
			widths.Add(611, -1, "/Lcommaaccent");
			widths.Add(722, -1, "/Atilde");
			widths.Add(722, -1, "/Aogonek");
			widths.Add(722, -1, "/Aring");
			widths.Add(722, -1, "/Otilde");
			widths.Add(444, -1, "/zdotaccent");
			widths.Add(611, -1, "/Ecaron");
			widths.Add(333, -1, "/Iogonek");
			widths.Add(500, -1, "/kcommaaccent");
			widths.Add(564, -1, "/minus");
			widths.Add(333, -1, "/Icircumflex");
			widths.Add(500, -1, "/ncaron");
			widths.Add(278, -1, "/tcommaaccent");
			widths.Add(564, -1, "/logicalnot");
			widths.Add(500, -1, "/odieresis");
			widths.Add(500, -1, "/udieresis");
			widths.Add(549, -1, "/notequal");
			widths.Add(500, -1, "/gcommaaccent");
			widths.Add(500, -1, "/eth");
			widths.Add(444, -1, "/zcaron");
			widths.Add(500, -1, "/ncommaaccent");
			widths.Add(300, -1, "/onesuperior");
			widths.Add(278, -1, "/imacron");
			// /Euro is the last glyph added and, like the rest of this block, has no code. An
			// entry appended after it needs no other change, because the cache is only assigned
			// once the full list has been built.
			widths.Add(500, -1, "/Euro");
			// Assigning the finished table here makes every later read take the early return at
			// the top of the getter.
			standardWidths = widths;
			return standardWidths;
		}
	}
}
