internal partial class StandardFontMetrics
{
	/// <summary>
	/// Cache for the Courier table. It is null until CourierWidths is first read, and after that it
	/// holds the object that later reads return.
	/// </summary>
	private GlyphMetrics courierTable;

	/// <summary>
	/// Cache for the ZapfDingbats table. ZapfDingbatsWidths fills it the same way, and it stays
	/// null until that property is first read.
	/// </summary>
	private GlyphMetrics dingbatsTable;

	/// <summary>
	/// Builds the Courier table on demand. Each Add call passes three arguments in the same order:
	/// a number, a code and a slash-prefixed glyph name. Every call here passes 600 as the number,
	/// so all entries carry the same value whatever the glyph. Summing the first arguments for the
	/// five glyphs of "Hello" gives 5 × 600 = 3000, and any other five glyphs give the same total.
	/// </summary>
	public GlyphMetrics CourierWidths
	{
		// The first read pays for all of the Add calls below. Later reads return at the null check
		// without adding anything.
		get
		{
			// This null test is the only guard, so the body below runs once per instance for as
			// long as the field stays non-null. A second StandardFontMetrics instance builds its
			// own table.
			if (this.courierTable != null)
			{
				return this.courierTable;
			}
			// The field is assigned before any entry is added. The null check above therefore only
			// shows that construction began, and the entries go into the object the field already
			// refers to.
			this.courierTable = new GlyphMetrics();
			// Codes 32 to 126 run in order without gaps, one name per code, 95 entries starting at
			// space.
			this.courierTable.Add(600, 32, "/space");
			this.courierTable.Add(600, 33, "/exclam");
			this.courierTable.Add(600, 34, "/quotedbl");
			this.courierTable.Add(600, 35, "/numbersign");
			this.courierTable.Add(600, 36, "/dollar");
			this.courierTable.Add(600, 37, "/percent");
			this.courierTable.Add(600, 38, "/ampersand");
			// Code 39 is paired with "/quoteright" and code 96 below with "/quoteleft".
			// "/quotesingle" sits at 169 instead. The pairing of codes to names comes from these
			// calls, not from ASCII character names.
			this.courierTable.Add(600, 39, "/quoteright");
			this.courierTable.Add(600, 40, "/parenleft");
			this.courierTable.Add(600, 41, "/parenright");
			this.courierTable.Add(600, 42, "/asterisk");
			this.courierTable.Add(600, 43, "/plus");
			this.courierTable.Add(600, 44, "/comma");
			this.courierTable.Add(600, 45, "/hyphen");
			this.courierTable.Add(600, 46, "/period");
			this.courierTable.Add(600, 47, "/slash");
			// The digit names take codes 48 to 57, ten consecutive entries.
			this.courierTable.Add(600, 48, "/zero");
			this.courierTable.Add(600, 49, "/one");
			this.courierTable.Add(600, 50, "/two");
			this.courierTable.Add(600, 51, "/three");
			this.courierTable.Add(600, 52, "/four");
			this.courierTable.Add(600, 53, "/five");
			this.courierTable.Add(600, 54, "/six");
			this.courierTable.Add(600, 55, "/seven");
			this.courierTable.Add(600, 56, "/eight");
			this.courierTable.Add(600, 57, "/nine");
			this.courierTable.Add(600, 58, "/colon");
			this.courierTable.Add(600, 59, "/semicolon");
			this.courierTable.Add(600, 60, "/less");
			this.courierTable.Add(600, 61, "/equal");
			this.courierTable.Add(600, 62, "/greater");
			this.courierTable.Add(600, 63, "/question");
			this.courierTable.Add(600, 64, "/at");
			// Capitals take codes 65 to 90 and lowercase letters take 97 to 122 further down. A
			// letter's lowercase code is therefore its capital's code plus 32, for example "/A" at
			// 65 and "/a" at 97.
			this.courierTable.Add(600, 65, "/A");
			this.courierTable.Add(600, 66, "/B");
			this.courierTable.Add(600, 67, "/C");
			this.courierTable.Add(600, 68, "/D");
			this.courierTable.Add(600, 69, "/E");
			this.courierTable.Add(600, 70, "/F");
			this.courierTable.Add(600, 71, "/G");
			this.courierTable.Add(600, 72, "/H");
			this.courierTable.Add(600, 73, "/I");
			this.courierTable.Add(600, 74, "/J");
			this.courierTable.Add(600, 75, "/K");
			this.courierTable.Add(600, 76, "/L");
			this.courierTable.Add(600, 77, "/M");
			this.courierTable.Add(600, 78, "/N");
			this.courierTable.Add(600, 79, "/O");
			this.courierTable.Add(600, 80, "/P");
			this.courierTable.Add(600, 81, "/Q");
			this.courierTable.Add(600, 82, "/R");
			this.courierTable.Add(600, 83, "/S");
			this.courierTable.Add(600, 84, "/T");
			this.courierTable.Add(600, 85, "/U");
			this.courierTable.Add(600, 86, "/V");
			this.courierTable.Add(600, 87, "/W");
			this.courierTable.Add(600, 88, "/X");
			this.courierTable.Add(600, 89, "/Y");
			this.courierTable.Add(600, 90, "/Z");
			this.courierTable.Add(600, 91, "/bracketleft");
			this.courierTable.Add(600, 92, "/backslash");
			this.courierTable.Add(600, 93, "/bracketright");
			this.courierTable.Add(600, 94, "/asciicircum");
			this.courierTable.Add(600, 95, "/underscore");
			this.courierTable.Add(600, 96, "/quoteleft");
			// Lowercase runs from 97 to 122. "/z" at 122 is followed by the brace, bar and tilde
			// names up to 126.
			this.courierTable.Add(600, 97, "/a");
			this.courierTable.Add(600, 98, "/b");
			this.courierTable.Add(600, 99, "/c");
			this.courierTable.Add(600, 100, "/d");
			this.courierTable.Add(600, 101, "/e");
			this.courierTable.Add(600, 102, "/f");
			this.courierTable.Add(600, 103, "/g");
			this.courierTable.Add(600, 104, "/h");
			this.courierTable.Add(600, 105, "/i");
			this.courierTable.Add(600, 106, "/j");
			this.courierTable.Add(600, 107, "/k");
			this.courierTable.Add(600, 108, "/l");
			this.courierTable.Add(600, 109, "/m");
			this.courierTable.Add(600, 110, "/n");
			this.courierTable.Add(600, 111, "/o");
			this.courierTable.Add(600, 112, "/p");
			this.courierTable.Add(600, 113, "/q");
			this.courierTable.Add(600, 114, "/r");
			this.courierTable.Add(600, 115, "/s");
			this.courierTable.Add(600, 116, "/t");
			this.courierTable.Add(600, 117, "/u");
			this.courierTable.Add(600, 118, "/v");
			this.courierTable.Add(600, 119, "/w");
			this.courierTable.Add(600, 120, "/x");
			this.courierTable.Add(600, 121, "/y");
			this.courierTable.Add(600, 122, "/z");
			this.courierTable.Add(600, 123, "/braceleft");
			this.courierTable.Add(600, 124, "/bar");
			this.courierTable.Add(600, 125, "/braceright");
			// Code 126 closes the contiguous run, and codes 127 through 160 get no entry in this
			// table.
			this.courierTable.Add(600, 126, "/asciitilde");
			// From 161 on, the codes skip some values. 176, 181, 190, 192, 201, 204 and 209 to 224
			// are absent, along with others above 225.
			this.courierTable.Add(600, 161, "/exclamdown");
			this.courierTable.Add(600, 162, "/cent");
			this.courierTable.Add(600, 163, "/sterling");
			// Code 164 is paired with "/fraction" and 168 with "/currency". As with 39 and 96, the
			// name for each code comes only from these calls.
			this.courierTable.Add(600, 164, "/fraction");
			this.courierTable.Add(600, 165, "/yen");
			this.courierTable.Add(600, 166, "/florin");
			this.courierTable.Add(600, 167, "/section");
			this.courierTable.Add(600, 168, "/currency");
			this.courierTable.Add(600, 169, "/quotesingle");
			this.courierTable.Add(600, 170, "/quotedblleft");
			this.courierTable.Add(600, 171, "/guillemotleft");
			this.courierTable.Add(600, 172, "/guilsinglleft");
			this.courierTable.Add(600, 173, "/guilsinglright");
			this.courierTable.Add(600, 174, "/fi");
			this.courierTable.Add(600, 175, "/fl");
			// "/endash" takes 177 because 176 is skipped, and the dagger names follow at 178 and
			// 179.
			this.courierTable.Add(600, 177, "/endash");
			this.courierTable.Add(600, 178, "/dagger");
			this.courierTable.Add(600, 179, "/daggerdbl");
			this.courierTable.Add(600, 180, "/periodcentered");
			this.courierTable.Add(600, 182, "/paragraph");
			this.courierTable.Add(600, 183, "/bullet");
			this.courierTable.Add(600, 184, "/quotesinglbase");
			this.courierTable.Add(600, 185, "/quotedblbase");
			this.courierTable.Add(600, 186, "/quotedblright");
			this.courierTable.Add(600, 187, "/guillemotright");
			this.courierTable.Add(600, 188, "/ellipsis");
			this.courierTable.Add(600, 189, "/perthousand");
			this.courierTable.Add(600, 191, "/questiondown");
			// Codes 193 to 208 hold accent names and the em dash, with 201 and 204 left out.
			this.courierTable.Add(600, 193, "/grave");
			this.courierTable.Add(600, 194, "/acute");
			this.courierTable.Add(600, 195, "/circumflex");
			this.courierTable.Add(600, 196, "/tilde");
			this.courierTable.Add(600, 197, "/macron");
			this.courierTable.Add(600, 198, "/breve");
			this.courierTable.Add(600, 199, "/dotaccent");
			this.courierTable.Add(600, 200, "/dieresis");
			this.courierTable.Add(600, 202, "/ring");
			this.courierTable.Add(600, 203, "/cedilla");
			this.courierTable.Add(600, 205, "/hungarumlaut");
			this.courierTable.Add(600, 206, "/ogonek");
			this.courierTable.Add(600, 207, "/caron");
			// After "/emdash" at 208 the next entry jumps to 225.
			this.courierTable.Add(600, 208, "/emdash");
			// Above 225 the entries are sparse. Only 225, 227, 232 to 235, 241, 245 and 248 to 251
			// are used.
			this.courierTable.Add(600, 225, "/AE");
			this.courierTable.Add(600, 227, "/ordfeminine");
			this.courierTable.Add(600, 232, "/Lslash");
			this.courierTable.Add(600, 233, "/Oslash");
			this.courierTable.Add(600, 234, "/OE");
			this.courierTable.Add(600, 235, "/ordmasculine");
			this.courierTable.Add(600, 241, "/ae");
			this.courierTable.Add(600, 245, "/dotlessi");
			this.courierTable.Add(600, 248, "/lslash");
			this.courierTable.Add(600, 249, "/oslash");
			this.courierTable.Add(600, 250, "/oe");
			// "/germandbls" at 251 has the highest code in this table, and no entry uses 252 to
			// 255.
			this.courierTable.Add(600, 251, "/germandbls");
			// From here to the end every entry passes -1 as its code, 166 entries in all. These
			// names share that single code value and are told apart only by name. The first
			// argument stays 600 throughout.
			this.courierTable.Add(600, -1, "/Idieresis");
			this.courierTable.Add(600, -1, "/eacute");
			this.courierTable.Add(600, -1, "/abreve");
			this.courierTable.Add(600, -1, "/uhungarumlaut");
			this.courierTable.Add(600, -1, "/ecaron");
			this.courierTable.Add(600, -1, "/Ydieresis");
			this.courierTable.Add(600, -1, "/divide");
			this.courierTable.Add(600, -1, "/Yacute");
			this.courierTable.Add(600, -1, "/Acircumflex");
			this.courierTable.Add(600, -1, "/aacute");
			this.courierTable.Add(600, -1, "/Ucircumflex");
			this.courierTable.Add(600, -1, "/yacute");
			this.courierTable.Add(600, -1, "/scommaaccent");
			this.courierTable.Add(600, -1, "/ecircumflex");
			this.courierTable.Add(600, -1, "/Uring");
			this.courierTable.Add(600, -1, "/Udieresis");
			this.courierTable.Add(600, -1, "/aogonek");
			this.courierTable.Add(600, -1, "/Uacute");
			this.courierTable.Add(600, -1, "/uogonek");
			this.courierTable.Add(600, -1, "/Edieresis");
			this.courierTable.Add(600, -1, "/Dcroat");
			this.courierTable.Add(600, -1, "/commaaccent");
			this.courierTable.Add(600, -1, "/copyright");
			this.courierTable.Add(600, -1, "/Emacron");
			this.courierTable.Add(600, -1, "/ccaron");
			this.courierTable.Add(600, -1, "/aring");
			this.courierTable.Add(600, -1, "/Ncommaaccent");
			this.courierTable.Add(600, -1, "/lacute");
			this.courierTable.Add(600, -1, "/agrave");
			this.courierTable.Add(600, -1, "/Tcommaaccent");
			this.courierTable.Add(600, -1, "/Cacute");
			this.courierTable.Add(600, -1, "/atilde");
			this.courierTable.Add(600, -1, "/Edotaccent");
			this.courierTable.Add(600, -1, "/scaron");
			this.courierTable.Add(600, -1, "/scedilla");
			this.courierTable.Add(600, -1, "/iacute");
			this.courierTable.Add(600, -1, "/lozenge");
			this.courierTable.Add(600, -1, "/Rcaron");
			this.courierTable.Add(600, -1, "/Gcommaaccent");
			this.courierTable.Add(600, -1, "/ucircumflex");
			this.courierTable.Add(600, -1, "/acircumflex");
			this.courierTable.Add(600, -1, "/Amacron");
			this.courierTable.Add(600, -1, "/rcaron");
			this.courierTable.Add(600, -1, "/ccedilla");
			this.courierTable.Add(600, -1, "/Zdotaccent");
			this.courierTable.Add(600, -1, "/Thorn");
			this.courierTable.Add(600, -1, "/Omacron");
			this.courierTable.Add(600, -1, "/Racute");
			this.courierTable.Add(600, -1, "/Sacute");
			this.courierTable.Add(600, -1, "/dcaron");
			this.courierTable.Add(600, -1, "/Umacron");
			this.courierTable.Add(600, -1, "/uring");
			this.courierTable.Add(600, -1, "/threesuperior");
			this.courierTable.Add(600, -1, "/Ograve");
			this.courierTable.Add(600, -1, "/Agrave");
			this.courierTable.Add(600, -1, "/Abreve");
			this.courierTable.Add(600, -1, "/multiply");
			this.courierTable.Add(600, -1, "/uacute");
			this.courierTable.Add(600, -1, "/Tcaron");
			this.courierTable.Add(600, -1, "/partialdiff");
			this.courierTable.Add(600, -1, "/ydieresis");
			this.courierTable.Add(600, -1, "/Nacute");
			this.courierTable.Add(600, -1, "/icircumflex");
			this.courierTable.Add(600, -1, "/Ecircumflex");
			this.courierTable.Add(600, -1, "/adieresis");
			this.courierTable.Add(600, -1, "/edieresis");
			this.courierTable.Add(600, -1, "/cacute");
			this.courierTable.Add(600, -1, "/nacute");
			this.courierTable.Add(600, -1, "/umacron");
			this.courierTable.Add(600, -1, "/Ncaron");
			this.courierTable.Add(600, -1, "/Iacute");
			this.courierTable.Add(600, -1, "/plusminus");
			this.courierTable.Add(600, -1, "/brokenbar");
			this.courierTable.Add(600, -1, "/registered");
			this.courierTable.Add(600, -1, "/Gbreve");
			this.courierTable.Add(600, -1, "/Idotaccent");
			this.courierTable.Add(600, -1, "/summation");
			this.courierTable.Add(600, -1, "/Egrave");
			this.courierTable.Add(600, -1, "/racute");
			this.courierTable.Add(600, -1, "/omacron");
			this.courierTable.Add(600, -1, "/Zacute");
			this.courierTable.Add(600, -1, "/Zcaron");
			this.courierTable.Add(600, -1, "/greaterequal");
			this.courierTable.Add(600, -1, "/Eth");
			this.courierTable.Add(600, -1, "/Ccedilla");
			this.courierTable.Add(600, -1, "/lcommaaccent");
			this.courierTable.Add(600, -1, "/tcaron");
			this.courierTable.Add(600, -1, "/eogonek");
			this.courierTable.Add(600, -1, "/Uogonek");
			this.courierTable.Add(600, -1, "/Aacute");
			this.courierTable.Add(600, -1, "/Adieresis");
			this.courierTable.Add(600, -1, "/egrave");
			this.courierTable.Add(600, -1, "/zacute");
			this.courierTable.Add(600, -1, "/iogonek");
			this.courierTable.Add(600, -1, "/Oacute");
			this.courierTable.Add(600, -1, "/oacute");
			this.courierTable.Add(600, -1, "/amacron");
			this.courierTable.Add(600, -1, "/sacute");
			this.courierTable.Add(600, -1, "/idieresis");
			this.courierTable.Add(600, -1, "/Ocircumflex");
			this.courierTable.Add(600, -1, "/Ugrave");
			this.courierTable.Add(600, -1, "/Delta");
			this.courierTable.Add(600, -1, "/thorn");
			this.courierTable.Add(600, -1, "/twosuperior");
			this.courierTable.Add(600, -1, "/Odieresis");
			this.courierTable.Add(600, -1, "/mu");
			this.courierTable.Add(600, -1, "/igrave");
			this.courierTable.Add(600, -1, "/ohungarumlaut");
			this.courierTable.Add(600, -1, "/Eogonek");
			this.courierTable.Add(600, -1, "/dcroat");
			this.courierTable.Add(600, -1, "/threequarters");
			this.courierTable.Add(600, -1, "/Scedilla");
			this.courierTable.Add(600, -1, "/lcaron");
			this.courierTable.Add(600, -1, "/Kcommaaccent");
			this.courierTable.Add(600, -1, "/Lacute");
			this.courierTable.Add(600, -1, "/trademark");
			this.courierTable.Add(600, -1, "/edotaccent");
			this.courierTable.Add(600, -1, "/Igrave");
			this.courierTable.Add(600, -1, "/Imacron");
			this.courierTable.Add(600, -1, "/Lcaron");
			this.courierTable.Add(600, -1, "/onehalf");
			this.courierTable.Add(600, -1, "/lessequal");
			this.courierTable.Add(600, -1, "/ocircumflex");
			this.courierTable.Add(600, -1, "/ntilde");
			this.courierTable.Add(600, -1, "/Uhungarumlaut");
			this.courierTable.Add(600, -1, "/Eacute");
			this.courierTable.Add(600, -1, "/emacron");
			this.courierTable.Add(600, -1, "/gbreve");
			this.courierTable.Add(600, -1, "/onequarter");
			this.courierTable.Add(600, -1, "/Scaron");
			this.courierTable.Add(600, -1, "/Scommaaccent");
			this.courierTable.Add(600, -1, "/Ohungarumlaut");
			this.courierTable.Add(600, -1, "/degree");
			this.courierTable.Add(600, -1, "/ograve");
			this.courierTable.Add(600, -1, "/Ccaron");
			this.courierTable.Add(600, -1, "/ugrave");
			this.courierTable.Add(600, -1, "/radical");
			this.courierTable.Add(600, -1, "/Dcaron");
			this.courierTable.Add(600, -1, "/rcommaaccent");
			this.courierTable.Add(600, -1, "/Ntilde");
			this.courierTable.Add(600, -1, "/otilde");
			this.courierTable.Add(600, -1, "/Rcommaaccent");
			this.courierTable.Add(600, -1, "/Lcommaaccent");
			this.courierTable.Add(600, -1, "/Atilde");
			this.courierTable.Add(600, -1, "/Aogonek");
			this.courierTable.Add(600, -1, "/Aring");
			this.courierTable.Add(600, -1, "/Otilde");
			this.courierTable.Add(600, -1, "/zdotaccent");
			this.courierTable.Add(600, -1, "/Ecaron");
			this.courierTable.Add(600, -1, "/Iogonek");
			this.courierTable.Add(600, -1, "/kcommaaccent");
			this.courierTable.Add(600, -1, "/minus");
			this.courierTable.Add(600, -1, "/Icircumflex");
			this.courierTable.Add(600, -1, "/ncaron");
			this.courierTable.Add(600, -1, "/tcommaaccent");
			this.courierTable.Add(600, -1, "/logicalnot");
			this.courierTable.Add(600, -1, "/odieresis");
			this.courierTable.Add(600, -1, "/udieresis");
			this.courierTable.Add(600, -1, "/notequal");
			this.courierTable.Add(600, -1, "/gcommaaccent");
			this.courierTable.Add(600, -1, "/eth");
			this.courierTable.Add(600, -1, "/zcaron");
			this.courierTable.Add(600, -1, "/ncommaaccent");
			this.courierTable.Add(600, -1, "/onesuperior");
			this.courierTable.Add(600, -1, "/imacron");
			// "/Euro" is the last entry. Like every other -1 entry, it has no code from the 32 to
			// 251 range used above.
			this.courierTable.Add(600, -1, "/Euro");
			// Returns the table just filled. The early return above hands back this same object on
			// later reads.
			return this.courierTable;
		}
	}

