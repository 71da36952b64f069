/*
 * Finds groups of parallel, similar-length line segments in a bit matrix and reports each group as
 * an orange quadrilateral divided into stripe regions. BuildShapes smooths the matrix into
 * segments bucketed by direction and takes each seed segment in turn. It gathers the similar
 * segments from the seed's own bucket and the neighbouring buckets, groups those linked by a
 * traced edge, and aligns each group to its last member. Between consecutive members, TraceStripes
 * walks the later segment and cuts a stripe wherever FollowEdge finds an edge reaching the earlier
 * one. TryAddRegion and SplitRegion recurse when a shorter segment divides a stripe. Used segments
 * are nulled in the shared buckets so later seeds skip them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

partial class RegionAnnotator : ShapeProvider
{
  private BitmapAnalyzer analyzer;
  /// <summary>
  /// One list of segments per direction bucket, as returned by PathSmoother.Smooth; used entries
  /// are set to null instead of removed, so list counts and loop indices stay stable.
  /// </summary>
  private ArrayList[] segmentsByDirection;
  private ArrayList results;
  private int minLength = 5;
  private int maxIterations = 5000;
  private int maxGap = 20;
  private int searchRange = 50;
  /// <summary>
  /// Consecutive overlapping pixels FollowEdge needs before it tolerates gaps or sidesteps.
  /// </summary>
  private int minHits = 10;
  private bool useOutline = true;
  /// <summary>
  /// How many buckets on each side of a seed's own bucket are searched for companions; indices
  /// wrap, so with 1 the first bucket also searches the last.
  /// </summary>
  private int neighborRange = 1;

  public override Token GetIterator()
  {
    return Token.RegionGroup;
  }

  protected override DecodeResult[] BuildShapes()
  {
    // The analyzer is kept in a field because FollowEdge tests pixels through it during the whole
    // run.
    this.analyzer = new BitmapAnalyzer(BitMatrix);
    PathSmoother smoother = new PathSmoother(this.BitMatrix);
    this.segmentsByDirection = smoother.Smooth(this.minLength, this.maxIterations, this.maxGap, this.searchRange, true, false);
    this.results = new ArrayList();
    for (int index1 = 0; index1 < this.segmentsByDirection.Length; ++index1)
    {
      for (int index2 = 0; index2 < this.segmentsByDirection[index1].Count; ++index2)
      {
        // Null marks a segment already consumed by an earlier group, so it is never used as a seed
        // again.
        if (this.segmentsByDirection[index1][index2] != null)
        {
          Segment3 segment = (Segment3) this.segmentsByDirection[index1][index2];
          ArrayList arrayList1 = new ArrayList();
          arrayList1.Add(segment);
          for (int index3 = -this.neighborRange; index3 <= this.neighborRange; ++index3)
          {
            // The bucket count is added before the modulo so negative offsets wrap; with 8
            // buckets, bucket 0 visits 7, 0 and 1.
            int index4 = (index1 + index3 + this.segmentsByDirection.Length) % this.segmentsByDirection.Length;
            for (int index5 = 0; index5 < this.segmentsByDirection[index4].Count; ++index5)
            {
              if (this.segmentsByDirection[index4][index5] != null && this.segmentsByDirection[index4][index5] != segment)
                arrayList1.Add(this.segmentsByDirection[index4][index5]);
            }
          }
          arrayList1.Sort();
          // Tolerance is 10% of the seed length, but above maxGap it grows slowly: with maxGap 20
          // and length 300, 30 becomes 19.4 + 9 = 28.4.
          float num2 = segment.Length * 0.1f;
          if (num2 > maxGap)
            num2 = maxGap * 0.97f + segment.Length * 0.03f;
          ArrayList arrayList2 = new ArrayList();
          ArrayList arrayList3 = new ArrayList();
          for (int index3 = 0; index3 < arrayList1.Count; ++index3)
          {
            Segment3 other = (Segment3) arrayList1[index3];
            // Companions must start near the seed in X (within 60% of the tolerance) and match its
            // length; the seed itself always passes, so more than one match is needed for a real
            // companion. Non-matching segments become divider candidates for the stripes.
            if (VectorMath.IsWithin(segment.Start.X, other.Start.X, num2 * 0.6f) && VectorMath.IsWithin(segment.Length, other.Length, num2))
              arrayList2.Add(other);
            else
              arrayList3.Add(other);
          }
          if (arrayList2.Count > 1)
          {
            foreach (ArrayList group in this.GroupSegments(arrayList2))
            {
              if (group.Count > 1)
              {
                // Every member becomes a parallel copy of the last one, so the offset between
                // neighbours is a pure shift along its wall.
                this.AlignGroup(group);
                ArrayList arrayList4 = new ArrayList();
                for (int index3 = 1; index3 < group.Count; ++index3)
                {
                  Segment3 previous = (Segment3) group[index3 - 1];
                  Segment3 next = (Segment3) group[index3];
                  int top = previous.Start.Y;
                  int bottom = next.Start.Y;
                  ArrayList arrayList5 = new ArrayList();
                  ArrayList arrayList6 = new ArrayList();
                  // Candidates whose start lies between the two members' start rows go to this
                  // pair only; arrayList3 keeps the rest for later pairs.
                  foreach (Segment3 candidate in arrayList3)
                  {
                    if (candidate.Start.Y >= top && candidate.Start.Y <= bottom)
                      arrayList5.Add(candidate);
                    else
                      arrayList6.Add(candidate);
                  }
                  arrayList3 = arrayList6;
                  ArrayList points = new ArrayList();
                  ArrayList arrayList7 = new ArrayList();
                  // The offset from next to previous, measured at their ends, is the direction and
                  // length every stripe must span.
                  this.TraceStripes(next, previous.End - next.End, arrayList5, points, arrayList7);
                  arrayList4.Add(points);
                  // Nulling group members and consumed dividers in the buckets stops later seeds
                  // from reporting them again.
                  this.RemoveSegments(this.segmentsByDirection, group);
                  this.RemoveSegments(this.segmentsByDirection, arrayList7);
                }
                Segment3 first = (Segment3) group[0];
                Segment3 last = (Segment3) group[group.Count - 1];
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                foreach (ArrayList stripe in arrayList4)
                  stringBuilder.AppendFormat(ResourceStrings.DecodeString("", 61373), stripe.Count);
                DecodeResult result = new DecodeResult();
                result.Text = ResourceStrings.DecodeString("", 63466) + stringBuilder?.ToString();
                // The outline runs first.Start, first.End, last.End, last.Start and closes back on
                // first.Start.
                result.Points = new Point[5]
                {
                  (Point) first.Start,
                  (Point) first.End,
                  (Point) last.End,
                  (Point) last.Start,
                  (Point) first.Start
                };
                result.Regions = arrayList4;
                result.Color = Color.Orange;
                // Path point types: 0 starts the figure, and 1 draws a line to each following
                // point.
                byte[] types = new byte[5]
                {
                  0,
                  1,
                  1,
                  1,
                  1
                };
                // Bounds are the rounded bounding box of that closed outline.
                using (GraphicsPath path = new GraphicsPath(result.Points, types))
                  result.Bounds = Rectangle.Round(path.GetBounds());
                this.results.Add(result);
              }
            }
          }
        }
      }
    }
    return (DecodeResult[]) this.results.ToArray(typeof (DecodeResult));
  }

  private void RemoveSegments(ArrayList[] buckets, ArrayList segments)
  {
    // Entries are nulled, not removed, so BuildShapes' index loops over the same lists stay valid;
    // any entry matching a listed segment is cleared.
    for (int index1 = 0; index1 < buckets.Length; ++index1)
    {
      for (int index2 = 0; index2 < buckets[index1].Count; ++index2)
      {
        if (buckets[index1][index2] != null)
        {
          foreach (Segment3 segment in segments)
          {
            if (segment == buckets[index1][index2])
              buckets[index1][index2] = null;
          }
        }
      }
    }
  }

  /// <summary>
  /// Splits segments, sorted from the top down, into groups: a segment joins the group of the
  /// one before it when an edge runs from its start to that segment (IsConnected, walking along
  /// its wall towards it); otherwise it starts a new group.
  /// </summary>
  private ArrayList GroupSegments(ArrayList segments)
  {
    ArrayList groups = new ArrayList();
    ArrayList current = null;
    Segment3 previous = null;
    foreach (Segment3 segment in segments)
    {
      if (previous != null)
      {
        // The wall is flipped when it points away from the previous segment, so the connection
        // search walks towards it.
        Direction2 wall = segment.GetWall();
        if (wall * (Direction2) (previous.Start - segment.Start) < 0f)
          wall = -wall;
        if (!this.IsConnected(previous, segment, wall))
          current = null;
      }
      if (current == null)
      {
        current = new ArrayList();
        groups.Add(current);
      }
      current.Add(segment);
      previous = segment;
    }
    return groups;
  }

  private void AlignGroup(ArrayList group)
  {
    // The last member is the reference; every member, that one included, is rebuilt from the
    // reference's start and end shifted along its wall.
    Segment3 reference = (Segment3) group[group.Count - 1];
    Direction2 wall = reference.GetWall();
    for (int index = 0; index < group.Count; ++index)
      this.ProjectOnto(reference, (Segment3) group[index], wall);
  }

  private void ProjectOnto(Segment3 reference, Segment3 target, Direction2 wall)
  {
    // The target takes the reference's direction and length, shifted along wall by the value
    // reference.SideOf gives for the target's start; its own end is discarded.
    float f = reference.SideOf(target.Start);
    target.Start = (GridPoint) ((FloatPoint) reference.Start + wall * f);
    target.End = (GridPoint) ((FloatPoint) reference.End + wall * f);
  }

  private bool IsConnected(Segment3 reference, Segment3 segment, Direction2 direction)
  {
    // Points within f of the segment's start along its axis each become the origin of an edge
    // traced along direction, which must cover the value reference.SideOf gives there. f is 2% of
    // the length but at least 5: 5 for length 100, 8 for length 400.
    Direction2 axis = (Direction2) (segment.End - segment.Start);
    axis = axis.Normalized;
    LineStepper stepper = new LineStepper((FloatPoint) segment.Start, direction);
    float f = segment.Length * 0.02f;
    if (f < 5f)
      f = 5f;
    LineStepper walker = new LineStepper((GridPoint) ((FloatPoint) segment.Start - axis * f), (GridPoint) ((FloatPoint) segment.Start + axis * f));
    while (!walker.IsDone())
    {
      stepper.Reset(walker.Current);
      if (this.FollowEdge(stepper, (int) reference.SideOf(walker.Current)))
        return true;
      walker.Advance();
    }
    return false;
  }

  /// <summary>
  /// Walks the segment from start to end, probing along offset at each point. A stripe boundary
  /// needs more than 10 steps since the last one, an edge reaching the full offset length, and
  /// TryAddRegion's acceptance. The remainder after the last boundary goes to TryAddRegion without
  /// an edge test, unless it is 10 steps or fewer.
  /// </summary>
  private void TraceStripes(Segment3 segment, Offset offset, ArrayList candidates, ArrayList regions, ArrayList consumed)
  {
    int length = (int) offset.Length;
    LineStepper probe = new LineStepper((FloatPoint) segment.Start, (Direction2) offset);
    LineStepper walker = new LineStepper(segment.Start, segment.End);
    GridPoint stripeStart = segment.Start;
    int num = 0;
    while (!walker.IsDone())
    {
      probe.Reset(walker.Current);
      if (num > 10 && this.FollowEdge(probe, length) && this.TryAddRegion(stripeStart, walker.Current, offset, candidates, regions, consumed))
      {
        num = 0;
        stripeStart = walker.Current;
      }
      walker.Advance();
      ++num;
    }
    if (num <= 10)
      return;
    this.TryAddRegion(stripeStart, walker.Current, offset, candidates, regions, consumed);
  }

  private bool TryAddRegion(GridPoint start, GridPoint end, Offset offset, ArrayList candidates, ArrayList regions, ArrayList consumed)
  {
    Offset span = end - start;
    float spanLength = span.Length;
    float num1 = offset.Length / spanLength;
    float num2 = 3f;
    // Thin slivers are refused: offset 90 over a span of 15 gives ratio 6 > 3 with a span under
    // 20.
    if (num1 > num2 && spanLength < 20f)
      return false;
    int startX = start.X;
    int endX = end.X;
    ArrayList arrayList1 = new ArrayList();
    ArrayList arrayList2 = new ArrayList();
    bool flag1 = true;
    for (int index = 0; index < candidates.Count; ++index)
    {
      if (candidates[index] != null)
      {
        Segment3 segment = (Segment3) candidates[index];
        // Only candidates overlapping the X range, with 10 pixels of slack at each side, are
        // considered.
        if (segment.End.X - 10 >= startX && segment.Start.X + 10 <= endX)
        {
          // If endX lies more than 10 pixels inside both ends of a candidate, the boundary would
          // cut it, so the whole stripe is refused.
          if (segment.Start.X + 10 < endX && endX < segment.End.X - 10)
            flag1 = false;
          // Candidates ending within 10 pixels of endX are dividers that split the stripe; the
          // others stay candidates for the sub-stripes.
          if (VectorMath.IsWithinInt(endX, segment.End.X, 10))
            arrayList2.Add(segment);
          else
            arrayList1.Add(segment);
        }
      }
    }
    if (!flag1)
      return false;
    // Without dividers the stripe is one closed quadrilateral: start, start+offset, end+offset,
    // end.
    if (arrayList2.Count == 0)
      regions.Add(new Point[5]
      {
        (Point) start,
        (Point) (start + offset),
        (Point) (end + offset),
        (Point) end,
        (Point) start
      });
    else
      this.SplitRegion(new Segment3(start, end, 0.0f), offset, arrayList2, arrayList1, regions, consumed);
    return true;
  }

  /// <summary>
  /// Cuts the stripe at each divider, from last to first: each one is aligned onto the current
  /// line, marked consumed, and the part before it traced again. The final TraceStripes covers the
  /// rest of the original offset past the last divider. TraceStripes, TryAddRegion and SplitRegion
  /// call one another recursively.
  /// </summary>
  private void SplitRegion(Segment3 segment, Offset offset, ArrayList dividers, ArrayList candidates, ArrayList regions, ArrayList consumed)
  {
    Segment3 current = segment;
    Direction2 wall = segment.GetWall();
    for (int index = dividers.Count - 1; index >= 0; --index)
    {
      Segment3 divider = (Segment3) dividers[index];
      this.ProjectOnto(current, divider, wall);
      consumed.Add(divider);
      this.TraceStripes(current, divider.End - current.End, candidates, regions, consumed);
      current = divider;
    }
    this.TraceStripes(current, offset - (current.End - segment.End), candidates, regions, consumed);
  }

  /// <summary>
  /// The first pass needs minHits overlapping pixels right after the origin. The second pass
  /// continues towards length hits, stepping one unit sideways when the pixel ahead is empty, and
  /// stops once net sidesteps exceed a tenth of length. Empty pixels with no overlap beside them
  /// add no hit, but the walk goes on.
  /// </summary>
  private bool FollowEdge(LineStepper stepper, int length)
  {
    int hits = 0;
    stepper.Advance();
    while (this.analyzer.Contains(stepper.Current) && this.analyzer.Overlaps(stepper.Current) && hits < this.minHits)
    {
      stepper.Advance();
      ++hits;
    }
    if (hits < this.minHits)
      return false;
    int drift = 0;
    int tolerance = length / 10;
    Direction2 side = stepper.Direction.Perpendicular.Normalized;
    Direction2 otherSide = new Direction2(-side.X, -side.Y);
    while (this.analyzer.Contains(stepper.Current) && hits < length && drift >= -tolerance && drift <= tolerance)
    {
      if (this.analyzer.Overlaps(stepper.Current))
      {
        ++hits;
      }
      else if (this.analyzer.Overlaps((GridPoint) (stepper.SubpixelCenter + side)))
      {
        ++hits;
        stepper.Reset((GridPoint) (stepper.SubpixelCenter + side));
        --drift;
      }
      else if (this.analyzer.Overlaps((GridPoint) (stepper.SubpixelCenter + otherSide)))
      {
        ++hits;
        stepper.Reset((GridPoint) (stepper.SubpixelCenter + otherSide));
        ++drift;
      }
      stepper.Advance();
    }
    // For length 100 the drift tolerance is 10, and success needs more than 90 hits, with the
    // first pass's hits included.
    return hits > length * 9 / 10;
  }

  /// <summary>
  /// These settings are read by BuildShapes each time it runs.
  /// </summary>
  public int MinLength
  {
    get
    {
      return this.minLength;
    }
    set
    {
      this.minLength = value;
    }
  }

  public int MaxIterations
  {
    get
    {
      return this.maxIterations;
    }
    set
    {
      this.maxIterations = value;
    }
  }

  public int MaxGap
  {
    get
    {
      return this.maxGap;
    }
    set
    {
      this.maxGap = value;
    }
  }

  public int SearchRange
  {
    get
    {
      return this.searchRange;
    }
    set
    {
      this.searchRange = value;
    }
  }

  public bool UseOutline
  {
    get
    {
      return this.useOutline;
    }
    set
    {
      this.useOutline = value;
    }
  }
}
