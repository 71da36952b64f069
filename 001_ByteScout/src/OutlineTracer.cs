/*
 * Finds straight edge segments in a bit grid by scanning it twice, once through Bits.GetColumn
 * lines with flip set and once through Bits.GetOutputColumn lines without it. Each pass slides a
 * three-line window, and ClassifyEdges turns each strong pixel transition into a point that
 * extends the closest open segment in the inherited Segments list or starts a new one, retiring
 * segments that stop growing. The finished segments of both passes are indexed by length, extended
 * into chains and handed to ResolvePaths. Timeouts are checked between stages and abort with
 * CancelledException2, and ConnectSegments separately tries to join two segments through a corner
 * point.
 */
using System;
using System.Collections.Generic;

class OutlineTracer : PathTracer
{
    /// <summary>
    /// Segments retired within the last 25 scan lines; each new segment is offered these as
    /// candidates.
    /// </summary>
    private LinkedList<Segment> recentSegments;
    /// <summary>
    /// Every segment the current pass retires with enough extent; kept as delta or epsilon when the
    /// pass ends.
    /// </summary>
    private LinkedList<Segment> finishedSegments;
    internal double Tolerance;

    internal override DecodeResult[] BuildSegments()
    {
        Reset();
        recentSegments = new LinkedList<Segment>();
        finishedSegments = new LinkedList<Segment>();
        BitRow previousRow = Bits.GetColumn(0);
        BitRow currentRow = Bits.GetColumn(1);
        for (int x = 2; x < PointCount; x += Step)
        {
            BitRow nextRow = Bits.GetColumn(x);
            ClassifyEdges(x - 1, previousRow, currentRow, nextRow, true);
            previousRow = currentRow;
            currentRow = nextRow;
        }

        LinkedList<Segment> delta = finishedSegments;
        if (IsTimedOut())
        {
            throw new CancelledException2();
        }
        recentSegments = new LinkedList<Segment>();
        finishedSegments = new LinkedList<Segment>();
        BitRow previousColumn = Bits.GetOutputColumn(0);
        BitRow currentColumn = Bits.GetOutputColumn(1);
        for (int y = 2; y < LineCount; y += Step)
        {
            BitRow nextColumn = Bits.GetOutputColumn(y);
            ClassifyEdges(y - 1, previousColumn, currentColumn, nextColumn, false);
            previousColumn = currentColumn;
            currentColumn = nextColumn;
        }
        LinkedList<Segment> epsilon = finishedSegments;
        if (IsTimedOut())
        {
            throw new CancelledException2();
        }
        SegmentsByLength = new Dictionary<int, LinkedList<Segment>>();
        AddByLength(delta);
        AddByLength(epsilon);

        LinkedList<Segment> theta = new LinkedList<Segment>();
        foreach (Segment k in delta)
        {
            k.ExtendChain(k.End, true, MinLength, ref theta, Tolerance);
        }
        // The extensions are kept only while they number fewer than twice the source segments,
        // e.g. 10 segments in delta accept at most 19 in theta; otherwise the whole batch is left
        // out of the index.
        if (theta.Count < 2 * delta.Count)
        {
            AddByLength(theta);
        }

        LinkedList<Segment> kappa = new LinkedList<Segment>();
        foreach (Segment l in epsilon)
        {
            l.ExtendChain(l.End, false, MinLength, ref kappa, Tolerance);
        }
        if (kappa.Count < 2 * epsilon.Count)
        {
            AddByLength(kappa);
        }
        if (IsTimedOut())
        {
            throw new CancelledException2();
        }

        return ResolvePaths(SegmentsByLength, false);
    }

    /// <summary>
    /// Groups segments by the length of End minus Start truncated to int, e.g. a length of 5.9 goes
    /// under key 5; segments sharing a key keep their insertion order.
    /// </summary>
    private void AddByLength(LinkedList<Segment> segments)
    {
        foreach (Segment line in segments)
        {
            Offset direction = line.End - line.Start;
            int k = (int)direction.Length;
            if (!SegmentsByLength.ContainsKey(k))
            {
                SegmentsByLength.Add(k, new LinkedList<Segment>());
            }
            SegmentsByLength[k].AddLast(line);
        }
    }

    
    /// <summary>
    /// Tries the straight lines through both segments' endpoints first, and only if that join fails
    /// traces the actual curves near both segments and retries with the traced lines and samples,
    /// skipping the retry when either trace gave no line.
    /// </summary>
    internal override void ConnectSegments(Segment first, Segment second)
    {
        LineEquation lineA;
        LineEquation lineB;
        GetLines(first, second, out lineA, out lineB);
        if (TryJoin(lineA, (FloatPoint)first.Start, (FloatPoint)first.End, lineB, (FloatPoint)second.Start, (FloatPoint)second.End))
        {
            return;
        }
        FloatPoint forwardA;
        FloatPoint backwardA;
        FloatPoint forwardB;
        FloatPoint backwardB;
        TraceLines(first, second, out lineA, out forwardA, out backwardA, out lineB, out forwardB, out backwardB);
        if (lineA != null && lineB != null)
        {
            TryJoin(lineA, forwardA, backwardA, lineB, forwardB, backwardB);
        }
    }