	/// <summary>
	/// Builds the ZapfDingbats table on demand with the same cache pattern and argument order as
	/// CourierWidths. Here the first argument differs from glyph to glyph, from 138 for "/a82" at
	/// code 120 up to 1016 for "/a163" at code 214. For example, "/a1" and "/a82" together sum to
	/// 974 + 138 = 1112.
	/// </summary>
	public GlyphMetrics ZapfDingbatsWidths
	{
		// As in CourierWidths, only the first read runs the Add calls, and later reads return the
		// cached object.
		get
		{
			// Each table has its own single null check, so the two are built independently.
			// Reading one property never fills the other field.
			if (this.dingbatsTable != null)
			{
				return this.dingbatsTable;
			}
			// As with the Courier table, the field is assigned before filling, so a non-null field
			// means construction began.
			this.dingbatsTable = new GlyphMetrics();
			// "/space" at 32 carries 278 here but 600 in the Courier table. The same name
			// therefore maps to different values depending on which property is read.
			this.dingbatsTable.Add(278, 32, "/space");
			// Codes run 32 to 126 without gaps, but the names do not follow the codes. "/a1" is at
			// 33, while "/a202" is at 35 and "/a6" only at 61, so a name's number says nothing
			// about its code.
			this.dingbatsTable.Add(974, 33, "/a1");
			this.dingbatsTable.Add(961, 34, "/a2");
			// "/a202" at 35 sits between "/a2" and "/a3". The 200-series names are spread through
			// the table rather than grouped.
			this.dingbatsTable.Add(974, 35, "/a202");
			this.dingbatsTable.Add(980, 36, "/a3");
			this.dingbatsTable.Add(719, 37, "/a4");
			this.dingbatsTable.Add(789, 38, "/a5");
			this.dingbatsTable.Add(790, 39, "/a119");
			this.dingbatsTable.Add(791, 40, "/a118");
			this.dingbatsTable.Add(690, 41, "/a117");
			this.dingbatsTable.Add(960, 42, "/a11");
			this.dingbatsTable.Add(939, 43, "/a12");
			this.dingbatsTable.Add(549, 44, "/a13");
			this.dingbatsTable.Add(855, 45, "/a14");
			this.dingbatsTable.Add(911, 46, "/a15");
			this.dingbatsTable.Add(933, 47, "/a16");
			// "/a105" at 48 breaks the numbered sequence, falling between "/a16" at 47 and "/a17"
			// at 49.
			this.dingbatsTable.Add(911, 48, "/a105");
			this.dingbatsTable.Add(945, 49, "/a17");
			this.dingbatsTable.Add(974, 50, "/a18");
			this.dingbatsTable.Add(755, 51, "/a19");
			this.dingbatsTable.Add(846, 52, "/a20");
			this.dingbatsTable.Add(762, 53, "/a21");
			this.dingbatsTable.Add(761, 54, "/a22");
			this.dingbatsTable.Add(571, 55, "/a23");
			this.dingbatsTable.Add(677, 56, "/a24");
			this.dingbatsTable.Add(763, 57, "/a25");
			this.dingbatsTable.Add(760, 58, "/a26");
			this.dingbatsTable.Add(759, 59, "/a27");
			this.dingbatsTable.Add(754, 60, "/a28");
			// "/a6" to "/a10" take codes 61 to 65, right after "/a28" at 60. The numbered names
			// are interleaved like this throughout the table.
			this.dingbatsTable.Add(494, 61, "/a6");
			this.dingbatsTable.Add(552, 62, "/a7");
			this.dingbatsTable.Add(537, 63, "/a8");
			this.dingbatsTable.Add(577, 64, "/a9");
			this.dingbatsTable.Add(692, 65, "/a10");
			this.dingbatsTable.Add(786, 66, "/a29");
			this.dingbatsTable.Add(788, 67, "/a30");
			this.dingbatsTable.Add(788, 68, "/a31");
			this.dingbatsTable.Add(790, 69, "/a32");
			this.dingbatsTable.Add(793, 70, "/a33");
			this.dingbatsTable.Add(794, 71, "/a34");
			this.dingbatsTable.Add(816, 72, "/a35");
			this.dingbatsTable.Add(823, 73, "/a36");
			this.dingbatsTable.Add(789, 74, "/a37");
			this.dingbatsTable.Add(841, 75, "/a38");
			this.dingbatsTable.Add(823, 76, "/a39");
			this.dingbatsTable.Add(833, 77, "/a40");
			this.dingbatsTable.Add(816, 78, "/a41");
			this.dingbatsTable.Add(831, 79, "/a42");
			this.dingbatsTable.Add(923, 80, "/a43");
			this.dingbatsTable.Add(744, 81, "/a44");
			this.dingbatsTable.Add(723, 82, "/a45");
			this.dingbatsTable.Add(749, 83, "/a46");
			this.dingbatsTable.Add(790, 84, "/a47");
			this.dingbatsTable.Add(792, 85, "/a48");
			this.dingbatsTable.Add(695, 86, "/a49");
			this.dingbatsTable.Add(776, 87, "/a50");
			this.dingbatsTable.Add(768, 88, "/a51");
			this.dingbatsTable.Add(792, 89, "/a52");
			this.dingbatsTable.Add(759, 90, "/a53");
			this.dingbatsTable.Add(707, 91, "/a54");
			this.dingbatsTable.Add(708, 92, "/a55");
			this.dingbatsTable.Add(682, 93, "/a56");
			this.dingbatsTable.Add(701, 94, "/a57");
			this.dingbatsTable.Add(826, 95, "/a58");
			this.dingbatsTable.Add(815, 96, "/a59");
			this.dingbatsTable.Add(789, 97, "/a60");
			this.dingbatsTable.Add(789, 98, "/a61");
			this.dingbatsTable.Add(707, 99, "/a62");
			this.dingbatsTable.Add(687, 100, "/a63");
			this.dingbatsTable.Add(696, 101, "/a64");
			this.dingbatsTable.Add(689, 102, "/a65");
			this.dingbatsTable.Add(786, 103, "/a66");
			this.dingbatsTable.Add(787, 104, "/a67");
			this.dingbatsTable.Add(713, 105, "/a68");
			this.dingbatsTable.Add(791, 106, "/a69");
			this.dingbatsTable.Add(785, 107, "/a70");
			this.dingbatsTable.Add(791, 108, "/a71");
			this.dingbatsTable.Add(873, 109, "/a72");
			this.dingbatsTable.Add(761, 110, "/a73");
			this.dingbatsTable.Add(762, 111, "/a74");
			// "/a203" at 112 and "/a204" at 114 are interleaved with "/a74" and "/a75". Each
			// shares its neighbour's value: 762 and 759.
			this.dingbatsTable.Add(762, 112, "/a203");
			this.dingbatsTable.Add(759, 113, "/a75");
			this.dingbatsTable.Add(759, 114, "/a204");
			this.dingbatsTable.Add(892, 115, "/a76");
			this.dingbatsTable.Add(892, 116, "/a77");
			this.dingbatsTable.Add(788, 117, "/a78");
			this.dingbatsTable.Add(784, 118, "/a79");
			// Codes 119 to 122 carry small values (438, 138, 277 and 415). These include 138 for
			// "/a82", the smallest first argument in the table.
			this.dingbatsTable.Add(438, 119, "/a81");
			this.dingbatsTable.Add(138, 120, "/a82");
			this.dingbatsTable.Add(277, 121, "/a83");
			this.dingbatsTable.Add(415, 122, "/a84");
			this.dingbatsTable.Add(392, 123, "/a97");
			this.dingbatsTable.Add(392, 124, "/a98");
			this.dingbatsTable.Add(668, 125, "/a99");
			this.dingbatsTable.Add(668, 126, "/a100");
			// Code 127 is skipped. Codes 128 to 141 follow in order as seven pairs that each share
			// a value, such as 390 for both 128 and 129 and 234 for both 138 and 139.
			this.dingbatsTable.Add(390, 128, "/a89");
			this.dingbatsTable.Add(390, 129, "/a90");
			this.dingbatsTable.Add(317, 130, "/a93");
			this.dingbatsTable.Add(317, 131, "/a94");
			this.dingbatsTable.Add(276, 132, "/a91");
			this.dingbatsTable.Add(276, 133, "/a92");
			this.dingbatsTable.Add(509, 134, "/a205");
			this.dingbatsTable.Add(509, 135, "/a85");
			this.dingbatsTable.Add(410, 136, "/a206");
			this.dingbatsTable.Add(410, 137, "/a86");
			this.dingbatsTable.Add(234, 138, "/a87");
			this.dingbatsTable.Add(234, 139, "/a88");
			this.dingbatsTable.Add(334, 140, "/a95");
			this.dingbatsTable.Add(334, 141, "/a96");
			// After 141 the codes jump to 161, so 142 to 160 get no entry.
			this.dingbatsTable.Add(732, 161, "/a101");
			this.dingbatsTable.Add(544, 162, "/a102");
			this.dingbatsTable.Add(544, 163, "/a103");
			this.dingbatsTable.Add(910, 164, "/a104");
			this.dingbatsTable.Add(667, 165, "/a106");
			this.dingbatsTable.Add(760, 166, "/a107");
			this.dingbatsTable.Add(760, 167, "/a108");
			this.dingbatsTable.Add(776, 168, "/a112");
			this.dingbatsTable.Add(595, 169, "/a111");
			this.dingbatsTable.Add(694, 170, "/a110");
			this.dingbatsTable.Add(626, 171, "/a109");
			// Codes 172 to 211 are forty entries, "/a120" to "/a159", and all carry 788. Any ten
			// of them sum to 7880.
			this.dingbatsTable.Add(788, 172, "/a120");
			this.dingbatsTable.Add(788, 173, "/a121");
			this.dingbatsTable.Add(788, 174, "/a122");
			this.dingbatsTable.Add(788, 175, "/a123");
			this.dingbatsTable.Add(788, 176, "/a124");
			this.dingbatsTable.Add(788, 177, "/a125");
			this.dingbatsTable.Add(788, 178, "/a126");
			this.dingbatsTable.Add(788, 179, "/a127");
			this.dingbatsTable.Add(788, 180, "/a128");
			this.dingbatsTable.Add(788, 181, "/a129");
			this.dingbatsTable.Add(788, 182, "/a130");
			this.dingbatsTable.Add(788, 183, "/a131");
			this.dingbatsTable.Add(788, 184, "/a132");
			this.dingbatsTable.Add(788, 185, "/a133");
			this.dingbatsTable.Add(788, 186, "/a134");
			this.dingbatsTable.Add(788, 187, "/a135");
			this.dingbatsTable.Add(788, 188, "/a136");
			this.dingbatsTable.Add(788, 189, "/a137");
			this.dingbatsTable.Add(788, 190, "/a138");
			this.dingbatsTable.Add(788, 191, "/a139");
			this.dingbatsTable.Add(788, 192, "/a140");
			this.dingbatsTable.Add(788, 193, "/a141");
			this.dingbatsTable.Add(788, 194, "/a142");
			this.dingbatsTable.Add(788, 195, "/a143");
			this.dingbatsTable.Add(788, 196, "/a144");
			this.dingbatsTable.Add(788, 197, "/a145");
			this.dingbatsTable.Add(788, 198, "/a146");
			this.dingbatsTable.Add(788, 199, "/a147");
			this.dingbatsTable.Add(788, 200, "/a148");
			this.dingbatsTable.Add(788, 201, "/a149");
			this.dingbatsTable.Add(788, 202, "/a150");
			this.dingbatsTable.Add(788, 203, "/a151");
			this.dingbatsTable.Add(788, 204, "/a152");
			this.dingbatsTable.Add(788, 205, "/a153");
			this.dingbatsTable.Add(788, 206, "/a154");
			this.dingbatsTable.Add(788, 207, "/a155");
			this.dingbatsTable.Add(788, 208, "/a156");
			this.dingbatsTable.Add(788, 209, "/a157");
			this.dingbatsTable.Add(788, 210, "/a158");
			this.dingbatsTable.Add(788, 211, "/a159");
			// From code 212 on, the value varies from entry to entry again.
			this.dingbatsTable.Add(894, 212, "/a160");
			this.dingbatsTable.Add(838, 213, "/a161");
			// 1016 at code 214 is the largest first argument in either table; the Courier table
			// never exceeds 600.
			this.dingbatsTable.Add(1016, 214, "/a163");
			this.dingbatsTable.Add(458, 215, "/a164");
			// Some neighbours share a value under names far apart in number, such as 748 for
			// "/a196" at 216 and for "/a192" at 218.
			this.dingbatsTable.Add(748, 216, "/a196");
			this.dingbatsTable.Add(924, 217, "/a165");
			this.dingbatsTable.Add(748, 218, "/a192");
			this.dingbatsTable.Add(918, 219, "/a166");
			this.dingbatsTable.Add(927, 220, "/a167");
			this.dingbatsTable.Add(928, 221, "/a168");
			this.dingbatsTable.Add(928, 222, "/a169");
			this.dingbatsTable.Add(834, 223, "/a170");
			this.dingbatsTable.Add(873, 224, "/a171");
			this.dingbatsTable.Add(828, 225, "/a172");
			this.dingbatsTable.Add(924, 226, "/a173");
			this.dingbatsTable.Add(924, 227, "/a162");
			this.dingbatsTable.Add(917, 228, "/a174");
			this.dingbatsTable.Add(930, 229, "/a175");
			this.dingbatsTable.Add(931, 230, "/a176");
			this.dingbatsTable.Add(463, 231, "/a177");
			this.dingbatsTable.Add(883, 232, "/a178");
			// Adjacent codes with equal values continue here: 233 and 234 both carry 836, 235 and
			// 236 carry 867, 237 and 238 carry 696, and 239 and 241 carry 874.
			this.dingbatsTable.Add(836, 233, "/a179");
			this.dingbatsTable.Add(836, 234, "/a193");
			this.dingbatsTable.Add(867, 235, "/a180");
			this.dingbatsTable.Add(867, 236, "/a199");
			this.dingbatsTable.Add(696, 237, "/a181");
			this.dingbatsTable.Add(696, 238, "/a200");
			this.dingbatsTable.Add(874, 239, "/a182");
			// Code 240 is skipped, so 239 is followed directly by 241.
			this.dingbatsTable.Add(874, 241, "/a201");
			this.dingbatsTable.Add(760, 242, "/a183");
			this.dingbatsTable.Add(946, 243, "/a184");
			this.dingbatsTable.Add(771, 244, "/a197");
			this.dingbatsTable.Add(865, 245, "/a185");
			this.dingbatsTable.Add(771, 246, "/a194");
			this.dingbatsTable.Add(888, 247, "/a198");
			this.dingbatsTable.Add(967, 248, "/a186");
			this.dingbatsTable.Add(888, 249, "/a195");
			this.dingbatsTable.Add(831, 250, "/a187");
			this.dingbatsTable.Add(873, 251, "/a188");
			this.dingbatsTable.Add(927, 252, "/a189");
			this.dingbatsTable.Add(970, 253, "/a190");
			// Code 254 is the highest code here. Unlike the Courier table, this one has no -1
			// entries, and the codes strictly increase, so each name has its own distinct code.
			this.dingbatsTable.Add(918, 254, "/a191");
			// Returns the filled table, the same object that later reads get from the early
			// return.
			return this.dingbatsTable;
		}
	}
}
