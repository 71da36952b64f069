 /// <summary>
 /// Shape detector set to accept every region, with zero fill ratio, AngleSteps -1, and no
 /// dense-interior check.
 /// </summary>
 class PassThroughFilter : ShapeDetectorBase {
    public PassThroughFilter()
    {
        this.MinFillRatio = 0f;
        this.AngleSteps = -1;
    }

    public override Token GetIterator()
    {
        return Token.DashedLineBreak;
    }
    protected override bool MatchesShape(BlobRegion region, float[] values)
    {
        return true;
    }
    protected override bool HasDenseInterior(BlobRegion region)
    {
        return false;
    }
}
