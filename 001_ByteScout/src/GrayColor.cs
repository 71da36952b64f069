/// <summary>
/// Single-channel gray color stored as a byte from 0 to 255, with its own SingleStepKind space.
/// Components and text divide the byte by 255, so 128 gives about 0.502. Equals compares only the
/// byte, and Clone gives the copy its own cloned space.
/// </summary>
internal class GrayColor : ColorModel
{
    private readonly byte gray;
    private CurveKind space;

    public byte Gray =>
        gray;

    public override CurveKind Space =>
        space;

    public GrayColor(byte gray)
    {
        this.gray = gray;
        space = new SingleStepKind();
    }

    public override object Clone()
    {
        GrayColor obj = MemberwiseClone() as GrayColor;
        obj.space = (space.Clone() as CurveKind);
        return obj;
    }

    public override string ToString()
    {
        return DataFormatting.FormatInvariant(gray / 255f);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is GrayColor))
        {
            return false;
        }
        return (obj as GrayColor).gray == gray;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    internal override float[] GetComponents()
    {
        return new float[1]
        {
            gray / 255f
        };
    }
}
