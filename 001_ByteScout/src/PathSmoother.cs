/*
 * PathSmoother gets weighted line segments from a WeightedSegmentBuilder over a BitGrid, sorts
 * them into buckets by direction and repeatedly joins segments that are nearly collinear and close
 * end to end. Smooth drives the whole pass and returns the bucket array. FindSameLines searches a
 * bucket and its two neighbours for one join partner at a time, and Segment3.Merge performs the
 * join while adding up weight and a gap penalty. MaxOffset and the histogram are fields set by
 * Smooth and read by FindSameLines, so FindSameLines relies on Smooth having set them.
 */
using System.Collections;
using System.Collections.Generic;
using System;

internal class PathSmoother
{
    private BitGrid GlyphLines;
    private int MaxOffset;
    private ArrayList[] AngleHistogram;
    private int ShapeCounter = 0;

    public float Tolerance
    {
        // Tolerance is handed to the segment builder as its maximum line distance.
        get { return mMaxLineDistance; }
        set { mMaxLineDistance = value; }
    }

    private float mMaxLineDistance = 0.1f;
    /// <summary>
    /// A neighbourhood of 1 means a segment is compared with its own bucket and one bucket on
    /// either side.
    /// </summary>
    private int AngleNeighborHoodWidth = 1;

    public PathSmoother(BitGrid aGlyphLines)
    {
        GlyphLines = aGlyphLines;
    }

    public LinkedList<Segment2> BuildLinks(int aColor, int aGlyphIndex, bool IncludeStraightLines, bool RemoveSample)
    {
        WeightedSegmentBuilder shaper = new WeightedSegmentBuilder(aColor, aGlyphIndex, RemoveSample, IncludeStraightLines, mMaxLineDistance);
        LinkedList<Segment2> normalshapes = shaper.Build(GlyphLines);
        return normalshapes;
    }

    public ArrayList[] Smooth(int aColor, int aGlyphIndex, int aMaxOffset, int aMinLength, bool AddStraightLines, bool AddRawExpansions)
    {
        MaxOffset = aMaxOffset;
        LinkedList<Segment2> normalRawShapes = BuildLinks(aColor, aGlyphIndex, AddStraightLines, AddRawExpansions);

        // The value is pi; with 4 buckets per radian the histogram has round(2 * pi * 4) + 1 = 26
        // buckets covering angles from 0 to 2 pi.
        float derivedLineMergeDistance = 3.1415927f;
        float AngleResolution = 4f;
        int originalHistogramWidth = (int)Math.Round(derivedLineMergeDistance * 2f * AngleResolution) + 1;
        AngleHistogram = new ArrayList[originalHistogramWidth];
        for (int originalsegment = 0; originalsegment < AngleHistogram.Length; originalsegment++)
        {
            AngleHistogram[originalsegment] = new ArrayList();
        }

        int segment;
        foreach (Segment2 shape in normalRawShapes)
        {
            GridPoint originalmergedLineLeftPoint = (GridPoint)shape.Start;
            GridPoint originalmergedLineRightPoint = (GridPoint)shape.End;
            Offset originalmergedLineSegment = originalmergedLineRightPoint - originalmergedLineLeftPoint;
            float originalmergedLineAngle = originalmergedLineSegment.Angle;
            // Negative angles are shifted up by 2 pi so the bucket index is never negative.
            // Example: -pi/2 becomes about 4.712, times 4 is 18.85, bucket 19.
            if (originalmergedLineAngle < 0)
            {
                originalmergedLineAngle = originalmergedLineAngle + derivedLineMergeDistance * 2;
            }
            segment = (int)Math.Round(originalmergedLineAngle * AngleResolution);
            AngleHistogram[segment].Add(new Segment3(originalmergedLineLeftPoint, originalmergedLineRightPoint, shape.Weight));

        }
        int baseindex; int colindex = 0;
        int otherSegment, otherPosition;

        for (baseindex = 0; baseindex < AngleHistogram.Length; baseindex++)
        {
            for (colindex = 0; colindex < AngleHistogram[baseindex].Count; colindex++)
            {
                // Merging repeats on the same segment until no partner remains, because each merge
                // moves its endpoints and can bring new segments in range. The merged segment
                // stays in its original bucket even if its angle shifts.
                while (FindSameLines(baseindex, colindex, out otherSegment, out otherPosition))
                {
                    ((Segment3)AngleHistogram[baseindex][colindex]).Merge((Segment3)AngleHistogram[otherSegment][otherPosition]);
                    AngleHistogram[otherSegment].RemoveAt(otherPosition);
                    // Removing an earlier entry from the same bucket shifts the current segment
                    // down one slot, so colindex is lowered to keep pointing at it.
                    if ((baseindex == otherSegment) & (otherPosition < colindex))
                    {
                        colindex = colindex - 1;
                    }
                }
            }
        }
        int mySegment;
        for (mySegment = 0; mySegment < AngleHistogram.Length; mySegment++)
        {
            for (int loopitem = 0; loopitem < AngleHistogram[mySegment].Count; loopitem++)
            {
                Segment3 li_checkrownumber = (Segment3)AngleHistogram[mySegment][loopitem];
                // Both conditions are always evaluated because | does not short-circuit. A segment
                // whose bridged gaps total more than a tenth of its length is dropped; a 20-long
                // merge with a gap of 2 scores exactly 0.1 and stays.
                if (li_checkrownumber.Length < aMinLength | li_checkrownumber.PenaltyPerLength > 0.1f)
                {
                    AngleHistogram[mySegment].RemoveAt(loopitem);
                    // Stepping back keeps the item that slid into this slot from being skipped.
                    loopitem--;
                }
            }
        }
        return AngleHistogram;
    }

