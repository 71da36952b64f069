/*
 * Rectangle matcher that needs one segment whose Span has a cosine within 0.1 of 1, paired with a
 * partner whose side ratio the subclass approves. It then probes for both opposite sides using
 * each other's measured lengths and intersects them through BuildQuad.
 */
using System;
using System.Drawing;

class SideRatioMatcher : ShapeFinder
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.Rectangle;
    }

    protected override bool IsCompatibleSegment(LineCandidate l1, LineCandidate l2)
    {
        // The segment that passes the cosine test is always passed first to IsSideRatioValid, and
        // l1 is tried before l2.
        bool b = Tolerance.IsWithin((float)Math.Cos(l1.Span), 1, 0.1f);
        if (b)
            return IsSideRatioValid(l1, l2);
        if (Tolerance.IsWithin((float)Math.Cos(l2.Span), 1, 0.1f))
            return IsSideRatioValid(l2, l1);
        return false;
    }

    protected virtual bool IsSideRatioValid(LineCandidate l1, LineCandidate l2)
    {
        return false;
    }

    protected override Point[] BuildPolygon(LineCandidate f1, LineCandidate f2)
    {
        float p = f1.Length;
        float q = f2.Length;
        FloatPoint tmp1, tmp2;
        // ambele linii ofera o dimensiune
        FloatPoint tmp3, tmp4;
        FloatVector dir1 = (FloatVector)((OptionalPoint)f1.EndPoint - (OptionalPoint)f1.StartPoint);
        FloatVector dir2 = (FloatVector)((OptionalPoint)f2.EndPoint - (OptionalPoint)f2.StartPoint);
        dir1 = dir1.Normalized;
        dir2 = dir2.Normalized;
        // Each probe takes its offset range, 0.8 to 1.2 times, from the other segment's length.
        // For q = 50 the side opposite f1 is sought at offsets 40 to 60.
        if (!TryFindSampleEdge((OptionalPoint)f1.StartPoint, p, q * 0.8f, q * 1.2f, dir1, dir2, out tmp1, out tmp2))
            return null;
        if (!TryFindSampleEdge((OptionalPoint)f2.StartPoint, q, p * 0.8f, p * 1.2f, dir2, -dir1, out tmp3, out tmp4))
            return null;

        return BuildQuad((FloatPoint)f1.StartPoint, (FloatPoint)f1.EndPoint, tmp1, tmp2, (FloatPoint)f2.StartPoint, (FloatPoint)f2.EndPoint, tmp3, tmp4);
    }
}
