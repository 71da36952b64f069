/// <summary>
/// Kind of symbol produced by the sliding window.
/// </summary>
internal enum Depth2
{
    Literal = 1,
    Match = 2,
    LiteralAndMatch = 3,
}
