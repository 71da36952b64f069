/// <summary>
/// Pairs two point chains as one candidate; the constructor sets only the chains, and other code
/// fills in the score, extents, count and bounds.
/// </summary>
internal class CandidatePair
{
    public float Score;

    public int Start;

    public int Phase;

    public int End;

    public int Top;

    public int Bottom;

    public int Count;

    public PointChain First;

    public PointChain Second;

    public Quad Bounds;

    public CandidatePair(PointChain first, PointChain second)
    {
        First = first;
        Second = second;
    }
}
