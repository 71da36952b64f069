/*
 * Rectangle matcher that pairs two traced segments of nearly equal length. It completes the quad
 * by probing for an opposite side from the start of each segment. It then intersects the four
 * resulting lines through the shared BuildQuad step.
 */
using System;
using System.Linq;
using System.Drawing;

class EdgeSegmentMatcher : ShapeFinder
{
    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.Rectangle;
    }
    protected override bool IsCompatibleSegment(LineCandidate l1, LineCandidate l2)
    {
        // Lengths must agree within a seventh of l2. For example, l2 = 70 accepts an l1 within 10
        // of 70.
        return Tolerance.IsWithin(l1.Length, l2.Length, l2.Length / 7f);
    }
    protected override Point[] BuildPolygon(LineCandidate line1, LineCandidate line2)
    {
        float p = line1.Length;
        float q = line2.Length;
        float max = Math.Max(p, q);
        FloatVector direction1 = (FloatVector)((OptionalPoint)line1.EndPoint - (OptionalPoint)line1.StartPoint);
        FloatVector direction2 = (FloatVector)((OptionalPoint)line2.EndPoint - (OptionalPoint)line2.StartPoint);
        direction1 = direction1.Normalized;
        direction2 = direction2.Normalized;
        FloatPoint p1, p2;
        // Probes offsets of 0.7 to 1.3 times the longer side along direction2 for a side parallel
        // to line1. With max = 50 it tries offsets of about 35 through 65, and each probed line is
        // 50 pixels long.
        if (!TryFindSampleEdge((OptionalPoint)line1.StartPoint, max, max * 0.7f, max * 1.3f, direction1, direction2, out p1, out p2))
            return null;
        FloatPoint p_1, p_2;
        // The second probe runs from line2's start against direction1 to find the side opposite
        // line2. Failing either probe rejects the pair.
        if (!TryFindSampleEdge((OptionalPoint)line2.StartPoint, max, max * 0.7f, max * 1.3f, direction2, -direction1, out p_1, out p_2))
            return null;
        return BuildQuad((FloatPoint)line1.StartPoint, (FloatPoint)line1.EndPoint, p1, p2, (FloatPoint)line2.StartPoint, (FloatPoint)line2.EndPoint, p_1, p_2);
    }
}
