/*
 * Extends Candidate into a track that grows row by row. It keeps the first Left/Right/Row, and
 * Extend updates the current values, appends one point to each of two chains and adds the new
 * width to a running sum. Both chains are grown together, so they always have equal counts. The
 * middle lookups rely on this to step two enumerators in lockstep, and AverageSpread relies on it
 * to divide by a single count.
 */
using System;
using System.Collections.Generic;

internal class MergedCandidate : Candidate
{
  public int RangeIndex;
  public int FirstLeft;
  public int FirstRight;
  public int FirstRow;
  private LinkedList<OptionalPoint> leftChain;
  private LinkedList<OptionalPoint> rightChain;
  private int widthSum;

  public MergedCandidate(SweepRange a, int b, int c, int d)
    : base(a, b, c, d)
  {
    // Without a range, RangeIndex is 0.
    this.RangeIndex = a == null ? 0 : a.Index;
    this.FirstLeft = b;
    this.FirstRight = c;
    this.FirstRow = d;
    this.leftChain = new LinkedList<OptionalPoint>();
    this.leftChain.AddLast(new OptionalPoint(b, d));
    this.rightChain = new LinkedList<OptionalPoint>();
    this.rightChain.AddLast(new OptionalPoint(c, d));
    // widthSum starts with the first row's Right minus Left, and Extend adds one width per row.
    this.widthSum = c - b;
  }

  public void Extend(int a, int b, int c)
  {
    this.Left = a;
    this.Right = b;
    this.Row = c;
    this.leftChain.AddLast(new OptionalPoint(a, c));
    this.rightChain.AddLast(new OptionalPoint(b, c));
    this.widthSum += b - a;
  }

  public void GetLowerMiddle(out OptionalPoint a, out OptionalPoint b)
  {
    LinkedList<OptionalPoint>.Enumerator enumerator1 = this.leftChain.GetEnumerator();
    LinkedList<OptionalPoint>.Enumerator enumerator2 = this.rightChain.GetEnumerator();
    // Moves both enumerators Count/2 times. With 5 points that is 2 moves, which lands on the
    // second point (index 1).
    for (int index = 0; index < this.leftChain.Count / 2; ++index)
    {
      enumerator1.MoveNext();
      enumerator2.MoveNext();
    }
    a = enumerator1.Current;
    b = enumerator2.Current;
  }

  public void GetUpperMiddle(out OptionalPoint a, out OptionalPoint b)
  {
    LinkedList<OptionalPoint>.Enumerator enumerator1 = this.leftChain.GetEnumerator();
    LinkedList<OptionalPoint>.Enumerator enumerator2 = this.rightChain.GetEnumerator();
    // One extra move compared with GetLowerMiddle: with 5 points that is 3 moves, landing on index
    // 2.
    enumerator2.MoveNext();
    enumerator1.MoveNext();
    for (int index = 0; index < this.leftChain.Count / 2; ++index)
    {
      enumerator1.MoveNext();
      enumerator2.MoveNext();
    }
    a = enumerator1.Current;
    b = enumerator2.Current;
  }

  public float AverageSpread()
  {
    // This is the mean of Right minus Left over all rows: widths 4 and 6 give 5.
    return widthSum / (float) this.leftChain.Count;
  }

  public LinkedList<OptionalPoint> LeftChain
  {
      get
      {
          return this.leftChain;
      }
  }

  public LinkedList<OptionalPoint> RightChain
  {
      get
      {
          return this.rightChain;
      }
  }
}
