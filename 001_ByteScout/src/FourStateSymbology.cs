/// <summary>
/// Sets up the line reader for a 65-bar symbol. It accepts 65 or 66 elements, needs a ratio
/// strictly between 6 and 25, uses wide units and decodes with FourStateCodec.
/// </summary>
class FourStateSymbology : BarcodeLineReader
{
    protected float minAcceptableRatio = 6.0f;
    protected float MaxHeight = 25.0f;
    protected int BarCount = 65;

    public override Token GetIterator()
    {
        return Token.IntelligentMail;
    }

    protected override bool UsesWideUnits()
    {
        return true;
    }

    protected override bool IsValidCount(int length)
    {
        return length == BarCount || length == BarCount + 1;
    }

    protected override bool IsWithinLimit(float ratio)
    {
        return ratio > minAcceptableRatio && ratio < MaxHeight;
    }

    protected override ITextWriter CreateDecoder()
    {
        return new FourStateCodec();
    }
} // class FourStateSymbology
