/// <summary>
/// Decodes a signed value sequence into pattern indices. DetectSingleSet calls CollectRuns to cut
/// the values into alternating runs, and CollectRuns checks that the runs fill whole groups and
/// that their lengths are consistent. MatchGroup then correlates each group with every precomputed
/// Template2 and keeps the best index. CollectRuns and MatchGroup share the runs list, which each
/// call refills, so CollectRuns must run first and one instance cannot serve two detections at
/// once.
/// </summary>
internal class PeriodDetector
{
    private readonly int[] runCounts;
    private readonly int[] runWidths;
    private readonly int[] runLimits;

    /// <summary>
    /// One Template2 array per pattern set, built once by the constructor.
    /// </summary>
    private readonly Template2[][] templates;

    /// <summary>
    /// Largest pattern element that enters the statistics; CollectRuns uses it to bound the ratio
    /// of longest to shortest run.
    /// </summary>
    private readonly int maxElement;

    /// <summary>
    /// Number of runs in one group matched against a pattern.
    /// </summary>
    private readonly int groupSize;

    private readonly int groupCount;

    private readonly bool singleSet;

    /// <summary>
    /// Run lengths written by CollectRuns and read by MatchGroup through absolute indices.
    /// </summary>
    private System.Collections.Generic.List<int> runs = new System.Collections.Generic.List<int>(200);

    public PeriodDetector(int[] counts, int[] widths, int[] limits, int[][][] patterns)
    {
        runCounts = counts;
        runWidths = widths;
        runLimits = limits;
        BuildTemplates(patterns, out templates, out maxElement);
    }

    public PeriodDetector(int size, int count, int[][] patterns)
    {
        groupSize = size;
        groupCount = count;
        int[][][] array = new int[1][][];
        array[0] = patterns;
        BuildTemplates(array, out templates, out maxElement);
        singleSet = true;
    }

    /// <summary>
    /// For every pattern, computes the mean and the population standard deviation separately for
    /// its even-indexed and odd-indexed elements, so MatchGroup only has to compute the run side.
    /// An even-length pattern leaves its last element out.
    /// </summary>
    private void BuildTemplates(int[][][] sets, out Template2[][] result, out int maxValue)
    {
        Template2[][] array = new Template2[sets.Length][];
        result = array;
        maxValue = 0;
        for (int i = 0; i < sets.Length; i++)
        {
            int[][] patterns = sets[i];
            Template2[] built = array[i] = new Template2[patterns.Length];
            for (int k = 0; k < patterns.Length; k++)
            {
                int[] pattern = patterns[k];
                float evenSum = 0f;
                float oddSum = 0f;
                float evenSquares = 0f;
                float oddSquares = 0f;
                int evenCount = 0;
                int oddCount = 0;

                Template2 template = default(Template2);

                int length;
                template.Pattern = pattern;
                if (pattern.Length % 2 == 0)
                {
                    length = pattern.Length - 1;
                }
                else
                {
                    length = pattern.Length;
                }

                for (int l = 0; l < length; l++)
                {
                    if (l % 2 == 0)
                    {
                        evenSum += pattern[l];
                        evenSquares += pattern[l] * pattern[l];
                        evenCount++;
                    }
                    else
                    {
                        oddSum += pattern[l];
                        oddSquares += pattern[l] * pattern[l];
                        oddCount++;
                    }
                    if (pattern[l] > maxValue)
                    {
                        maxValue = pattern[l];
                    }
                }

                template.EvenMean = evenSum / evenCount;
                // The 0.001 offset keeps the deviation above zero: in {1,3,1} the even elements
                // are 1 and 1, which gives a variance of 0 and a deviation of 0.001.
                template.EvenDeviation = 0.001f + (float)System.Math.Sqrt((double)(evenSquares / evenCount - evenSum / evenCount * (evenSum / evenCount)));
                template.OddMean = oddSum / oddCount;
                template.OddDeviation = 0.001f + (float)System.Math.Sqrt((double)(oddSquares / oddCount - oddSum / oddCount * (oddSum / oddCount)));
                built[k] = template;
            }
        }
    }

