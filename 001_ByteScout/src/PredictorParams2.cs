/// <summary>
/// Captures four predictor settings from a parameter dictionary once at construction and exposes
/// them read-only. Each reader looks up one entry and falls back to a default when the dictionary
/// is null or the entry is not a PdfNumber: predictor 1, colors 1, bits per component 8 and columns
/// 1. Values that are found are truncated to int and are not range-checked here, because
/// PredictorStream clamps or replaces out-of-range ones.
/// </summary>
internal struct PredictorParams2
{
    private int _predictor;
    private int _colors;
    private int _bitsPerComponent;
    private int _columns;
    public int Predictor
    {
        get
        {
            return _predictor;
        }
    }
    public int Colors
    {
        get
        {
            return _colors;
        }
    }
    public int BitsPerComponent
    {
        get
        {
            return _bitsPerComponent;
        }
    }
    public int Columns
    {
        get
        {
            return _columns;
        }
    }
    public PredictorParams2(PdfDictionary2 parameters)
    {
        _predictor = ReadPredictor(parameters);
        _colors = ReadColors(parameters);
        _bitsPerComponent = ReadBitsPerComponent(parameters);
        _columns = ReadColumns(parameters);
    }
    private static int ReadPredictor(PdfDictionary2 parameters)
    {
        if (parameters == null)
        {
            return 1;
        }
        PdfNumber number = parameters[ResourceStrings.DecodeString("", 57503)] as PdfNumber;
        if (number == null)
        {
            return 1;
        }
        // A fractional number such as 2.9 truncates to 2, and PredictorStream turns unknown
        // predictor values into 1, which means no prediction.
        return (int)number.GetValue();
    }
    private static int ReadColors(PdfDictionary2 parameters)
    {
        if (parameters == null)
        {
            return 1;
        }
        PdfNumber number = parameters[ResourceStrings.DecodeString("", 58626)] as PdfNumber;
        if (number == null)
        {
            return 1;
        }
        return (int)number.GetValue();
    }
    private static int ReadBitsPerComponent(PdfDictionary2 parameters)
    {
        if (parameters == null)
        {
            return 8;
        }
        PdfNumber number = parameters[ResourceStrings.DecodeString("", 57627)] as PdfNumber;
        if (number == null)
        {
            return 8;
        }
        // Unsupported depths such as 3 pass through here and become 8 in PredictorStream.
        return (int)number.GetValue();
    }
    private static int ReadColumns(PdfDictionary2 parameters)
    {
        if (parameters == null)
        {
            return 1;
        }
        PdfNumber number = parameters[ResourceStrings.DecodeString("", 63644)] as PdfNumber;
        if (number == null)
        {
            return 1;
        }
        return (int)number.GetValue();
    }
}
