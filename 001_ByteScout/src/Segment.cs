/*
 * Segment grows a chain of edge points found on consecutive scan lines, tracking its start and end
 * corners and the span it has covered along the line, and derives length, angle and midpoint, with
 * a free weight used for ordering. PathTracer2 fits straight edges through points reported by a
 * BitmapAnalyzer: from a centre it probes on both sides along a perpendicular step and feeds
 * accepted float hits into a LineFit, keeping per-side anchors and distances in fields. TraceCurve
 * must run before the forward and backward sample searches and GetCurveBounds, because those read
 * the fit, anchors and distances it leaves behind.
 */
using System;
using System.Drawing;

/// <summary>
/// Coordinates are stored in image orientation whichever axis was scanned, while rangeMin and
/// rangeMax always hold positions along the scan line so that Add can test drift there.
/// </summary>
internal class Segment : IComparable
{
    private bool visited = false;
    private float weight;
    /// <summary>
    /// float.MinValue marks the angle as not yet computed.
    /// </summary>
    private float angle = float.MinValue;
    private int startX;
    private int endX;
    private int startY;
    private int endY;
    private int rangeMin;
    private int rangeMax;
    private bool state=false;
    private bool rowChunk;

    const float Pi = 3.1415927f;

    /// <summary>
    /// x is the position along the scan line and y the line index; for column scans they are
    /// swapped into startY and startX, while rangeMin and rangeMax take x either way.
    /// </summary>
    public Segment(int x, int y, bool isAffected, bool rowChunk)
    {
        rangeMax = rangeMin = x;
        state = isAffected;
        this.rowChunk = rowChunk;
        if (rowChunk)
        {
            startX = endX = x;
            startY = endY = y;
        }
        else
        {
            startX = endX = y;
            startY = endY = x;
        }
    }


    /// <summary>
    /// Accepts the next point only if it keeps drifting one way within a tolerance of 2: a position
    /// before the start must not lie more than 2 past the smallest position reached, and any other
    /// position must not lie more than 2 below the largest. Example: starting at 10, point 13
    /// widens the range to 10..13; point 10 is then rejected because 10 &lt; 13 - 2, while 11 is
    /// accepted. On acceptance the range widens and the end moves to the point; on rejection
    /// nothing changes.
    /// </summary>
    public bool Add(int x, int y)
    {
        if (rowChunk)
        {
            if (x < startX)
            {
                if (x > rangeMin + 2)
                {
                    return false;
                }
            }
            else if (x < rangeMax - 2)
            {
                return false;
            }
            if (x > rangeMax)
            {
                rangeMax = x;
            }
            if (x < rangeMin)
            {
                rangeMin = x;
            }
        }
        else
        {
            // Swap back to image orientation so the checks below run on the position along the
            // column and the end is stored the way the constructor stored the start.
            int j = x;
            x = y;
            y = j;

            if (y < startY)
            {
                if (y > rangeMin + 2)
                {
                    return false;
                }
            }
            else if (y < rangeMax - 2)
            {
                return false;
            }
            if (y > rangeMax)
            {
                rangeMax = y;
            }
            if (y < rangeMin)
            {
                rangeMin = y;
            }
        }

        endX = x;
        endY = y;

        return true;
    }

    public Point[] GetEndpoints()
    {
        return new Point[] { new Point(startX - 1, startY), new Point(endX - 1, endY) };
    }

    /// <summary>
    /// Width and height count pixels inclusively; because Add can move the end before the start,
    /// they can be zero or negative.
    /// </summary>
    public Rectangle GetBounds()
    {
        return new Rectangle(startX, startY, endX - startX + 1, endY - startY + 1);
    }

    /// <summary>
    /// Inverse of GetBounds: a 5-wide rectangle at X=2 gives startX 2 and endX 6. The cached angle
    /// is not reset here or by the coordinate setters.
    /// </summary>
    public void SetBounds(Rectangle rect)
    {
        startX = rect.X;
        startY = rect.Y;
        endX = rect.X + rect.Width - 1;
        EndY = rect.Y + rect.Height - 1;
    }

    public int StartX
    {
        get { return startX; }
        set { startX = value; }
    }

    public int EndX
    {
        get { return endX; }
        set { endX = value; }
    }

