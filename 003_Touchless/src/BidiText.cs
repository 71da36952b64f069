/*
 * Detects whether text is Arabic or Hebrew, shapes each of its words, and reorders marks and
 * digits for right-to-left display. Words are found by splitting the text on the characters
 * StripControls collects. NormalizeWord picks DirectionClassifier or HebrewShaper through
 * ShapeText from the word's first character. ProcessWords writes the shaped words back into the
 * text in word order, while ReverseMarkRuns and ReverseNonDigitRuns are separate passes over a
 * whole string. IsStrongChar is the mark test shared by the reordering, removal, counting and
 * detection helpers.
 */
using System;
using System.Text;

/// <summary>Helpers for right-to-left text: direction detection, shaping and reordering.</summary>
internal class BidiText
{
    /// <summary>Finds the direction of the first word that starts with an Arabic or Hebrew character</summary>
    public static Direction ClassifyDirection(string text)
    {
        // The split set is every punctuation, separator, white-space and U+200F character found in
        // this very text; when there are none, the whole text is a single word.
        string separators = StripControls(text);
        string[] words = text.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        // Only the first character of each word decides, so a leading word of digits is passed
        // over and the next word is tried; text in which no word starts with a Hebrew or Arabic
        // character yields Neutral.
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i].Equals(string.Empty))
                continue;
            if (DirectionClassifier.IsArabicCharacter(words[i][0]))
                return Direction.Arabic;
            if (HebrewShaper.IsHebrewCharacter(words[i][0]))
                return Direction.Hebrew;
        }
        return Direction.Neutral;
    }

    /// <summary>Replaces every word of the text with its shaped form</summary>
    public static string ProcessWords(string text, bool rightToLeft)
    {
        string separators = StripControls(text);
        string[] words = text.Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        string result = text;

        // Words are handled in the order they appear, and each replacement lands on the first
        // place in the partly rewritten result where that word still appears.
        for (int i = 0; i < words.Length; i++)
        {
            string shaped = NormalizeWord(words[i]);
            result = ReplaceFirst(result, words[i], shaped);
        }
        return result;
    }

    /// <summary>
    /// Precondition: search must occur in text, otherwise IndexOf gives -1 and Substring(0, -1)
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static string ReplaceFirst(string text, string search, string replace)
    {
        int index = text.IndexOf(search);
        text = text.Substring(0, index) + replace + text.Substring(index + search.Length);
        return text;
    }

    /// <summary>Reverses each run of marks together with the character that follows it</summary>
    public static string ReverseMarkRuns(string text)
    {
        // run holds the marks seen since runStart and, once closed, the character after them;
        // runStart is -1 while no run is open.
        string run = string.Empty;
        int runStart = -1;

        for (int i = 0; i < text.Length; i++)
        {
            if (string.IsNullOrEmpty(run))
            {
                // Characters that are not marks and come while no run is open are left where they
                // are.
                if (IsStrongChar(text[i]))
                {
                    run += text[i].ToString();
                    runStart = i;
                }
            }
            else if (IsStrongChar(text[i]))
            {
                run += text[i].ToString();
            }
            else
            {
                // The first non-mark after a run closes it: marks m1 m2 followed by letter X
                // become X m2 m1. The slice written back is as long as the one it replaces, so
                // text keeps its length and i stays valid.
                run += text[i].ToString();
                run = Reverse(run);
                text = text.Substring(0, runStart) + run + text.Substring(runStart + run.Length);
                run = string.Empty;
                runStart = -1;
            }
        }
        // Marks at the very end of the text have no following character and keep their original
        // order.
        return text;
    }

    /// <summary>Shapes a word; the shaped form is kept only if it is compatibility-equivalent to the word</summary>
    public static string NormalizeWord(string word)
    {
        if (word.Length == 0)
            return word;

        string result = word;
        char first = word[0];

        // Whether the word gets shaped depends only on its first character; a word starting with
        // anything else is returned as it is.
        if (!HebrewShaper.IsHebrewCharacter(first) && !DirectionClassifier.IsArabicCharacter(first))
            return result;

        if (HebrewShaper.IsHebrewCharacter(first))
            result = ShapeText(word, Direction.Hebrew);
        else if (DirectionClassifier.IsArabicCharacter(first))
            result = ShapeText(word, Direction.Arabic);

        // The shaped form is dropped when its compatibility decomposition differs from the word's.
        // U+05D1 U+05BC shaped to U+FB31 decomposes back to the same pair and is kept. A Hebrew
        // word ending in Kaf, Mem, Nun, Pe or Tsadi gets a final letter with another code point,
        // so the original word is returned.
        if (!result.Equals(word))
        {
            string normalized = word.Normalize(NormalizationForm.FormKD);
            if (result.Normalize(NormalizationForm.FormKD) != normalized)
                return word;
        }
        return result;
    }

    public static string Reverse(string text)
    {
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    /// <summary>Reverses the text but keeps the order of digits inside each run of digits</summary>
    public static string ReverseNonDigitRuns(string text)
    {
        StringBuilder result = new StringBuilder(text.Length);
        string digits = string.Empty;

        // Scans from the end and prepends each digit to the pending run, so digits keep their
        // order: "ab12c" becomes "c12ba". char.IsDigit accepts any Unicode decimal digit,
        // Arabic-Indic digits included.
        for (int i = text.Length - 1; i >= 0; i--)
        {
            if (char.IsDigit(text[i]))
            {
                digits = string.Concat(text[i].ToString(), digits);
            }
            else
            {
                if (digits != string.Empty)
                {
                    result.Append(digits);
                    digits = string.Empty;
                }
                result.Append(text[i]);
            }
        }

        // A digit run at the start of the text is still pending when the loop ends and is written
        // last.
        if (digits != string.Empty)
        {
            result.Append(digits);
            digits = string.Empty;
        }
        return result.ToString();
    }

    /// <summary>Checks if a symbol is a Hebrew or Arabic mark</summary>
    public static bool IsStrongChar(char ch)
    {
        // True for Hebrew points, marks and accents and for the Arabic sign, harakat, superscript
        // alef and Quranic mark groups that DirectionClassifier defines.
        return HebrewShaper.IsHebrewPointOrMark(ch)
            || HebrewShaper.IsHebrewAccent(ch)
            || DirectionClassifier.IsArabicSign(ch)
            || DirectionClassifier.IsHarakat(ch)
            || DirectionClassifier.IsSuperscriptAlef(ch)
            || DirectionClassifier.IsQuranicMark(ch);
    }

    public static string ShapeText(string text, Direction direction)
    {
        // Text containing the string StringTable.bdnr(274602) is rejected with an
        // ArgumentException before any shaping.
        if (text.Contains(StringTable.bdnr(274602)))
            throw new ArgumentException(StringTable.bdnr(274596));

        // The output buffer is as long as the input, so a shaper must not write more characters
        // than it reads; HebrewShaper only merges characters. Neutral leaves length at 0 and
        // yields an empty string.
        char[] output = new char[text.Length];
        int length = 0;

        if (direction == Direction.Arabic)
            length = DirectionClassifier.Shape(text.ToCharArray(), 0, text.Length, output, 0, 0, 0);
        else if (direction == Direction.Hebrew)
            length = HebrewShaper.Shape(text.ToCharArray(), 0, text.Length, output, 0, 0, 0);

        return new string(output, 0, length);
    }

    /// <summary>Collects the punctuation, separators, white space and right-to-left marks of the text</summary>
    public static string StripControls(string text)
    {
        StringBuilder result = new StringBuilder(text.Length);

        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            // ClassifyDirection and ProcessWords use the result as their split characters, so any
            // character that passes this test never ends up inside a word.
            if (char.IsPunctuation(ch) || char.IsSeparator(ch) || char.IsWhiteSpace(ch) || ch == '\u200F')
                result.Append(ch);
        }
        return result.ToString();
    }

    /// <summary>Removes all Hebrew and Arabic marks</summary>
    public static string RemoveNeutrals(string text)
    {
        // The result is never longer than the input, so a buffer of text.Length plus a fill count
        // is enough.
        char[] buffer = new char[text.Length];
        int count = 0;

        for (int i = 0; i < text.Length; i++)
        {
            if (!IsStrongChar(text[i]))
            {
                buffer[count] = text[i];
                count++;
            }
        }
        return new string(buffer, 0, count);
    }

    /// <summary>Counts the characters that are not marks</summary>
    public static int CountStrong(string text)
    {
        // Gives the length RemoveNeutrals would return; a letter carrying two points counts as 1.
        int count = 0;

        for (int i = 0; i < text.Length; i++)
        {
            if (!IsStrongChar(text[i]))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Returns true at the first mark found; empty text gives false.
    /// </summary>
    public static bool HasStrong(string text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (IsStrongChar(text[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Result of ClassifyDirection and the shaper choice in ShapeText; Neutral means no word starts
    /// with an Arabic or Hebrew character.
    /// </summary>
    public enum Direction
    {
        Neutral = 0,
        Arabic = 1,
        Hebrew = 2,
    }
}
