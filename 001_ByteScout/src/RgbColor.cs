/// <summary>
/// Three-channel color kept as red, green and blue bytes, with a ThreeStepKind space created for
/// each instance. GetComponents and ToString divide each byte by 255 in that order, so (255, 128,
/// 0) yields 1, about 0.502 and 0. Equals needs another RgbColor with all three bytes equal, and
/// Clone gives the copy its own cloned space.
/// </summary>
internal class RgbColor : ColorModel
{
    private readonly byte red;
    private readonly byte green;
    private readonly byte blue;
    private CurveKind space;

    public byte Red =>
        red;

    public byte Green =>
        green;

    public byte Blue =>
        blue;

    public override CurveKind Space =>
        space;

    public RgbColor(byte red, byte green, byte blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
        space = new ThreeStepKind();
    }

    public override object Clone()
    {
        RgbColor obj = MemberwiseClone() as RgbColor;
        // The bytes are copied by MemberwiseClone, and only the space needs an explicit clone so
        // the copies don't share it.
        obj.space = (space.Clone() as CurveKind);
        return obj;
    }

    public override string ToString()
    {
        // Joins the three formatted fractions with the same decoded separator string between each
        // pair.
        float num = red;
        string text = DataFormatting.FormatInvariant(num / 255f);
        float num2 = green;
        string str = text + ResourceStrings.DecodeString(" ", 57458) + DataFormatting.FormatInvariant(num2 / 255f);
        float num3 = blue;
        return str + ResourceStrings.DecodeString(" ", 57458) + DataFormatting.FormatInvariant(num3 / 255f);
    }

    public override bool Equals(object obj)
    {
        RgbColor val = obj as RgbColor;
        if (val != null)
        {
            if (val.red == red)
            {
                if (val.green == green)
                {
                    return val.blue == blue;
                }
            }
        }
        return false;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    internal override float[] GetComponents()
    {
        return new float[3]
        {
            red / 255f,
            green / 255f,
            blue / 255f
        };
    }
}
