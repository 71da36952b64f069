/// <summary>
/// Reader for the UPU S10 item identifier: a Code 128 symbol holding two letters, eight serial
/// digits, a check digit and the two letter country code (e.g. RR123456785GB). Every
/// ScanStep-th row of BitMatrix is handed on to ZXing.Net's Code 128 reader.
/// </summary>
internal class EllipseTool : SegmentTracer
{
    private static readonly int[] Weights = new int[] { 8, 6, 4, 2, 3, 5, 9, 7 };

    public override Token GetIterator()
    {
        return Token.Code128;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code128Reader(), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, Validate);
    }

    /// <summary>
    /// The text when it has the S10 form and a right check digit, else null. The check digit is
    /// 11 less the weighted sum of the serial digits modulo 11; 10 gives 0 and 11 gives 5.
    /// </summary>
    private static string Validate(string text)
    {
        if (text.Length != 13)
            return null;
        for (int i = 0; i < 13; i++)
        {
            bool letter = text[i] >= 'A' && text[i] <= 'Z';
            bool digit = text[i] >= '0' && text[i] <= '9';
            if ((i < 2 || i > 10) ? !letter : !digit)
                return null;
        }
        int sum = 0;
        for (int i = 0; i < 8; i++)
        {
            sum += (text[2 + i] - '0') * Weights[i];
        }
        int check = 11 - sum % 11;
        if (check == 10)
            check = 0;
        else if (check == 11)
            check = 5;
        return check == text[10] - '0' ? text : null;
    }
}
