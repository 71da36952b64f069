// Stand-in for the missing Codablock F symbol locator: it recognises nothing.
// Every call returns null, which ScanPatternDetector treats as "no symbol here" and tries the next edge.
internal class PatternRefiner
{
    public Quad LocateSymbol(BitmapAnalyzer analyzer, FloatPoint forward, FloatPoint otherForward, FloatPoint otherBackward, FloatPoint backward, Candidate2 owner)
    {
        return null;
    }
}
