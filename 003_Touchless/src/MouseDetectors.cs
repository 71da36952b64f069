/*
 * Two SideRatioMatcher variants that accept a pair only when the shorter side is strictly between
 * half and four fifths of the longer. They differ in which argument must be the shorter one.
 */
using System.Drawing;

class LongerSideMatcher : SideRatioMatcher
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.Rectangle;
    }
    protected override bool IsSideRatioValid(LineCandidate l1, LineCandidate l2)
    {
        float p = l1.Length;
        float q = l2.Length;
        // Only an l2 shorter than l1 qualifies. Lengths 100 and 60 give 0.6 and pass, while equal
        // lengths fail.
        if (q < p)
        {
            float ratio = q / p;
            if (ratio > 0.5f && ratio < 0.8f)
                return true;
            return false;
        }
        return false;
    }
}

class ShorterSideMatcher : SideRatioMatcher
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.Rectangle;
    }
    protected override bool IsSideRatioValid(LineCandidate l1, LineCandidate l2)
    {
        float p = l1.Length;
        float q = l2.Length;
        // Mirror of the check above: here l1 must be the shorter side.
        if (p < q)
        {
            float ratio = p / q;
            if (ratio > 0.5f && ratio < 0.8f)
                return true;
            return false;
        }
        return false;
    }
}