    /// <summary>
    /// Traces from each segment's midpoint across the segment; the outs stay null or empty when a
    /// sample is missing, and a failure on the first segment leaves the second untraced.
    /// </summary>
    private void TraceLines(Segment first, Segment second, out LineEquation lineA, out FloatPoint forwardA, out FloatPoint backwardA, out LineEquation lineB, out FloatPoint forwardB, out FloatPoint backwardB)
    {
        lineA = null;
        lineB = null;
        forwardA = backwardA = forwardB = backwardB = FloatPoint.Empty;
        PathTracer2 tracerA = new PathTracer2(Grid);
        GridPoint pt = first.GetMidPoint();
        Offset alpha = first.Start - first.End;
        // A horizontal segment is probed vertically and any other horizontally, toward -1 when
        // IsLeftSide is set and +1 otherwise.
        Offset dirA = alpha.IsHorizontal() ? new Offset(0, first.IsLeftSide ? -1 : 1) : new Offset(first.IsLeftSide ? -1 : 1, 0);
        tracerA.TraceCurve(pt, dirA, 3f, true);
        forwardA = tracerA.GetForwardSample();
        backwardA = tracerA.GetBackwardSample();
        if (forwardA.IsEmpty || backwardA.IsEmpty)
        {
            return;
        }
        // Subtracting the unit Start-minus-End vector moves the backward sample one unit in the
        // End-minus-Start direction.
        backwardA = backwardA - ((Direction2)alpha).Normalized;
        lineA = tracerA.GetCurveBounds();
        PathTracer2 tracerB = new PathTracer2(Grid);
        GridPoint pt2 = second.GetMidPoint();
        alpha = second.Start - second.End;
        Offset dirB = alpha.IsHorizontal() ? new Offset(0, second.IsLeftSide ? -1 : 1) : new Offset(second.IsLeftSide ? -1 : 1, 0);
        tracerB.TraceCurve(pt2, dirB, 3f, true);
        forwardB = tracerB.GetForwardSample();
        backwardB = tracerB.GetBackwardSample();
        if (forwardB.IsEmpty || backwardB.IsEmpty)
        {
            return;
        }
        backwardB = backwardB - ((Direction2)alpha).Normalized;
        lineB = tracerB.GetCurveBounds();
    }

    private void GetLines(Segment first, Segment second, out LineEquation lineA, out LineEquation lineB)
    {
        lineA = new LineEquation((FloatPoint)first.Start, (FloatPoint)first.End);
        lineB = new LineEquation((FloatPoint)second.Start, (FloatPoint)second.End);
    }

    private bool TryJoin(LineEquation lineA, FloatPoint startA, FloatPoint endA, LineEquation lineB, FloatPoint startB, FloatPoint endB)
    {
        FloatPoint crossing = lineA.Intersect(lineB);
        if (crossing.IsUndefined)
        {
            return false;
        }
        // The margin passed to IsInsideMargin is a quarter of LineCount plus PointCount, e.g. 400
        // and 600 give 250; a crossing it rejects ends the join.
        if (!Bits.IsInsideMargin((GridPoint)crossing, (LineCount + PointCount) / 4))
        {
            return false;
        }
        // Each arm's tip is the endpoint farther from the crossing; on a tie the end point is
        // chosen.
        FloatPoint farA = (startA - crossing).Length > (endA - crossing).Length ? startA : endA;
        FloatPoint farB = (startB - crossing).Length > (endB - crossing).Length ? startB : endB;
        Direction2 toA = farA - crossing;
        Direction2 toB = farB - crossing;
        // A positive cross product swaps the arms so TryExtendPath receives them in one turning
        // order, e.g. toA (1,0) and toB (0,1) give 1 and are swapped.
        if (toA.X * toB.Y - toA.Y * toB.X > 0f)
        {
            FloatPoint swap = farA;
            farA = farB;
            farB = swap;
        }
        // Completes a parallelogram: crossing (0,0), farA (0,5) and farB (10,0) give corner
        // (10,5).
        FloatPoint corner = farB + (farA - crossing);
        return TryExtendPath(crossing, farA, farB, corner);
    }

