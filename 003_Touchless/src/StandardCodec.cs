/// <summary>
/// Supplies ContourScanner hooks: StandardRing version, high precision, counts above 18 that exceed
/// a multiple of 4 by 2 (22 passes, 20 fails), values strictly between 2 and 25, and SymbolDecoder.
/// </summary>
internal class StandardCodec : ContourScanner
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.StandardRing;
    }

    protected override bool IsHighPrecision()
    {
        return true;
    }

    protected override bool IsAcceptableCount(int num)
    {
        return num > 18 && (num - 2) % 4 == 0;
    }

    protected override bool IsWithinTolerance(float num)
    {
        return num > 2f && num < 25f;
    }

    protected override Decoder GetSerializer()
    {
        return new SymbolDecoder();
    }
}
