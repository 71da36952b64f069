/*
 * Converts a slice of Hebrew text into presentation forms by folding a letter and the marks after
 * it into one precomposed code point from U+FB1D..U+FB4F, and by turning a closing Kaf, Mem, Nun,
 * Pe or Tsadi into its final form. ShapeReversed copies the slice into a scratch array, and Shape
 * walks it one character at a time. ComposeMark tries to merge each character into the glyph being
 * built; a character that cannot merge starts a new glyph. The output is copied into the caller's
 * buffer, and its length, which can be shorter than the input, is returned. The Is... methods are
 * standalone range tests.
 */
using System;
using System.Text;

internal class HebrewShaper
{
    /// <summary>
    /// One output unit under construction; a Glyph of 0 marks an empty slot that ComposeMark
    /// refuses to compose into and AppendGlyph never writes.
    /// </summary>
    private class ShapedGlyph
    {
        internal char Glyph;

        /// <summary>
        /// 2 for the five letters that have a final form, so Shape knows at the end whether to swap
        /// in that form.
        /// </summary>
        internal int FormCount = 1;
    }

    /// <summary>
    /// Precomposed presentation forms; ComposeMark writes these into ShapedGlyph.Glyph in place of
    /// a base letter.
    /// </summary>
    private const char YodWithHiriq = '\uFB1D';

    private const char ShinWithShinDot = '\uFB2A';

    private const char ShinWithSinDot = '\uFB2B';

    private const char ShinWithDageshAndShinDot = '\uFB2C';

    private const char ShinWithDageshAndSinDot = '\uFB2D';

    private const char AlefWithPatah = '\uFB2E';

    private const char AlefWithQamats = '\uFB2F';

    private const char AlefWithMapiq = '\uFB30';

    private const char BetWithDagesh = '\uFB31';

    private const char GimelWithDagesh = '\uFB32';

    private const char DaletWithDagesh = '\uFB33';

    private const char HeWithMapiq = '\uFB34';

    private const char VavWithDagesh = '\uFB35';

    private const char ZayinWithDagesh = '\uFB36';

    private const char TetWithDagesh = '\uFB38';

    private const char YodWithDagesh = '\uFB39';

    private const char FinalKafWithDagesh = '\uFB3A';

    private const char KafWithDagesh = '\uFB3B';

    private const char LamedWithDagesh = '\uFB3C';

    private const char MemWithDagesh = '\uFB3E';

    private const char NunWithDagesh = '\uFB40';

    private const char SamekhWithDagesh = '\uFB41';

    private const char FinalPeWithDagesh = '\uFB43';

    private const char PeWithDagesh = '\uFB44';

    private const char TsadiWithDagesh = '\uFB46';

    private const char QofWithDagesh = '\uFB47';

    private const char ReshWithDagesh = '\uFB48';

    private const char ShinWithDagesh = '\uFB49';

    private const char TavWithDagesh = '\uFB4A';

    private const char VavWithHolam = '\uFB4B';

    private const char BetWithRafe = '\uFB4C';

    private const char KafWithRafe = '\uFB4D';

    private const char PeWithRafe = '\uFB4E';

    private const char AlefLamed = '\uFB4F';

    /// <summary>
    /// Points and marks, then base letters; ComposeMark matches on these values.
    /// </summary>
    private const char Hiriq = '\u05B4';

    private const char Patah = '\u05B7';

    private const char Qamats = '\u05B8';

    private const char Holam = '\u05B9';

    private const char Dagesh = '\u05BC';

    private const char Rafe = '\u05BF';

    private const char ShinDot = '\u05C1';

    private const char SinDot = '\u05C2';

    private const char Alef = '\u05D0';

    private const char Bet = '\u05D1';

    private const char Gimel = '\u05D2';

    private const char Dalet = '\u05D3';

    private const char He = '\u05D4';

    private const char Vav = '\u05D5';

    private const char Zayin = '\u05D6';

    private const char Het = '\u05D7';

    private const char Tet = '\u05D8';

    private const char Yod = '\u05D9';

    private const char FinalKaf = '\u05DA';

    private const char Kaf = '\u05DB';

    private const char Lamed = '\u05DC';

    private const char FinalMem = '\u05DD';

    private const char Mem = '\u05DE';

    private const char FinalNun = '\u05DF';

    private const char Nun = '\u05E0';

    private const char Samekh = '\u05E1';

    private const char Ayin = '\u05E2';

    private const char FinalPe = '\u05E3';

    private const char Pe = '\u05E4';

    private const char FinalTsadi = '\u05E5';

    private const char Tsadi = '\u05E6';

    private const char Qof = '\u05E7';

    private const char Resh = '\u05E8';

    private const char Shin = '\u05E9';

    private const char Tav = '\u05EA';