    internal override void ClassifyEdges(int x, BitRow before, BitRow row, BitRow after, bool flip)
    {
        bool lastPixel = row[1];
        for (int y = 2; y < row.Length - 1; y++)
        {
            bool nextPixel = row[y];
            bool bias = lastPixel ^ nextPixel;
            if (bias)
            {
                // The window is centred on the unset pixel of the changing pair, y-1 for an
                // off-to-on change and y for on-to-off; y is restored right after the reads.
                if (nextPixel)
                {
                    y--;
                }
                int b1 = before[y - 1] ? 1 : 0;
                int b2 = before[y] ? 1 : 0;
                int b3 = before[y + 1] ? 1 : 0;
                int c1 = row[y - 1] ? 1 : 0;
                int c3 = row[y + 1] ? 1 : 0;
                int q1 = after[y - 1] ? 1 : 0;
                int q2 = after[y] ? 1 : 0;
                int q3 = after[y + 1] ? 1 : 0;
                if (nextPixel)
                {
                    y++;
                }
                // Sobel-style weights: dx compares pixels after and before the centre along the
                // line, dy the following and preceding lines, middle ones counted twice. Example:
                // 1,0,0 in all three lines gives dx -4, dy 0, well above the threshold of 2.
                int dx = b3 + q3 - b1 - q1 + 2 * (c3 - c1);
                int dy = q1 + q3 - b1 - b3 + 2 * (q2 - b2);
                if (Math.Abs(dx) + Math.Abs(dy) >= 2)
                {
                    // Angle and point swap their axes between passes, so End.Y follows the scan
                    // line with flip and End.X without.
                    double theta = flip ? Math.Atan2(dy, dx) : Math.Atan2(dx, dy);
                    GridPoint point = flip ? new GridPoint(y, x) : new GridPoint(x, y);
                    int minDist = Int32.MaxValue;
                    Segment minLine = null;
                    // A MatchOffset of -1 means no match; among the rest the smallest offset wins,
                    // and ties keep the earlier segment.
                    foreach (Segment line in Segments)
                    {
                        int dist = line.MatchOffset(point, (float)theta, nextPixel, flip);
                        if (dist != -1 && dist < minDist)
                        {
                            minDist = dist;
                            minLine = line;
                        }
                    }
                    if (minLine != null)
                    {
                        minLine.Add(point, (float)theta);
                    }
                    else
                    {
                        // The new segment is already in Segments, so it is offered the recent
                        // retired segments and every open one, itself included.
                        Segment l = new Segment(point, (float)theta, nextPixel);
                        Segments.AddLast(l);
                        l.AddCandidates(recentSegments, flip, MinLength, Tolerance);
                        l.AddCandidates(Segments, flip, MinLength, Tolerance);
                    }
                }
            }
            lastPixel = nextPixel;
        }

        LinkedList<Segment> removedLines = new LinkedList<Segment>();
        foreach (Segment line in Segments)
        {
            // A segment is retired when its End lies more than 3 lines behind the scan position or
            // when the scan reaches line Height - 2 (with flip) or Width - 2 (without).
            if (flip && (x == Grid.Height - 2 || line.End.Y < x - 3) || !flip && (x == Grid.Width - 2 || line.End.X < x - 3))
            {
                removedLines.AddLast(line);
            }
        }

        foreach (Segment line2 in removedLines)
        {
            Segments.Remove(line2);

            // Only segments whose GetDelta exceeds MinLength survive retirement; each gets one
            // extra point one line past End at its average angle.
            if (line2.GetDelta(flip) > MinLength)
            {
                GridPoint p0 = line2.End;
                if (flip)
                {
                    p0.Y++;
                }
                else
                {
                    p0.X++;
                }
                line2.Add(p0, line2.AverageAngle);
                recentSegments.AddLast(line2);
                finishedSegments.AddLast(line2);
            }
        }

        LinkedList<Segment> removeLineDefinitively = new LinkedList<Segment>();

        if (recentSegments != null)
        {
            foreach (Segment line3 in recentSegments)
            {
                // Recent segments ending more than 25 lines back stop being offered as candidates.
                if (flip && x - line3.End.Y > 25 || !flip && x - line3.End.X > 25)
                {
                    removeLineDefinitively.AddLast(line3);
                }
            }
        }
        foreach (Segment line3 in removeLineDefinitively)
        {
            recentSegments.Remove(line3);
        }
    }
}