    public int[] Detect(float[] values, out float meanError, out float worstError, out float meanScore)
    {
        // The single-set constructor sets this flag, and all of the scoring happens in
        // DetectSingleSet.
        if (singleSet)
        {
            return DetectSingleSet(values, out meanError, out worstError, out meanScore);
        }
        meanScore = 1f;
        meanError = 0f;
        worstError = 0f;
        int[] result = new int[this.runCounts.Length];
        int position = 0;
        this.SkipToNegative(values, ref position);
        for (int i = 0; i < this.runCounts.Length; i++)
        {
            int count = this.runCounts[i];
            for (int j = 0; j < count; j++)
            {
                if (position >= values.Length)
                {
                    break;
                }
                this.SkipRun(values, ref position);
            }
            int limit = this.runLimits[i];
        }
        return result;
    }

    private int[] DetectSingleSet(float[] values, out float meanError, out float worstError, out float meanScore)
    {
        int count;
        CollectRuns(values, out meanScore, out count);
        // CollectRuns leaves the score at 0 when there is no negative value, the runs do not fill
        // whole groups, or the run lengths spread too far; the result is then empty with an error
        // of 10.
        if (meanScore < 0.01f)
        {
            meanError = 10f;
            worstError = 10f;
            return new int[0];
        }
        int[] result = new int[count];
        // Only an odd number of runs per group is compared: with a groupSize of 6, the first 5
        // runs of each group.
        int length = (this.groupSize % 2 == 0) ? (this.groupSize - 1) : this.groupSize;
        Template2[] set = this.templates[0];
        float total = 0f;
        float lowest = 1f;
        for (int i = 0; i < count; i++)
        {
            int start = i * this.groupSize;
            int index;
            float similarity;
            this.MatchGroup(start, start + length, set, out index, out similarity);
            result[i] = index;
            total += similarity;
            if (similarity < lowest)
            {
                lowest = similarity;
            }
        }
        // Similarities of 0.9 and 0.7 give a meanScore of 0.8, a meanError of 0.2 and a worstError
        // of 0.3.
        meanScore = total / count;
        meanError = 1f - meanScore;
        worstError = 1f - lowest;
        return result;
    }

    /// <summary>
    /// Starting at the first negative value, cuts the values into alternating runs, the first of
    /// them negative. A value below -0.3 continues a negative run and ends a positive one, and a
    /// value of 0.3 or more does the opposite. Any value from -0.3 up to but not including 0.3
    /// always ends the current run. Min and max lengths are tracked separately for the two
    /// polarities.
    /// </summary>
    private void CollectRuns(float[] values, out float score, out int groups)
    {
        System.Collections.Generic.List<int> list = runs;
        list.Clear();
        score = 0f;
        groups = 0;
        int position = 0;
        this.SkipToNegative(values, ref position);
        // With no negative value, score and groups stay at 0.
        if (position >= values.Length)
        {
            return;
        }
        int minFirst = 2147483647;
        int maxFirst = 0;
        int minSecond = 2147483647;
        int maxSecond = 0;
        bool boundary = false;
        int runStart = position;
        bool first = true;
        while (position < values.Length)
        {
            float value = values[position];
            boundary = false;
            if (value < -0.3f)
            {
                boundary = !first;
            }
            else if (value < 0.3f)
            {
                boundary = true;
            }
            else
            {
                boundary = first;
            }
            if (boundary)
            {
                int length = position - runStart;

                if (first)
                {
                    if (length > maxFirst)
                    {
                        maxFirst = length;
                    }
                    if (length < minFirst)
                    {
                        minFirst = length;
                    }
                }
                else
                {
                    if (length > maxSecond)
                    {
                        maxSecond = length;
                    }
                    if (length < minSecond)
                    {
                        minSecond = length;
                    }
                }
                this.runs.Add(length);
                runStart = position;
                first = !first;
            }
            position++;
        }
        // The run still open at the end of the values is recorded like the others.
        int last = position - runStart;
        if (first)
        {
            if (last > maxFirst)
            {
                maxFirst = last;
            }
            if (last < minFirst)
            {
                minFirst = last;
            }
        }
        else
        {
            if (last > maxSecond)
            {
                maxSecond = last;
            }
            if (last < minSecond)
            {
                minSecond = last;
            }
        }
        this.runs.Add(last);
        int count = this.runs.Count;
        // An odd run count is rounded up, so 11 runs with a groupSize of 6 become 12 runs in 2
        // groups.
        if (count % 2 == 1)
        {
            count++;
        }
        groups = count / this.groupSize;
        if (groups * this.groupSize != count)
        {
            // Leftover runs return with the score still 0, although groups has already been set.
            return;
        }
        if (minFirst < 2)
        {
            minFirst = 2;
        }
        // The shortest run is floored at 2 first; with a maxElement of 4, runs of 2 to 24 pass
        // (ratio 12), but runs of 2 to 26 (ratio 13) fail.
        if (maxFirst / (float)minFirst > maxElement * 3f)
        {
            return;
        }
        if (minSecond < 2)
        {
            minSecond = 2;
        }
        if (maxSecond / (float)minSecond > maxElement * 3f)
        {
            return;
        }
        // The score reaches 1 only after every check has passed.
        score = 1f;
    }

