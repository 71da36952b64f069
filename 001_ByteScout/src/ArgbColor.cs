/// <summary>
/// Color with alpha, red, green and blue bytes, each instance owning its own FourStepKind space.
/// GetComponents and ToString both give alpha first, then red, green and blue, each divided by 255,
/// so (255, 0, 128, 255) yields 1, 0, about 0.502 and 1. Equals needs another ArgbColor whose four
/// bytes all match.
/// </summary>
internal class ArgbColor : ColorModel
{
    private readonly byte alpha;
    private readonly byte red;
    private readonly byte green;
    private readonly byte blue;
    private CurveKind space;

    public byte Alpha =>
        alpha;

    public byte Red =>
        red;

    public byte Green =>
        green;

    public byte Blue =>
        blue;

    public override CurveKind Space =>
        space;

    public ArgbColor(byte alpha, byte red, byte green, byte blue)
    {
        this.alpha = alpha;
        this.red = red;
        this.green = green;
        this.blue = blue;
        space = new FourStepKind();
    }

    public override object Clone()
    {
        ArgbColor obj = MemberwiseClone() as ArgbColor;
        // MemberwiseClone copies the bytes but leaves the space object shared, so the copy gets
        // its own cloned space.
        obj.space = (space.Clone() as CurveKind);
        return obj;
    }

    public override string ToString()
    {
        // Uses the same alpha-first order as GetComponents, with one decoded separator string
        // between each pair of formatted fractions.
        float num = alpha;
        string text = DataFormatting.FormatInvariant(num / 255f);
        float num2 = red;
        string str = text + ResourceStrings.DecodeString(" ", 61582) + DataFormatting.FormatInvariant(num2 / 255f);
        float num3 = green;
        string str2 = str + ResourceStrings.DecodeString(" ", 61582) + DataFormatting.FormatInvariant(num3 / 255f);
        float num4 = blue;
        return str2 + ResourceStrings.DecodeString(" ", 61582) + DataFormatting.FormatInvariant(num4 / 255f);
    }

    public override bool Equals(object obj)
    {
        // The nested checks return true only when obj is an ArgbColor and all four channels match
        // in turn, and false otherwise, including for null.
        ArgbColor val = obj as ArgbColor;
        if (val != null)
        {
            if (val.alpha == alpha)
            {
                if (val.red == red)
                {
                    if (val.green == green)
                    {
                        return val.blue == blue;
                    }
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
        return new float[4]
        {
            alpha / 255f,
            red / 255f,
            green / 255f,
            blue / 255f
        };
    }
}
