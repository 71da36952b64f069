internal partial class StandardFontMetrics
{
    /// <summary>
    /// Builds the table for the standard encoding on first read, then caches it in
    /// spareWidthsThree. Every entry passes 600 as its first argument, so that value is the same
    /// for any glyph in this table, and a run of n glyphs sums to 600 × n; for example, "Hello"
    /// gives 5 × 600 = 3000. Each entry pairs that value with an integer code and a slash-prefixed
    /// glyph name. Names with no code in this encoding are added with -1.
    /// </summary>
    public GlyphMetrics StandardEncoding
    {
        get
        {
            // The local copy is used only for the null test. The getter returns the field itself,
            // so the branch below only decides whether the table is filled in on this call.
            GlyphMetrics metrics = this.spareWidthsThree;
            // A null field means the table has not been built on this instance yet. Any non-null
            // value skips the whole block, whatever its contents, so entries are added at most
            // once for each object stored in the field.
            if (metrics == null)
            {
                // The new object is stored in the field before any Add runs, so the field is
                // already non-null while it is being filled. If one of the Add calls were to
                // throw, a later read would find the field set and return it as it stands, without
                // adding the remaining entries.
                this.spareWidthsThree = new GlyphMetrics();
                // Codes 32 through 126 follow in ascending order, one entry per code, 95 entries
                // in all. The names mostly match the ASCII characters at those positions, except
                // at codes 39 and 96.
                this.spareWidthsThree.Add(600, 32, "/space");
                this.spareWidthsThree.Add(600, 33, "/exclam");
                this.spareWidthsThree.Add(600, 34, "/quotedbl");
                this.spareWidthsThree.Add(600, 35, "/numbersign");
                this.spareWidthsThree.Add(600, 36, "/dollar");
                this.spareWidthsThree.Add(600, 37, "/percent");
                this.spareWidthsThree.Add(600, 38, "/ampersand");
                this.spareWidthsThree.Add(600, 39, "/quoteright");
                this.spareWidthsThree.Add(600, 40, "/parenleft");
                this.spareWidthsThree.Add(600, 41, "/parenright");
                this.spareWidthsThree.Add(600, 42, "/asterisk");
                this.spareWidthsThree.Add(600, 43, "/plus");
                this.spareWidthsThree.Add(600, 44, "/comma");
                this.spareWidthsThree.Add(600, 45, "/hyphen");
                this.spareWidthsThree.Add(600, 46, "/period");
                this.spareWidthsThree.Add(600, 47, "/slash");
                this.spareWidthsThree.Add(600, 48, "/zero");
                this.spareWidthsThree.Add(600, 49, "/one");
                this.spareWidthsThree.Add(600, 50, "/two");
                this.spareWidthsThree.Add(600, 51, "/three");
                this.spareWidthsThree.Add(600, 52, "/four");
                this.spareWidthsThree.Add(600, 53, "/five");
                this.spareWidthsThree.Add(600, 54, "/six");
                this.spareWidthsThree.Add(600, 55, "/seven");
                this.spareWidthsThree.Add(600, 56, "/eight");
                this.spareWidthsThree.Add(600, 57, "/nine");
                this.spareWidthsThree.Add(600, 58, "/colon");
                // Code 39 is registered under /quoteright, not an upright apostrophe. A caller
                // mapping the ASCII apostrophe byte through this table gets /quoteright; the
                // upright /quotesingle sits only at code 169.
                this.spareWidthsThree.Add(600, 59, "/semicolon");
                this.spareWidthsThree.Add(600, 60, "/less");
                this.spareWidthsThree.Add(600, 61, "/equal");
                this.spareWidthsThree.Add(600, 62, "/greater");
                this.spareWidthsThree.Add(600, 63, "/question");
                this.spareWidthsThree.Add(600, 64, "/at");
                this.spareWidthsThree.Add(600, 65, "/A");
                this.spareWidthsThree.Add(600, 66, "/B");
                this.spareWidthsThree.Add(600, 67, "/C");
                this.spareWidthsThree.Add(600, 68, "/D");
                this.spareWidthsThree.Add(600, 69, "/E");
                this.spareWidthsThree.Add(600, 70, "/F");
                this.spareWidthsThree.Add(600, 71, "/G");
                this.spareWidthsThree.Add(600, 72, "/H");
                this.spareWidthsThree.Add(600, 73, "/I");
                this.spareWidthsThree.Add(600, 74, "/J");
                this.spareWidthsThree.Add(600, 75, "/K");
                this.spareWidthsThree.Add(600, 76, "/L");
                this.spareWidthsThree.Add(600, 77, "/M");
                this.spareWidthsThree.Add(600, 78, "/N");
                this.spareWidthsThree.Add(600, 79, "/O");
                this.spareWidthsThree.Add(600, 80, "/P");
                this.spareWidthsThree.Add(600, 81, "/Q");
                this.spareWidthsThree.Add(600, 82, "/R");
                this.spareWidthsThree.Add(600, 83, "/S");
                this.spareWidthsThree.Add(600, 84, "/T");
                this.spareWidthsThree.Add(600, 85, "/U");
                this.spareWidthsThree.Add(600, 86, "/V");
                this.spareWidthsThree.Add(600, 87, "/W");
                this.spareWidthsThree.Add(600, 88, "/X");
                this.spareWidthsThree.Add(600, 89, "/Y");
                this.spareWidthsThree.Add(600, 90, "/Z");
                this.spareWidthsThree.Add(600, 91, "/bracketleft");
                this.spareWidthsThree.Add(600, 92, "/backslash");
                this.spareWidthsThree.Add(600, 93, "/bracketright");
                this.spareWidthsThree.Add(600, 94, "/asciicircum");
                this.spareWidthsThree.Add(600, 95, "/underscore");
                // Likewise, code 96 is /quoteleft rather than a plain grave accent. The spacing
                // accent /grave is added separately at code 193.
                this.spareWidthsThree.Add(600, 96, "/quoteleft");
                this.spareWidthsThree.Add(600, 97, "/a");
                this.spareWidthsThree.Add(600, 98, "/b");
                this.spareWidthsThree.Add(600, 99, "/c");
                this.spareWidthsThree.Add(600, 100, "/d");
                this.spareWidthsThree.Add(600, 101, "/e");
                this.spareWidthsThree.Add(600, 102, "/f");
                this.spareWidthsThree.Add(600, 103, "/g");
                this.spareWidthsThree.Add(600, 104, "/h");
                this.spareWidthsThree.Add(600, 105, "/i");
                this.spareWidthsThree.Add(600, 106, "/j");
                this.spareWidthsThree.Add(600, 107, "/k");
                this.spareWidthsThree.Add(600, 108, "/l");
                this.spareWidthsThree.Add(600, 109, "/m");
                this.spareWidthsThree.Add(600, 110, "/n");
                this.spareWidthsThree.Add(600, 111, "/o");
                this.spareWidthsThree.Add(600, 112, "/p");
                this.spareWidthsThree.Add(600, 113, "/q");
                this.spareWidthsThree.Add(600, 114, "/r");
                this.spareWidthsThree.Add(600, 115, "/s");
                this.spareWidthsThree.Add(600, 116, "/t");
                this.spareWidthsThree.Add(600, 117, "/u");
                this.spareWidthsThree.Add(600, 118, "/v");
                this.spareWidthsThree.Add(600, 119, "/w");
                this.spareWidthsThree.Add(600, 120, "/x");
                this.spareWidthsThree.Add(600, 121, "/y");
                this.spareWidthsThree.Add(600, 122, "/z");
                this.spareWidthsThree.Add(600, 123, "/braceleft");
                this.spareWidthsThree.Add(600, 124, "/bar");
                this.spareWidthsThree.Add(600, 125, "/braceright");
                this.spareWidthsThree.Add(600, 126, "/asciitilde");
                // Above 126 the codes are sparse. Nothing is added for 127 through 160, and this
                // run of 54 entries from 161 to 251 skips several values (176, 181, 190, 192, 201,
                // 204, 209 to 224 and others), so those codes have no entry in this table.
                this.spareWidthsThree.Add(600, 161, "/exclamdown");
                this.spareWidthsThree.Add(600, 162, "/cent");
                this.spareWidthsThree.Add(600, 163, "/sterling");
                // Code 164 holds /fraction, and /currency is at 168. The byte values in this upper
                // range therefore do not follow Latin-1 positions, where 164 is the currency sign.
                this.spareWidthsThree.Add(600, 164, "/fraction");
                this.spareWidthsThree.Add(600, 165, "/yen");
                this.spareWidthsThree.Add(600, 166, "/florin");
                this.spareWidthsThree.Add(600, 167, "/section");
                this.spareWidthsThree.Add(600, 168, "/currency");
                this.spareWidthsThree.Add(600, 169, "/quotesingle");
                this.spareWidthsThree.Add(600, 170, "/quotedblleft");
                this.spareWidthsThree.Add(600, 171, "/guillemotleft");
                this.spareWidthsThree.Add(600, 172, "/guilsinglleft");
                this.spareWidthsThree.Add(600, 173, "/guilsinglright");
                this.spareWidthsThree.Add(600, 174, "/fi");
                this.spareWidthsThree.Add(600, 175, "/fl");
                // Code 176 is left out between /fl at 175 and /endash at 177, and 181 is left out
                // between /periodcentered and /paragraph. The codes here are not a contiguous
                // range, so a code cannot be turned into a position by subtracting a fixed offset.
                this.spareWidthsThree.Add(600, 177, "/endash");
                this.spareWidthsThree.Add(600, 178, "/dagger");
                this.spareWidthsThree.Add(600, 179, "/daggerdbl");
                this.spareWidthsThree.Add(600, 180, "/periodcentered");
                this.spareWidthsThree.Add(600, 182, "/paragraph");
                this.spareWidthsThree.Add(600, 183, "/bullet");
                this.spareWidthsThree.Add(600, 184, "/quotesinglbase");
                this.spareWidthsThree.Add(600, 185, "/quotedblbase");
                this.spareWidthsThree.Add(600, 186, "/quotedblright");
                this.spareWidthsThree.Add(600, 187, "/guillemotright");
                this.spareWidthsThree.Add(600, 188, "/ellipsis");
                this.spareWidthsThree.Add(600, 189, "/perthousand");
                this.spareWidthsThree.Add(600, 191, "/questiondown");
                // Codes 193 through 207 carry the spacing accents (grave, acute, circumflex and so
                // on), with 201 and 204 left out.
                this.spareWidthsThree.Add(600, 193, "/grave");
                this.spareWidthsThree.Add(600, 194, "/acute");
                this.spareWidthsThree.Add(600, 195, "/circumflex");
                this.spareWidthsThree.Add(600, 196, "/tilde");
                this.spareWidthsThree.Add(600, 197, "/macron");
                this.spareWidthsThree.Add(600, 198, "/breve");
                this.spareWidthsThree.Add(600, 199, "/dotaccent");
                this.spareWidthsThree.Add(600, 200, "/dieresis");
                this.spareWidthsThree.Add(600, 202, "/ring");
                this.spareWidthsThree.Add(600, 203, "/cedilla");
                this.spareWidthsThree.Add(600, 205, "/hungarumlaut");
                this.spareWidthsThree.Add(600, 206, "/ogonek");
                this.spareWidthsThree.Add(600, 207, "/caron");
                // /emdash at 208 is the last entry below 225. Nothing is added for 209 through
                // 224, so the table jumps straight to /AE.
                this.spareWidthsThree.Add(600, 208, "/emdash");
                // The upper-case ligatures and slashed letters sit at 225 and 232 to 234. Each
                // lower-case counterpart is exactly 16 higher: /AE 225 → /ae 241, /Lslash 232 →
                // /lslash 248, /Oslash 233 → /oslash 249, and /OE 234 → /oe 250.
                this.spareWidthsThree.Add(600, 225, "/AE");
                this.spareWidthsThree.Add(600, 227, "/ordfeminine");
                this.spareWidthsThree.Add(600, 232, "/Lslash");
                this.spareWidthsThree.Add(600, 233, "/Oslash");
                this.spareWidthsThree.Add(600, 234, "/OE");
                this.spareWidthsThree.Add(600, 235, "/ordmasculine");
                this.spareWidthsThree.Add(600, 241, "/ae");
                this.spareWidthsThree.Add(600, 245, "/dotlessi");
                this.spareWidthsThree.Add(600, 248, "/lslash");
                this.spareWidthsThree.Add(600, 249, "/oslash");
                this.spareWidthsThree.Add(600, 250, "/oe");
                this.spareWidthsThree.Add(600, 251, "/germandbls");
                // From here to the end, every entry passes -1 instead of a code: 166 entries in no
                // alphabetical or code order. These are names the encoding leaves without a byte
                // value. Because they all share -1, the code cannot tell them apart and only the
                // name distinguishes one from another. They still carry the same 600 value as
                // every coded entry.
                this.spareWidthsThree.Add(600, -1, "/Idieresis");
                this.spareWidthsThree.Add(600, -1, "/eacute");
                this.spareWidthsThree.Add(600, -1, "/abreve");
                this.spareWidthsThree.Add(600, -1, "/uhungarumlaut");
                this.spareWidthsThree.Add(600, -1, "/ecaron");
                this.spareWidthsThree.Add(600, -1, "/Ydieresis");
                this.spareWidthsThree.Add(600, -1, "/divide");
                this.spareWidthsThree.Add(600, -1, "/Yacute");
                this.spareWidthsThree.Add(600, -1, "/Acircumflex");
                this.spareWidthsThree.Add(600, -1, "/aacute");
                this.spareWidthsThree.Add(600, -1, "/Ucircumflex");
                this.spareWidthsThree.Add(600, -1, "/yacute");
                this.spareWidthsThree.Add(600, -1, "/scommaaccent");
                this.spareWidthsThree.Add(600, -1, "/ecircumflex");
                this.spareWidthsThree.Add(600, -1, "/Uring");
                this.spareWidthsThree.Add(600, -1, "/Udieresis");
                this.spareWidthsThree.Add(600, -1, "/aogonek");
                this.spareWidthsThree.Add(600, -1, "/Uacute");
                this.spareWidthsThree.Add(600, -1, "/uogonek");
                this.spareWidthsThree.Add(600, -1, "/Edieresis");
                this.spareWidthsThree.Add(600, -1, "/Dcroat");
                this.spareWidthsThree.Add(600, -1, "/commaaccent");
                this.spareWidthsThree.Add(600, -1, "/copyright");
                this.spareWidthsThree.Add(600, -1, "/Emacron");
                this.spareWidthsThree.Add(600, -1, "/ccaron");
                this.spareWidthsThree.Add(600, -1, "/aring");
                this.spareWidthsThree.Add(600, -1, "/Ncommaaccent");
                this.spareWidthsThree.Add(600, -1, "/lacute");
                this.spareWidthsThree.Add(600, -1, "/agrave");
                this.spareWidthsThree.Add(600, -1, "/Tcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Cacute");
                this.spareWidthsThree.Add(600, -1, "/atilde");
                this.spareWidthsThree.Add(600, -1, "/Edotaccent");
                this.spareWidthsThree.Add(600, -1, "/scaron");
                this.spareWidthsThree.Add(600, -1, "/scedilla");
                this.spareWidthsThree.Add(600, -1, "/iacute");
                this.spareWidthsThree.Add(600, -1, "/lozenge");
                this.spareWidthsThree.Add(600, -1, "/Rcaron");
                this.spareWidthsThree.Add(600, -1, "/Gcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/ucircumflex");
                this.spareWidthsThree.Add(600, -1, "/acircumflex");
                this.spareWidthsThree.Add(600, -1, "/Amacron");
                this.spareWidthsThree.Add(600, -1, "/rcaron");
                this.spareWidthsThree.Add(600, -1, "/ccedilla");
                this.spareWidthsThree.Add(600, -1, "/Zdotaccent");
                this.spareWidthsThree.Add(600, -1, "/Thorn");
                this.spareWidthsThree.Add(600, -1, "/Omacron");
                this.spareWidthsThree.Add(600, -1, "/Racute");
                this.spareWidthsThree.Add(600, -1, "/Sacute");
                this.spareWidthsThree.Add(600, -1, "/dcaron");
                this.spareWidthsThree.Add(600, -1, "/Umacron");
                this.spareWidthsThree.Add(600, -1, "/uring");
                this.spareWidthsThree.Add(600, -1, "/threesuperior");
                this.spareWidthsThree.Add(600, -1, "/Ograve");
                this.spareWidthsThree.Add(600, -1, "/Agrave");
                this.spareWidthsThree.Add(600, -1, "/Abreve");
                this.spareWidthsThree.Add(600, -1, "/multiply");
                this.spareWidthsThree.Add(600, -1, "/uacute");
                this.spareWidthsThree.Add(600, -1, "/Tcaron");
                this.spareWidthsThree.Add(600, -1, "/partialdiff");
                this.spareWidthsThree.Add(600, -1, "/ydieresis");
                this.spareWidthsThree.Add(600, -1, "/Nacute");
                this.spareWidthsThree.Add(600, -1, "/icircumflex");
                this.spareWidthsThree.Add(600, -1, "/Ecircumflex");
                this.spareWidthsThree.Add(600, -1, "/adieresis");
                this.spareWidthsThree.Add(600, -1, "/edieresis");
                this.spareWidthsThree.Add(600, -1, "/cacute");
                this.spareWidthsThree.Add(600, -1, "/nacute");
                this.spareWidthsThree.Add(600, -1, "/umacron");
                this.spareWidthsThree.Add(600, -1, "/Ncaron");
                this.spareWidthsThree.Add(600, -1, "/Iacute");
                this.spareWidthsThree.Add(600, -1, "/plusminus");
                this.spareWidthsThree.Add(600, -1, "/brokenbar");
                this.spareWidthsThree.Add(600, -1, "/registered");
                this.spareWidthsThree.Add(600, -1, "/Gbreve");
                this.spareWidthsThree.Add(600, -1, "/Idotaccent");
                this.spareWidthsThree.Add(600, -1, "/summation");
                this.spareWidthsThree.Add(600, -1, "/Egrave");
                this.spareWidthsThree.Add(600, -1, "/racute");
                this.spareWidthsThree.Add(600, -1, "/omacron");
                this.spareWidthsThree.Add(600, -1, "/Zacute");
                this.spareWidthsThree.Add(600, -1, "/Zcaron");
                this.spareWidthsThree.Add(600, -1, "/greaterequal");
                this.spareWidthsThree.Add(600, -1, "/Eth");
                this.spareWidthsThree.Add(600, -1, "/Ccedilla");
                this.spareWidthsThree.Add(600, -1, "/lcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/tcaron");
                this.spareWidthsThree.Add(600, -1, "/eogonek");
                this.spareWidthsThree.Add(600, -1, "/Uogonek");
                this.spareWidthsThree.Add(600, -1, "/Aacute");
                this.spareWidthsThree.Add(600, -1, "/Adieresis");
                this.spareWidthsThree.Add(600, -1, "/egrave");
                this.spareWidthsThree.Add(600, -1, "/zacute");
                this.spareWidthsThree.Add(600, -1, "/iogonek");
                this.spareWidthsThree.Add(600, -1, "/Oacute");
                this.spareWidthsThree.Add(600, -1, "/oacute");
                this.spareWidthsThree.Add(600, -1, "/amacron");
                this.spareWidthsThree.Add(600, -1, "/sacute");
                this.spareWidthsThree.Add(600, -1, "/idieresis");
                this.spareWidthsThree.Add(600, -1, "/Ocircumflex");
                this.spareWidthsThree.Add(600, -1, "/Ugrave");
                // /Delta is added here with -1 and value 600, while the symbol table adds /Delta
                // at code 68 with 612. /minus likewise appears below with -1 and in the symbol
                // table at 45 with 549. A name alone therefore does not fix the code or the first
                // value; both depend on which table holds the entry.
                this.spareWidthsThree.Add(600, -1, "/Delta");
                this.spareWidthsThree.Add(600, -1, "/thorn");
                this.spareWidthsThree.Add(600, -1, "/twosuperior");
                this.spareWidthsThree.Add(600, -1, "/Odieresis");
                this.spareWidthsThree.Add(600, -1, "/mu");
                this.spareWidthsThree.Add(600, -1, "/igrave");
                this.spareWidthsThree.Add(600, -1, "/ohungarumlaut");
                this.spareWidthsThree.Add(600, -1, "/Eogonek");
                this.spareWidthsThree.Add(600, -1, "/dcroat");
                this.spareWidthsThree.Add(600, -1, "/threequarters");
                this.spareWidthsThree.Add(600, -1, "/Scedilla");
                this.spareWidthsThree.Add(600, -1, "/lcaron");
                this.spareWidthsThree.Add(600, -1, "/Kcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Lacute");
                this.spareWidthsThree.Add(600, -1, "/trademark");
                this.spareWidthsThree.Add(600, -1, "/edotaccent");
                this.spareWidthsThree.Add(600, -1, "/Igrave");
                this.spareWidthsThree.Add(600, -1, "/Imacron");
                this.spareWidthsThree.Add(600, -1, "/Lcaron");
                this.spareWidthsThree.Add(600, -1, "/onehalf");
                this.spareWidthsThree.Add(600, -1, "/lessequal");
                this.spareWidthsThree.Add(600, -1, "/ocircumflex");
                this.spareWidthsThree.Add(600, -1, "/ntilde");
                this.spareWidthsThree.Add(600, -1, "/Uhungarumlaut");
                this.spareWidthsThree.Add(600, -1, "/Eacute");
                this.spareWidthsThree.Add(600, -1, "/emacron");
                this.spareWidthsThree.Add(600, -1, "/gbreve");
                this.spareWidthsThree.Add(600, -1, "/onequarter");
                this.spareWidthsThree.Add(600, -1, "/Scaron");
                this.spareWidthsThree.Add(600, -1, "/Scommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Ohungarumlaut");
                this.spareWidthsThree.Add(600, -1, "/degree");
                this.spareWidthsThree.Add(600, -1, "/ograve");
                this.spareWidthsThree.Add(600, -1, "/Ccaron");
                this.spareWidthsThree.Add(600, -1, "/ugrave");
                this.spareWidthsThree.Add(600, -1, "/radical");
                this.spareWidthsThree.Add(600, -1, "/Dcaron");
                this.spareWidthsThree.Add(600, -1, "/rcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Ntilde");
                this.spareWidthsThree.Add(600, -1, "/otilde");
                this.spareWidthsThree.Add(600, -1, "/Rcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Lcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/Atilde");
                this.spareWidthsThree.Add(600, -1, "/Aogonek");
                this.spareWidthsThree.Add(600, -1, "/Aring");
                this.spareWidthsThree.Add(600, -1, "/Otilde");
                this.spareWidthsThree.Add(600, -1, "/zdotaccent");
                this.spareWidthsThree.Add(600, -1, "/Ecaron");
                this.spareWidthsThree.Add(600, -1, "/Iogonek");
                this.spareWidthsThree.Add(600, -1, "/kcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/minus");
                this.spareWidthsThree.Add(600, -1, "/Icircumflex");
                this.spareWidthsThree.Add(600, -1, "/ncaron");
                this.spareWidthsThree.Add(600, -1, "/tcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/logicalnot");
                this.spareWidthsThree.Add(600, -1, "/odieresis");
                this.spareWidthsThree.Add(600, -1, "/udieresis");
                this.spareWidthsThree.Add(600, -1, "/notequal");
                this.spareWidthsThree.Add(600, -1, "/gcommaaccent");
                this.spareWidthsThree.Add(600, -1, "/eth");
                this.spareWidthsThree.Add(600, -1, "/zcaron");
                this.spareWidthsThree.Add(600, -1, "/ncommaaccent");
                this.spareWidthsThree.Add(600, -1, "/onesuperior");
                this.spareWidthsThree.Add(600, -1, "/imacron");
                // /Euro is the final entry. It has -1 here, while the symbol table places /Euro at
                // code 160.
                this.spareWidthsThree.Add(600, -1, "/Euro");
            }
            // Returns the field rather than the local. The first call returns the table just
            // filled in, and every later call returns that same instance, so all readers share it
            // and anything later added to it is seen by each of them.
            return this.spareWidthsThree;
        }
    }
    /// <summary>
    /// Uses the same lazy pattern as the standard table, cached in spareWidthsFour, but here the
    /// first argument varies per glyph. Summing it over a run: codes 40, 97, 41 (/parenleft,
    /// /alpha, /parenright) give 333 + 631 + 333 = 1297. If the values are thousandths of the font
    /// size, 12-point text makes that 1297 × 12 / 1000 ≈ 15.56 points. The table holds 190 entries:
    /// codes 32 to 126, codes 160 to 254 except 240, and one name at -1.
    /// </summary>
    public GlyphMetrics SymbolEncoding
    {
        get
        {
            // As in the standard table, the local is used only for the null test, and the field is
            // what gets returned.
            GlyphMetrics metrics = this.spareWidthsFour;
            if (metrics == null)
            {
                // The field is assigned before the Add calls, in the same order as the standard
                // table's initialisation, so it is non-null from this point on.
                this.spareWidthsFour = new GlyphMetrics();
                // Codes 32 through 126 follow in ascending order, 95 entries. Digits and most
                // punctuation keep ASCII-like names, but several positions carry mathematical
                // symbols instead, such as 34 /universal, 36 /existential, 39 /suchthat and 64
                // /congruent.
                this.spareWidthsFour.Add(250, 32, "/space");
                this.spareWidthsFour.Add(333, 33, "/exclam");
                this.spareWidthsFour.Add(713, 34, "/universal");
                this.spareWidthsFour.Add(500, 35, "/numbersign");
                this.spareWidthsFour.Add(549, 36, "/existential");
                this.spareWidthsFour.Add(833, 37, "/percent");
                this.spareWidthsFour.Add(778, 38, "/ampersand");
                this.spareWidthsFour.Add(439, 39, "/suchthat");
                this.spareWidthsFour.Add(333, 40, "/parenleft");
                this.spareWidthsFour.Add(333, 41, "/parenright");
                this.spareWidthsFour.Add(500, 42, "/asteriskmath");
                this.spareWidthsFour.Add(549, 43, "/plus");
                this.spareWidthsFour.Add(250, 44, "/comma");
                this.spareWidthsFour.Add(549, 45, "/minus");
                this.spareWidthsFour.Add(250, 46, "/period");
                this.spareWidthsFour.Add(278, 47, "/slash");
                this.spareWidthsFour.Add(500, 48, "/zero");
                this.spareWidthsFour.Add(500, 49, "/one");
                this.spareWidthsFour.Add(500, 50, "/two");
                this.spareWidthsFour.Add(500, 51, "/three");
                this.spareWidthsFour.Add(500, 52, "/four");
                this.spareWidthsFour.Add(500, 53, "/five");
                this.spareWidthsFour.Add(500, 54, "/six");
                this.spareWidthsFour.Add(500, 55, "/seven");
                this.spareWidthsFour.Add(500, 56, "/eight");
                this.spareWidthsFour.Add(500, 57, "/nine");
                this.spareWidthsFour.Add(278, 58, "/colon");
                this.spareWidthsFour.Add(278, 59, "/semicolon");
                this.spareWidthsFour.Add(549, 60, "/less");
                this.spareWidthsFour.Add(549, 61, "/equal");
                this.spareWidthsFour.Add(549, 62, "/greater");
                this.spareWidthsFour.Add(444, 63, "/question");
                this.spareWidthsFour.Add(549, 64, "/congruent");
                // The capital letters occupy the Latin letter positions but are Greek, so their
                // codes do not follow Greek alphabet order. For example, 67 is /Chi, 70 /Phi, 71
                // /Gamma, 81 /Theta and 89 /Psi.
                this.spareWidthsFour.Add(722, 65, "/Alpha");
                this.spareWidthsFour.Add(667, 66, "/Beta");
                this.spareWidthsFour.Add(722, 67, "/Chi");
                this.spareWidthsFour.Add(612, 68, "/Delta");
                this.spareWidthsFour.Add(611, 69, "/Epsilon");
                this.spareWidthsFour.Add(763, 70, "/Phi");
                this.spareWidthsFour.Add(603, 71, "/Gamma");
                this.spareWidthsFour.Add(722, 72, "/Eta");
                this.spareWidthsFour.Add(333, 73, "/Iota");
                // Code 74 is /theta1, and 86 /sigma1 and 106 /phi1 are named the same way. Each
                // has its own value (631, 439, 603), distinct from the /Theta, /sigma and /phi
                // entries (741, 603, 521).
                this.spareWidthsFour.Add(631, 74, "/theta1");
                this.spareWidthsFour.Add(722, 75, "/Kappa");
                this.spareWidthsFour.Add(686, 76, "/Lambda");
                this.spareWidthsFour.Add(889, 77, "/Mu");
                this.spareWidthsFour.Add(722, 78, "/Nu");
                this.spareWidthsFour.Add(722, 79, "/Omicron");
                this.spareWidthsFour.Add(768, 80, "/Pi");
                this.spareWidthsFour.Add(741, 81, "/Theta");
                this.spareWidthsFour.Add(556, 82, "/Rho");
                this.spareWidthsFour.Add(592, 83, "/Sigma");
                this.spareWidthsFour.Add(611, 84, "/Tau");
                this.spareWidthsFour.Add(690, 85, "/Upsilon");
                this.spareWidthsFour.Add(439, 86, "/sigma1");
                this.spareWidthsFour.Add(768, 87, "/Omega");
                this.spareWidthsFour.Add(645, 88, "/Xi");
                this.spareWidthsFour.Add(795, 89, "/Psi");
                this.spareWidthsFour.Add(611, 90, "/Zeta");
                this.spareWidthsFour.Add(333, 91, "/bracketleft");
                // /therefore takes code 92, where the standard table has /backslash, and 94
                // /perpendicular takes the caret position. Further on, 96 /radicalex sits where
                // the standard table has /quoteleft.
                this.spareWidthsFour.Add(863, 92, "/therefore");
                this.spareWidthsFour.Add(333, 93, "/bracketright");
                this.spareWidthsFour.Add(658, 94, "/perpendicular");
                this.spareWidthsFour.Add(500, 95, "/underscore");
                this.spareWidthsFour.Add(500, 96, "/radicalex");
                // The lower-case Greek letters occupy 97 to 122 with the same letter mapping as
                // the capitals. 106 /phi1 and 118 /omega1 fill positions that would otherwise
                // repeat a letter.
                this.spareWidthsFour.Add(631, 97, "/alpha");
                this.spareWidthsFour.Add(549, 98, "/beta");
                this.spareWidthsFour.Add(549, 99, "/chi");
                this.spareWidthsFour.Add(494, 100, "/delta");
                this.spareWidthsFour.Add(439, 101, "/epsilon");
                this.spareWidthsFour.Add(521, 102, "/phi");
                this.spareWidthsFour.Add(411, 103, "/gamma");
                this.spareWidthsFour.Add(603, 104, "/eta");
                this.spareWidthsFour.Add(329, 105, "/iota");
                this.spareWidthsFour.Add(603, 106, "/phi1");
                this.spareWidthsFour.Add(549, 107, "/kappa");
                this.spareWidthsFour.Add(549, 108, "/lambda");
                this.spareWidthsFour.Add(576, 109, "/mu");
                this.spareWidthsFour.Add(521, 110, "/nu");
                this.spareWidthsFour.Add(549, 111, "/omicron");
                this.spareWidthsFour.Add(549, 112, "/pi");
                this.spareWidthsFour.Add(521, 113, "/theta");
                this.spareWidthsFour.Add(549, 114, "/rho");
                this.spareWidthsFour.Add(603, 115, "/sigma");
                this.spareWidthsFour.Add(439, 116, "/tau");
                this.spareWidthsFour.Add(576, 117, "/upsilon");
                this.spareWidthsFour.Add(713, 118, "/omega1");
                this.spareWidthsFour.Add(686, 119, "/omega");
                this.spareWidthsFour.Add(493, 120, "/xi");
                this.spareWidthsFour.Add(686, 121, "/psi");
                this.spareWidthsFour.Add(494, 122, "/zeta");
                this.spareWidthsFour.Add(480, 123, "/braceleft");
                this.spareWidthsFour.Add(200, 124, "/bar");
                this.spareWidthsFour.Add(480, 125, "/braceright");
                this.spareWidthsFour.Add(549, 126, "/similar");
                // Nothing is added for 127 to 159. The coded range resumes at 160 with /Euro, one
                // position lower than the standard table's upper range, which starts at 161.
                this.spareWidthsFour.Add(750, 160, "/Euro");
                this.spareWidthsFour.Add(620, 161, "/Upsilon1");
                this.spareWidthsFour.Add(247, 162, "/minute");
                this.spareWidthsFour.Add(549, 163, "/lessequal");
                this.spareWidthsFour.Add(167, 164, "/fraction");
                this.spareWidthsFour.Add(713, 165, "/infinity");
                this.spareWidthsFour.Add(500, 166, "/florin");
                this.spareWidthsFour.Add(753, 167, "/club");
                this.spareWidthsFour.Add(753, 168, "/diamond");
                this.spareWidthsFour.Add(753, 169, "/heart");
                this.spareWidthsFour.Add(753, 170, "/spade");
                // The arrows come in a single set (171 to 175) and a double set (219 to 223). The
                // two-headed horizontal ones, 171 /arrowboth and 219 /arrowdblboth, pass 1042, the
                // largest first value in this table. The left and right arrows pass 987 and the
                // vertical arrows 603.
                this.spareWidthsFour.Add(1042, 171, "/arrowboth");
                this.spareWidthsFour.Add(987, 172, "/arrowleft");
                this.spareWidthsFour.Add(603, 173, "/arrowup");
                this.spareWidthsFour.Add(987, 174, "/arrowright");
                this.spareWidthsFour.Add(603, 175, "/arrowdown");
                this.spareWidthsFour.Add(400, 176, "/degree");
                this.spareWidthsFour.Add(549, 177, "/plusminus");
                this.spareWidthsFour.Add(411, 178, "/second");
                this.spareWidthsFour.Add(549, 179, "/greaterequal");
                this.spareWidthsFour.Add(549, 180, "/multiply");
                this.spareWidthsFour.Add(713, 181, "/proportional");
                this.spareWidthsFour.Add(494, 182, "/partialdiff");
                this.spareWidthsFour.Add(460, 183, "/bullet");
                this.spareWidthsFour.Add(549, 184, "/divide");
                this.spareWidthsFour.Add(549, 185, "/notequal");
                this.spareWidthsFour.Add(549, 186, "/equivalence");
                this.spareWidthsFour.Add(549, 187, "/approxequal");
                // /ellipsis at 188 and /arrowhorizex at 190 both pass 1000, while /arrowvertex
                // between them at 189 passes 603.
                this.spareWidthsFour.Add(1000, 188, "/ellipsis");
                this.spareWidthsFour.Add(603, 189, "/arrowvertex");
                this.spareWidthsFour.Add(1000, 190, "/arrowhorizex");
                this.spareWidthsFour.Add(658, 191, "/carriagereturn");
                this.spareWidthsFour.Add(823, 192, "/aleph");
                this.spareWidthsFour.Add(686, 193, "/Ifraktur");
                this.spareWidthsFour.Add(795, 194, "/Rfraktur");
                this.spareWidthsFour.Add(987, 195, "/weierstrass");
                this.spareWidthsFour.Add(768, 196, "/circlemultiply");
                this.spareWidthsFour.Add(768, 197, "/circleplus");
                this.spareWidthsFour.Add(823, 198, "/emptyset");
                this.spareWidthsFour.Add(768, 199, "/intersection");
                this.spareWidthsFour.Add(768, 200, "/union");
                this.spareWidthsFour.Add(713, 201, "/properbaseset");
                this.spareWidthsFour.Add(713, 202, "/reflexbaseset");
                this.spareWidthsFour.Add(713, 203, "/notsubset");
                this.spareWidthsFour.Add(713, 204, "/propersubset");
                this.spareWidthsFour.Add(713, 205, "/reflexsubset");
                this.spareWidthsFour.Add(713, 206, "/element");
                this.spareWidthsFour.Add(713, 207, "/notelement");
                this.spareWidthsFour.Add(768, 208, "/angle");
                this.spareWidthsFour.Add(713, 209, "/gradient");
                this.spareWidthsFour.Add(790, 210, "/registerserif");
                this.spareWidthsFour.Add(790, 211, "/copyrightserif");
                this.spareWidthsFour.Add(890, 212, "/trademarkserif");
                this.spareWidthsFour.Add(823, 213, "/product");
                this.spareWidthsFour.Add(549, 214, "/radical");
                this.spareWidthsFour.Add(250, 215, "/dotmath");
                this.spareWidthsFour.Add(713, 216, "/logicalnot");
                this.spareWidthsFour.Add(603, 217, "/logicaland");
                this.spareWidthsFour.Add(603, 218, "/logicalor");
                this.spareWidthsFour.Add(1042, 219, "/arrowdblboth");
                this.spareWidthsFour.Add(987, 220, "/arrowdblleft");
                this.spareWidthsFour.Add(603, 221, "/arrowdblup");
                this.spareWidthsFour.Add(987, 222, "/arrowdblright");
                this.spareWidthsFour.Add(603, 223, "/arrowdbldown");
                this.spareWidthsFour.Add(494, 224, "/lozenge");
                this.spareWidthsFour.Add(329, 225, "/angleleft");
                this.spareWidthsFour.Add(790, 226, "/registersans");
                this.spareWidthsFour.Add(790, 227, "/copyrightsans");
                this.spareWidthsFour.Add(786, 228, "/trademarksans");
                this.spareWidthsFour.Add(713, 229, "/summation");
                // Codes 230 to 254 hold entries named as top (tp), extender (ex), middle (mid) and
                // bottom (bt) parts of parentheses, square brackets, braces and integrals. All
                // parenthesis and square-bracket parts pass 384, brace parts pass 494, and
                // integral parts pass 686, while the plain /integral at 242 passes 274.
                this.spareWidthsFour.Add(384, 230, "/parenlefttp");
                this.spareWidthsFour.Add(384, 231, "/parenleftex");
                this.spareWidthsFour.Add(384, 232, "/parenleftbt");
                this.spareWidthsFour.Add(384, 233, "/bracketlefttp");
                this.spareWidthsFour.Add(384, 234, "/bracketleftex");
                this.spareWidthsFour.Add(384, 235, "/bracketleftbt");
                this.spareWidthsFour.Add(494, 236, "/bracelefttp");
                this.spareWidthsFour.Add(494, 237, "/braceleftmid");
                this.spareWidthsFour.Add(494, 238, "/braceleftbt");
                this.spareWidthsFour.Add(494, 239, "/braceex");
                // Code 240 is skipped: /braceex is at 239 and /angleright at 241. It is the only
                // gap between 160 and 254, so no entry exists for 240.
                this.spareWidthsFour.Add(329, 241, "/angleright");
                this.spareWidthsFour.Add(274, 242, "/integral");
                this.spareWidthsFour.Add(686, 243, "/integraltp");
                this.spareWidthsFour.Add(686, 244, "/integralex");
                this.spareWidthsFour.Add(686, 245, "/integralbt");
                this.spareWidthsFour.Add(384, 246, "/parenrighttp");
                this.spareWidthsFour.Add(384, 247, "/parenrightex");
                this.spareWidthsFour.Add(384, 248, "/parenrightbt");
                this.spareWidthsFour.Add(384, 249, "/bracketrighttp");
                this.spareWidthsFour.Add(384, 250, "/bracketrightex");
                this.spareWidthsFour.Add(384, 251, "/bracketrightbt");
                this.spareWidthsFour.Add(494, 252, "/bracerighttp");
                this.spareWidthsFour.Add(494, 253, "/bracerightmid");
                this.spareWidthsFour.Add(494, 254, "/bracerightbt");
                // /apple is the one entry here added with -1, after all the coded ones. Unlike the
                // standard table, this table has no other uncoded entries, so -1 picks out exactly
                // one name.
                this.spareWidthsFour.Add(790, -1, "/apple");
            }
            // Returns the cached field. As with the standard table, every read after the first
            // returns the same shared instance, never a fresh copy.
            return this.spareWidthsFour;
        }
    }
}