    /// <summary>
    /// Cantillation range U+0591..U+05AF.
    /// </summary>
    public static bool IsHebrewPoint(char a) {
        if ((char)1425 <= a && a <= (char)1455)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Accepts U+05B0..U+05C7 except U+05BE, U+05C0, U+05C3 and U+05C6, plus U+FB1E.
    /// </summary>
    public static bool IsCombiningMark(char a) {
        if ((char)1456 <= a && a <= (char)1479 && a != '\u05be' && a != '\u05c0' && a != '\u05c3' && a != '\u05c6')
        {
            return true;
        }
        if (a == '\ufb1e')
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Base letters U+05D0 (Alef) through U+05EA (Tav).
    /// </summary>
    public static bool IsHebrewLetter(char a) {
        if ((char)1488 <= a && a <= (char)1514)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Presentation letters U+FB21..U+FB28 only.
    /// </summary>
    public static bool IsHebrewPresentationLetter(char a) {
        if ((char)64289 <= a && a <= (char)64296)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The whole Hebrew block U+0590..U+05FF or the presentation block U+FB1D..U+FB4F.
    /// </summary>
    public static bool IsHebrewRange(char a) {
        if ((char)1424 <= a && a <= (char)1535)
        {
            return true;
        }
        if ((char)64285 <= a && a <= (char)64335)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Relies on each final letter sitting one code point below its regular form, so b = 1 yields
    /// the final form (Mem U+05DE - 1 = Final Mem U+05DD). With b = 0, or for any other character,
    /// a comes back unchanged.
    /// </summary>
    private static char ApplyFinalForm(char a, int b) {
        if (IsHebrewLetter(a))
        {
            if (a == Kaf || a == Mem || a == Nun || a == Pe || a == Tsadi)
            {
                return (char)(a - b);
            }
            return a;
        }
        return a;
    }

    private static int GetFormCount(char a) {
        if (IsHebrewLetter(a))
        {
            if (a == Kaf || a == Mem || a == Nun || a == Pe || a == Tsadi)
            {
                return 2;
            }
            return 1;
        }
        return 1;
    }

    /// <summary>
    /// Mutates b in place and returns nonzero only when a was absorbed; Shape checks only for zero.
    /// The result is 3 when a Shin or Sin dot joins a Shin that already holds a dagesh, so Shin,
    /// Dagesh, ShinDot ends as U+FB2C. In the order Shin, ShinDot, Dagesh, the dagesh finds no case
    /// for U+FB2A and stays a separate character.
    /// </summary>
    private static int ComposeMark(char a, HebrewShaper.ShapedGlyph b) {
        // The empty slot at the start of Shape, so the first character always becomes a glyph of
        // its own.
        if (b.Glyph == 0)
        {
            return 0;
        }
        int num = 0;
        switch (a)
        {
        case Hiriq:
            if (b.Glyph == Yod)
            {
                b.Glyph = YodWithHiriq;
                num = 2;
            }
            break;
        case Patah:
            if (b.Glyph == Alef)
            {
                b.Glyph = AlefWithPatah;
                num = 2;
            }
            break;
        case Qamats:
            if (b.Glyph == Alef)
            {
                b.Glyph = AlefWithQamats;
                num = 2;
            }
            break;
        case Holam:
            if (b.Glyph == Vav)
            {
                b.Glyph = VavWithHolam;
                num = 2;
            }
            break;
        case Dagesh:
            switch (b.Glyph)
            {
            case Alef:
                b.Glyph = AlefWithMapiq;
                num = 2;
                break;
            case He:
                b.Glyph = HeWithMapiq;
                num = 2;
                break;
            case Bet:
                b.Glyph = BetWithDagesh;
                num = 2;
                break;
            case Gimel:
                b.Glyph = GimelWithDagesh;
                num = 2;
                break;
            case Dalet:
                b.Glyph = DaletWithDagesh;
                num = 2;
                break;
            case Vav:
                b.Glyph = VavWithDagesh;
                num = 2;
                break;
            case Zayin:
                b.Glyph = ZayinWithDagesh;
                num = 2;
                break;
            case Tet:
                b.Glyph = TetWithDagesh;
                num = 2;
                break;
            case Yod:
                b.Glyph = YodWithDagesh;
                num = 2;
                break;
            case FinalKaf:
                b.Glyph = FinalKafWithDagesh;
                num = 2;
                break;
            case Kaf:
                b.Glyph = KafWithDagesh;
                num = 2;
                break;
            case Lamed:
                b.Glyph = LamedWithDagesh;
                num = 2;
                break;
            case Mem:
                b.Glyph = MemWithDagesh;
                num = 2;
                break;
            case Nun:
                b.Glyph = NunWithDagesh;
                num = 2;
                break;
            case Samekh:
                b.Glyph = SamekhWithDagesh;
                num = 2;
                break;
            case FinalPe:
                b.Glyph = FinalPeWithDagesh;
                num = 2;
                break;
            case Pe:
                b.Glyph = PeWithDagesh;
                num = 2;
                break;
            case Tsadi:
                b.Glyph = TsadiWithDagesh;
                num = 2;
                break;
            case Qof:
                b.Glyph = QofWithDagesh;
                num = 2;
                break;
            case Resh:
                b.Glyph = ReshWithDagesh;
                num = 2;
                break;
            case Shin:
                b.Glyph = ShinWithDagesh;
                num = 2;
                break;
            case Tav:
                b.Glyph = TavWithDagesh;
                num = 2;
                break;
            }
            break;
        case Rafe:
            switch (b.Glyph)
            {
            case Bet:
                b.Glyph = BetWithRafe;
                num = 2;
                break;
            case Kaf:
                b.Glyph = KafWithRafe;
                num = 2;
                break;
            case Pe:
                b.Glyph = PeWithRafe;
                num = 2;
                break;
            }
            break;
        case ShinDot:
            switch (b.Glyph)
            {
            case Shin:
                b.Glyph = ShinWithShinDot;
                num = 2;
                break;
            // Reached only when a Dagesh has already turned a Shin into U+FB49 earlier in the same
            // glyph.
            case ShinWithDagesh:
                b.Glyph = ShinWithDageshAndShinDot;
                num = 3;
                break;
            }
            break;
        case SinDot:
            switch (b.Glyph)
            {
            case Shin:
                b.Glyph = ShinWithSinDot;
                num = 2;
                break;
            case ShinWithDagesh:
                b.Glyph = ShinWithDageshAndSinDot;
                num = 3;
                break;
            }
            break;
        // Here the incoming character is a letter, not a mark: Lamed after a bare Alef becomes the
        // U+FB4F ligature instead of starting a new glyph.
        case Lamed:
            if (b.Glyph == Alef)
            {
                b.Glyph = AlefLamed;
                num = 2;
            }
            break;
        }
        return num;
    }

    /// <summary>
    /// Writes nothing for an empty slot.
    /// </summary>
    private static void AppendGlyph(StringBuilder a, HebrewShaper.ShapedGlyph b, int c) {
        if (b.Glyph != 0)
        {
            a.Append(b.Glyph);
        }
    }

    /// <summary>
    /// Holds two glyphs, previous and current. Only current can take marks, and a glyph is written
    /// only when two later glyphs have started. Example: Kaf, Dagesh, Mem. The Kaf becomes current;
    /// the Dagesh turns it into U+FB3B; the Mem cannot merge, so U+FB3B moves to previous and Mem
    /// becomes current. At the end, Mem becomes Final Mem U+05DD, and the output is U+FB3B U+05DD:
    /// two characters from three.
    /// </summary>
    private static void Shape(char[] a, StringBuilder b, int c) {
        int i = 0;
        HebrewShaper.ShapedGlyph previous = new HebrewShaper.ShapedGlyph();
        HebrewShaper.ShapedGlyph current = new HebrewShaper.ShapedGlyph();
        while (i < a.Length)
        {
            char c2 = a[i++];
            // A mark that cannot merge, such as a Patah after a Yod, becomes its own glyph and is
            // passed through unchanged.
            if (ComposeMark(c2, current) == 0)
            {
                int num = GetFormCount(c2);
                // Offset 0 leaves the glyph as it is; final forms are applied only after the loop.
                current.Glyph = ApplyFinalForm(current.Glyph, 0);
                // Must come before previous is overwritten, or that glyph is lost.
                AppendGlyph(b, previous, c);
                previous = current;
                current = new HebrewShaper.ShapedGlyph();
                current.Glyph = c2;
                current.FormCount = num;
            }
        }
        // Only the last glyph in the array is checked. A composed glyph keeps FormCount 2, but
        // ApplyFinalForm leaves it alone because it is outside U+05D0..U+05EA. On empty input,
        // current is still the empty slot and nothing is written.
        if (current.FormCount == 2)
        {
            current.Glyph = ApplyFinalForm(current.Glyph, 1);
        }
        AppendGlyph(b, previous, c);
        AppendGlyph(b, current, c);
    }

    /// <summary>
    /// Reads c characters from a starting at b and writes the shaped result into d starting at f.
    /// </summary>
    public static int ShapeReversed(char[] a, int b, int c, char[] d, int f, int g, int h)
    {
        char[] array = new char[c];
        // Walks from the last source index down to b. Each character lands at its own offset from
        // b, so array holds the slice in its original order.
        int num = b + c - 1;
        char[] array2 = array;
        while (num >= b)
        {
            int num2 = num - b;
            char c2 = a[num];
            array2[num2] = c2;
            num--;
        }
        StringBuilder stringBuilder = new StringBuilder(c);
        // With c = 0 the scratch array is empty and the loop in Shape never runs.
        Shape(array2, stringBuilder, h);
        // StringBuilder.CopyTo throws if d has fewer than Length slots from f on. Because marks
        // fold into letters, Length can be less than c, so the return value, not c, tells how much
        // of d was filled.
        stringBuilder.CopyTo(0, d, f, stringBuilder.Length);
        return stringBuilder.Length;
    }
}
