/// <summary>
/// Holds an index, scale, offset and module angle for one candidate, plus an Extra value that the
/// second constructor sets and the first leaves at zero.
/// </summary>
internal class Candidate2
{
    public int Index;
    public float Scale, Offset, ModuleAngle;
    public int Extra;

    public Candidate2(int index, float scale, float offset, float moduleangle)
    {
        Index = index;
        Scale = scale;
        Offset = offset;
        ModuleAngle = moduleangle;
    }

    public Candidate2(int index, float scale, float offset, float moduleangle,
        int extra)
        : this(index, scale, offset, moduleangle)
    {
        Extra = extra;
    }

}
