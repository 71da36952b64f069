/// <summary>
/// Holds the next symbol to write: a literal byte, a match
/// (length and distance) or both.
/// </summary>
internal class MatchToken
{
    private Depth2 kind;
    private int distance;
    private int length;
    private byte literal;
    internal Depth2 Kind
    {
        get
        {
            return kind;
        }
        set
        {
            kind = value;
        }
    }
    internal int Distance
    {
        get
        {
            return distance;
        }
        set
        {
            distance = value;
        }
    }
    internal int Length
    {
        get
        {
            return length;
        }
        set
        {
            length = value;
        }
    }
    internal byte Literal
    {
        get
        {
            return literal;
        }
        set
        {
            literal = value;
        }
    }
}
