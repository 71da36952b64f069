/*
 * Turns traced LineCandidates into straight segments grouped by direction and joins segments that
 * continue one another. Build gets candidates from Trace, which runs Tracer2.azug on the bitmap
 * with the tolerance. It sorts the resulting segments into 26 angle buckets and repeatedly merges
 * each segment with a partner found by FindMergePartner in the same or a neighbouring bucket.
 * Finally it drops segments that are too short or whose merged gaps are too large for their
 * length. Build sets maxGap and buckets, which FindMergePartner reads, so FindMergePartner only
 * works during or after Build.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal class TrackBuilder
{
  private DitheredBitmap bitmap;
  private int maxGap;
  private ArrayList[] buckets;
  private int nextIndex;

  public float Tolerance
  {
      get
      {
          return this.tolerance;
      }
      set
      {
          this.tolerance = value;
      }
  }

  /// <summary>
  /// The default of 0.1 reaches Tracer2 through Trace. The heading check in FindMergePartner uses
  /// its own literal 0.1f.
  /// </summary>
  private float tolerance = 0.1f;
  /// <summary>
  /// A range of 1 searches the segment's own bucket plus one on each side.
  /// </summary>
  private int neighbourRange = 1;

  public TrackBuilder(DitheredBitmap a)
  {
    this.bitmap = a;
  }

  public LinkedList<LineCandidate> Trace(int a, int b, bool c, bool d)
  {
    Tracer2 tracer = new Tracer2(a, b, d, c, this.tolerance);
    return tracer.azug(this.bitmap);
  }

  public ArrayList[] Build(int a, int b, int c, int d, bool e, bool f)
  {
    this.maxGap = c;
    LinkedList<LineCandidate> linkedList = this.Trace(a, b, e, f);
    float num1 = 3.1415927f;
    // round(8π) = 25, plus one gives 26 buckets, because angle * 4 rounded can itself reach 25.
    double num2 = (double) (float) System.Math.Round((double) num1 * 2.0 * 4.0) + 1.0;
    this.buckets = new ArrayList[(int) num2];
    for (int index = 0; index < this.buckets.Length; ++index)
      this.buckets[index] = new ArrayList();
    foreach (LineCandidate candidate in linkedList)
    {
      OptionalPoint start = (OptionalPoint) candidate.StartPoint;
      OptionalPoint end = (OptionalPoint) candidate.EndPoint;
      GridVector direction = end - start;
      float num3 = direction.Angle;
      // Negative angles are shifted into [0, 2π), so the bucket index is never negative.
      if ((double) num3 < 0.0)
        num3 += num1 * 2f;
      // Each bucket spans about a quarter radian: an angle of π/2 ≈ 1.571 gives round(6.28), so it
      // lands in bucket 6.
      int num4 = (int) System.Math.Round((double) (num3 * 4f));
      ArrayList bucket = this.buckets[num4];
      Segment2 segment = new Segment2(start, end, candidate.Variance);
      bucket.Add((object) segment);
    }
    for (int bucketIndex = 0; bucketIndex < this.buckets.Length; ++bucketIndex)
    {
      for (int segmentIndex = 0; segmentIndex < this.buckets[bucketIndex].Count; ++segmentIndex)
      {
        int otherBucket;
        int otherIndex;
        // Keeps absorbing partners into the same segment until none remain. Removing an entry that
        // sits before segmentIndex in the same bucket shifts the list down, so the index is
        // decremented to stay on the merged segment.
        while (this.FindMergePartner(bucketIndex, segmentIndex, out otherBucket, out otherIndex))
        {
          ((Segment2) this.buckets[bucketIndex][segmentIndex]).Merge((Segment2) this.buckets[otherBucket][otherIndex]);
          this.buckets[otherBucket].RemoveAt(otherIndex);
          if (bucketIndex == otherBucket && otherIndex < segmentIndex)
            --segmentIndex;
        }
      }
    }
    for (int index1 = 0; index1 < this.buckets.Length; ++index1)
    {
      for (int index2 = 0; index2 < this.buckets[index1].Count; ++index2)
      {
        Segment2 segment = (Segment2) this.buckets[index1][index2];
        // Drops segments shorter than d, or with more than 0.1 of bridged gap per unit length.
        // Decrementing index2 keeps the entry that slides into the freed slot from being skipped.
        if (segment.Length < d || (double) segment.Density > 0.100000001490116)
        {
          this.buckets[index1].RemoveAt(index2);
          --index2;
        }
      }
    }
    return this.buckets;
  }

  /// <summary>
  /// Looks for another segment with a heading within 0.1 radians and an endpoint gap under maxGap,
  /// where both lengths are non-zero and the two lie nearly on one line. On success, c and d hold
  /// the partner's bucket and index.
  /// </summary>
  private bool FindMergePartner(int a, int b, out int c, out int d)
  {
    c = d = 0;
    Segment2 segment = (Segment2) this.buckets[a][b];
    GridVector direction = segment.Direction;
    for (int index1 = -this.neighbourRange; index1 <= this.neighbourRange; ++index1)
    {
      // The bucket index wraps around: for a = 0 and an offset of -1, (0 - 1 + 26) % 26 = 25.
      c = (a + index1 + this.buckets.Length) % this.buckets.Length;
      d = 0;
      while (d < this.buckets[c].Count)
      {
        if (a != c || b != d)
        {
          Segment2 other = (Segment2) this.buckets[c][d];
          if (global::Tolerance.IsWithin(segment.Heading, other.Heading, 0.1f))
          {
            float x = (other.Start - segment.End).Length;
            float y = (segment.Start - other.End).Length;
            if ((double) x < (double) this.maxGap || (double) y < (double) this.maxGap)
            {
              if ((double) segment.Length != 0.0 && (double) other.Length != 0.0)
              {
                GridVector offset;
                // When the other segment starts near this segment's end, the end points are
                // compared; otherwise the start points are.
                if ((double) x < (double) y)
                  offset = other.End - segment.End;
                else
                  offset = other.Start - segment.Start;
                float cross = GridVector.Cross(direction, offset);
                // Length equals the length of direction, so num2 is the sine of the angle between
                // the segment and the offset. num3 scales the same cross product by half the
                // summed lengths.
                float num2 = cross / segment.Length / offset.Length;
                float num3 = cross / 2f / (segment.Length + offset.Length);
                if (global::Tolerance.IsWithin(num2, 0.0f, 0.2f) && global::Tolerance.IsWithin(num3, 0.0f, 1f))
                  return true;
              }
            }
          }
        }
        ++d;
      }
    }
    return false;
  }

  public LineCandidate NextNode(LineCandidate a)
  {
    // Each call hands out the next index from a counter that starts at 0.
    return a.CloneShifted(this.nextIndex++);
  }
}

/// <summary>
/// A straight segment with its endpoints and a cached Length and Angle. It also carries a summed
/// variance and a Penalty that grows with each gap bridged by Merge.
/// </summary>
internal class Segment2 : IComparable
{
  public OptionalPoint Start;
  public OptionalPoint End;
  public float Length;
  public float Angle;
  public float VarianceSum;
  public float Penalty;

  public Segment2(OptionalPoint a, OptionalPoint b, float c)
  {
    this.Start = a;
    this.End = b;
    this.Length = (a - b).Length;
    this.Angle = (float) System.Math.Atan2((double) this.End.Y - (double) this.Start.Y, (double) this.End.X - (double) this.Start.X);
    this.VarianceSum = c;
    this.Penalty = 0.0f;
  }

  public void Merge(Segment2 a)
  {
    GridVector gap1 = this.End - a.Start;
    float num1 = gap1.Length;
    GridVector gap2 = a.End - this.Start;
    float num2 = gap2.Length;
    float num3;
    // Joins at the closer pair of ends and adds that gap to Penalty. For this (0,0)-(10,0) and a
    // (12,0)-(20,0): gap1 is 2 and gap2 is 20, so End becomes (20,0), Length becomes 20 and
    // Penalty rises by 2.
    if ((double) num1 < (double) num2)
    {
      num3 = num1;
      this.End = a.End;
    }
    else
    {
      num3 = num2;
      this.Start = a.Start;
    }
    this.Length = (this.Start - this.End).Length;
    this.Angle = (float) System.Math.Atan2((double) this.End.Y - (double) this.Start.Y, (double) this.End.X - (double) this.Start.X);
    this.VarianceSum += a.VarianceSum;
    this.Penalty += a.Penalty + num3;
  }

  public override string ToString()
  {
    return this.Start.ToString() + " -- " + (object) this.End + " l=" + (object) this.Length + " theta=" + (object) this.Angle + " index=" + (object) this.VarianceSum;
  }

  public int CompareTo(object b)
  {
    Segment2 other = (Segment2) b;
    // Orders segments by ascending Start.Y.
    return this.Start.Y - other.Start.Y;
  }

  public float Heading
  {
      get
      {
          return this.Angle;
      }
  }

  public GridVector Direction
  {
      get
      {
          return this.End - this.Start;
      }
  }

  public FloatVector GetNode()
  {
    GridVector direction = this.Direction;
    // Returns a unit vector perpendicular to Start→End.
    FloatVector normal = (FloatVector) direction.Perpendicular;
    return normal.Normalized;
  }

  public float Weight
  {
      get
      {
          return this.VarianceSum;
      }
  }

  public float Density
  {
      get
      {
          // This is gap penalty per unit length: a penalty of 3 over length 20 gives 0.15, which
          // Build drops for exceeding 0.1.
          return this.Penalty / (this.Start - this.End).Length;
      }
  }

  public float SideOf(OptionalPoint a)
  {
    GridVector span = this.Start - this.End;
    float num1 = span.Length;
    // The perpendicular distance from a to the line through Start and End: the cross product of
    // End−Start with Start−a, divided by the segment length and made non-negative.
    float num2 = ((this.End.X - this.Start.X) * (this.Start.Y - a.Y) - (this.Start.X - a.X) * (this.End.Y - this.Start.Y)) / num1;
    return (double) num2 > 0.0 ? num2 : -num2;
  }
}
