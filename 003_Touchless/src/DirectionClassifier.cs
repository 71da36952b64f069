using System.Text;

/// <summary>
/// Arabic counterpart of HebrewShaper: tells Arabic letters and marks apart and turns letters into
/// the contextual presentation forms (U+FE70 - U+FEFC) that their neighbours call for.
/// </summary>
internal class DirectionClassifier
{
    private const char Hamza = '\u0621';
    private const char AlefMadda = '\u0622';
    private const char AlefHamzaAbove = '\u0623';
    private const char AlefHamzaBelow = '\u0625';
    private const char Alef = '\u0627';
    private const char Tatweel = '\u0640';
    private const char Lam = '\u0644';

    /// <summary>
    /// Presentation forms of the letters U+0621 - U+064A, four to a letter: isolated, final,
    /// initial, medial. A letter that joins only to the right has no initial or medial form (0);
    /// the codes between the letters and Tatweel (U+063B - U+0640) have none at all.
    /// </summary>
    private static readonly char[,] Forms = new char[,]
    {
        { '\uFE80', '\0', '\0', '\0' },          // 0621 Hamza
        { '\uFE81', '\uFE82', '\0', '\0' },      // 0622 Alef with Madda above
        { '\uFE83', '\uFE84', '\0', '\0' },      // 0623 Alef with Hamza above
        { '\uFE85', '\uFE86', '\0', '\0' },      // 0624 Waw with Hamza above
        { '\uFE87', '\uFE88', '\0', '\0' },      // 0625 Alef with Hamza below
        { '\uFE89', '\uFE8A', '\uFE8B', '\uFE8C' }, // 0626 Yeh with Hamza above
        { '\uFE8D', '\uFE8E', '\0', '\0' },      // 0627 Alef
        { '\uFE8F', '\uFE90', '\uFE91', '\uFE92' }, // 0628 Beh
        { '\uFE93', '\uFE94', '\0', '\0' },      // 0629 Teh Marbuta
        { '\uFE95', '\uFE96', '\uFE97', '\uFE98' }, // 062A Teh
        { '\uFE99', '\uFE9A', '\uFE9B', '\uFE9C' }, // 062B Theh
        { '\uFE9D', '\uFE9E', '\uFE9F', '\uFEA0' }, // 062C Jeem
        { '\uFEA1', '\uFEA2', '\uFEA3', '\uFEA4' }, // 062D Hah
        { '\uFEA5', '\uFEA6', '\uFEA7', '\uFEA8' }, // 062E Khah
        { '\uFEA9', '\uFEAA', '\0', '\0' },      // 062F Dal
        { '\uFEAB', '\uFEAC', '\0', '\0' },      // 0630 Thal
        { '\uFEAD', '\uFEAE', '\0', '\0' },      // 0631 Reh
        { '\uFEAF', '\uFEB0', '\0', '\0' },      // 0632 Zain
        { '\uFEB1', '\uFEB2', '\uFEB3', '\uFEB4' }, // 0633 Seen
        { '\uFEB5', '\uFEB6', '\uFEB7', '\uFEB8' }, // 0634 Sheen
        { '\uFEB9', '\uFEBA', '\uFEBB', '\uFEBC' }, // 0635 Sad
        { '\uFEBD', '\uFEBE', '\uFEBF', '\uFEC0' }, // 0636 Dad
        { '\uFEC1', '\uFEC2', '\uFEC3', '\uFEC4' }, // 0637 Tah
        { '\uFEC5', '\uFEC6', '\uFEC7', '\uFEC8' }, // 0638 Zah
        { '\uFEC9', '\uFECA', '\uFECB', '\uFECC' }, // 0639 Ain
        { '\uFECD', '\uFECE', '\uFECF', '\uFED0' }, // 063A Ghain
        { '\0', '\0', '\0', '\0' },              // 063B
        { '\0', '\0', '\0', '\0' },              // 063C
        { '\0', '\0', '\0', '\0' },              // 063D
        { '\0', '\0', '\0', '\0' },              // 063E
        { '\0', '\0', '\0', '\0' },              // 063F
        { '\0', '\0', '\0', '\0' },              // 0640 Tatweel
        { '\uFED1', '\uFED2', '\uFED3', '\uFED4' }, // 0641 Feh
        { '\uFED5', '\uFED6', '\uFED7', '\uFED8' }, // 0642 Qaf
        { '\uFED9', '\uFEDA', '\uFEDB', '\uFEDC' }, // 0643 Kaf
        { '\uFEDD', '\uFEDE', '\uFEDF', '\uFEE0' }, // 0644 Lam
        { '\uFEE1', '\uFEE2', '\uFEE3', '\uFEE4' }, // 0645 Meem
        { '\uFEE5', '\uFEE6', '\uFEE7', '\uFEE8' }, // 0646 Noon
        { '\uFEE9', '\uFEEA', '\uFEEB', '\uFEEC' }, // 0647 Heh
        { '\uFEED', '\uFEEE', '\0', '\0' },      // 0648 Waw
        { '\uFEEF', '\uFEF0', '\0', '\0' },      // 0649 Alef Maksura
        { '\uFEF1', '\uFEF2', '\uFEF3', '\uFEF4' }, // 064A Yeh
    };

