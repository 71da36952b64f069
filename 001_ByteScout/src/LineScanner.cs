/// <summary>
/// Reader for the Australia Post four-state customer barcode: 37, 52 or 67 bars, each full (0),
/// ascender (1), descender (2) or tracker (3). Start and stop are bars 1 and 3; the two digit
/// format control code and the eight digit sorting code (DPID) follow the start, two bars a
/// digit. The text is the format code and the DPID; the customer information and the Reed-Solomon
/// parity bars are not read, and a format code must fit the bar count.
/// </summary>
internal class LineScanner : BarcodeLineReader, ITextWriter
{
    /// <summary>
    /// The bar pair of each digit 0 to 9, the first bar in the tens.
    /// </summary>
    private static readonly int[] DigitBars = new int[] { 0, 1, 2, 10, 11, 12, 20, 21, 22, 30 };

    public override Token GetIterator()
    {
        return Token.AustralianPostCode;
    }

    protected override bool UsesWideUnits()
    {
        return true;
    }

    protected override bool IsValidCount(int count)
    {
        return count == 37 || count == 52 || count == 67;
    }

    protected override bool IsWithinLimit(float ratio)
    {
        return ratio > 2f && ratio < 40f;
    }

    protected override ITextWriter CreateDecoder()
    {
        return this;
    }

    public string Serialize(bool[][] bars, out float confidence)
    {
        confidence = 0f;
        int count = bars.Length;
        if (!IsValidCount(count))
            return null;
        if (Value(bars[0]) != 1 || Value(bars[1]) != 3 || Value(bars[count - 2]) != 1 || Value(bars[count - 1]) != 3)
            return null;
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        for (int bar = 2; bar < 22; bar += 2)
        {
            int digit = System.Array.IndexOf(DigitBars, Value(bars[bar]) * 10 + Value(bars[bar + 1]));
            if (digit < 0)
                return null;
            text.Append((char)('0' + digit));
        }
        int format = (text[0] - '0') * 10 + (text[1] - '0');
        int expected;
        switch (format)
        {
            case 11:
            case 45:
            case 87:
            case 92:
                expected = 37;
                break;
            case 59:
                expected = 52;
                break;
            case 44:
            case 62:
                expected = 67;
                break;
            default:
                return null;
        }
        if (expected != count)
            return null;
        confidence = 1f;
        return text.ToString();
    }

    /// <summary>
    /// 0 for a full bar, 1 for an ascender, 2 for a descender, 3 for a tracker.
    /// </summary>
    private static int Value(bool[] bar)
    {
        if (bar[0] && bar[1])
            return 0;
        if (bar[0])
            return 1;
        return bar[1] ? 2 : 3;
    }
}
