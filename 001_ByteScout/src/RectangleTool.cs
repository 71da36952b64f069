/// <summary>
/// Reader for PZN, the German pharmacy number: a Code 39 symbol holding "-" and 7 (PZN7) or 8
/// (PZN8) digits whose last is a modulo 11 check digit. Every ScanStep-th row of BitMatrix is
/// handed on to ZXing.Net's Code 39 reader; the text is the digits.
/// </summary>
internal class RectangleTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.Code39;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code39Reader(false, false), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, ToNumber);
    }

    /// <summary>
    /// The digits of a valid PZN text, or null. PZN7 weighs its six digits 2 to 7, PZN8 its seven
    /// digits 1 to 7; the sum modulo 11 is the check digit, and 10 is never valid.
    /// </summary>
    private static string ToNumber(string text)
    {
        if (text.Length < 2 || text[0] != '-')
            return null;
        string digits = text.Substring(1);
        if (digits.Length != 7 && digits.Length != 8)
            return null;
        int firstWeight = digits.Length == 7 ? 2 : 1;
        int sum = 0;
        for (int i = 0; i < digits.Length; i++)
        {
            if (digits[i] < '0' || digits[i] > '9')
                return null;
            if (i < digits.Length - 1)
                sum += (digits[i] - '0') * (firstWeight + i);
        }
        int check = sum % 11;
        if (check == 10 || check != digits[digits.Length - 1] - '0')
            return null;
        return digits;
    }
}
