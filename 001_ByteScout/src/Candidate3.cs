/*
 * Candidate3 holds a horizontal span (X to RightX) tagged with an owning Candidate2 and an integer
 * Score, and PathCandidate extends it into a span followed across successive rows, recording each
 * row's left and right endpoints. Equals treats two spans as the same when their owners' Index
 * values agree and both edges lie within 3 pixels, and LinkedList.Remove(T) in TakeFiltered
 * matches nodes through it. The static helpers split a list in place: TakeRecent pulls out spans
 * whose Score lags a given row, and TakeFiltered pulls out path candidates whose tracked span is
 * short compared with the height left below them. PathCandidate.Extend is called once per new row,
 * which keeps the start and end lists parallel for the median and average queries.
 */
using System;
using System.Collections.Generic;

class Candidate3
{
    public Candidate2 Owner;
    public int X;
    public int RightX;
    public int Score;
    public Candidate3(Candidate2 aOwner, int aX, int aRightX, int aScore)
    {
        Owner = aOwner;
        X = aX;
        RightX = aRightX;
        Score = aScore;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public override bool Equals(object obj)
    {
        if (obj.GetType() == typeof(Candidate3))
        {
            Candidate3 cmp = (Candidate3)obj;
            // Owner indices are compared only when both owners exist; a null owner on either side
            // skips this check, so the match rests on the edges alone.
            if (Owner != null && cmp.Owner != null && Owner.Index != cmp.Owner.Index)
            {
                return false;
            }
            // Example: X 10 vs 13 with RightX 40 vs 42 counts as equal; X 10 vs 14 does not.
            if (Differece(cmp.X, X) <= 3 && Differece(cmp.RightX, RightX) <= 3)
            {
                return true;
            }
            return false;
        }
        return base.Equals(obj);
    }
    private int Differece(int aFirst, int aSecond)
    {
        int num = aFirst - aSecond;
        if (num < 0)
        {
            return -num;
        }
        return num;
    }
    /// <summary>
    /// Returns the stale entries: those whose Score is more than 2 below aScore are unlinked from
    /// aList and moved to the result in order, while the rest stay in aList. Example: aScore 10
    /// moves a Score of 7 and keeps a Score of 8.
    /// </summary>
    public static LinkedList<Candidate3> TakeRecent(LinkedList<Candidate3> aList, int aScore)
    {
        LinkedList<Candidate3> linkedList = new LinkedList<Candidate3>();
        LinkedListNode<Candidate3> linkedListNode = aList.First;
        while (linkedListNode != null)
        {
            // Next is read before Remove because removing a node detaches it and clears its Next
            // link.
            LinkedListNode<Candidate3> next = linkedListNode.Next;
            if (linkedListNode.Value.Score < aScore - 2)
            {
                aList.Remove(linkedListNode);
                linkedList.AddLast(linkedListNode.Value);
            }
            linkedListNode = next;
        }
        return linkedList;
    }
    /// <summary>
    /// Every element must be a PathCandidate, because the foreach casts each one. A candidate is
    /// moved out when the rows between its last row and heigth (heigth - Score) exceed its tracked
    /// span (Score - Slack) times aRatio, truncated to int. Example: heigth 100, Slack 10, Score
    /// 30, aRatio 2 gives 70 &gt; 40, so it is removed; Score 80 gives 20 &gt; 140, false, so it
    /// stays.
    /// </summary>
    public static LinkedList<Candidate3> TakeFiltered(LinkedList<Candidate3> fixedPoints, int heigth, float aRatio)
    {
        LinkedList<Candidate3> removed = new LinkedList<Candidate3>();
        foreach (PathCandidate candidate in fixedPoints)
        {
            if (heigth - candidate.Score > (int)((candidate.Score - candidate.Slack) * aRatio))
            {
                removed.AddLast(candidate);
            }
        }
        // Removal is a second pass because changing the list inside the first foreach would throw;
        // Remove(T) finds the first node that the tolerant Equals matches.
        foreach (Candidate3 cu in removed)
        {
            fixedPoints.Remove(cu);
        }
        return removed;
    }
}
internal class PathCandidate : Candidate3
{
    public int OwnerId;

    public int StartX;
    public int EndX;
    public int Slack;

    private LinkedList<GridPoint> mStartPoints;
    private LinkedList<GridPoint> mEndPoints;
    private int mTotalWidth;
    public PathCandidate(Candidate2 aOwner, int aStartX, int aEndX, int aY) : base(aOwner, aStartX, aEndX, aY)
    {
        // A null owner is recorded as id 0.
        OwnerId = ((aOwner == null) ? 0 : aOwner.Index);
        StartX = aStartX;
        EndX = aEndX;
        // Slack keeps the first row permanently, while the inherited Score is overwritten by
        // Extend with the latest row.
        Slack = aY;
        mStartPoints = new LinkedList<GridPoint>();
        mStartPoints.AddLast(new GridPoint(aStartX, aY));
        mEndPoints = new LinkedList<GridPoint>();
        mEndPoints.AddLast(new GridPoint(aEndX, aY));
        mTotalWidth = aEndX - aStartX;
    }
    /// <summary>
    /// Moves the inherited X, RightX and Score to the new row's span and appends both endpoints, so
    /// StartPoints and EndPoints keep equal counts.
    /// </summary>
    public void Extend(int aStartX, int aEndX, int aY)
    {
        X = aStartX;
        RightX = aEndX;
        Score = aY;
        mStartPoints.AddLast(new GridPoint(aStartX, aY));
        mEndPoints.AddLast(new GridPoint(aEndX, aY));
        mTotalWidth += aEndX - aStartX;
    }
    /// <summary>
    /// Advances both enumerators Count/2 times, so the result is the entry at zero-based index
    /// Count/2 - 1; with 4 rows that is index 1, the second row.
    /// </summary>
    public void GetMedianPair(out GridPoint aLeftPoint, out GridPoint aRightPoint)
    {
        LinkedList<GridPoint>.Enumerator enumerator = mStartPoints.GetEnumerator();
        LinkedList<GridPoint>.Enumerator enumerator2 = mEndPoints.GetEnumerator();
        for (int i = 0; i < mStartPoints.Count / 2; i++)
        {
            enumerator.MoveNext();
            enumerator2.MoveNext();
        }
        aLeftPoint = enumerator.Current;
        aRightPoint = enumerator2.Current;
    }
    /// <summary>
    /// The extra MoveNext puts this one step later, at index Count/2: 4 rows give index 2, and 5
    /// rows also give index 2, the exact middle.
    /// </summary>
    public void GetMedianPairShifted(out GridPoint aLeftPoint, out GridPoint aRightPoint)
    {
        LinkedList<GridPoint>.Enumerator enumerator = mStartPoints.GetEnumerator();
        LinkedList<GridPoint>.Enumerator enumerator2 = mEndPoints.GetEnumerator();
        enumerator2.MoveNext();
        enumerator.MoveNext();
        for (int i = 0; i < mStartPoints.Count / 2; i++)
        {
            enumerator.MoveNext();
            enumerator2.MoveNext();
        }
        aLeftPoint = enumerator.Current;
        aRightPoint = enumerator2.Current;
    }
    public float AverageLength()
    {
        // Mean span width over all recorded rows; the constructor adds the first row, so the count
        // is at least 1. Example: widths 10 and 14 give 12.
        return mTotalWidth / (float)mStartPoints.Count;
    }
    public LinkedList<GridPoint> StartPoints
    {
        get
        {
            return mStartPoints;
        }
    }
    public LinkedList<GridPoint> EndPoints
    {
        get
        {
            return mEndPoints;
        }
    }
}
