/*
 * Finds four-cornered contours in a DitheredBitmap by growing edge segments and then pairing them.
 * Detect stores the bitmap, the tracer and the length limits, then calls CollectSegments, which
 * slides a three-line window over the columns and then over the rows. For each window ScanRow
 * computes a gradient at each bit transition, grows segments in activeSegments and moves finished
 * ones into segmentsByLength. BuildContours pairs long, roughly perpendicular segments whose ends
 * lie close together, and AddConnection turns each pair into a crossing point and three more
 * corners, which TryExtractContour passes to the tracer until it returns a Contour. Accepted
 * contours are returned as Annotation5 results, and Initialize resets all shared state at the
 * start of each CollectSegments call.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

internal class ContourTracer2
{
    internal int MinCount;
    internal bool CheckInterior = false;
    /// <summary>
    /// Scales the longer segment's length into the endpoint gap BuildContours tolerates; with
    /// lengths 40 and 50 and SizeFactor 0.5, some endpoint pair must be closer than 25.
    /// </summary>
    internal double SizeFactor;
    /// <summary>
    /// Endpoint distance below which BuildContours treats two segment ends as a shared corner.
    /// </summary>
    internal double NearDistance = 8;
    /// <summary>
    /// Caps how many contours BuildContours collects; every check requires a positive value, so the
    /// default -1 means no cap.
    /// </summary>
    internal int MaxContours = -1;
    /// <summary>
    /// Line stride of both passes in CollectSegments; the three-line window holds adjacent lines
    /// only when this is 1.
    /// </summary>
    protected int Step = 1;
    protected float MinRatio = 0.6f;
    protected float MaxRatio = 6;
    protected float AngleTolerance = 0.15f;
    /// <summary>
    /// A segment's truncated length must exceed this as well as MinLength before ScanRow bins it.
    /// </summary>
    protected int MinBinLength = 20;
    private int maxSteps;
    private float tolerance = 0.025f;
    protected int Height;
    protected int Width;
    protected int MinLength;
    protected int MaxLength;
    protected DitheredBitmap bitmap;
    protected Tracer tracer;
    private int generation = 0;
    /// <summary>
    /// Tick count compared with DateTime.Now.Ticks by IsTimedOut; 0 disables the limit.
    /// </summary>
    internal long deadline;

    protected EdgeSearcher searcher;
    /// <summary>
    /// Segments still growing in the current pass; ScanRow moves those that stop growing into
    /// segmentsByLength.
    /// </summary>
    internal LinkedList<Segment> activeSegments;
    /// <summary>
    /// Finished segments keyed by their Start-to-End distance truncated to int; BuildContours reads
    /// the keys longest first.
    /// </summary>
    internal Dictionary<int, LinkedList<Segment>> segmentsByLength;
    protected LinkedList<Contour> contours;

    public int MaxSteps
    {
        get { return maxSteps; }
        set { maxSteps = value; }
    }

    public float Tolerance
    {
        get { return tolerance; }
        set
        {
            tolerance = value;
        }
    }

    /// <summary>
    /// Counts AddConnection calls since the last Initialize.
    /// </summary>
    public int Generation
    {
        get { return generation; }
    }

    /// <summary>
    /// Only checked between the two scan passes in CollectSegments, so a pass that has started runs
    /// to its end.
    /// </summary>
    protected bool IsTimedOut()
    {
        if (deadline == 0)
            return false;

        if (deadline < DateTime.Now.Ticks)
            return true;

        return false;
    }

    /// <summary>
    /// MinLength and MaxLength are percentages of the smaller side in integer math, so a smaller
    /// side of 480 with c 10 and d 90 gives 48 and 432. Height takes the bitmap's Width and Width
    /// takes its Height, and those fields bound the column and row loops.
    /// </summary>
    public Annotation5[] Detect(DitheredBitmap a, Tracer b, int c, int d)
    {
        bitmap = a;
        tracer = b;
        Height = a.Width;
        Width = a.Height;
        int i = Height > Width ? Width : Height;
        MinLength = (i * c / 100);
        MaxLength = (i * d / 100);

        return CollectSegments();
    }

    protected void Initialize()
    {
        searcher = new EdgeSearcher(bitmap);
        activeSegments = new LinkedList<Segment>();
        segmentsByLength = new Dictionary<int, LinkedList<Segment>>();
        contours = new LinkedList<Contour>();
        generation = 0;
    }

    /// <summary>
    /// The column pass runs with e true and the row pass with e false; each window is centred on
    /// line i-1, so the first and last lines are never a centre. An EngineStateException is thrown
    /// if the deadline has passed after either pass.
    /// </summary>
    internal virtual Annotation5[] CollectSegments()
    {
        Initialize();

        BitSet a = bitmap.GetColumn(0);
        BitSet b = bitmap.GetColumn(1);
        for (int i = 2; i < Width; i += Step)
        {
            BitSet c = bitmap.GetColumn(i);
            ScanRow(i - 1, a, b, c, true);
            a = b;
            b = c;

        }

        if (IsTimedOut())
            throw (new EngineStateException());

        BitSet e = bitmap.GetRow(0);
        BitSet f = bitmap.GetRow(1);
        for (int i = 2; i < Height; i += Step)
        {
            BitSet g = bitmap.GetRow(i);
            ScanRow(i - 1, e, f, g, false);
            e = f;
            f = g;
        }

        if (IsTimedOut())
            throw (new EngineStateException());

        return BuildContours(segmentsByLength, true);
    }

    /// <summary>
    /// Keys are sorted in descending order, so the inner loop from i down to 0 pairs each segment
    /// only with bins of equal or greater length.
    /// </summary>
    internal virtual Annotation5[] BuildContours(Dictionary<int, LinkedList<Segment>> a, bool b)
    {
        System.Collections.ArrayList ix = new System.Collections.ArrayList();

        //sort lines by their length
        int[] cid = new int[a.Count];
        Dictionary<int, LinkedList<Segment>>.KeyCollection col = a.Keys;
        int[] def = cid;
        int doc = 0;
        col.CopyTo(def, doc);
        Array.Sort(cid);
        Array.Reverse(cid);

        int count = 0;
        for (int i = 0; i < cid.Length; i++)
        {
            if (MaxContours > 0 && contours.Count >= MaxContours)
                break;

            var key = cid[i];

            foreach (var line1 in a[key])
            {
                count++;
                // When b is false, count starts at 1, so only the first MinCount-1 segments in
                // longest-first order are paired; when b is true there is no such limit.
                if (!b && count >= MinCount)
                    continue;

                for (int cid2i = i; cid2i >= 0; cid2i--)
                {
                    if (MaxContours > 0 && contours.Count >= MaxContours)
                        break;
                    var key2 = cid[cid2i];
                    float lengthRatio;

                    // With key 40, a key2 of 100 gives 2.5 and passes, while 300 gives 7.5 and
                    // exceeds MaxRatio.
                    lengthRatio = (float)key2 / (float)key;

                    if (lengthRatio < MinRatio || lengthRatio > MaxRatio)
                        continue;

                    foreach (var line2 in a[key2])
                    {
                        FloatVector v1 = (FloatVector)(line1.End - line1.Start);
                        FloatVector v2 = (FloatVector)(line2.End - line2.Start);
                        // Keeps only pairs whose direction product, divided by both lengths, lies
                        // within AngleTolerance of 0, so near-parallel pairs are dropped.
                        if (!global::Tolerance.IsWithin(v1 * v2 / v1.Length / v2.Length, 0, AngleTolerance))
                            continue;


                        double a1 = ((line1.Start - line2.Start)).Length;
                        double b1 = ((line1.Start - line2.End)).Length;
                        double c1 = ((line1.End - line2.Start)).Length;
                        double d1 = ((line1.End - line2.End)).Length;

                        double vv1 = v1.Length;
                        double vv2 = v2.Length;
                        double maxVectorOffsetAllowed = SizeFactor;
                        // Uses the longer length, so for lengths 40 and 50 with SizeFactor 0.5 the
                        // limit is 25; a pair is skipped only when all four endpoint gaps reach
                        // it.
                        double mediumL = vv1 > vv2 ? vv1 * maxVectorOffsetAllowed : vv2 * maxVectorOffsetAllowed;

                        if (a1 >= mediumL && b1 >= mediumL && c1 >= mediumL && d1 >= mediumL)
                            continue;

                        // When two ends are near, other1 and other2 become the opposite, far ends
                        // of the two segments, and adjacentEnd1 is their midpoint; for example,
                        // near Starts select the two Ends. If no pair of ends is near, the Starts
                        // are used.
                        OptionalPoint notFound = OptionalPoint.Empty;
                        OptionalPoint adjacentEnd1 = notFound;
                        OptionalPoint other1 = notFound;
                        OptionalPoint other2 = notFound;

                        //find adjacent ends
                        if (a1 < NearDistance)
                        {
                            adjacentEnd1 = (line1.End + line2.End) / 2;
                            other1 = line1.End;
                            other2 = line2.End;
                        }
                        else if (b1 < NearDistance)
                        {
                            adjacentEnd1 = (line1.End + line2.Start) / 2;
                            other1 = line1.End;
                            other2 = line2.Start;
                        }
                        else if (c1 < NearDistance)
                        {
                            adjacentEnd1 = (line1.Start + line2.End) / 2;
                            other1 = line1.Start;
                            other2 = line2.End;
                        }
                        else
                        {
                            adjacentEnd1 = (line1.Start + line2.Start) / 2;
                            other1 = line1.Start;
                            other2 = line2.Start;
                        }

                        bool send = false;
                        // The interior test applies only when the longer segment is less than four
                        // times the shorter one; other pairs, and every pair when CheckInterior is
                        // off, are sent directly.
                        if (CheckInterior)
                        {
                            var length1 = (line1.End - line1.Start).Length;
                            var length2 = (line2.End - line2.Start).Length;
                            if (length1 < length2)
                            {
                                var tmp = length1;
                                length1 = length2;
                                length2 = tmp;
                            }

                            if (length1 / length2 < 4)
                            {
                                LineWalker _traj = new LineWalker(other1, other2);
                                int lengthTraj = 0;
                                int improcCount = 0;
                                while (!_traj.azpt())
                                {
                                    lengthTraj++;
                                    if (searcher.IsBlack(_traj.Current))
                                        improcCount++;
                                    _traj.azpu();
                                }

                                // The walk runs from other1 to other2; 12 black pixels out of 30
                                // steps give 0.4 and pass. If the walk takes no steps the ratio is
                                // NaN, both comparisons fail and the pair is not sent.
                                float imroc = (float)improcCount / (float)lengthTraj;
                                if ((imroc) > 0.2f & (imroc) < 0.9f)
                                    send = true;
                            }
                            else
                                send = true;
                        }
                        else
                            send = true;

                        if (send)
                        {
                            bool already = false;
                            // Skips the pair if an already found contour reports the shared corner
                            // through Contains, so one marker is not traced twice.
                            foreach (Contour existing in contours)
                            {
                                if (existing.Contains(adjacentEnd1))
                                {
                                    already = true;
                                    break;
                                }
                            }
                            if (!already)
                                AddConnection(line1, line2);
                        }

                        if (MaxContours > 0 && contours.Count >= MaxContours)
                            break;
                    }
                }
            }
        }

        // Each contour becomes an Annotation5 whose Label joins the contour's Values in order.
        if (contours != null)
            foreach (Contour contour in contours)
            {
                Annotation5 annotation = new Annotation5();

                annotation.Kind = ShapeKind.bkst;
                String label = "";
                if (contour.Values != null)
                    foreach (Value value in contour.Values)
                    {
                        label += value.ToString();
                    }
                annotation.Label = label;
                annotation.Highlight = System.Drawing.Color.Blue;

                // The outline visits BottomLeft, BottomRight, TopLeft, TopRight and returns to
                // BottomLeft, closing the polyline.
                annotation.Outline = new System.Drawing.Point[] { (System.Drawing.Point)contour.BottomLeft, (System.Drawing.Point)contour.BottomRight, (System.Drawing.Point)contour.TopLeft, (System.Drawing.Point)contour.TopRight, (System.Drawing.Point)contour.BottomLeft };

                // In GraphicsPath point types, 0 starts a figure and 1 adds a line, so the five
                // points form one polyline whose rounded bounds become Bounds.
                byte[] types = { 0, 1, 1, 1, 1 };
                GraphicsPath path = new GraphicsPath(
                      annotation.Outline
                    , types
                );

                annotation.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
                annotation.Scale = contour.Score;
                // Drops contours that score below 0.001 unless their label has at least two
                // characters.
                if (contour.Score < 0.001f && annotation.Label.Length < 2)
                    continue;
                ix.Add(annotation);
            }

        return (Annotation5[])ix.ToArray(typeof(Annotation5));
    }

    /// <summary>
    /// Turns two segments into corner guesses: for each segment a ContourWalker starts at its
    /// midpoint and moves across it, yielding end points and a fitted Line. Any invalid end point
    /// or an unset crossing ends the call without adding a contour.
    /// </summary>
    internal virtual void AddConnection(Segment a, Segment b)
    {
        int newGeneration = generation + 1;
        generation = newGeneration;

        ContourWalker charr = new ContourWalker(searcher);

        var lineGetPath = a.GetMidpoint();
        GridVector edge1Diff = a.Start - a.End;
        // The walk axis is perpendicular to the segment's dominant direction, a vertical unit step
        // for a mostly horizontal segment, with its sign chosen by Rising.
        GridVector charrDirectionAxis = edge1Diff.IsHorizontalDominant() ? new GridVector(0, a.Rising ? -1 : 1) : new GridVector(a.Rising ? -1 : 1, 0);
        charr.aztk(lineGetPath, charrDirectionAxis, 3f, true);

        FloatPoint charrFirst = charr.aztm(0);
        FloatPoint charrLast = charr.azto(0);
        // Shifts the last point one unit along End minus Start, because edge1Diff is Start minus
        // End.
        charrLast -= ((FloatVector)edge1Diff).Normalized;
        if (charrFirst.IsInvalid || charrLast.IsInvalid)
            return;

        Line edgeLine1 = charr.aztp();

        ContourWalker charr2 = new ContourWalker(searcher);

        var line2GetPath = b.GetMidpoint();
        GridVector edge2Diff = b.Start - b.End;
        GridVector charr2Direction = edge2Diff.IsHorizontalDominant() ? new GridVector(0, b.Rising ? -1 : 1) : new GridVector(b.Rising ? -1 : 1, 0);
        charr2.aztk(line2GetPath, charr2Direction, 3f, true);

        FloatPoint charr2First = charr2.aztm(0);
        FloatPoint charr2Last = charr2.azto(0);
        if (charr2First.IsInvalid || charr2Last.IsInvalid)
            return;
        charr2Last -= ((FloatVector)edge2Diff).Normalized;

        Line edgeLine2 = charr2.aztp();

        FloatPoint crossing = edgeLine1.bamp(edgeLine2);
        if (crossing.IsUnset)
            return;

        // Each outer corner is whichever walker end lies farther from the crossing.
        FloatPoint ceil1 = (charrFirst - crossing).Length > (charrLast - crossing).Length ? charrFirst : charrLast;
        FloatPoint ceil2 = (charr2First - crossing).Length > (charr2Last - crossing).Length ? charr2First : charr2Last;

        FloatVector n1 = ceil1 - crossing;
        FloatVector n2 = ceil2 - crossing;

        // Orders the corners by the sign of the 2D cross product: with crossing (0,0), ceil1
        // (10,0) and ceil2 (0,10) the value is 100, so the two swap.
        if (n1.X * n2.Y - n1.Y * n2.X > 0f)
        {
            var tmp = ceil1;
            ceil1 = ceil2;
            ceil2 = tmp;
        }

        // Completes the parallelogram; in the swapped example, (10,0) plus (0,10) gives the fourth
        // corner (10,10).
        FloatPoint vector1 = ceil2 + (ceil1 - crossing);

        TryExtractContour(crossing, ceil1, ceil2, vector1);
    }

    /// <summary>
    /// Attempts at most MaxSteps+1 corner sets, each one pushed further out from the fixed corner
    /// a, and stores the first Contour the tracer returns. A negative MaxSteps makes no attempt,
    /// and the default 0 tries only the exact corners.
    /// </summary>
    protected virtual bool TryExtractContour(FloatPoint a, FloatPoint b, FloatPoint c, FloatPoint d)
    {
        FloatVector transposeB = b - a;

        float length = (transposeB).Length * Tolerance;

        transposeB = b - a;
        FloatVector transposeC = c - a;
        for (int i = 0; i <= MaxSteps; i++)
        {
            // Both offsets use a step taken from the b side; for a b-to-a distance of 80 and
            // Tolerance 0.025, the corners move 0, 2, 4 and so on pixels per step.
            var sh = (transposeB).Normalized * length * (float)i;
            var sc = (transposeC).Normalized * length * (float)i;

            var u1 = a;
            var u2 = b + sh;
            var u3 = c + sc;
            var u4 = d + (sh + sc);

            Contour found = tracer.azgq(u1, u2, u3, u4);

            if (found == null)
                continue;
            contours.AddLast(found);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The middle line c is scanned against its neighbours b and d, and a is its line index. A
    /// segment is only attached when its polarity and angle fit; segments that have stopped growing
    /// are then retired.
    /// </summary>
    internal virtual void ScanRow(int a, BitSet b, BitSet c, BitSet d, bool e)
    {
        bool prev = c[1];
        //check lines
        for (int i = 2; i < c.Length - 1; i++)
        {
            bool cur = c[i];
            if (prev ^ cur)
            {
                // Moves i so the gradient is computed at the false bit beside the transition,
                // whether the bits go false-to-true or true-to-false.
                if (cur) i--;
                int c1 = b[i - 1] ? 1 : 0;
                int stn = b[i] ? 1 : 0;
                int nextnx = b[i + 1] ? 1 : 0;
                int left = c[i - 1] ? 1 : 0;
                int onel = c[i + 1] ? 1 : 0;
                int up = d[i - 1] ? 1 : 0;
                int up2 = d[i] ? 1 : 0;
                int up3 = d[i + 1] ? 1 : 0;
                if (cur) i++; else i--;

                // This is the 3x3 Sobel gradient: dx runs along the line and dy runs across the b,
                // c and d lines.
                int dx = nextnx + up3 - c1 - up + 2 * (onel - left);
                int dy = up + up3 - c1 - nextnx + 2 * (up2 - stn);

                // Requires an L1 gradient magnitude of at least 2; dx 2 with dy 0 passes, while dx
                // 1 with dy 0 is skipped.
                if ((dx > 0 ? dx : -dx) + (dy > 0 ? dy : -dy) >= 2)
                {
                    // Swaps the arguments in the row pass so the angle stays in the same X/Y frame
                    // as the point built below.
                    double rot = e ? System.Math.Atan2(dy, dx) : System.Math.Atan2(dx, dy);

                    // After the index adjustments, i now names the true bit of the transition.
                    var point = e ? new OptionalPoint(i, a) : new OptionalPoint(a, i);

                    int minLength = int.MaxValue;
                    Segment found = null;
                    // Picks the active segment with the smallest cross-axis offset among those
                    // that accept the point.
                    foreach (Segment segment in activeSegments)
                    {
                        int length = segment.GetMatchDistance(point, (float)rot, cur, e);
                        if (length != -1 && length < minLength)
                        {
                            minLength = length;
                            found = segment;
                        }
                    }

                    //attach to line
                    if (found != null)
                        found.Add(point, (float)rot);
                    else
                        activeSegments.AddLast(new Segment(point, (float)rot, cur));
                }
                // Undoes the earlier decrement for true-to-false transitions, so the loop resumes
                // after the transition.
                if (!cur) i++;
            }
            prev = cur;
        }

        LinkedList<Segment> searchResult = new LinkedList<Segment>();
        // A segment is retired when its End lags more than 3 lines behind a along the scan axis,
        // or when a is the last centre line.
        foreach (Segment segment in activeSegments)
            if ((e && (a == searcher.Height - 2 || segment.End.Y < a - 3)) ||
                (!e && (a == searcher.Width - 2 || segment.End.X < a - 3)))
                searchResult.AddLast(segment);

        //attach to dict, delete from searching
        foreach (Segment _searched in searchResult)
        {
            activeSegments.Remove(_searched);

            // A segment from (10,5) to (13,45) has a length of about 40.1, so it goes into bin 40
            // if that lies within the limits.
            int len = (int)((_searched.End - _searched.Start).Length);

            if (len > MinBinLength && len > MinLength && len < MaxLength)
            {
                if (!segmentsByLength.ContainsKey(len))
                    segmentsByLength.Add(len, new LinkedList<Segment>());
                segmentsByLength[len].AddLast(_searched);
            }
        }
    }

    /// <summary>
    /// An edge segment grown point by point during one scan pass, with a running mean angle and a
    /// fixed polarity.
    /// </summary>
    internal class Segment
    {
        public OptionalPoint Start;
        public OptionalPoint End;

        /// <summary>
        /// Angle is angleSum divided by count, and Add unwraps each new angle before summing, so
        /// Angle can move outside the range from -pi to pi.
        /// </summary>
        public float angleSum;
        public float Angle;

        /// <summary>
        /// Rising holds the polarity of the transition that created the segment; only transitions
        /// of the same polarity extend it.
        /// </summary>
        public bool Rising;

        /// <summary>
        /// The list holds only points added after the first one; the two-point constructor leaves
        /// both lists null.
        /// </summary>
        LinkedList<OptionalPoint> points;
        LinkedList<Segment> links;

        int count;
        public Segment(OptionalPoint a, OptionalPoint b)
        {
            Start = a;
            End = b;
        }
        public Segment(OptionalPoint a, float b, bool c)
        {
            Start = End = a;
            angleSum = Angle = b;
            count = 1;
            Rising = c;
            points = new LinkedList<OptionalPoint>();
            links = new LinkedList<Segment>();
        }
        /// <summary>
        /// Returns the cross-axis offset or -1. For an End of (10,20) and a point at (11,21) with d
        /// true, the step ahead is 1 and the offset is 1. Angles of 3.1 and -3.1 differ by 6.2,
        /// which wraps to about 0.08, well under 0.8.
        /// </summary>
        public int GetMatchDistance(OptionalPoint a, float b, bool c, bool d)
        {
            if (Rising != c)
                return -1;
            int diff = d ? a.Y - End.Y : a.X - End.X;
            if (diff <= 0)
                return -1;
            int distance = Math.Abs(d ? a.X - End.X : a.Y - End.Y);
            if (distance >= 3)
                return -1;
            float angleDiff = Math.Abs(Angle - b);
            if (angleDiff > (float)Math.PI)
                angleDiff = (float)(2 * Math.PI) - angleDiff;
            if (angleDiff < 0.8f)
                return distance;
            return -1;
        }
        /// <summary>
        /// With Angle 3.0 and a new angle of -3.0, delta 6.0 exceeds pi, so the new angle becomes
        /// about 3.28 and the mean becomes about 3.14.
        /// </summary>
        public void Add(OptionalPoint p, float angle)
        {
            float delta = Angle - angle;
            //bring them to one "circle"
            if (delta > (float)Math.PI)
                angle += (float)(2 * Math.PI);
            else if (delta < -(float)Math.PI)
                angle -= (float)(2 * Math.PI);
            angleSum += angle;
            count++;
            Angle = angleSum / count;

            End = p;
            points.AddLast(p);
        }

        /// <summary>
        /// Returns the signed extent along Y when isHorizontal is true and along X otherwise.
        /// </summary>
        public int Length(bool isHorizontal)
        {
            if (!isHorizontal)
                return End.X - Start.X;
            return End.Y - Start.Y;
        }
        public float GetLength()
        {
            return (float)(End - Start).Length;
        }

        public void Link(Segment a)
        {
            links.AddLast(a);
        }

        public LinkedList<Segment> GetLinked()
        {
            return links;
        }

        public void LinkAll(LinkedList<Segment> a, bool dir, int minLength, double minDir)
        {
            foreach (var item in a)
            {
                if (GetJoinDistance(item, dir, minLength, minDir) == -1)
                    continue;
                Link(item);
            }
        }

        /// <summary>
        /// Returns the cross-axis gap between a's End and this segment's Start, or -1 when a is
        /// shorter than d along the axis, the gap is not below e, or the two directions are not
        /// nearly parallel. The parallel test runs only when this segment has a positive axis
        /// length.
        /// </summary>
        public int GetJoinDistance(Segment a, bool b, int d, double e)
        {
            int dir = a.Length(b);
            if (d > dir)
                return -1;
            bool f;
            int dlt2 = b ? a.End.X - Start.X : a.End.Y - Start.Y;
            if (dlt2 < 0)
                dlt2 = -dlt2;

            int length = Length(b);
            f = dlt2 < e;
            if (length > 0 && f)
            {
                FloatVector v1 = (FloatVector)(End - Start);
                FloatVector v2 = (FloatVector)(a.End - a.Start);
                if (!global::Tolerance.IsWithin((v1 * v2) / v1.Length / v2.Length, 1, 0.2f))
                    f = false;
            }
            if (f)
                return dlt2;
            return -1;
        }


        /// <summary>
        /// Follows the linked segment with the smallest join distance, appends a new segment from
        /// its Start to dt into retSeg, then repeats from that segment until none qualifies.
        /// </summary>
        public void Extend(OptionalPoint dt, bool dir, int minLength, ref LinkedList<Segment> retSeg, double minDir)
        {
            Segment bAdd = null;
            int bLen = int.MaxValue;
            foreach (Segment item in links)
            {
                int z = GetJoinDistance(item, dir, minLength, minDir);
                if (z == -1 || z >= bLen)
                    continue;
                bLen = z;
                bAdd = item;
            }
            if (bLen == int.MaxValue)
                return;

            Segment dts = new Segment(bAdd.Start, dt);
            retSeg.AddLast(dts);
            bAdd.Extend(dt, dir, minLength, ref retSeg, minDir);
        }

        /// <summary>
        /// With stored points, returns the element reached after Count/2 MoveNext calls, so 5
        /// points give the second stored point. The outer loop returns on its first pass. With no
        /// point list, or an empty one, it returns the middle of Start and End.
        /// </summary>
        public OptionalPoint GetMidpoint()
        {
            var list = points;
            if (list != null)
            {
                int total = points.Count;
                for (int k = 0; k < total; k++)
                {
                    var enm = points.GetEnumerator();

                    for (int i = 0; i < points.Count / 2; i++)
                        enm.MoveNext();

                    return enm.Current;
                }
            }

            return (Start + End) / 2;
        }

        public override string ToString() => Start.ToString() + " " + End.ToString();
    }
}