    private bool FindSameLines(int aSegment, int aPosition, out int aOtherSegment, out int aOtherPosition)
    {
        aOtherPosition = aOtherSegment = 0;
        for (int loopSegment = -AngleNeighborHoodWidth; loopSegment <= AngleNeighborHoodWidth; loopSegment++)
        {
            // Adding the length before the modulo wraps bucket -1 to the last bucket and one past
            // the last to bucket 0.
            int baseoffsetSegment = (aSegment + loopSegment + AngleHistogram.Length) % AngleHistogram.Length;
            Segment3 li_1;
            li_1 = (Segment3)AngleHistogram[aSegment][aPosition];
            Offset currentSegment = li_1.Direction;
            for (int colindex = 0; colindex < AngleHistogram[baseoffsetSegment].Count; colindex++)
            {
                // A segment is never compared with itself.
                if (!(aSegment == baseoffsetSegment & aPosition == colindex))
                {
                    Segment3 lj_2;
                    lj_2 = (Segment3)AngleHistogram[baseoffsetSegment][colindex];
                    if (VectorMath.IsWithin(li_1.Heading, lj_2.Heading, 0.1f))
                    {
                        // Two joints are measured, this segment's end to the other's start and the
                        // other's end to this one's start; either must be under MaxOffset.
                        float dirLeftLeftOffset = (li_1.End - lj_2.Start).Length;
                        float dirRightRightOffset = (lj_2.End - li_1.Start).Length;
                        if (dirLeftLeftOffset < MaxOffset | dirRightRightOffset < MaxOffset)
                        {
                            if (li_1.Length != 0 & lj_2.Length != 0)
                            {
                                Offset li_segment;
                                float li_offset;
                                Offset li_otherSegment;
                                // The nearer joint decides which ends are used; li_otherSegment
                                // runs from this segment's joining end to the candidate's far end,
                                // so the test below checks that the far end lies close to this
                                // segment's line.
                                if (dirLeftLeftOffset < dirRightRightOffset)
                                {
                                    li_offset = (float)dirLeftLeftOffset;
                                    li_segment = lj_2.Start - li_1.End;
                                    li_otherSegment = lj_2.End - li_1.End;
                                }
                                else
                                {
                                    li_offset = (float)dirRightRightOffset;
                                    li_segment = lj_2.End - li_1.Start;
                                    li_otherSegment = lj_2.Start - li_1.Start;
                                }
                                float li_dotp = Offset.Cross(currentSegment, li_segment);
                                float li_angularsim = (float)li_dotp / li_1.Length / li_segment.Length;
                                float li_orthogonaldistance = Offset.Cross(currentSegment, li_otherSegment); // Orthogonal Distance
                                float li_orthogonalsim = (float)li_orthogonaldistance / li_1.Length / li_otherSegment.Length; // sin alpha
                                float li_alphaConvergation = (float)li_orthogonaldistance / 2 / (li_1.Length + li_otherSegment.Length);

                                float li_offsetSim = 1 / li_offset;

                                // Only the first qualifying partner is reported, scanning buckets
                                // -1, 0, +1 and then by position.
                                if (VectorMath.IsWithin(li_orthogonalsim, 0, 0.2f) & VectorMath.IsWithin(li_alphaConvergation, 0, 1f))
                                {
                                    aOtherSegment = baseoffsetSegment;
                                    aOtherPosition = colindex;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each call hands the reversed shape the next number from ShapeCounter, starting at 0.
    /// </summary>
    public Segment2 NextLink(Segment2 aShape)
    {
        return aShape.CreateReversed(ShapeCounter++);
    }

}

/// <summary>
/// A straight segment with cached length and angle, a weight summed over merged pieces and a
/// penalty summed over the gaps bridged by merges.
/// </summary>
internal class Segment3 : IComparable
{
    public GridPoint Start;
    public GridPoint End;
    public float Length;
    public float Angle;
    public float Weight;
    public float penalty;

    public float Heading
    {
        get { return Angle; }
    }

    public Offset Direction
    {
        get { return End - Start; }
    }

    public Segment3(GridPoint aLeftPoint, GridPoint aRightPoint, float aWidth)
    {
        Start = aLeftPoint;
        End = aRightPoint;
        Length = (aLeftPoint - aRightPoint).Length;
        // Angle is in radians, from -pi to pi, measured from Start toward End.
        Angle = (float)System.Math.Atan2(End.Y - Start.Y, End.X - Start.X);
        Weight = aWidth;
        penalty = 0;
    }

    public void Merge(Segment3 anotherLine)
    {
        // Extends this segment at the joint with the smaller gap: if End is closer to the other's
        // Start, End moves to the other's End, otherwise Start moves to the other's Start.
        // Example: (0,0)-(10,0) merged with (12,0)-(20,0) compares gaps 2 and 20, so End becomes
        // (20,0), Length 20, and penalty grows by 2.
        Offset diffRightLeftOrig = End - anotherLine.Start;
        Offset diffBottomUpTo = anotherLine.End - Start;

        float leftrightDirDist = diffRightLeftOrig.Length;
        float diagonalDirDist = diffBottomUpTo.Length;
        float nearestOuterBorderDistanceLeftRight;

        if (leftrightDirDist < diagonalDirDist)
        {
            End = anotherLine.End;
            nearestOuterBorderDistanceLeftRight = leftrightDirDist;
        }
        else
        {
            Start = anotherLine.Start;
            nearestOuterBorderDistanceLeftRight = diagonalDirDist;
        }
        Length = (Start - End).Length;
        Angle = (float)System.Math.Atan2(End.Y - Start.Y, End.X - Start.X);
        Weight += anotherLine.Weight;
        penalty += anotherLine.penalty + nearestOuterBorderDistanceLeftRight;
    }
    public override string ToString()
    {
        return Start.ToString() + ResourceStrings.DecodeString("", 62181) + End.ToString() + ResourceStrings.DecodeString("", 63141) + Length.ToString() + ResourceStrings.DecodeString("", 63227) + Angle.ToString() + ResourceStrings.DecodeString("", 60057) + Weight.ToString();
    }

    public int CompareTo(object b)
    {
        // Orders segments by the Y of their Start, ascending.
        Segment3 l_transformationobject1 = (Segment3)b;
        return Start.Y - l_transformationobject1.Start.Y;
    }

    public Direction2 GetWall()
    {
        Offset direction = Direction;
        Direction2 wall = (Direction2)direction.UnitStep;
        return wall.Perpendicular;
    }

    public float Cost
    {
        get { return Weight; }
    }

    public float PenaltyPerLength
    {
        get { return penalty / (Start - End).Length; }
    }

    public float SideOf(GridPoint aPoint)
    {
        // Returns the unsigned perpendicular distance from aPoint to the infinite line through
        // Start and End, so the result carries no side information. Example: Start (0,0), End
        // (10,0), point (3,4) gives -40 / 10, returned as 4.
        Offset segment = Start - End;
        float lenseg = segment.Length;

        float distance = ((End.X - Start.X) * (Start.Y - aPoint.Y) - (Start.X - aPoint.X) * (End.Y - Start.Y)) / lenseg;
        if (distance > 0)
        {
            return distance;
        }
        return -distance;
    }
}
