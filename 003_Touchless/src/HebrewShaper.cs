/*
 * Shortens a run of Hebrew characters by merging letters with the points after them, and Alef with
 * a following Lamed, into precomposed presentation forms, then turns the last letter into its
 * final form when it has one. Shape copies the requested slice and runs ShapeCore, which keeps two
 * ShapeCell slots: current, which Combine may rewrite as points arrive, and previous, which is
 * written out once a new cell starts. Combine works only against the current cell's value, so the
 * order of points in the input decides what merges. BidiText calls the public classification
 * helpers for direction detection and mark handling.
 */
using System.Text;

/// <summary>Composes Hebrew letters and their points into precomposed presentation forms.</summary>
internal class HebrewShaper
{
    //---->Precomposed presentation forms (U+FB1D - U+FB4F)
    private const char YodHiriq = '\uFB1D';
    /// <summary>
    /// Each constant is the composed form of the letter and points in its name; all lie in U+FB1D
    /// to U+FB4F, the second range of IsHebrewCharacter, so shaped output is still classed as
    /// Hebrew.
    /// </summary>
    private const char ShinShinDot = '\uFB2A';
    private const char ShinSinDot = '\uFB2B';
    private const char ShinDageshShinDot = '\uFB2C';
    private const char ShinDageshSinDot = '\uFB2D';
    private const char AlefPatah = '\uFB2E';
    private const char AlefQamats = '\uFB2F';
    private const char AlefDagesh = '\uFB30';
    private const char BetDagesh = '\uFB31';
    private const char GimelDagesh = '\uFB32';
    private const char DaletDagesh = '\uFB33';
    private const char HeDagesh = '\uFB34';
    private const char VavDagesh = '\uFB35';
    private const char ZayinDagesh = '\uFB36';
    private const char TetDagesh = '\uFB38';
    private const char YodDagesh = '\uFB39';
    private const char FinalKafDagesh = '\uFB3A';
    private const char KafDagesh = '\uFB3B';
    private const char LamedDagesh = '\uFB3C';
    private const char MemDagesh = '\uFB3E';
    private const char NunDagesh = '\uFB40';
    private const char SamekhDagesh = '\uFB41';
    private const char FinalPeDagesh = '\uFB43';
    private const char PeDagesh = '\uFB44';
    private const char TsadiDagesh = '\uFB46';
    private const char QofDagesh = '\uFB47';
    private const char ReshDagesh = '\uFB48';
    private const char ShinDagesh = '\uFB49';
    private const char TavDagesh = '\uFB4A';
    private const char VavHolam = '\uFB4B';
    private const char BetRafe = '\uFB4C';
    private const char KafRafe = '\uFB4D';
    private const char PeRafe = '\uFB4E';
    private const char AlefLamed = '\uFB4F';

    //---->Points
    private const char Hiriq = '\u05B4';
    /// <summary>
    /// Only these points take part in Combine; any other point, such as Sheva or Tsere, becomes a
    /// cell of its own.
    /// </summary>
    private const char Patah = '\u05B7';
    private const char Qamats = '\u05B8';
    private const char Holam = '\u05B9';
    private const char Dagesh = '\u05BC';
    private const char Rafe = '\u05BF';
    private const char ShinDot = '\u05C1';
    private const char SinDot = '\u05C2';

    //---->Letters
    private const char Alef = '\u05D0';
    /// <summary>
    /// Each final form sits one code point below its regular form (FinalKaf U+05DA, Kaf U+05DB),
    /// which ToFinalForm relies on.
    /// </summary>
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

    /// <summary>Checks if a symbol is a Hebrew cantillation accent</summary>
    public static bool IsHebrewAccent(char ch)
    {
        return ch >= '\u0591' && ch <= '\u05AF';
    }

    /// <summary>Checks if a symbol is a Hebrew point or combining mark</summary>
    public static bool IsHebrewPointOrMark(char ch)
    {
        // U+05BE, U+05C0, U+05C3 and U+05C6 in this range are Unicode punctuation rather than
        // combining marks, so they drop to the U+FB1E check and give false.
        if (ch >= '\u05B0' && ch <= '\u05C7')
        {
            switch (ch)
            {
                case '\u05BE':
                case '\u05C0':
                case '\u05C3':
                case '\u05C6':
                    break;
                default:
                    return true;
            }
        }
        return ch == '\uFB1E';
    }

    /// <summary>Checks if a symbol is a Hebrew letter</summary>
    public static bool IsHebrewLetter(char ch)
    {
        // These 27 code points include the final forms; presentation forms fall outside, which
        // ToFinalForm and GetForm depend on.
        return ch >= '\u05D0' && ch <= '\u05EA';
    }

