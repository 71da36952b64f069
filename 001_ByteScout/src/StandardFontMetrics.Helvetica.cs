internal partial class StandardFontMetrics
{
	/// <summary>
	/// Builds the glyph width table on first read and returns that same cached table on every later
	/// read. Each Add call passes a width, then a character code, then a glyph name. Lookups by
	/// code and by name both come from this one table.
	/// </summary>
	public GlyphMetrics GlyphWidths2
	{
		get
		{
			// The null check is the only guard against refilling. Once the field holds a table,
			// the whole block below is skipped, so the Add calls run at most once per
			// StandardFontMetrics instance while the field stays set.
			if(glyphWidths == null)
			{
				// The new table is stored in the shared field before any entries are added.
				// Everything added through the local alias below therefore lands in the cached
				// instance.
				glyphWidths = new GlyphMetrics();
				// The local is only a shorter handle on the object just stored in glyphWidths. It
				// is not a copy, so every Add below fills the cached table.
				GlyphMetrics metrics = glyphWidths;
				// Coded entries run upward from 32, one per code, up to 126. The width is the
				// first argument. For example, space and exclam both get 278, while each digit
				// gets 556.
				metrics.Add(278, 32, "/space");
				metrics.Add(278, 33, "/exclam");
				metrics.Add(355, 34, "/quotedbl");
				metrics.Add(556, 35, "/numbersign");
				metrics.Add(556, 36, "/dollar");
				metrics.Add(889, 37, "/percent");
				metrics.Add(667, 38, "/ampersand");
				// Code 39 is registered under "/quoteright" rather than a straight quote. Its
				// width of 222 matches "/quoteleft" at code 96, not "/quotesingle" at code 169,
				// which is 191.
				metrics.Add(222, 39, "/quoteright");
				metrics.Add(333, 40, "/parenleft");
				metrics.Add(333, 41, "/parenright");
				metrics.Add(389, 42, "/asterisk");
				metrics.Add(584, 43, "/plus");
				metrics.Add(278, 44, "/comma");
				metrics.Add(333, 45, "/hyphen");
				metrics.Add(278, 46, "/period");
				metrics.Add(278, 47, "/slash");
				metrics.Add(556, 48, "/zero");
				metrics.Add(556, 49, "/one");
				metrics.Add(556, 50, "/two");
				metrics.Add(556, 51, "/three");
				metrics.Add(556, 52, "/four");
				metrics.Add(556, 53, "/five");
				metrics.Add(556, 54, "/six");
				metrics.Add(556, 55, "/seven");
				metrics.Add(556, 56, "/eight");
				metrics.Add(556, 57, "/nine");
				metrics.Add(278, 58, "/colon");
				metrics.Add(278, 59, "/semicolon");
				metrics.Add(584, 60, "/less");
				metrics.Add(584, 61, "/equal");
				metrics.Add(584, 62, "/greater");
				metrics.Add(556, 63, "/question");
				// At 1015, "/at" is the widest entry in the table. It is the only width above
				// 1000, so code that sizes boxes from these widths must allow values past 1000.
				metrics.Add(1015, 64, "/at");
				// Capitals vary in width. For example, "/A" is 667, "/I" is 278, "/M" is 833 and
				// "/W" is 944, so a run like "WIM" sums to 944 + 278 + 833 = 2055.
				metrics.Add(667, 65, "/A");
				metrics.Add(667, 66, "/B");
				metrics.Add(722, 67, "/C");
				metrics.Add(722, 68, "/D");
				metrics.Add(667, 69, "/E");
				metrics.Add(611, 70, "/F");
				metrics.Add(778, 71, "/G");
				metrics.Add(722, 72, "/H");
				metrics.Add(278, 73, "/I");
				metrics.Add(500, 74, "/J");
				metrics.Add(667, 75, "/K");
				metrics.Add(556, 76, "/L");
				metrics.Add(833, 77, "/M");
				metrics.Add(722, 78, "/N");
				metrics.Add(778, 79, "/O");
				metrics.Add(667, 80, "/P");
				metrics.Add(778, 81, "/Q");
				metrics.Add(722, 82, "/R");
				metrics.Add(667, 83, "/S");
				metrics.Add(611, 84, "/T");
				metrics.Add(722, 85, "/U");
				metrics.Add(667, 86, "/V");
				metrics.Add(944, 87, "/W");
				metrics.Add(667, 88, "/X");
				metrics.Add(667, 89, "/Y");
				metrics.Add(611, 90, "/Z");
				metrics.Add(278, 91, "/bracketleft");
				metrics.Add(278, 92, "/backslash");
				metrics.Add(278, 93, "/bracketright");
				metrics.Add(469, 94, "/asciicircum");
				metrics.Add(556, 95, "/underscore");
				// This is the last entry in the 32–96 stretch, before the lowercase letters begin
				// at 97.
				metrics.Add(222, 96, "/quoteleft");
				metrics.Add(556, 97, "/a");
				metrics.Add(556, 98, "/b");
				metrics.Add(500, 99, "/c");
				metrics.Add(556, 100, "/d");
				metrics.Add(556, 101, "/e");
				metrics.Add(278, 102, "/f");
				metrics.Add(556, 103, "/g");
				metrics.Add(556, 104, "/h");
				metrics.Add(222, 105, "/i");
				metrics.Add(222, 106, "/j");
				metrics.Add(500, 107, "/k");
				metrics.Add(222, 108, "/l");
				metrics.Add(833, 109, "/m");
				metrics.Add(556, 110, "/n");
				metrics.Add(556, 111, "/o");
				metrics.Add(556, 112, "/p");
				metrics.Add(556, 113, "/q");
				metrics.Add(333, 114, "/r");
				metrics.Add(500, 115, "/s");
				metrics.Add(278, 116, "/t");
				metrics.Add(556, 117, "/u");
				metrics.Add(500, 118, "/v");
				metrics.Add(722, 119, "/w");
				metrics.Add(500, 120, "/x");
				metrics.Add(500, 121, "/y");
				metrics.Add(500, 122, "/z");
				// "/braceleft" and "/braceright" are 334, one unit wider than the parentheses and
				// hyphen at 333. Keep the two values distinct when editing nearby rows.
				metrics.Add(334, 123, "/braceleft");
				metrics.Add(260, 124, "/bar");
				metrics.Add(334, 125, "/braceright");
				metrics.Add(584, 126, "/asciitilde");
				// Codes 127 through 160 have no entries, so a code in that gap has no width here.
				// The coded set resumes at 161.
				metrics.Add(333, 161, "/exclamdown");
				metrics.Add(556, 162, "/cent");
				metrics.Add(556, 163, "/sterling");
				// At 167, "/fraction" is the narrowest width in the whole table.
				metrics.Add(167, 164, "/fraction");
				metrics.Add(556, 165, "/yen");
				metrics.Add(556, 166, "/florin");
				metrics.Add(556, 167, "/section");
				metrics.Add(556, 168, "/currency");
				metrics.Add(191, 169, "/quotesingle");
				metrics.Add(333, 170, "/quotedblleft");
				metrics.Add(556, 171, "/guillemotleft");
				metrics.Add(333, 172, "/guilsinglleft");
				metrics.Add(333, 173, "/guilsinglright");
				// Codes 174 and 175 carry the ligature names "/fi" and "/fl", each 500 wide. A
				// single code here stands for two letters, unlike the surrounding rows.
				metrics.Add(500, 174, "/fi");
				metrics.Add(500, 175, "/fl");
				// Code 176 is skipped between "/fl" and "/endash", so it has no entry. Codes 181
				// and 190 are skipped further down in the same way.
				metrics.Add(556, 177, "/endash");
				metrics.Add(556, 178, "/dagger");
				metrics.Add(556, 179, "/daggerdbl");
				metrics.Add(278, 180, "/periodcentered");
				// Code 181 is missing here, because the sequence jumps from 180 to 182.
				metrics.Add(537, 182, "/paragraph");
				metrics.Add(350, 183, "/bullet");
				metrics.Add(222, 184, "/quotesinglbase");
				metrics.Add(333, 185, "/quotedblbase");
				metrics.Add(333, 186, "/quotedblright");
				metrics.Add(556, 187, "/guillemotright");
				// "/ellipsis" and "/perthousand" both take the full 1000. They are followed by
				// code 191, so code 190 has no entry.
				metrics.Add(1000, 188, "/ellipsis");
				metrics.Add(1000, 189, "/perthousand");
				metrics.Add(611, 191, "/questiondown");
				// From code 192 through 255, each name is the accented character itself after the
				// slash, not a spelled-out glyph name. For example, code 196 is "/Ä" with width
				// 667.
				metrics.Add(667, 192, "/À");
				metrics.Add(667, 193, "/Á");
				metrics.Add(667, 194, "/Â");
				metrics.Add(667, 195, "/Ã");
				metrics.Add(667, 196, "/Ä");
				metrics.Add(667, 197, "/Å");
				metrics.Add(1000, 198, "/Æ");
				metrics.Add(722, 199, "/Ç");
				metrics.Add(667, 200, "/È");
				metrics.Add(667, 201, "/É");
				metrics.Add(667, 202, "/Ê");
				metrics.Add(667, 203, "/Ë");
				metrics.Add(278, 204, "/Ì");
				metrics.Add(278, 205, "/Í");
				metrics.Add(278, 206, "/Î");
				metrics.Add(278, 207, "/Ï");
				metrics.Add(722, 208, "/Ð");
				metrics.Add(722, 209, "/Ñ");
				metrics.Add(778, 210, "/Ò");
				metrics.Add(778, 211, "/Ó");
				metrics.Add(778, 212, "/Ô");
				metrics.Add(778, 213, "/Õ");
				metrics.Add(778, 214, "/Ö");
				// Codes 215 and 247 are the multiplication and division signs, both 584. That is
				// the same width as "/plus" at 43 and "/equal" at 61.
				metrics.Add(584, 215, "/×");
				metrics.Add(778, 216, "/Ø");
				metrics.Add(722, 217, "/Ù");
				metrics.Add(722, 218, "/Ú");
				metrics.Add(722, 219, "/Û");
				metrics.Add(722, 220, "/Ü");
				metrics.Add(667, 221, "/Ý");
				metrics.Add(667, 222, "/Þ");
				// Code 223 is 611 wide, narrower than the 667 of the capital A forms at 192
				// through 197.
				metrics.Add(611, 223, "/ß");
				metrics.Add(556, 224, "/à");
				metrics.Add(556, 225, "/á");
				metrics.Add(556, 226, "/â");
				metrics.Add(556, 227, "/ã");
				metrics.Add(556, 228, "/ä");
				metrics.Add(556, 229, "/å");
				metrics.Add(889, 230, "/æ");
				metrics.Add(500, 231, "/ç");
				metrics.Add(556, 232, "/è");
				metrics.Add(556, 233, "/é");
				metrics.Add(556, 234, "/ê");
				metrics.Add(556, 235, "/ë");
				metrics.Add(278, 236, "/ì");
				metrics.Add(278, 237, "/í");
				metrics.Add(278, 238, "/î");
				metrics.Add(278, 239, "/ï");
				metrics.Add(556, 240, "/ð");
				metrics.Add(556, 241, "/ñ");
				metrics.Add(556, 242, "/ò");
				metrics.Add(556, 243, "/ó");
				metrics.Add(556, 244, "/ô");
				metrics.Add(556, 245, "/õ");
				metrics.Add(556, 246, "/ö");
				metrics.Add(584, 247, "/÷");
				metrics.Add(611, 248, "/ø");
				metrics.Add(556, 249, "/ù");
				metrics.Add(556, 250, "/ú");
				metrics.Add(556, 251, "/û");
				metrics.Add(556, 252, "/ü");
				metrics.Add(500, 253, "/ý");
				metrics.Add(556, 254, "/þ");
				// Code 255 is the last coded entry. The rows after it have no code of their own.
				metrics.Add(500, 255, "/ÿ");
				// From here on, every entry passes -1 instead of a code, so these rows are told
				// apart only by their glyph names. Several of them repeat a coded row's width
				// under a spelled-out name. For example, "/Idieresis" is 278, the same as "/Ï" at
				// code 207.
				metrics.Add(278, -1, "/Idieresis");
				metrics.Add(556, -1, "/eacute");
				metrics.Add(556, -1, "/abreve");
				metrics.Add(556, -1, "/uhungarumlaut");
				metrics.Add(556, -1, "/ecaron");
				metrics.Add(667, -1, "/Ydieresis");
				// "/divide" repeats the 584 of "/÷" at code 247. Likewise, "/multiply" further
				// down repeats "/×" at 215, so the same width sits in the table under two names.
				metrics.Add(584, -1, "/divide");
				metrics.Add(667, -1, "/Yacute");
				metrics.Add(667, -1, "/Acircumflex");
				metrics.Add(556, -1, "/aacute");
				metrics.Add(722, -1, "/Ucircumflex");
				metrics.Add(500, -1, "/yacute");
				metrics.Add(500, -1, "/scommaaccent");
				metrics.Add(556, -1, "/ecircumflex");
				metrics.Add(722, -1, "/Uring");
				metrics.Add(722, -1, "/Udieresis");
				metrics.Add(556, -1, "/aogonek");
				metrics.Add(722, -1, "/Uacute");
				metrics.Add(556, -1, "/uogonek");
				metrics.Add(667, -1, "/Edieresis");
				metrics.Add(722, -1, "/Dcroat");
				// "/commaaccent" is 250, which is narrower than every letter except the 222-wide
				// "/i", "/j", "/l" and their accented forms.
				metrics.Add(250, -1, "/commaaccent");
				metrics.Add(737, -1, "/copyright");
				metrics.Add(667, -1, "/Emacron");
				metrics.Add(500, -1, "/ccaron");
				metrics.Add(556, -1, "/aring");
				metrics.Add(722, -1, "/Ncommaaccent");
				metrics.Add(222, -1, "/lacute");
				metrics.Add(556, -1, "/agrave");
				metrics.Add(611, -1, "/Tcommaaccent");
				metrics.Add(722, -1, "/Cacute");
				metrics.Add(556, -1, "/atilde");
				metrics.Add(667, -1, "/Edotaccent");
				metrics.Add(500, -1, "/scaron");
				metrics.Add(500, -1, "/scedilla");
				metrics.Add(278, -1, "/iacute");
				metrics.Add(471, -1, "/lozenge");
				metrics.Add(722, -1, "/Rcaron");
				metrics.Add(778, -1, "/Gcommaaccent");
				metrics.Add(556, -1, "/ucircumflex");
				metrics.Add(556, -1, "/acircumflex");
				metrics.Add(667, -1, "/Amacron");
				metrics.Add(333, -1, "/rcaron");
				metrics.Add(500, -1, "/ccedilla");
				metrics.Add(611, -1, "/Zdotaccent");
				metrics.Add(667, -1, "/Thorn");
				metrics.Add(778, -1, "/Omacron");
				metrics.Add(722, -1, "/Racute");
				metrics.Add(667, -1, "/Sacute");
				// Some lowercase caron forms differ from their base letters. For example,
				// "/dcaron" is 643 against 556 for "/d", and "/lcaron" is 299 against 222 for
				// "/l".
				metrics.Add(643, -1, "/dcaron");
				metrics.Add(722, -1, "/Umacron");
				metrics.Add(556, -1, "/uring");
				metrics.Add(333, -1, "/threesuperior");
				metrics.Add(778, -1, "/Ograve");
				metrics.Add(667, -1, "/Agrave");
				metrics.Add(667, -1, "/Abreve");
				metrics.Add(584, -1, "/multiply");
				metrics.Add(556, -1, "/uacute");
				metrics.Add(611, -1, "/Tcaron");
				metrics.Add(476, -1, "/partialdiff");
				metrics.Add(500, -1, "/ydieresis");
				metrics.Add(722, -1, "/Nacute");
				metrics.Add(278, -1, "/icircumflex");
				metrics.Add(667, -1, "/Ecircumflex");
				metrics.Add(556, -1, "/adieresis");
				metrics.Add(556, -1, "/edieresis");
				metrics.Add(500, -1, "/cacute");
				metrics.Add(556, -1, "/nacute");
				metrics.Add(556, -1, "/umacron");
				metrics.Add(722, -1, "/Ncaron");
				metrics.Add(278, -1, "/Iacute");
				metrics.Add(584, -1, "/plusminus");
				metrics.Add(260, -1, "/brokenbar");
				metrics.Add(737, -1, "/registered");
				metrics.Add(778, -1, "/Gbreve");
				metrics.Add(278, -1, "/Idotaccent");
				// The math symbols in this named block use widths seen nowhere in the coded range,
				// such as 600 for "/summation", 612 for "/Delta" and 549 for "/lessequal".
				metrics.Add(600, -1, "/summation");
				metrics.Add(667, -1, "/Egrave");
				metrics.Add(333, -1, "/racute");
				metrics.Add(556, -1, "/omacron");
				metrics.Add(611, -1, "/Zacute");
				metrics.Add(611, -1, "/Zcaron");
				metrics.Add(549, -1, "/greaterequal");
				metrics.Add(722, -1, "/Eth");
				metrics.Add(722, -1, "/Ccedilla");
				metrics.Add(222, -1, "/lcommaaccent");
				metrics.Add(317, -1, "/tcaron");
				metrics.Add(556, -1, "/eogonek");
				metrics.Add(722, -1, "/Uogonek");
				metrics.Add(667, -1, "/Aacute");
				metrics.Add(667, -1, "/Adieresis");
				metrics.Add(556, -1, "/egrave");
				metrics.Add(500, -1, "/zacute");
				metrics.Add(222, -1, "/iogonek");
				metrics.Add(778, -1, "/Oacute");
				metrics.Add(556, -1, "/oacute");
				metrics.Add(556, -1, "/amacron");
				metrics.Add(500, -1, "/sacute");
				metrics.Add(278, -1, "/idieresis");
				metrics.Add(778, -1, "/Ocircumflex");
				metrics.Add(722, -1, "/Ugrave");
				metrics.Add(612, -1, "/Delta");
				metrics.Add(556, -1, "/thorn");
				metrics.Add(333, -1, "/twosuperior");
				metrics.Add(778, -1, "/Odieresis");
				metrics.Add(556, -1, "/mu");
				metrics.Add(278, -1, "/igrave");
				metrics.Add(556, -1, "/ohungarumlaut");
				metrics.Add(667, -1, "/Eogonek");
				metrics.Add(556, -1, "/dcroat");
				metrics.Add(834, -1, "/threequarters");
				metrics.Add(667, -1, "/Scedilla");
				metrics.Add(299, -1, "/lcaron");
				metrics.Add(667, -1, "/Kcommaaccent");
				metrics.Add(556, -1, "/Lacute");
				// "/trademark" is 1000 wide, the same as "/ellipsis" and "/Æ". The fraction names
				// "/onehalf", "/onequarter" and "/threequarters" are each 834.
				metrics.Add(1000, -1, "/trademark");
				metrics.Add(556, -1, "/edotaccent");
				metrics.Add(278, -1, "/Igrave");
				metrics.Add(278, -1, "/Imacron");
				metrics.Add(556, -1, "/Lcaron");
				metrics.Add(834, -1, "/onehalf");
				metrics.Add(549, -1, "/lessequal");
				metrics.Add(556, -1, "/ocircumflex");
				metrics.Add(556, -1, "/ntilde");
				metrics.Add(722, -1, "/Uhungarumlaut");
				metrics.Add(667, -1, "/Eacute");
				metrics.Add(556, -1, "/emacron");
				metrics.Add(556, -1, "/gbreve");
				metrics.Add(834, -1, "/onequarter");
				metrics.Add(667, -1, "/Scaron");
				metrics.Add(667, -1, "/Scommaaccent");
				metrics.Add(778, -1, "/Ohungarumlaut");
				metrics.Add(400, -1, "/degree");
				metrics.Add(556, -1, "/ograve");
				metrics.Add(722, -1, "/Ccaron");
				metrics.Add(556, -1, "/ugrave");
				metrics.Add(453, -1, "/radical");
				metrics.Add(722, -1, "/Dcaron");
				metrics.Add(333, -1, "/rcommaaccent");
				metrics.Add(722, -1, "/Ntilde");
				metrics.Add(556, -1, "/otilde");
				metrics.Add(722, -1, "/Rcommaaccent");
				metrics.Add(556, -1, "/Lcommaaccent");
				metrics.Add(667, -1, "/Atilde");
				metrics.Add(667, -1, "/Aogonek");
				metrics.Add(667, -1, "/Aring");
				metrics.Add(778, -1, "/Otilde");
				metrics.Add(500, -1, "/zdotaccent");
				metrics.Add(667, -1, "/Ecaron");
				metrics.Add(278, -1, "/Iogonek");
				metrics.Add(500, -1, "/kcommaaccent");
				// "/minus" is 584, so it matches "/plus" at code 43 rather than "/hyphen" at 333.
				metrics.Add(584, -1, "/minus");
				metrics.Add(278, -1, "/Icircumflex");
				metrics.Add(556, -1, "/ncaron");
				metrics.Add(278, -1, "/tcommaaccent");
				metrics.Add(584, -1, "/logicalnot");
				metrics.Add(556, -1, "/odieresis");
				metrics.Add(556, -1, "/udieresis");
				metrics.Add(549, -1, "/notequal");
				metrics.Add(556, -1, "/gcommaaccent");
				metrics.Add(556, -1, "/eth");
				metrics.Add(500, -1, "/zcaron");
				metrics.Add(556, -1, "/ncommaaccent");
				metrics.Add(333, -1, "/onesuperior");
				metrics.Add(278, -1, "/imacron");
				// "/Euro" is the final entry, at 556. It is a named-only row, so nothing in the
				// coded range 32–255 maps to it.
				metrics.Add(556, -1, "/Euro");
			}
			// Every call returns the same table object from the field. Any change a caller makes
			// to it is therefore seen by all later readers of this property on the same instance.
			return glyphWidths;
		}
	} //GlyphWidths2
} //class StandardFontMetrics
