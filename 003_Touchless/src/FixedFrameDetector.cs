/// <summary>
/// Frame-kind detector that zeroes alpha_left and sets minIterationLen to -1. Its overrides skip no
/// frame and pass every pattern.
/// </summary>
class FixedFrameDetector : ShapeDetectorBase
{
    public FixedFrameDetector()
    {
        alpha_left = 0f;
        minIterationLen = -1;
    }
    public override ShapeKind Kind()
    {
        return ShapeKind.Frame;
    }
    protected override bool IsValidPattern(DetectionFrame f, float[] radii)
    {
        return true;
    }
    protected override bool ShouldSkip(DetectionFrame f)
    {
        return false;
    }
}
