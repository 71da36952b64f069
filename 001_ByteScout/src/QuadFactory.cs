// Stand-in for the missing Code 16K symbol locator: it recognises nothing.
// Every call returns null, which ShapeBuilder3 treats as "no symbol here" and adds no quad.
internal class QuadFactory
{
    public Quad LocateSymbol(BitmapAnalyzer analyzer, FloatPoint forward, FloatPoint backward, Candidate2 owner)
    {
        return null;
    }
}
