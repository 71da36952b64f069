using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Row reader for Trioptic Code 39, the tape cartridge label: Code 39 characters between "$"
/// start and stop characters, always six of them. ZXing.Net's Code 39 reader wants "*" there,
/// so this reader finds the characters itself: nine runs each, three of them wide, with one gap
/// between characters.
/// </summary>
internal class TriopticReader : DecoderBase
{
    private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

    /// <summary>
    /// The wide runs of each character of Alphabet, first run in the highest of nine bits.
    /// </summary>
    private static readonly int[] Patterns = new int[] {
        0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064,
        0x109, 0x049, 0x148, 0x019, 0x118, 0x058, 0x00D, 0x10C, 0x04C, 0x01C,
        0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
        0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x0A8,
        0x0A2, 0x08A, 0x02A };

    private const int DataLength = 6;

    public TriopticReader() : this(null) { }

    public TriopticReader(IMatcher matcher) : base(matcher)
    {
    }

    public override Token GetIterator()
    {
        return Token.Code39;
    }

    public override DecodeResult[] DecodeRow(int row, BitRow bits)
    {
        List<int> starts = new List<int>();
        List<int> widths = new List<int>();
        int x = 0;
        while (x < bits.Length && !bits[x])
            x++;
        while (x < bits.Length)
        {
            int start = x;
            bool color = bits[x];
            while (x < bits.Length && bits[x] == color)
                x++;
            starts.Add(start);
            widths.Add(x - start);
        }
        List<DecodeResult> results = new List<DecodeResult>();
        // A character is 9 runs and the gap after it one more; runs at even places are bars.
        int symbolRuns = (DataLength + 2) * 10 - 1;
        for (int i = 0; i + symbolRuns <= widths.Count; i += 2)
        {
            if (ReadCharacter(widths, i) != '$')
                continue;
            int charWidth = Sum(widths, i, 9);
            if (starts[i] < charWidth / 2 || (i > 0 && widths[i - 1] < charWidth / 2))
                continue;
            char[] text = new char[DataLength];
            bool valid = true;
            for (int k = 0; k < DataLength && valid; k++)
            {
                char c = ReadCharacter(widths, i + 10 * (k + 1));
                valid = c != '\0' && c != '$';
                text[k] = c;
            }
            int stop = i + 10 * (DataLength + 1);
            if (!valid || ReadCharacter(widths, stop) != '$')
                continue;
            int end = starts[stop + 8] + widths[stop + 8];
            int after = stop + 9 < widths.Count ? widths[stop + 9] : bits.Length - end;
            if (after < charWidth / 2)
                continue;
            DecodeResult result = new DecodeResult();
            result.Kind = GetIterator();
            result.Text = new string(text);
            result.Bounds = new Rectangle(starts[i], row, end - starts[i], 1);
            result.Color = Color.Blue;
            results.Add(result);
            i = stop + 8;
        }
        return results.Count == 0 ? null : results.ToArray();
    }

    /// <summary>
    /// The character whose nine runs start at index, or '\0' when the runs are not three wide and
    /// six narrow ones (the narrowest wide run at least one and a half times the widest narrow
    /// one) or form no character.
    /// </summary>
    private static char ReadCharacter(List<int> widths, int index)
    {
        if (index + 9 > widths.Count)
            return '\0';
        int[] sorted = new int[9];
        widths.CopyTo(index, sorted, 0, 9);
        System.Array.Sort(sorted);
        int narrow = sorted[5];
        int wide = sorted[6];
        if (2 * wide < 3 * narrow)
            return '\0';
        int pattern = 0;
        for (int i = 0; i < 9; i++)
        {
            pattern <<= 1;
            if (widths[index + i] >= wide)
                pattern |= 1;
        }
        int found = System.Array.IndexOf(Patterns, pattern);
        return found < 0 ? '\0' : Alphabet[found];
    }

    private static int Sum(List<int> widths, int index, int count)
    {
        int sum = 0;
        for (int i = index; i < index + count; i++)
        {
            sum += widths[i];
        }
        return sum;
    }
}
