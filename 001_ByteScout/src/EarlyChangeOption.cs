/// <summary>
/// Reads an LZW code-width offset from a parameter dictionary at construction: 0 only when the
/// looked-up entry is a number equal to zero, while a null dictionary, a non-numeric entry or any
/// other number give 1.
/// </summary>
internal struct EarlyChangeOption
{
    private int _earlyChange;
    public int EarlyChange
    {
        get
        {
            return _earlyChange;
        }
    }
    public EarlyChangeOption(PdfDictionary2 parameters)
    {
        _earlyChange = ReadEarlyChange(parameters);
    }
    private static int ReadEarlyChange(PdfDictionary2 parameters)
    {
        if (parameters == null)
        {
            return 1;
        }
        PdfNumber number = parameters[ResourceStrings.DecodeString("", 58369)] as PdfNumber;
        if (number == null)
        {
            return 1;
        }
        if (number.GetValue() == 0d)
        {
            return 0;
        }
        return 1;
    }
}
