/*
 * Walks a straight line over the model pixel by pixel, splits it into alternating runs of set and
 * unset pixels, and turns each group of runs into one symbol. Measure drives the walk and calls
 * NextSymbol once per symbol. NextSymbol gets width ratios from ComputeRatios and scores them with
 * ScoreLayout or the optional scorer. The walker, the current colour, the running module width and
 * the last edge are shared fields, so each symbol is read from where the previous one stopped and
 * uses the scale it measured.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Walks along a line over the model, measures the widths of alternating runs
/// and matches them against sets of known patterns.
/// </summary>
internal class PatternMatcher
{
    /// <summary>
    /// Queried through Contains, which bounds the walk, and IsSet, which gives a pixel's colour.
    /// </summary>
    internal SearchBase Model;
    private LineWalker walker;
    /// <summary>
    /// Position at which the latest set-colour run ended; FindPathTo hands it back to its caller.
    /// </summary>
    private OptionalPoint lastEdge;
    /// <summary>
    /// Module width that each Measure starts from; ComputeRatios then updates currentScale symbol
    /// by symbol.
    /// </summary>
    internal float Scale;
    /// <summary>
    /// Indexed by symbol position together with moduleCounts; positions past the end reuse the last
    /// entry.
    /// </summary>
    private int[] elementCounts;
    private int[] moduleCounts;
    private bool startColor;
    private bool currentColor;
    private bool matchLast;
    private bool boundedWalk;
    /// <summary>
    /// Pattern set per symbol position, clamped to the last entry like elementCounts; -1 hands
    /// scoring to the scorer.
    /// </summary>
    private int[] patternSetIndices;
    private int[][][] patterns;
    private int[][][] pairedPatterns;
    /// <summary>
    /// An unbounded walk stops after this symbol is read; -1 disables it, which also ends the walk
    /// on the first unmatched symbol.
    /// </summary>
    private int stopSymbol;
    private bool usePairs;
    private IScorer scorer;
    /// <summary>
    /// When false, an unbounded walk reads at most elementCounts.Length symbols.
    /// </summary>
    private bool unlimited;
    /// <summary>
    /// Keeps currentScale fixed instead of re-measuring it, and skips the per-symbol width
    /// tolerance check.
    /// </summary>
    private bool fixedScale;
    /// <summary>
    /// Running module width: reset to Scale at each Measure and replaced by each symbol's measured
    /// width.
    /// </summary>
    private float currentScale;
    /// <summary>
    /// Minimum gap between best and second-best error that ScoreLayout requires; the default
    /// float.MinValue never rejects on this gap.
    /// </summary>
    internal float BestScore = float.MinValue;

    /// <summary>
    /// One pattern set used for every position, with a stop symbol and no cap on the symbol count.
    /// </summary>
    public PatternMatcher(SearchBase model, int elementCount, int moduleCount, bool matchLast, bool startColor, float scale, int[][] patterns, int stopSymbol, bool usePairs, IScorer scorer)
    {
        unlimited = true;
        fixedScale = false;
        Initialize(model, new int[] { elementCount }, new int[] { moduleCount }, new int[1], matchLast, startColor, scale, new int[][][] { patterns }, stopSymbol, usePairs, scorer);
    }

    public PatternMatcher(SearchBase model, int[] elementCounts, int[] moduleCounts, int[] patternSetIndices, bool matchLast, bool startColor, float scale, int[][][] patterns, bool usePairs, IScorer scorer)
    {
        unlimited = false;
        fixedScale = false;
        Initialize(model, elementCounts, moduleCounts, patternSetIndices, matchLast, startColor, scale, patterns, -1, usePairs, scorer);
    }

    public PatternMatcher(SearchBase model, int[] elementCounts, int[] moduleCounts, int[] patternSetIndices, bool matchLast, bool startColor, float scale, int[][][] patterns, bool usePairs, IScorer scorer, bool unlimited)
    {
        this.unlimited = unlimited;
        fixedScale = false;
        Initialize(model, elementCounts, moduleCounts, patternSetIndices, matchLast, startColor, scale, patterns, -1, usePairs, scorer);
    }

    /// <summary>
    /// Fixed-scale variant: the module width stays at scale, so module totals are not checked.
    /// </summary>
    public PatternMatcher(SearchBase model, int elementCount, int[] moduleCounts, bool matchLast, bool startColor, float scale, int[][] patterns, bool usePairs, IScorer scorer)
    {
        unlimited = true;
        fixedScale = true;
        Initialize(model, new int[] { elementCount }, moduleCounts, new int[1], matchLast, startColor, scale, new int[][][] { patterns }, -1, usePairs, scorer);
    }

    private void Initialize(SearchBase model, int[] elementCounts, int[] moduleCounts, int[] patternSetIndices, bool matchLast, bool startColor, float scale, int[][][] patterns, int stopSymbol, bool usePairs, IScorer scorer)
    {
        Model = model;
        this.elementCounts = elementCounts;
        this.moduleCounts = moduleCounts;
        this.matchLast = matchLast;
        this.startColor = startColor;
        Scale = scale;
        this.patternSetIndices = patternSetIndices;
        this.patterns = patterns;
        this.stopSymbol = stopSymbol;
        this.usePairs = usePairs;
        this.scorer = scorer;
        if (!usePairs)
            return;

        // Each paired pattern holds the sums of neighbouring elements.
        pairedPatterns = new int[patterns.Length][][];
        for (int set = 0; set < patterns.Length; set++)
        {
            int[][] source = patterns[set];
            int[][] target = pairedPatterns[set] = new int[source.Length][];
            for (int p = 0; p < source.Length; p++)
            {
                int[] pattern = source[p];
                int[] paired = target[p] = new int[pattern.Length];
                for (int z = 0; z < pattern.Length; z++)
                {
                    // Neighbours wrap around, so {1,2,3} becomes {3,5,4}.
                    paired[z] = pattern[z] + pattern[(z + 1) % pattern.Length];
                }
            }
        }
    }

    public int[] FindPath(FloatPoint start, FloatPoint end, int maxSymbols, out float averageError, out float maxError, out float confidence)
    {
        return Measure(new LineWalker((OptionalPoint)start, (OptionalPoint)end), true, maxSymbols, out averageError, out maxError, out confidence);
    }

    public int[] FindPathDefault(FloatPoint start, FloatPoint end, out float averageError, out float maxError, out float confidence)
    {
        return Measure(new LineWalker((OptionalPoint)start, (OptionalPoint)end), true, -1, out averageError, out maxError, out confidence);
    }

    public int[] FindPathTo(FloatPoint start, FloatVector direction, out float averageError, out float maxError, out float confidence, out OptionalPoint edge)
    {
        // Walks from start along direction until it leaves the model, then returns the last
        // set-to-unset edge as well.
        int[] result = Measure(new LineWalker(start, direction), false, 1, out averageError, out maxError, out confidence);
        edge = lastEdge;
        return result;
    }

    public int[] Retarget(SearchBase model, float scale, FloatPoint start, FloatPoint end, out float averageError, out float maxError, out float confidence)
    {
        // Reuses the patterns and settings for another model and module width.
        Model = model;
        Scale = scale;
        return Measure(new LineWalker((OptionalPoint)start, (OptionalPoint)end), true, -1, out averageError, out maxError, out confidence);
    }

    public int[] Measure(LineWalker walker, bool bounded, int limit, out float averageError, out float maxError, out float confidence)
    {
        boundedWalk = bounded;
        averageError = 0f;
        maxError = 0f;
        this.walker = walker;
        float error;
        float symbolConfidence;
        LinkedList<int> symbols = new LinkedList<int>();
        confidence = 0f;
        // Integer arithmetic: with Size 100, walks longer than 120 are refused.
        if (walker.Length > Model.Size * 6 / 5)
            return null;

        // Skip ahead to the first run of the start colour.
        if (bounded)
        {
            // A bounded walk stops at its end point; the unbounded one at the model's border.
            while (!walker.AtEnd() && Model.IsSet(walker.Current) != startColor)
                walker.Advance();
        }
        else
        {
            while (Model.Contains(walker.Current) && Model.IsSet(walker.Current) != startColor)
                walker.Advance();
        }

        currentColor = startColor;
        int symbol = -1;
        bool done = false;
        currentScale = Scale;
        if (bounded)
        {
            // A limit of -1 only decreases and never reaches 0, so it reads until the line ends.
            while (Model.Contains(walker.Current) && !walker.AtEnd() && !(stopSymbol != -1 && symbol == stopSymbol) && limit != 0)
            {
                symbol = NextSymbol(symbols, out error, out symbolConfidence, out done);
                confidence += symbolConfidence;
                // A symbol cut off by the end of the line adds confidence but no error, yet it
                // still counts in the averages below.
                if (!walker.AtEnd())
                {
                    averageError += error;
                    if (error > maxError)
                        maxError = error;
                }
                symbols.AddLast(symbol);
                limit--;
            }
        }
        else
        {
            while (Model.Contains(walker.Current) && (unlimited || symbols.Count < elementCounts.Length) && (stopSymbol == -1 || symbol != stopSymbol))
            {
                symbol = NextSymbol(symbols, out error, out symbolConfidence, out done);
                // Without a stop symbol, the first unmatched symbol ends the walk and is not
                // stored.
                if (stopSymbol == -1 && symbol == -1)
                    break;
                confidence += symbolConfidence;
                averageError += error;
                if (error > maxError)
                    maxError = error;
                symbols.AddLast(symbol);
                // The scorer dropped the last element of this symbol, so the line is treated as
                // finished.
                if (done)
                    break;
            }
        }

        // With no symbols read, this is float 0/0, so both averages become NaN rather than
        // throwing.
        averageError = averageError / symbols.Count;
        confidence = confidence / symbols.Count;
        int[] result = new int[symbols.Count];
        symbols.CopyTo(result, 0);
        return result;
    }

    private int NextSymbol(LinkedList<int> symbols, out float error, out float confidence, out bool droppedLast)
    {
        droppedLast = false;
        error = 1000f;
        confidence = 0f;
        float[] ratios = ComputeRatios(symbols.Count);
        if (ratios == null)
            return -1;

        int[][][] sets = usePairs ? pairedPatterns : patterns;
        // Symbols beyond the table use its last pattern set.
        int index = symbols.Count < patternSetIndices.Length ? symbols.Count : patternSetIndices.Length - 1;
        if (patternSetIndices[index] == -1)
        {
            // The error stays at 1000 on this path, because the scorer returns only a symbol.
            if (scorer != null)
                return scorer.Score(ratios, symbols);
            return 0;
        }
        return ScoreLayout(BestScore, ratios, sets[patternSetIndices[index]], usePairs, matchLast, out error, out confidence, out droppedLast);
    }

    public static int ScoreLayout(float minMargin, float[] ratios, int[][] candidates, bool paired, bool matchLast, out float error, out float confidence, out bool droppedLast)
    {
        error = 1000f;
        confidence = 0f;
        droppedLast = false;
        if (ratios == null)
            return -1;

        float evenSum = 0f;
        float oddSum = 0f;
        float lastEven = 0f;
        float lastOdd = 0f;
        if (!paired)
        {
            for (int t = 0; t < ratios.Length; t++)
            {
                if (t % 2 == 0)
                    evenSum += ratios[t];
                else
                    oddSum += ratios[t];
            }
            // The last element's index is odd when the length is even, so it goes to lastOdd,
            // otherwise to lastEven.
            if (ratios.Length % 2 == 0)
                lastOdd = ratios[ratios.Length - 1];
            else
                lastEven = ratios[ratios.Length - 1];
        }

        int best = -1;
        float secondBest = 1000f;
        for (int v = 0; v < candidates.Length; v++)
        {
            if (candidates[v].Length != ratios.Length)
                continue;

            bool dropped = false;
            int[] pattern = candidates[v];
            int count = ratios.Length;
            // A last element more than 1 away from the pattern is left out of the fit, for example
            // when it runs into the following margin.
            if (!matchLast && !Tolerance.IsWithin(ratios[count - 1], pattern[count - 1], 1f))
            {
                count--;
                dropped = true;
            }

            float shift = 0f;
            if (!paired)
            {
                float patternEven = 0f;
                float patternOdd = 0f;
                for (int i = 0; i < count; i++)
                {
                    if (i % 2 == 0)
                        patternEven += pattern[i];
                    else
                        patternOdd += pattern[i];
                }
                // The shift evens out a uniform widening of even runs against odd runs: the odd
                // excess minus the even excess, spread over count. When the last element was
                // dropped, its measured value is taken out of the sums too.
                shift = (oddSum - patternOdd - evenSum + patternEven - (dropped ? lastOdd - lastEven : 0f)) / count;
            }

            float sum = 0f;
            for (int i = 0; i < count; i++)
            {
                float diff = ratios[i] - pattern[i] + (i % 2 == 0 ? shift : -shift);
                diff *= diff;
                // Any single element off by 2 or more rejects the candidate outright.
                if (diff < 4f)
                {
                    sum += diff;
                }
                else
                {
                    sum = -1f;
                    break;
                }
            }

            if (sum != -1f)
            {
                // The shift is charged as a penalty, so a large correction cannot hide a poor fit.
                sum += shift * shift;
                if (sum < error)
                {
                    // A new best pushes the old best (initially 1000) into second place.
                    secondBest = error;
                    error = sum;
                    best = v;
                    droppedLast = dropped;
                }
                else if (sum < secondBest)
                {
                    secondBest = sum;
                }
            }
        }

        float margin = secondBest - error;
        // For example, error 0.5 and second best 2 give confidence 0.75 and margin 1.5. A lone
        // fitting candidate is compared with 1000.
        confidence = 1f - error / secondBest;
        if (margin < minMargin)
            return -1;
        return best;
    }

    public static int ScoreMatch(float[] ratios, float[] pairRatios, int[][] candidates, int[][] pairCandidates, bool usePairs, out float error, out float confidence)
    {
        error = 1000f;
        confidence = 0f;
        if (pairRatios == null)
            return -1;

        int best = -1;
        for (int k = 0; k < candidates.Length; k++)
        {
            if (candidates[k].Length != pairRatios.Length)
                continue;

            int[] pattern = candidates[k];
            int[] pairPattern = pairCandidates[k];
            float sum = 0f;
            // Without pairs, the final position is not compared, and single-width errors are the
            // only ones counted.
            for (int count = usePairs ? pairPattern.Length : pairPattern.Length - 1, s = 0; s < count; s++)
            {
                float single = ratios[s] - pattern[s];
                single *= single;
                float pair = pairRatios[s] - pairPattern[s];
                pair *= pair;
                float combined = usePairs ? pair + single : single;
                if (usePairs)
                {
                    if (pair > 3f || pair > 3f)
                    {
                        sum = -1f;
                        break;
                    }
                }
                if (combined < 8f)
                {
                    sum += combined;
                }
                else
                {
                    sum = -1f;
                    break;
                }
            }
            if (sum != -1f && sum < error)
            {
                error = sum;
                best = k;
            }
        }

        // Normalised by length: error 1.5 over 6 pairs gives 0.75; an error at or above the length
        // gives 0.
        confidence = error < pairRatios.Length ? 1f - error / pairRatios.Length : 0f;
        return best;
    }

    public static int ScoreDifference(float[] ratios, int[][] candidates, bool wrap, out float error, out float confidence)
    {
        error = 1000f;
        confidence = 0f;
        if (ratios == null)
            return -1;

        int best = -1;
        for (int g = 0; g < candidates.Length; g++)
        {
            if (candidates[g].Length != ratios.Length)
                continue;

            int[] pattern = candidates[g];
            float sum = 0f;
            for (int n = wrap ? pattern.Length : pattern.Length - 1, o = 0; o < n; o++)
            {
                // Compares steps between neighbours, so a constant offset cancels: ratios
                // {1.2,2.2,1.2} against {1,2,1} score 0.
                float diff = ratios[(o + 1) % pattern.Length] - ratios[o] - (pattern[(o + 1) % pattern.Length] - pattern[o]);
                diff *= diff;
                if (diff < 8f)
                {
                    sum += diff;
                }
                else
                {
                    sum = -1f;
                    break;
                }
            }
            if (sum != -1f && sum < error)
            {
                error = sum;
                best = g;
            }
        }

        confidence = error < ratios.Length ? 1f - error / ratios.Length : 0f;
        return best;
    }

    /// <summary>
    /// Measures the next group of runs along the line and returns their widths
    /// relative to the module size, or null if no valid group was found.
    /// </summary>
    public float[] ComputeRatios(int position)
    {
        // Once the end point is reached, no further symbol can be read.
        if (boundedWalk && walker.AtEnd())
            return null;

        int total = elementCounts.Length;
        // Positions past the table use its last counts.
        int elements = elementCounts[position < total ? position : total - 1];
        int modules = moduleCounts[position < total ? position : total - 1];
        int[] widths = new int[elements];
        int count = 0;
        int run = 0;
        int sum = 0;

        while ((boundedWalk && !walker.AtEnd() || !boundedWalk) && (Model.Contains(walker.Current) && count < elements))
        {
            if (Model.IsSet(walker.Current) == currentColor)
            {
                run++;
            }
            else if (run > (int)(currentScale / 3f))
            {
                // With currentScale 4 the threshold is 1, so a run must be 2 pixels long to count.
                // The pixel that ended it starts the new run, so run restarts at 1.
                widths[count++] = run;
                sum += run;
                run = 1;
                // The edge is recorded only when a set run ends.
                if (currentColor)
                    lastEdge = walker.Current;
                currentColor = !currentColor;
            }
            else
            {
                // Too short to be a run: merge it into the previous one.
                if (count > 0)
                {
                    // The short blip is joined to the previous run together with this pixel, and
                    // the colour flips back to that run's colour.
                    count--;
                    run = widths[count] + run + 1;
                    sum -= widths[count];
                }
                else
                {
                    run++;
                }
                currentColor = !currentColor;
            }
            // The total must be within 30% of the expected width: modules 11 and scale 4 accept a
            // sum of 44 (ratio 1.0) and reject 60 (about 1.36).
            if (count == elements && !fixedScale && !Tolerance.IsWithin((float)sum / (float)modules / currentScale, 1f, 0.3f))
                return null;
            // The walker stays on the pixel that ended the last element, so the next symbol starts
            // there.
            if (count < elements)
                walker.Advance();
        }

        if (count < elements)
        {
            // The line ended in the middle of a run, so that run is closed as it stands.
            widths[count++] = run;
            sum += run;
            if (currentColor)
                lastEdge = walker.Current;
            currentColor = !currentColor;
        }
        // At most the final element may be missing; an unfilled slot remains 0.
        if (count < elements - 1)
            return null;

        count = elements;
        // For example, a sum of 44 over 11 modules gives a unit of 4, which becomes the scale for
        // the next symbol.
        float unit = fixedScale ? currentScale : (float)sum / (float)modules;
        currentScale = unit;
        float[] ratios = new float[count];
        for (int o = 0; o < count; o++)
        {
            float ratio = 0f;
            if (usePairs)
            {
                // Each pair ratio is clamped to at least 2, and the last element wraps around to
                // pair with the first.
                ratio = (widths[o] + widths[(o + 1) % count]) / unit;
                if (ratio < 2f)
                    ratio = 2f;
            }
            else
            {
                ratio = widths[o] / unit;
            }
            ratios[o] = ratio;
        }
        return ratios;
    }

    public OptionalPoint Current
    {
        get { return walker.Current; }
    }
}