    /// <summary>Checks if a symbol is a wide Hebrew presentation form</summary>
    public static bool IsHebrewPresentationForm(char ch)
    {
        return ch >= '\uFB21' && ch <= '\uFB28';
    }

    /// <summary>Checks if a symbol belongs to the Hebrew block or the Hebrew presentation forms</summary>
    public static bool IsHebrewCharacter(char ch)
    {
        return (ch >= '\u0590' && ch <= '\u05FF') || (ch >= '\uFB1D' && ch <= '\uFB4F');
    }

    //---->Final forms
    private static char ToFinalForm(char ch, int shift)
    {
        // Composed presentation forms fail this test, so a letter already merged with a point,
        // such as KafDagesh, never becomes a final form.
        if (!IsHebrewLetter(ch))
            return ch;
        switch (ch)
        {
            case Kaf:
            case Mem:
            case Nun:
            case Pe:
            case Tsadi:
                // shift 0 returns the letter unchanged; shift 1 steps to its final form, for
                // example Mem U+05DE to FinalMem U+05DD.
                return (char)(ch - shift);
            default:
                return ch;
        }
    }

    private static int GetForm(char ch)
    {
        // Form 2 marks the five letters that have a final form; ShapeCore keeps it in the cell and
        // checks it at the end.
        if (!IsHebrewLetter(ch))
            return 1;
        switch (ch)
        {
            case Kaf:
            case Mem:
            case Nun:
            case Pe:
            case Tsadi:
                return 2;
            default:
                return 1;
        }
    }

    //---->Composition
    private static int Combine(char ch, ShapeCell cell)
    {
        // combined stays 0 when ch does not merge; any other value (2, or 3 when a Shin that
        // already carries Dagesh takes a dot) means ch was absorbed, and ShapeCore tests only for
        // nonzero.
        int combined = 0;
        // An empty cell, as at the start of the input, can absorb nothing.
        if (cell.Value == 0)
            return 0;

        // The cell is changed in place; ShapeCell is a class, so the caller sees the new Value.
        switch (ch)
        {
            case Hiriq:
                if (cell.Value == Yod)
                {
                    cell.Value = YodHiriq;
                    combined = 2;
                }
                break;
            case Patah:
                if (cell.Value == Alef)
                {
                    cell.Value = AlefPatah;
                    combined = 2;
                }
                break;
            case Qamats:
                if (cell.Value == Alef)
                {
                    cell.Value = AlefQamats;
                    combined = 2;
                }
                break;
            case Holam:
                if (cell.Value == Vav)
                {
                    cell.Value = VavHolam;
                    combined = 2;
                }
                break;
            // Letters without a case here, such as Het and Ayin, keep the Dagesh as a separate
            // character.
            case Dagesh:
                switch (cell.Value)
                {
                    case Alef: cell.Value = AlefDagesh; combined = 2; break;
                    case He: cell.Value = HeDagesh; combined = 2; break;
                    case Bet: cell.Value = BetDagesh; combined = 2; break;
                    case Gimel: cell.Value = GimelDagesh; combined = 2; break;
                    case Dalet: cell.Value = DaletDagesh; combined = 2; break;
                    case Vav: cell.Value = VavDagesh; combined = 2; break;
                    case Zayin: cell.Value = ZayinDagesh; combined = 2; break;
                    case Tet: cell.Value = TetDagesh; combined = 2; break;
                    case Yod: cell.Value = YodDagesh; combined = 2; break;
                    case FinalKaf: cell.Value = FinalKafDagesh; combined = 2; break;
                    case Kaf: cell.Value = KafDagesh; combined = 2; break;
                    case Lamed: cell.Value = LamedDagesh; combined = 2; break;
                    case Mem: cell.Value = MemDagesh; combined = 2; break;
                    case Nun: cell.Value = NunDagesh; combined = 2; break;
                    case Samekh: cell.Value = SamekhDagesh; combined = 2; break;
                    case FinalPe: cell.Value = FinalPeDagesh; combined = 2; break;
                    case Pe: cell.Value = PeDagesh; combined = 2; break;
                    case Tsadi: cell.Value = TsadiDagesh; combined = 2; break;
                    case Qof: cell.Value = QofDagesh; combined = 2; break;
                    case Resh: cell.Value = ReshDagesh; combined = 2; break;
                    case Shin: cell.Value = ShinDagesh; combined = 2; break;
                    case Tav: cell.Value = TavDagesh; combined = 2; break;
                }
                break;
            case Rafe:
                switch (cell.Value)
                {
                    case Bet: cell.Value = BetRafe; combined = 2; break;
                    case Kaf: cell.Value = KafRafe; combined = 2; break;
                    case Pe: cell.Value = PeRafe; combined = 2; break;
                }
                break;
            // Shin, Dagesh, ShinDot composes in two steps through ShinDagesh; Shin, ShinDot,
            // Dagesh stops at ShinShinDot, because no Dagesh case matches it, and the Dagesh stays
            // separate.
            case ShinDot:
                switch (cell.Value)
                {
                    case Shin: cell.Value = ShinShinDot; combined = 2; break;
                    case ShinDagesh: cell.Value = ShinDageshShinDot; combined = 3; break;
                }
                break;
            case SinDot:
                switch (cell.Value)
                {
                    case Shin: cell.Value = ShinSinDot; combined = 2; break;
                    case ShinDagesh: cell.Value = ShinDageshSinDot; combined = 3; break;
                }
                break;
            // Here Lamed is a letter, not a point: an Alef directly followed by Lamed merges into
            // the AlefLamed ligature.
            case Lamed:
                if (cell.Value == Alef)
                {
                    cell.Value = AlefLamed;
                    combined = 2;
                }
                break;
        }
        return combined;
    }