    /// <summary>
    /// Computes the mean and deviation of runs[start..end) for even and odd offsets. Each pattern
    /// is then scored by a correlation-style ratio, covariance over the product of deviations,
    /// taken separately on even and odd positions; the weaker of the two is the score. It returns
    /// the index and score of the best pattern.
    /// </summary>
    private void MatchGroup(int start, int end, Template2[] set, out int best, out float bestScore)
    {
        float evenSum = 0f;
        int evenCount = 0;
        float evenSquares = 0f;
        float oddSum = 0f;
        int oddCount = 0;
        float oddSquares = 0f;
        bool even = true;
        for (int i = start; i < end; i++)
        {
            int run = this.runs[i];
            if (even)
            {
                evenSum += run;
                evenSquares += run * run;
                evenCount++;
            }
            else
            {
                oddSum += run;
                oddSquares += run * run;
                oddCount++;
            }
            even = !even;
        }
        float evenMean = evenSum / evenCount;
        float evenDeviation = 0.001f + (float)System.Math.Sqrt((double)(evenSquares / evenCount - evenMean * evenMean));
        float oddMean = oddSum / oddCount;
        float oddDeviation = 0.001f + (float)System.Math.Sqrt((double)(oddSquares / oddCount - oddMean * oddMean));
        best = -1;
        bestScore = -2f;
        for (int j = 0; j < set.Length; j++)
        {
            Template2 template = set[j];
            int[] pattern = template.Pattern;
            int length = evenCount + oddCount;
            float sum = 0f;
            for (int k = 0; k < length; k += 2)
            {
                sum += this.runs[start + k] * pattern[k];
            }
            // The 0.001 offsets on both deviations keep this denominator above zero when the runs
            // or the pattern are flat.
            float evenScore = (sum / evenCount - evenMean * template.EvenMean + 1.0000001E-06f) / (evenDeviation * template.EvenDeviation);
            sum = 0f;
            for (int k = 1; k < length; k += 2)
            {
                sum += this.runs[start + k] * pattern[k];
            }
            float oddScore = (sum / oddCount - oddMean * template.OddMean + 1.0000001E-06f) / (oddDeviation * template.OddDeviation);
            // Subtracting j/1000 breaks near ties in favour of earlier patterns, so with equal
            // correlations of 0.95, pattern 0 beats pattern 3 by 0.003.
            float score = System.Math.Min(evenScore, oddScore) - j / 1000f;
            if (score > bestScore)
            {
                bestScore = score;
                best = j;
            }
        }
    }

    /// <summary>
    /// Leaves position at the first negative value, or at values.Length if there is none.
    /// </summary>
    private void SkipToNegative(float[] values, ref int position)
    {
        int length = values.Length;
        while (position < length)
        {
            float value = values[position];
            float zero = 0f;
            if (value < zero)
            {
                break;
            }
            position++;
        }
    }

    /// <summary>
    /// Moves past every value that shares the sign of values[position]; position must be below
    /// values.Length on entry, which the caller checks.
    /// </summary>
    private void SkipRun(float[] values, ref int position)
    {
        int length = values.Length;
        bool negative = values[position] < 0f;
        while (position < length && (values[position] < 0f) == negative)
        {
            position++;
        }
    }

    /// <summary>
    /// Even and odd position statistics of one pattern, as BuildTemplates fills them.
    /// </summary>
    private struct Template2
    {
        public int[] Pattern;

        public float OddMean;

        public float OddDeviation;

        public float EvenMean;

        public float EvenDeviation;
    }
}
