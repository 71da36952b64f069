/// <summary>
/// StandardCodec variant that reports ExtendedRing, accepts counts above 18 that divide by 4, and
/// decodes with TolerantDecoder.
/// </summary>
internal class ExtendedCodec : StandardCodec
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.ExtendedRing;
    }

    protected override bool IsAcceptableCount(int num)
    {
        return num > 18 && num % 4 == 0;
    }

    protected override Decoder GetSerializer()
    {
        return new TolerantDecoder();
    }
}