    /// <summary>Checks if a symbol belongs to the Arabic blocks or the Arabic presentation forms</summary>
    public static bool IsArabicCharacter(char ch)
    {
        return (ch >= '\u0600' && ch <= '\u06FF') || (ch >= '\u0750' && ch <= '\u077F')
            || (ch >= '\uFB50' && ch <= '\uFDFF') || (ch >= '\uFE70' && ch <= '\uFEFF');
    }

    /// <summary>Checks if a symbol is one of the Arabic honorific and Quranic signs U+0610 - U+061A</summary>
    public static bool IsArabicSign(char ch)
    {
        return ch >= '\u0610' && ch <= '\u061A';
    }

    /// <summary>Checks if a symbol is an Arabic vowel sign or other tashkil mark (U+064B - U+065F)</summary>
    public static bool IsHarakat(char ch)
    {
        return ch >= '\u064B' && ch <= '\u065F';
    }

    /// <summary>Checks if a symbol is the superscript Alef</summary>
    public static bool IsSuperscriptAlef(char ch)
    {
        return ch == '\u0670';
    }

    /// <summary>Checks if a symbol is one of the small high or low Quranic annotation marks</summary>
    public static bool IsQuranicMark(char ch)
    {
        // 06DD, 06DE, 06E5, 06E6 and 06E9 lie inside the range but are signs and letters of their
        // own, not marks.
        if (ch < '\u06D6' || ch > '\u06ED')
            return false;
        return ch != '\u06DD' && ch != '\u06DE' && ch != '\u06E5' && ch != '\u06E6' && ch != '\u06E9';
    }

    private static bool IsMark(char ch)
    {
        return IsArabicSign(ch) || IsHarakat(ch) || IsSuperscriptAlef(ch) || IsQuranicMark(ch);
    }

    private static bool HasForms(char ch)
    {
        return ch >= Hamza && ch <= '\u064A' && Forms[ch - Hamza, 0] != '\0';
    }

    /// <summary>A letter that also joins to the following letter (it has initial and medial forms), or Tatweel</summary>
    private static bool JoinsToNext(char ch)
    {
        return ch == Tatweel || (HasForms(ch) && Forms[ch - Hamza, 2] != '\0');
    }

    /// <summary>A letter that joins to the preceding letter (it has a final form), or Tatweel</summary>
    private static bool JoinsToPrevious(char ch)
    {
        return ch == Tatweel || (HasForms(ch) && Forms[ch - Hamza, 1] != '\0');
    }

    /// <summary>The nearest letter before index, passing over marks; 0 at the start of the text</summary>
    private static char PreviousLetter(char[] text, int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            if (!IsMark(text[i]))
                return text[i];
        }
        return '\0';
    }

    /// <summary>The nearest letter after index, passing over marks; 0 at the end of the text</summary>
    private static char NextLetter(char[] text, int index)
    {
        for (int i = index + 1; i < text.Length; i++)
        {
            if (!IsMark(text[i]))
                return text[i];
        }
        return '\0';
    }

    /// <summary>The Lam-Alef ligature for the Alef that follows a Lam (isolated form), or 0</summary>
    private static char LamAlefLigature(char alef)
    {
        switch (alef)
        {
            case AlefMadda: return '\uFEF5';
            case AlefHamzaAbove: return '\uFEF7';
            case AlefHamzaBelow: return '\uFEF9';
            case Alef: return '\uFEFB';
        }
        return '\0';
    }

    private static void ShapeCore(char[] source, StringBuilder result)
    {
        for (int i = 0; i < source.Length; i++)
        {
            char ch = source[i];
            if (!HasForms(ch))
            {
                // Marks, Tatweel and everything outside the letters are written as they are.
                result.Append(ch);
                continue;
            }

            bool joinsBefore = JoinsToPrevious(ch) && JoinsToNext(PreviousLetter(source, i));

            // A Lam directly followed by an Alef becomes one ligature; the ligature's final form
            // (one code above the isolated one) is used when the Lam joins the letter before it.
            if (ch == Lam && i + 1 < source.Length)
            {
                char ligature = LamAlefLigature(source[i + 1]);
                if (ligature != '\0')
                {
                    result.Append(joinsBefore ? (char)(ligature + 1) : ligature);
                    i++;
                    continue;
                }
            }

            bool joinsAfter = JoinsToNext(ch) && JoinsToPrevious(NextLetter(source, i));
            int form;
            if (joinsBefore && joinsAfter)
                form = 3;
            else if (joinsAfter)
                form = 2;
            else if (joinsBefore)
                form = 1;
            else
                form = 0;
            result.Append(Forms[ch - Hamza, form]);
        }
    }

    /// <summary>Shapes the source characters and writes the result to the destination</summary>
    /// <returns>Count of written characters, never more than sourceLength</returns>
    public static int Shape(char[] source, int sourceStart, int sourceLength, char[] destination,
        int destinationStart, int destinationLength, int options)
    {
        char[] buffer = new char[sourceLength];
        for (int i = 0; i < sourceLength; i++)
        {
            buffer[i] = source[sourceStart + i];
        }

        StringBuilder result = new StringBuilder(sourceLength);
        ShapeCore(buffer, result);
        result.CopyTo(0, destination, destinationStart, result.Length);
        return result.Length;
    }
}
