/*
 * Finds pairs of segments where one lies close to angle zero (cosine within 0.1 of 1) and
 * IsConvergent accepts the pair. It then builds a quadrilateral from the two segments and a
 * parallel copy of each. Each copy is shifted along the other segment's direction until it lies
 * mostly on filled pixels.
 */
using System;
using System.Drawing;


class AngledJoin: PolygonBuilder {

    public override Token GetIterator()
    {
        return Token.RectangleRotated;
    }
    protected override bool AreCompatible(Segment2 first, Segment2 second)
    {
        // Either segment may be the near-zero-angle one, and that segment is always passed first
        // to IsConvergent.
        bool flag = VectorMath.IsWithin((float)Math.Cos((double)first.Angle), 1f, 0.1f);
        if (flag)
        {
            return this.IsConvergent(first, second);
        }
        if (VectorMath.IsWithin((float)Math.Cos((double)second.Angle), 1f, 0.1f))
        {
            return this.IsConvergent(second, first);
        }
        return false;
    }
    /// <summary>
    /// Returns false here, so this class accepts no pair until a subclass overrides it.
    /// </summary>
    protected virtual bool IsConvergent(Segment2 first, Segment2 second)
    {
        return false;
    }
    protected override Point[] ComputeJoin(Segment2 first, Segment2 second)
    {
        float firstLength = first.Length;
        float secondLength = second.Length;
        Direction2 firstDirection = ((Direction2)((GridPoint)first.End - (GridPoint)first.Start)).Normalized;
        Direction2 secondDirection = ((Direction2)((GridPoint)second.End - (GridPoint)second.Start)).Normalized;
        FloatPoint firstStart;
        FloatPoint firstEnd;
        // The first copy is searched 0.8 to 1.2 times the second segment's length along the second
        // direction. Lengths 100 and 60 therefore try offsets 48 to 72. The second copy searches
        // the mirrored window along the reversed first direction, and if either search fails the
        // result is null.
        if (this.TryExtendEdge((GridPoint)first.Start, firstLength, secondLength * 0.8f, secondLength * 1.2f, firstDirection, secondDirection, out firstStart, out firstEnd))
        {
            FloatPoint secondStart;
            FloatPoint secondEnd;
            if (this.TryExtendEdge((GridPoint)second.Start, secondLength, firstLength * 0.8f, firstLength * 1.2f, secondDirection, -firstDirection, out secondStart, out secondEnd))
            {
                return this.MakeQuad((FloatPoint)first.Start, (FloatPoint)first.End, firstStart, firstEnd, (FloatPoint)second.Start, (FloatPoint)second.End, secondStart, secondEnd);
            }
        }
        return null;
    }

}
