/// <summary>
/// Reader for the Royal Mail four-state customer code (RM4SCC): a start bar with an ascender,
/// four bars for each character, four for the check character and a full height stop bar. Of a
/// character's four bars two have an ascender and two a descender; where the ascenders stand
/// gives its row and where the descenders stand its column in a six by six table of 0-9 and A-Z.
/// </summary>
internal class ArcScanner : BarcodeLineReader, ITextWriter
{
    protected const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    public override Token GetIterator()
    {
        return Token.RoyalMail;
    }

    protected override bool UsesWideUnits()
    {
        return true;
    }

    protected override bool IsValidCount(int count)
    {
        // Start and stop bars, at least one character and the check character.
        return count >= 10 && (count - 2) % 4 == 0;
    }

    protected override bool IsWithinLimit(float ratio)
    {
        return ratio > 2f && ratio < 40f;
    }

    protected override ITextWriter CreateDecoder()
    {
        return this;
    }

    public virtual string Serialize(bool[][] bars, out float confidence)
    {
        confidence = 0f;
        int last = bars.Length - 1;
        if (!bars[0][0] || bars[0][1] || !bars[last][0] || !bars[last][1])
            return null;
        string text = ReadCharacters(bars, 1, bars.Length - 2);
        if (text == null || text.Length < 2)
            return null;
        int rows = 0;
        int columns = 0;
        for (int i = 0; i < text.Length - 1; i++)
        {
            int index = Characters.IndexOf(text[i]);
            rows += index / 6 + 1;
            columns += index % 6 + 1;
        }
        // The check character's row and column are the sums modulo 6, where 0 stands for 6.
        int row = rows % 6 == 0 ? 6 : rows % 6;
        int column = columns % 6 == 0 ? 6 : columns % 6;
        if (Characters[(row - 1) * 6 + column - 1] != text[text.Length - 1])
            return null;
        confidence = 1f;
        return text.Substring(0, text.Length - 1);
    }

    /// <summary>
    /// The characters of count bars from first on, four bars each, or null when a group has not
    /// exactly two ascenders and two descenders.
    /// </summary>
    protected string ReadCharacters(bool[][] bars, int first, int count)
    {
        if (count % 4 != 0)
            return null;
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        for (int start = first; start < first + count; start += 4)
        {
            int row = Position(bars, start, 0);
            int column = Position(bars, start, 1);
            if (row < 0 || column < 0)
                return null;
            text.Append(Characters[row * 6 + column]);
        }
        return text.ToString();
    }

    /// <summary>
    /// 0 to 5 for the six ways two of the four bars from start can have the given half (0 the
    /// ascender, 1 the descender): bars 3 and 4, 2 and 4, 2 and 3, 1 and 4, 1 and 3, 1 and 2;
    /// -1 for any other number of them.
    /// </summary>
    private static int Position(bool[][] bars, int start, int half)
    {
        int mask = 0;
        int set = 0;
        for (int i = 0; i < 4; i++)
        {
            mask <<= 1;
            if (bars[start + i][half])
            {
                mask |= 1;
                set++;
            }
        }
        if (set != 2)
            return -1;
        return System.Array.IndexOf(new int[] { 0x3, 0x5, 0x6, 0x9, 0xA, 0xC }, mask);
    }
}
