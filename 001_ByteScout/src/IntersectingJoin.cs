/*
 * Joins two segments of similar length into a quadrilateral. AreCompatible accepts lengths that
 * differ by no more than about a seventh of the second length. ComputeJoin uses the longer length
 * as the edge width for both parallel copies and searches offsets from 0.7 to 1.3 times that
 * width, so lengths 50 and 48 search offsets 35 to 65. It returns null when either copy cannot be
 * placed or the quadrilateral fails validation.
 */
using System.Drawing;

class IntersectingJoin : PolygonBuilder {
  
    public override Token GetIterator()
    {
        return Token.RectangleRotated;
    }
    protected override bool AreCompatible(Segment2 first, Segment2 second)
    {
        return VectorMath.IsWithin(first.Length, second.Length, second.Length / 7f);
    }
    protected override Point[] ComputeJoin(Segment2 first, Segment2 second)
    {
        float firstLength = first.Length;
        float secondLength = second.Length;
        float width;
        if (firstLength > secondLength)
        {
            width = firstLength;
        }
        else
        {
            width = secondLength;
        }
        Direction2 firstDirection = ((Direction2)((GridPoint)first.End - (GridPoint)first.Start)).Normalized;
        Direction2 secondDirection = ((Direction2)((GridPoint)second.End - (GridPoint)second.Start)).Normalized;
        FloatPoint firstStart;
        FloatPoint firstEnd;
        if (this.TryExtendEdge((GridPoint)first.Start, width, width * 0.7f, width * 1.3f, firstDirection, secondDirection, out firstStart, out firstEnd))
        {
            FloatPoint secondStart;
            FloatPoint secondEnd;
            if (this.TryExtendEdge((GridPoint)second.Start, width, width * 0.7f, width * 1.3f, secondDirection, -firstDirection, out secondStart, out secondEnd))
            {
                return this.MakeQuad((FloatPoint)first.Start, (FloatPoint)first.End, firstStart, firstEnd, (FloatPoint)second.Start, (FloatPoint)second.End, secondStart, secondEnd);
            }
        }
        return null;
    }

    public IntersectingJoin()
    {
    }
}