    public int StartY
    {
        get { return startY; }
        set { startY = value; }
    }

    public int EndY
    {
        get { return endY; }
        set { endY = value; }
    }

    /// <summary>
    /// Euclidean distance between the start and end corners, so a single-point segment has length
    /// 0.
    /// </summary>
    public float Length
    {
        get
        {
            float dx = endX - startX;
            float dy = endY - startY;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public int Width
    {
        get
        {
            return endX - startX + 1;
        }
    }

    public int Height
    {
        get
        {
            return endY - startY + 1;
        }
    }

    /// <summary>
    /// Returns the polarity flag given to the constructor; the builders compare it with the new bit
    /// value before extending a segment.
    /// </summary>
    public bool Horizontal
    {
        get { return state; }
    }

    public bool Visited
    {
        get { return visited; }
        set { visited = value; }
    }

    public float Weight
    {
        get { return weight; }
        set { weight = value; }
    }

    /// <summary>
    /// Computed on first read and then cached. Atan2 gives a value in [-Pi, Pi] and negative
    /// results are shifted up by Pi, folding opposite directions together into [0, Pi]: -Pi/4
    /// becomes 3Pi/4.
    /// </summary>
    public float Angle
    {
        get
        {
            if (angle == float.MinValue)
            {
                angle = (float)Math.Atan2(endY - startY, endX - startX);
                if (angle > Pi)
                    angle -= Pi;
                else if (angle < 0f)
                    angle += Pi;
            }
            return angle;
        }
    }

    public float PerpendicularAngle
    {
        get
        {
            // Adds a quarter turn and folds back into range: an angle of 3Pi/4 yields 5Pi/4 - Pi =
            // Pi/4.
            float r = Angle + (float)(Math.PI / 2);
            if (r > Pi)
                r -= Pi;
            return r;
        }
    }


    public Point Midpoint
    {
        get
        {
            return new Point((startX + endX) / 2, (startY + endY) / 2);
        }
    }

    public Point StartPoint
    {
        get
        {
            return new Point(startX, startY);
        }
    }

    public Point EndPoint
    {
        get
        {
            return new Point(endX, endY);
        }
    }


    public float DistanceTo(Segment b)
    {
        Point bc = b.Midpoint;
        Point ac = Midpoint;

        return (float)Math.Sqrt((ac.X - bc.X) * (ac.X - bc.X) + (ac.Y - bc.Y) * (ac.Y - bc.Y));
    }

    public override string ToString()
    {
        return "Rotation=" + weight.ToString() + " L=" + startX.ToString() + " , T=" + startY.ToString() + " , R=" + endX.ToString() + " , B=" + endY.ToString() +
            ")";
    }

    #region IComparable Members

    /// <summary>
    /// Sorts by descending weight. The difference is multiplied by 10 and truncated, so weights
    /// closer than 0.1 compare equal: 0.35 against 0.3 gives 0. Passing a non-Segment throws from
    /// the cast.
    /// </summary>
    public int CompareTo(object o)
    {
        Segment b = (Segment)o;
        return (int) ((b.weight - weight)*10);
    }

    #endregion
}


internal class PathTracer2
{
    private BitmapAnalyzer analyzer;

    private float gatherDistance;
    private bool allowBreak = false;

    private GridPoint leftPoint;
    private GridPoint rightPoint;
    private GridPoint leftTarget;
    private GridPoint rightTarget;
    private FloatPoint leftEdge;
    private FloatPoint rightEdge;

    private GridPoint leftAnchor;
    private GridPoint rightAnchor;
    private Offset guideDirection;
    private Offset perpendicular;
    private float leftDistance;
    private float rightDistance;

    private LineFit fit;

    private bool autoCorrect = false;


    public PathTracer2(BitmapAnalyzer g)
    {
        this.analyzer = g;
    }

    public void SetAutoCorrect(bool rowsByColumns)
    {
        this.autoCorrect = rowsByColumns;
    }

    /// <summary>
    /// Probes start one perpendicular step either side of center and move outward; each probe
    /// yields a grid point and a float edge point, and the first two edge points seed the fit's
    /// first line. The loop then takes whichever side's edge lies closer to that line, provided it
    /// is nearer than toGather and analyzer.IsWithinExtended holds for its point. A hit closer than
    /// half of toGather also moves that side's anchor and resets its retry count.
    /// </summary>
    public LineFit TraceCurve(GridPoint center, Offset direction, float toGather, bool allowToBreak)
    {
        gatherDistance = toGather;
        allowBreak = allowToBreak;

        guideDirection = direction;

        // Quarter turn of the direction: (1,0) gives (0,1), and center + perpendicular is treated
        // as the left side.
        perpendicular = new Offset(-guideDirection.Y, guideDirection.X);
        leftPoint = this.analyzer.FindNextTransition(center + perpendicular, guideDirection, allowToBreak, out leftEdge);
        rightPoint = this.analyzer.FindNextTransition(center - perpendicular, guideDirection, allowToBreak, out rightEdge);

        leftAnchor = leftPoint;
        rightAnchor = rightPoint;
        fit = new LineFit(center);
        fit.AddFirstPoint(leftEdge);
        fit.AddFirstPoint(rightEdge);

        leftPoint = this.analyzer.FindNextTransition(leftPoint + perpendicular, guideDirection, allowToBreak, out leftEdge);
        
        rightPoint = this.analyzer.FindNextTransition(rightPoint - perpendicular, guideDirection, allowToBreak, out rightEdge);

        bool oneDone = false;

        float curDistance = toGather;
        // Caps retries from the anchors: toGather 3 allows up to 3 retries per side between strong
        // hits and 6 over the whole trace, since the total counter is never reset.
        int maxDifferenceDistance = (int) (toGather * 2);

        int leftIterations = 0, rightIterations = 0;
        int totalIterations = 0;

        while (!oneDone)
        {
            leftDistance = fit.DistanceToFirst(leftEdge);
            if (leftDistance < 0) leftDistance = -leftDistance;
            
            rightDistance = fit.DistanceToFirst(rightEdge);
            if (rightDistance < 0) rightDistance = -rightDistance;

            if (leftDistance <= rightDistance && leftDistance < curDistance && analyzer.IsWithinExtended(leftPoint))
            {
                fit.AddFirstPoint(leftEdge);
                
                if (leftDistance < curDistance / 2)
                {
                    leftAnchor = leftPoint;
                    leftIterations = 0;
                }

                leftPoint = this.analyzer.FindNextTransition(leftPoint + perpendicular, guideDirection, allowToBreak, out leftEdge);
                continue;
            }
            if (rightDistance <= leftDistance && rightDistance < curDistance && analyzer.IsWithinExtended(rightPoint))
            {
                fit.AddFirstPoint(rightEdge);
                
                if (rightDistance < curDistance / 2)
                {
                    rightAnchor = rightPoint;
                    rightIterations = 0;
                }

                rightPoint = this.analyzer.FindNextTransition(rightPoint - perpendicular, guideDirection, allowToBreak, out rightEdge); 
                continue;
            }


            // Neither side produced an acceptable edge, so the next probe restarts from that
            // side's anchor one step further out each time; the loop ends once both sides have
            // used their retries or the total cap is reached.
            if (leftIterations < toGather && totalIterations < maxDifferenceDistance)
            {
                leftIterations++;
                totalIterations++; 
                leftPoint = this.analyzer.FindNextTransition(leftAnchor + leftIterations * perpendicular, guideDirection, allowToBreak, out leftEdge);
                continue;
            }
            if (rightIterations < toGather && totalIterations < maxDifferenceDistance)
            {
                rightIterations++;
                totalIterations++;
                rightPoint = this.analyzer.FindNextTransition(rightAnchor - rightIterations * perpendicular, guideDirection, allowToBreak, out rightEdge);
                continue;
            }
            oneDone = true;
        }

        return fit;
    }
    public FloatPoint GetForwardSample()
    {
        return SearchForwardSample(1);
    }

    /// <summary>
    /// Continues outward on the left from leftAnchor using the fit left by TraceCurve. A probe
    /// within gatherDistance of the first line becomes the new anchor; otherwise the next probe
    /// starts (misses + offsetPixels) steps past the anchor. The first pass tests the distance left
    /// from the previous call, and the search stops after limit consecutive misses, limit being
    /// gatherDistance rounded with a minimum of 2. Returns the last anchor projected onto the fit,
    /// or FloatPoint.Empty if projecting throws.
    /// </summary>
    public FloatPoint SearchForwardSample(int offsetPixels)
    {
        int leftIterations = 0;
        float curGatherDist = gatherDistance;
        int limit = (int)(Math.Round(curGatherDist));
        if (limit < 2)
            limit = 2;

        leftPoint = leftAnchor;
        while (analyzer.IsWithinExtended(leftPoint))
        {
            if (leftDistance < curGatherDist)
            {
                leftAnchor = leftPoint;
                leftIterations = 0;
                leftPoint = this.analyzer.FindNextTransition(leftPoint + perpendicular, guideDirection, allowBreak, out leftEdge);
            }
            else
            {
                leftIterations++;
                leftPoint = this.analyzer.FindNextTransition(leftAnchor + (leftIterations + offsetPixels) * perpendicular, guideDirection, allowBreak, out leftEdge);
            }
            leftDistance = fit.DistanceToFirst(leftEdge);
            
            if (leftDistance < 0) leftDistance = -leftDistance;
            if (leftIterations >= limit)
                break;
        }
        try
        {
            return fit.Project(leftAnchor);
        }
        catch (Exception)
        {
            return FloatPoint.Empty;
        }
    }

    public FloatPoint GetBackwardSample()
    {
        return SearchBackwardSample(1);
    }

    /// <summary>
    /// Mirror of SearchForwardSample on the right side, stepping against the perpendicular and
    /// updating rightAnchor and rightDistance.
    /// </summary>
    public FloatPoint SearchBackwardSample(int offsetPixels)
    {
        int rightIterations = 0;
        float curGatherDist = gatherDistance;
        int limit = (int)(Math.Round(curGatherDist));
        if (limit < 2)
            limit = 2;

        rightPoint = rightAnchor;
        while (analyzer.IsWithinExtended(rightPoint))
        {
            if (rightDistance < curGatherDist)
            {
                rightAnchor = rightPoint;
                rightIterations = 0;
                rightPoint = this.analyzer.FindNextTransition(rightPoint - perpendicular, guideDirection, allowBreak, out rightEdge);
            }
            else
            {
                rightIterations++;
                rightPoint = this.analyzer.FindNextTransition(rightAnchor - (rightIterations + offsetPixels) * perpendicular, guideDirection, allowBreak, out rightEdge);
            }
            rightDistance = fit.DistanceToFirst(rightEdge);

            if (rightDistance < 0) rightDistance = -rightDistance;
            if (rightIterations >= limit)
                break;
        }
        try
        {
            return fit.Project(rightAnchor);
        }
        catch (Exception)
        {
            return FloatPoint.Empty;
        }
    }



    public LineEquation GetCurveBounds()
    {
        return this.fit.FirstLine;
    }


    private float Abs(float value)
    {
        return value < 0 ? -value : value;
    }
    /// <summary>
    /// Fits two edges at once: hits probed around center go to the fit's first line and hits probed
    /// around target to its second, with the target probes using the inverted break flag. Each
    /// round considers only the hit with the smallest distance to its own line and accepts it if
    /// that distance minus 1 is below 2*toGather divided by the points already on that line, so the
    /// tolerance shrinks as a line fills: toGather 4 with 2 points accepts below 5, with 4 points
    /// below 3. When that smallest hit fails, the loop ends even if another hit would pass.
    /// </summary>
    public LineFit TraceCrossing(GridPoint center, GridPoint target, Offset direction, float toGather, bool allowToBreak)
    {
        int ubxPerp = -direction.Y, ubyPerp = direction.X;

        Offset guidingPerp = new Offset(ubxPerp, ubyPerp);

        FloatPoint leftHit, rightHit, leftTargetHit, rightTargetHit;
        leftPoint = this.analyzer.FindNextTransition(center + guidingPerp, direction, allowToBreak, out leftHit);
        rightPoint = this.analyzer.FindNextTransition(center - guidingPerp, direction, allowToBreak, out rightHit);

        leftTarget = this.analyzer.FindNextTransition(target + guidingPerp, direction, !allowToBreak, out leftTargetHit);
        rightTarget = this.analyzer.FindNextTransition(target - guidingPerp, direction, !allowToBreak, out rightTargetHit);

        LineFit gutterRect = new LineFit(center, leftTarget - leftPoint);

        gutterRect.AddFirstPoint(leftHit);
        gutterRect.AddFirstPoint(rightHit);
        gutterRect.AddSecondPoint(leftTargetHit);
        gutterRect.AddSecondPoint(rightTargetHit);

        leftPoint = this.analyzer.FindNextTransition(leftPoint + guidingPerp, direction, allowToBreak, out leftHit);

        rightPoint = this.analyzer.FindNextTransition(rightPoint - guidingPerp, direction, allowToBreak, out rightHit);
        leftTarget = this.analyzer.FindNextTransition(leftTarget + guidingPerp, direction, !allowToBreak, out leftTargetHit);
        rightTarget = this.analyzer.FindNextTransition(rightTarget - guidingPerp, direction, !allowToBreak, out rightTargetHit);

        bool oneDone = false;
        float dlx, drx, dlo, dro;

        float maxDist = toGather * 2;

        MeasureDistances(gutterRect, leftHit, rightHit, leftTargetHit, rightTargetHit, out dlx, out drx, out dlo, out dro);

        while (!oneDone)
        {
            if (dlx <= drx && dlx <= dlo && dlx <= dro && dlx - 1 < maxDist / gutterRect.FirstCount)
            {
                gutterRect.AddFirstPoint(leftHit);
                leftPoint = this.analyzer.FindNextTransition(leftPoint + guidingPerp, direction, allowToBreak, out leftHit);
                MeasureDistances(gutterRect, leftHit, rightHit, leftTargetHit, rightTargetHit, out dlx, out drx, out dlo, out dro);
                continue;
            }
            else if (drx <= dlx && drx <= dlo && drx <= dro && drx - 1 < maxDist / gutterRect.FirstCount)
            {
                gutterRect.AddFirstPoint(rightHit);
                rightPoint = this.analyzer.FindNextTransition(rightPoint - guidingPerp, direction, allowToBreak, out rightHit);
                MeasureDistances(gutterRect, leftHit, rightHit, leftTargetHit, rightTargetHit, out dlx, out drx, out dlo, out dro);
                continue;
            }
            else if (dlo <= dlx && dlo <= drx && dlo <= dro && dlo - 1 < maxDist / gutterRect.SecondCount)
            {
                gutterRect.AddSecondPoint(leftTargetHit);
                leftTarget = this.analyzer.FindNextTransition(leftTarget + guidingPerp, direction, !allowToBreak, out leftTargetHit);
                MeasureDistances(gutterRect, leftHit, rightHit, leftTargetHit, rightTargetHit, out dlx, out drx, out dlo, out dro);
                continue;
            }
            else if (dro <= dlx && dro <= drx && dro <= dlo && dro - 1 < maxDist / gutterRect.SecondCount)
            {
                gutterRect.AddSecondPoint(rightTargetHit);
                rightTarget = this.analyzer.FindNextTransition(rightTarget - guidingPerp, direction, !allowToBreak, out rightTargetHit);
                MeasureDistances(gutterRect, leftHit, rightHit, leftTargetHit, rightTargetHit, out dlx, out drx, out dlo, out dro);
                continue;
            }
            oneDone = true;
        }
        
        

        return gutterRect;
    }
    /// <summary>
    /// The first two points are measured against the first line and the last two against the
    /// second; all distances are made absolute.
    /// </summary>
    private void MeasureDistances(LineFit gutterRect, FloatPoint p1, FloatPoint p2, FloatPoint p3, FloatPoint p4, out float dlx, out float drx, out float dlo, out float dro)
    {
        dlx = Abs(gutterRect.DistanceToFirst(p1));
        drx = Abs(gutterRect.DistanceToFirst(p2));
        dlo = Abs(gutterRect.DistanceToSecond(p3));
        dro = Abs(gutterRect.DistanceToSecond(p4));
    }

    /// <summary>
    /// Estimates a band of fixed width around a line through center. Each side steps outward along
    /// the perpendicular, passing each probe through rhomb.SnapToGrid, and adds a point whenever
    /// the measured width is within 10% of the reference width d. This overwrites gatherDistance,
    /// allowBreak, guideDirection and perpendicular but not the fit or the anchors, so later sample
    /// searches mix this state with that of the last TraceCurve.
    /// </summary>
    public void ComputeBorders(GridPoint center, Offset target, float toGather, bool allowToBreak, out FloatPoint outP1, out FloatPoint outP2, out FloatPoint outP3, out FloatPoint outP4)
    {
        this.gatherDistance = toGather;
        this.allowBreak = allowToBreak;

        this.guideDirection = target;
        this.perpendicular = new Offset(-this.guideDirection.Y, this.guideDirection.X);

        float leftWidth, rightWidth;
        GridPoint leftFrom, leftTo, leftCurrent, rightFrom, rightTo, rightCurrent;
        analyzer.FindSegmentBounds(center + perpendicular, guideDirection, allowToBreak, out leftFrom, out leftTo, out leftCurrent, out leftWidth);
        analyzer.FindSegmentBounds(center - perpendicular, guideDirection, allowToBreak, out rightFrom, out rightTo, out rightCurrent, out rightWidth);
        

        GridPoint outA, outB;

        LineFit rhomb = new LineFit(center);
        rhomb.AddFirstPoint(leftCurrent); rhomb.AddFirstPoint(rightCurrent);
        outA = leftCurrent;
        outB = rightCurrent;

        bool lDone = false, rDone = false;
        // d comes from the first left measurement only. Convert.ToInt32 rounds to nearest with
        // ties to even, so 4.5 becomes 4. d is both the reference width and each side's miss
        // budget.
        int d = Convert.ToInt32(leftWidth);
        int ld = d;
        int rd = d;

        while (!(lDone && rDone))
        {
            if (!lDone)
            {
                leftCurrent = rhomb.SnapToGrid(leftCurrent + perpendicular, guideDirection);
                analyzer.FindSegmentBounds(leftCurrent, guideDirection, allowToBreak, out leftFrom, out leftTo, out leftCurrent, out leftWidth);
                // A zero width spends one unit of the side's budget and ends the side when it runs
                // out; a matching width refills the budget, and a non-zero width off by 10% or
                // more neither spends nor refills it.
                if (leftWidth == 0)
                {
                    if (--ld <= 0) lDone = true;
                }
                else if (VectorMath.IsWithin(leftWidth / d, 1, 0.1f))
                {
                    ld = d;
                    rhomb.AddFirstPoint(leftCurrent);
                    outA = leftCurrent;
                }
            }
            if (!rDone)
            {
                rightCurrent = rhomb.SnapToGrid(rightCurrent - perpendicular, guideDirection);
                analyzer.FindSegmentBounds(rightCurrent, guideDirection, allowToBreak, out rightFrom, out rightTo, out rightCurrent, out rightWidth);
                if (rightWidth == 0)
                {
                    if (--rd <= 0) rDone = true;
                }
                else if (VectorMath.IsWithin(rightWidth / d, 1, 0.1f))
                {
                    rd = d;
                    rhomb.AddFirstPoint(rightCurrent);
                    outB = rightCurrent;
                }
            }
        }


        // The outermost accepted points on each side are projected onto the fitted line to give
        // the band's two ends.
        FloatPoint A = rhomb.Project(outA);
        FloatPoint B = rhomb.Project(outB);

        Direction2 ort = rhomb.Perpendicular;

        // Orients the fit's perpendicular to agree in sign with the guide direction, using Y when
        // the guide has no X component.
        if (this.guideDirection.X == 0)
        {
            if ((this.guideDirection.Y < 0 && ort.Y > 0) || (this.guideDirection.Y > 0 && ort.Y < 0))
                ort *= -1f;
        }
        else
        {
            if ((this.guideDirection.X < 0 && ort.X > 0) || (this.guideDirection.X > 0 && ort.X < 0))
                ort *= -1f;
        }

        // Corners lie d/2 either side of each end: with d 6, outP1 and outP2 sit 3 units toward
        // the guide direction and outP3 and outP4 sit 3 units away from it.
        outP1 = A + ort * (d / 2f);
        outP2 = B + ort * (d / 2f);
        outP3 = A - ort * (d / 2f);
        outP4 = B - ort * (d / 2f);
    }


}