    private static void AppendCell(StringBuilder result, ShapeCell cell, int options)
    {
        // Empty cells, such as the starting previous and current, write nothing.
        if (cell.Value == 0)
            return;
        result.Append(cell.Value);
    }

    private static void ShapeCore(char[] source, StringBuilder result, int options)
    {
        int index = 0;
        int finalShift;
        // previous trails current by one cell, so current can still absorb points; a cell is
        // written only after the next unabsorbed character arrives.
        ShapeCell previous = new ShapeCell();
        ShapeCell current = new ShapeCell();

        // Trace for Bet, Dagesh, Kaf: Bet opens current, Dagesh merges it into BetDagesh, and Kaf
        // moves BetDagesh to previous and opens a Form 2 cell. At the end Kaf becomes FinalKaf,
        // giving U+FB31 U+05DA, two characters from three.
        while (index < source.Length)
        {
            char ch = source[index++];
            // A point that merges into current is consumed and makes no cell of its own.
            int combined = Combine(ch, current);
            if (combined != 0)
                continue;

            int form = GetForm(ch);
            // With finalShift 0, ToFinalForm returns the value unchanged, so letters inside the
            // source never become final forms.
            finalShift = 0;
            current.Value = ToFinalForm(current.Value, finalShift);
            AppendCell(result, previous, options);
            // previous takes over the finished cell and current gets a new object, so later
            // Combine calls cannot change what is waiting to be written.
            previous = current;
            current = new ShapeCell();
            current.Value = ch;
            current.Form = form;
        }

        // Only the last cell of the source is checked; when the source ends with a point that did
        // not merge, such as Kaf followed by Sheva, that cell is the point and Kaf stays regular.
        if (current.Form == 2)
        {
            finalShift = 1;
            current.Value = ToFinalForm(current.Value, finalShift);
        }
        AppendCell(result, previous, options);
        AppendCell(result, current, options);
    }

    /// <summary>Shapes the source characters and writes the result to the destination</summary>
    /// <returns>Count of written characters</returns>
    public static int Shape(char[] source, int sourceStart, int sourceLength, char[] destination,
        int destinationStart, int destinationLength, int options)
    {
        char[] buffer = new char[sourceLength];
        // Copies the slice in source order, with buffer[0] taken from source[sourceStart]; the
        // loop runs backward but does not reverse anything.
        for (int i = sourceStart + sourceLength - 1; i >= sourceStart; i--)
        {
            buffer[i - sourceStart] = source[i];
        }

        StringBuilder result = new StringBuilder(sourceLength);
        ShapeCore(buffer, result, options);
        // result.Length is at most sourceLength, since each input character yields at most one
        // output character; destination needs that much room from destinationStart or CopyTo
        // throws.
        result.CopyTo(0, destination, destinationStart, result.Length);
        return result.Length;
    }

    /// <summary>
    /// Value 0 marks an empty cell; Form comes from the character that opened the cell and stays so
    /// after merges: 2 for Kaf, Mem, Nun, Pe and Tsadi, 1 otherwise.
    /// </summary>
    private class ShapeCell
    {
        internal char Value;
        internal int Form = 1;
    }
}
