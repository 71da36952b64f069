/*
 * Searches a BitRow for run widths that fit one of several integer patterns. Start skips to the
 * first pixel equal to invert and creates SearchNode trackers that differ only in their noise
 * threshold. GetCanvas then feeds pixels to every tracker in turn; when one fills its window,
 * Match scores it against all patterns and returns the best Candidate2. That tracker stays in
 * currentNode, so the index properties read it, and the next GetCanvas collapses it and resumes
 * with the following tracker. Finish tries the remaining complete trackers at the end of the
 * range.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

internal class SplitSearcher : IDrawTarget
{
	private int[][] patterns;
    private bool invert;
    private int maxNodes;
    private int nodeCount;
    private int[][] expectedWidths;
    private int patternCount;
    private int maxLength;
    private int lastIndex;
    private int[] patternTotals;
    private int position;
    private int step;
    private SearchNode[] nodes;
    private int currentNode;
    private BitRow row;
    private int startDepth;
    private int rangeStart;
    private int rangeEnd;
    /// <summary>
    /// Precomputes, for each pattern, the widths Match compares against and the pattern's total.
    /// With combinePairs, {1,2,3} gives widths {3,5}; without it, {1,2,3}; the total is 6 either
    /// way. Trackers get capacity for the longest pattern.
    /// </summary>
    private void Initialize(int[][] patterns, bool combinePairs, bool invert, int maxNodes, Dictionary<int[], object> cache)
    {
        this.patterns = patterns;
        this.combinePairs = combinePairs;
        this.invert = invert;
        this.maxNodes = maxNodes;
        patternCount = patterns.Length;
        maxLength = -1;
        expectedWidths = new int[patternCount][];
        patternTotals = new int[patternCount];
        for (int p = 0; p < patternCount; p++)
        {
            int total = 0;
            int[] pattern = patterns[p];
            int length = combinePairs ? pattern.Length - 1 : pattern.Length;
            expectedWidths[p] = new int[length];
            for (int n = 0; n < length; n++)
            {
                if (combinePairs)
                {
                    expectedWidths[p][n] = pattern[n] + pattern[n + 1];
                }
                else
                {
                    expectedWidths[p][n] = pattern[n];
                }
                total += pattern[n];
            }
            if (combinePairs)
            {
                patternTotals[p] = total + pattern[length];
            }
            else
            {
                patternTotals[p] = total;
            }
            if (pattern.Length > maxLength)
            {
                maxLength = pattern.Length;
            }
        }
        lastIndex = maxLength - 1;
        nodes = new SearchNode[maxNodes];
    }
    private bool combinePairs = true;
    private float scaleThreshold = 1.0F;
    private float errorTolerance = 1.2F;
    /// <summary>
    /// Negative tolerance or threshold arguments keep the defaults of 1.2 and 1.0.
    /// </summary>
    public SplitSearcher(int[][] patterns, bool combinePairs, bool invert, int maxNodes, float errorTolerance = -1F, float scaleThreshold = -1F)
    {
        if (errorTolerance >= 0.0F)
        {
            this.errorTolerance = errorTolerance;
        }
        if (scaleThreshold >= 0.0F)
        {
            this.scaleThreshold = scaleThreshold;
        }
        Initialize(patterns, combinePairs, invert, maxNodes, new Dictionary<int[], object>(1000));
    }
    public SplitSearcher(int[][] patterns, bool combinePairs, bool invert, int maxNodes, Dictionary<int[], object> cache)
    {
        Initialize(patterns, combinePairs, invert, maxNodes, cache);
    }
    public SplitSearcher Clone()
    {
        return new SplitSearcher(patterns, combinePairs, invert, maxNodes, errorTolerance, scaleThreshold);
    }
    private bool IsAtEnd()
    {
        return position >= row.Length;
    }
    public void Start(BitRow row)
    {
        Start(row, 0, row.Length, 1, 0);
    }
    public void Start(BitRow row, int from, int to, int step, int depth)
    {
        this.row = row;
        this.step = step;
        if (step <= 0)
        {
            rangeStart = to;
            rangeEnd = from;
        }
        else
        {
            rangeStart = from;
            rangeEnd = to;
        }
        startDepth = depth;
        bool found = false;
        position = from;
        while (position >= rangeStart && (position < rangeEnd && !found))
        {
            if (row[position] ^ invert)
            {
                position += step;
            }
            else
            {
                found = true;
            }
        }
        // A positive depth makes two trackers with noise thresholds depth and depth-1, so nodes
        // must hold at least two. A depth of zero fills all maxNodes trackers, with thresholds 0
        // to maxNodes-1.
        if (depth > 0)
        {
            nodeCount = 0;
            nodes[nodeCount++] = new SearchNode(depth, maxLength, position, invert);
            if (depth > 0)
            {
                nodes[nodeCount++] = new SearchNode(depth - 1, maxLength, position, invert);
            }
        }
        else
        {
            nodeCount = maxNodes;
            for (int i = 0; i < nodeCount; i++)
            {
                nodes[i] = new SearchNode(i, maxLength, position, invert);
            }
        }
        currentNode = -1;
    }
    public Candidate2 GetCanvas()
    {
        if (currentNode != -1)
        {
            // Drops the two oldest runs of the tracker that last matched, so it can look for
            // another match further along.
            nodes[currentNode].Collapse();
        }
        while (position >= rangeStart && position < rangeEnd)
        {
            // position is not advanced after a match, so resuming at currentNode + 1 gives each
            // remaining tracker the same pixel exactly once.
            Candidate2 found = Advance(position, row[position], currentNode + 1);
            if (found != null)
            {
                return found;
            }
            position += step;
            currentNode = -1;
        }
        return Finish(currentNode);
    }
    private Candidate2 Advance(int index, bool value, int firstNode)
    {
        for (int n = firstNode; n < nodeCount; n++)
        {
            if (!nodes[n].TryExtend(index, value))
            {
                continue;
            }
            Candidate2 match = Match(n);
            if (match != null)
            {
                currentNode = n;
                nodes[n].Parent = match;
                return match;
            }
            else
            {
                // No pattern fits, so the window slides by two runs and this tracker keeps
                // searching.
                nodes[n].Collapse();
            }
        }
        return null;
    }
    private Candidate2 Finish(int lastNode)
    {
        for (int n = lastNode + 1; n < nodeCount; n++)
        {
            // A complete tracker has a full window and a final run longer than its threshold; the
            // end of the range serves as the closing boundary.
            if (!nodes[n].IsComplete())
            {
                continue;
            }
            Candidate2 match = Match(n);
            if (match != null)
            {
                currentNode = n;
                nodes[n].Parent = match;
                return match;
            }
        }
        return null;
    }
    public float ScaleThreshold
    {
        get
        {
            return this.scaleThreshold;
        }
        set
        {
            this.scaleThreshold = value;
        }
    }
    public float ErrorTolerance
    {
        get
        {
            return this.errorTolerance;
        }
        set
        {
            this.errorTolerance = value;
        }
    }
    /// <summary>
    /// Scores the tracker's first pattern.Length runs against each pattern in turn. Ties keep the
    /// earlier pattern, and null means no pattern passed.
    /// </summary>
    private Candidate2 Match(int nodeIndex)
    {
        int[] runs = nodes[nodeIndex].runLengths;
        Candidate2 best = null;
        float bestError = 0.0F;
        for (int p = 0; p < patterns.Length; p++)
        {
            int measured = 0;
            int expected = 0;
            int[] pattern = patterns[p];
            for (int z = 0; z < pattern.Length; z++)
            {
                measured += runs[z];
                expected += pattern[z];
            }
            int[] widths = expectedWidths[p];
            float ratio = measured / (float)expected;
            // With the default threshold of 1.0, each element may be off by 1.0 when the module is
            // at most 5 pixels and by 0.8 when it is larger; any other threshold is used as given.
            float limit = scaleThreshold;
            if (limit == 1.0F)
            {
                if (ratio <= 5.0F)
                {
                    limit = 1.0F;
                }
                else
                {
                    limit = 0.8F;
                }
            }
            float evenScale = 1.0F;
            float oddScale = 1.0F;
            // Without pair sums, even and odd elements get separate scales, so a uniform growth of
            // one colour cancels out. For example, pattern {1,1,1,1} with runs {6,4,6,4} gives
            // factor 5, evenScale 2/12*5 ≈ 0.83 and oddScale 2/8*5 = 1.25, and every element then
            // scales to exactly 1.
            if (!combinePairs)
            {
                int evenExpected = 0;
                int evenMeasured = 0;
                int oddExpected = 0;
                int oddMeasured = 0;
                for (int j = 0; j < pattern.Length; j++)
                {
                    if (j % 2 == 0)
                    {
                        evenExpected += widths[j];
                        evenMeasured += runs[j];
                    }
                    else
                    {
                        oddExpected += widths[j];
                        oddMeasured += runs[j];
                    }
                }
                float factor = (evenMeasured + (float)oddMeasured) / (evenExpected + (float)oddExpected);
                evenScale = evenExpected / (float)evenMeasured * factor;
                oddScale = oddExpected / (float)oddMeasured * factor;
            }
            float drift = 0.0F;
            float error = 0.0F;
            bool matches = true;
            int total = patternTotals[p];
            for (int j = 0; j < widths.Length; j++)
            {
                float width = widths[j];
                // Each run, or pair of runs, is converted to pattern units as run * total /
                // measured before the colour scale is applied.
                float scaled = (combinePairs ? runs[j] + runs[j + 1] : (float)runs[j]) * total / measured;
                if (j % 2 == 0)
                {
                    scaled *= evenScale;
                }
                else
                {
                    scaled *= oddScale;
                }
                float diff = scaled - width;
                drift += scaled - width;
                error += diff * diff;
                // A single element off by more than limit, or a running sum of deviations beyond
                // errorTolerance, rejects the pattern.
                if (diff < -limit || diff > limit || drift < -errorTolerance || drift > errorTolerance)
                {
                    matches = false;
                    break;
                }
            }
            // The squared error is multiplied by the square of how far evenScale is from 1, as a
            // ratio, so patterns that need a lopsided correction rank below even ones.
            float skew = evenScale > 1.0F ? evenScale / 1.0F : 1.0F / evenScale;
            error *= skew * skew;
            if (matches && (best == null || error < bestError))
            {
                int[] positions = nodes[nodeIndex].positions;
                int anchor = nodes[nodeIndex].Anchor;
                // positions is never empty, so last is the start of the run after the stored ones.
                // When the match came through TryExtend, its distance to Anchor is that run's
                // length.
                int last = positions.Length != 0 ? positions[positions.Length - 1] : anchor;
                best = new Candidate2(p, evenScale, oddScale, measured / (float)total, Math.Abs(anchor - last));
                bestError = error;
            }
        }
        return best;
    }
    public bool IsExact
    {
        get
        {
            // Sums every stored run, scales the sum to five module widths of the matched pattern,
            // and requires Cost to be wider. Example: runs totalling 40 against a pattern summing
            // to 8 require Cost above 25. Cost is 1000 if the tracker never collapsed.
            int[] runs = nodes[currentNode].runLengths;
            int measured = 0;
            for (int f = 0; f < runs.Length; f++)
            {
                measured += runs[f];
            }
            int[] pattern = patterns[nodes[currentNode].Parent.Index];
            int expected = 0;
            for (int g = 0; g < pattern.Length; g++)
            {
                expected += pattern[g];
            }
            measured = (int)(measured * 5.0F / expected);
            return nodes[currentNode].Cost > measured;
        }
    }
    public int StartIndex
    {
        get
        {
            return nodes[currentNode].positions[0];
        }
    }
    public int EndIndex
    {
        get
        {
            SearchNode node = nodes[currentNode];
            // positions[pattern.Length] is where the run after the last pattern element starts,
            // which makes it the match's end boundary.
            return node.positions[patterns[node.Parent.Index].Length];
        }
    }
    public int MidIndex
    {
        get
        {
            SearchNode node = nodes[currentNode];
            int middle = patterns[node.Parent.Index].Length / 2;
            int[] positions = node.positions;
            // Centre of run number middle: a five-element pattern averages the start and end of
            // its third run.
            return (positions[middle] + positions[middle + 1]) / 2;
        }
    }
}
