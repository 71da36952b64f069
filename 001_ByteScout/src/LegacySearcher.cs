/*
 * Wraps a StrictFinder so it can be driven through IDrawTarget. Start splits the row span into
 * runs with a ScanLine and opens an enumerator over the finder's matches. Each GetCanvas call
 * advances that enumerator and returns the match's Owner, or null once the matches run out. The
 * index properties read the current match, so they only hold after GetCanvas has returned
 * non-null.
 */
using System;
using System.Collections.Generic;

[Obsolete("This class does not pass all tests.")]
internal class LegacySearcher : IDrawTarget
{
	private bool exact;
    private int startIndex;
    private int endIndex;
    private int midIndex;
    private int[] pattern;
    private StrictFinder finder;
    private bool started;
    private IEnumerator<Candidate3> matches;
    public LegacySearcher(int[] pattern)
    {
        this.pattern = pattern;
        finder = new StrictFinder(pattern);
    }
    public void Start(BitRow row)
    {
        Start(row, 0, row.Length, 1, 1);
    }
    public void Start(BitRow row, int from, int to, int step, int depth)
    {
        ScanLine line = new ScanLine(from, to);
        line.FillRuns(row, 0);
        matches = finder.Enumerate(line).GetEnumerator();
    }
    public Candidate2 GetCanvas()
    {
        if (matches.MoveNext())
        {
            return matches.Current.Owner;
        }
        return null;
    }
    public bool IsExact
    {
        get
        {
            return true;
        }
    }
    public int StartIndex
    {
        get
        {
            return matches.Current.X;
        }
    }
    public int EndIndex
    {
        get
        {
            return matches.Current.RightX;
        }
    }
    public int MidIndex
    {
        get
        {
            Candidate3 current = matches.Current;
            // Integer midpoint of the match: X 10 and RightX 21 give 15.
            return (current.X + current.RightX) / 2;
        }
    }
}
