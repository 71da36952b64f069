/// <summary>
/// Pairs a color with a CurveFile color space. The constructor throws ColorSpaceMismatchException
/// when the file's Count differs from the color's own space Count. Text form, equality and
/// components all come from the wrapped color, so two instances with different CurveFile spaces but
/// equal colors compare equal. Clone deep-copies both parts.
/// </summary>
internal class ColorWithProfile : ColorModel
{
    private CurveFile space;
    private ColorModel color;

    public override CurveKind Space =>
        space;

    public ColorWithProfile(CurveFile space, ColorModel color)
    {
        if (space.Count != color.Space.Count)
        {
            throw new ColorSpaceMismatchException();
        }
        this.space = space;
        this.color = color;
    }

    public override object Clone()
    {
        ColorWithProfile obj = MemberwiseClone() as ColorWithProfile;
        obj.space = (space.Clone() as CurveFile);
        obj.color = (color.Clone() as ColorModel);
        return obj;
    }

    public override string ToString()
    {
        return color.ToString();
    }

    public override bool Equals(object obj)
    {
        if (!(obj is ColorWithProfile))
        {
            return false;
        }
        return color.Equals((obj as ColorWithProfile).color);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    internal override float[] GetComponents()
    {
        return color.GetComponents();
    }
}
