/*
 * Holds a Left/Right pair of positions on one Row, optionally tied to a SweepRange, and treats two
 * candidates as equal when they lie close together rather than only when their values are
 * identical. The two static helpers move entries out of a caller's list into a new list and return
 * it. ExtractStale selects entries by how many rows old they are. ExtractUnstable selects them by
 * weighing the rows since their last update against the rows they have spanned.
 */
using System;
using System.Collections.Generic;

internal class Candidate
{
  public SweepRange Range;
  public int Left;
  public int Right;
  public int Row;

  public Candidate(SweepRange a, int b, int c, int d)
  {
    this.Range = a;
    this.Left = b;
    this.Right = c;
    this.Row = d;
  }

  public override int GetHashCode()
  {
    return base.GetHashCode();
  }

  public override bool Equals(object obj)
  {
    if (obj.GetType() == typeof (Candidate))
    {
      Candidate other = (Candidate) obj;
      // A null range on either side skips the Index check. Both edges must then lie within 3: Left
      // 10 against 13 matches, but 10 against 14 does not.
      return (this.Range == null || other.Range == null || this.Range.Index == other.Range.Index) && this.Distance(other.Left, this.Left) <= 3 && this.Distance(other.Right, this.Right) <= 3;
    }
    else
      return base.Equals(obj);
  }

  private int Distance(int a, int b)
  {
    int num = a - b;
    return num >= 0 ? num : -num;
  }

  public static LinkedList<Candidate> ExtractStale(LinkedList<Candidate> a, int b)
  {
    LinkedList<Candidate> linkedList = new LinkedList<Candidate>();
    LinkedListNode<Candidate> next;
    for (LinkedListNode<Candidate> linkedListNode = a.First; linkedListNode != null; linkedListNode = next)
    {
      // Next is read before Remove, because removing a node detaches it from the list and would
      // end the walk early.
      next = linkedListNode.Next;
      // With b = 20, candidates on row 17 or earlier are moved out, while rows 18 and 19 stay.
      if (linkedListNode.Value.Row < b - 2)
      {
        a.Remove(linkedListNode);
        linkedList.AddLast(linkedListNode.Value);
      }
    }
    return linkedList;
  }

  public static LinkedList<Candidate> ExtractUnstable(LinkedList<Candidate> a, int b, float c)
  {
    LinkedList<Candidate> linkedList = new LinkedList<Candidate>();
    foreach (MergedCandidate merged in a)
    {
      // For b = 30, Row 20, FirstRow 10 and c = 0.5, the 10 rows since the last update exceed
      // (int)(10 * 0.5) = 5, so the candidate is extracted.
      if (b - merged.Row > (int) ((merged.Row - merged.FirstRow) * c))
        linkedList.AddLast(merged);
    }
    // Removal happens in a second loop because a LinkedList cannot change while foreach is
    // enumerating it.
    foreach (Candidate candidate in linkedList)
      a.Remove(candidate);
    return linkedList;
  }
}
