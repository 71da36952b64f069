/// <summary>
/// Reads a line of alternating bar and space runs and turns it into template indices. DecodeCore
/// drives a LineStepper. For each token, ReadNextToken has ComputeRatios measure the next group of
/// runs as widths in modules, then picks the closest template with FindBestTemplate or hands the
/// ratios to the aligner. The stepper, the expected color in currentBar, the adaptive
/// currentModuleWidth and lastBarEdge are state that ComputeRatios advances, so tokens are read
/// strictly in order and each call resumes where the last one stopped. The static matchers need
/// none of this state.
/// </summary>
internal class PatternMatcher
{
    /// <summary>
    /// Supplies the image tests: Contains bounds the scan and Overlaps tells whether a point is on
    /// a bar. DecodeWithScale replaces it.
    /// </summary>
    internal IRegionSet Regions = null;

    /// <summary>
    /// This is the same object as the line given to DecodeCore. ComputeRatios advances it, so after
    /// each token it rests on the first pixel of the next run.
    /// </summary>
    private LineStepper stepper = null;

    /// <summary>
    /// Position where the most recent bar run ended; DecodeWithPattern reports it.
    /// </summary>
    private GridPoint lastBarEdge;

    /// <summary>
    /// Starting module width for each decode; currentModuleWidth drifts from it as tokens are
    /// measured.
    /// </summary>
    internal float ModuleWidth;

    /// <summary>
    /// Least gap between the best and second-best template error that FindBestTemplate needs to
    /// accept a match. The default accepts every candidate that passes the per-element limit.
    /// </summary>
    internal float MinimumScore = float.MinValue;

    /// <summary>
    /// Indexed by token position, clamped to the last entry, this gives how many runs form that
    /// token; moduleCounts gives the total width in modules of those runs.
    /// </summary>
    private int[] elementCounts;

    private int[] moduleCounts;

    /// <summary>
    /// Color of the first run; leading pixels of the other color are skipped before reading starts.
    /// </summary>
    private bool startsOnBar;

    /// <summary>
    /// Color the run being counted should have; it flips each time a run closes.
    /// </summary>
    private bool currentBar;

    /// <summary>
    /// When false, FindBestTemplate may leave the last element out of the comparison if it is not
    /// within one module of the template.
    /// </summary>
    private bool keepLastElement;

    /// <summary>
    /// True for start-to-end lines and false for direction-only scans, which run until they leave
    /// Regions.
    /// </summary>
    private bool scanForward;

    /// <summary>
    /// Gives, per position, the template set to match against; -1 lets the aligner, or a plain 0,
    /// decide the token.
    /// </summary>
    private int[] templateIndices;

    /// <summary>
    /// Laid out as [set][template][element] in modules; a template's index within its set is the
    /// token returned.
    /// </summary>
    private int[][][] templates;

    /// <summary>
    /// Same shape as templates, but each element is the sum of itself and its cyclic successor.
    /// </summary>
    private int[][][] pairTemplates;

    /// <summary>
    /// A token that ends the scan once read; -1 disables it.
    /// </summary>
    private int stopToken;

    /// <summary>
    /// Compares sums of adjacent runs instead of single runs. A bar growing at the expense of its
    /// neighbouring space leaves such a sum unchanged.
    /// </summary>
    private bool usePairs;

    private IAligner aligner;

    /// <summary>
    /// When false, a direction-only scan stops after elementCounts.Length tokens.
    /// </summary>
    private bool unlimitedLength = false;

    /// <summary>
    /// When true, the module width never adapts and ComputeRatios skips its total-width check.
    /// </summary>
    private bool fixedModuleWidth = false;

    /// <summary>
    /// Module width used for the current token; ComputeRatios replaces it with each token's
    /// measured width unless fixedModuleWidth is set.
    /// </summary>
    private float currentModuleWidth;

    public GridPoint Pattern
    {
        get
        {
            return this.stepper.Current;
        }
    }

    /// <summary>
    /// Uses a single token shape repeated without limit. The templateIndices array {0} sends every
    /// position to the one template set, and decoding ends after stopToken.
    /// </summary>
    public PatternMatcher(IRegionSet regions, int elementCount, int moduleCount, bool keepLastElement, bool startsOnBar, float moduleWidth, int[][] templates, int stopToken, bool usePairs, IAligner aligner)
    {
        this.unlimitedLength = true;
        this.fixedModuleWidth = false;
        this.Initialize(regions, new int[]{
            elementCount
        }, new int[]{
            moduleCount
        }, new int[1], keepLastElement, startsOnBar, moduleWidth, new int[][][]{
            templates
        }, stopToken, usePairs, aligner);
    }

    /// <summary>
    /// Uses per-position shapes with no stop token, so a direction-only scan reads at most
    /// elementCounts.Length tokens.
    /// </summary>
    public PatternMatcher(IRegionSet regions, int[] elementCounts, int[] moduleCounts, int[] templateIndices, bool keepLastElement, bool startsOnBar, float moduleWidth, int[][][] templates, bool usePairs, IAligner aligner)
    {
        this.unlimitedLength = false;
        this.fixedModuleWidth = false;
        this.Initialize(regions, elementCounts, moduleCounts, templateIndices, keepLastElement, startsOnBar, moduleWidth, templates, -1, usePairs, aligner);
    }

    public PatternMatcher(IRegionSet regions, int[] elementCounts, int[] moduleCounts, int[] templateIndices, bool keepLastElement, bool startsOnBar, float moduleWidth, int[][][] templates, bool usePairs, IAligner aligner, bool unlimitedLength)
    {
        this.unlimitedLength = unlimitedLength;
        this.fixedModuleWidth = false;
        this.Initialize(regions, elementCounts, moduleCounts, templateIndices, keepLastElement, startsOnBar, moduleWidth, templates, -1, usePairs, aligner);
    }

    /// <summary>
    /// Uses a single shape, with the module width held at moduleWidth for the whole scan.
    /// </summary>
    public PatternMatcher(IRegionSet regions, int elementCount, int[] moduleCounts, bool keepLastElement, bool startsOnBar, float moduleWidth, int[][] templates, bool usePairs, IAligner aligner)
    {
        this.unlimitedLength = true;
        this.fixedModuleWidth = true;
        this.Initialize(regions, new int[]{
            elementCount
        }, moduleCounts, new int[1], keepLastElement, startsOnBar, moduleWidth, new int[][][]{
            templates
        }, -1, usePairs, aligner);
    }

    private void Initialize(IRegionSet regions, int[] elementCounts, int[] moduleCounts, int[] templateIndices, bool keepLastElement, bool startsOnBar, float moduleWidth, int[][][] templates, int stopToken, bool usePairs, IAligner aligner)
    {
        this.Regions = regions;
        this.elementCounts = elementCounts;
        this.moduleCounts = moduleCounts;
        this.keepLastElement = keepLastElement;
        this.startsOnBar = startsOnBar;
        this.ModuleWidth = moduleWidth;
        this.templateIndices = templateIndices;
        this.templates = templates;
        this.stopToken = stopToken;
        this.usePairs = usePairs;
        this.aligner = aligner;
        if (!usePairs)
        {
            return;
        }
        // Precomputes pair templates with wrap-around. For example, [3,2,1,1] becomes [5,3,2,4],
        // which matches the pair ratios built in ComputeRatios.
        this.pairTemplates = new int[templates.Length][][];
        for (int set = 0; set < templates.Length; set++)
        {
            int[][] group = templates[set];
            int[][] pairGroup = this.pairTemplates[set] = new int[group.Length][];
            for (int j = 0; j < group.Length; j++)
            {
                int[] template = group[j];
                int[] pairs = pairGroup[j] = new int[template.Length];
                for (int k = 0; k < template.Length; k++)
                {
                    pairs[k] = template[k] + template[(k + 1) % template.Length];
                }
            }
        }
    }

    /// <summary>
    /// Reads at most maxCount tokens from start toward end. DecodeAll passes -1, which the loop's
    /// count-down never brings to zero.
    /// </summary>
    public int[] Decode(FloatPoint start, FloatPoint end, int maxCount, out float averageError, out float maxError, out float averageScore)
    {
        return this.DecodeCore(new LineStepper((GridPoint)start, (GridPoint)end), true, maxCount, out averageError, out maxError, out averageScore);
    }

    public int[] DecodeAll(FloatPoint start, FloatPoint end, out float averageError, out float maxError, out float averageScore)
    {
        return this.DecodeCore(new LineStepper((GridPoint)start, (GridPoint)end), true, -1, out averageError, out maxError, out averageScore);
    }

    /// <summary>
    /// Scans from start along direction until it leaves Regions, then reports where the last bar
    /// ended.
    /// </summary>
    public int[] DecodeWithPattern(FloatPoint start, Direction2 direction, out float averageError, out float maxError, out float averageScore, out GridPoint lastEdge)
    {
        int[] result = this.DecodeCore(new LineStepper(start, direction), false, 1, out averageError, out maxError, out averageScore);
        lastEdge = this.lastBarEdge;
        return result;
    }

    /// <summary>
    /// The new regions and module width stay in place for later calls.
    /// </summary>
    public int[] DecodeWithScale(IRegionSet regions, float moduleWidth, FloatPoint start, FloatPoint end, out float averageError, out float maxError, out float averageScore)
    {
        this.Regions = regions;
        this.ModuleWidth = moduleWidth;
        return this.DecodeCore(new LineStepper((GridPoint)start, (GridPoint)end), true, -1, out averageError, out maxError, out averageScore);
    }

    public int[] DecodeCore(LineStepper line, bool scanForward, int maxCount, out float averageError, out float maxError, out float averageScore)
    {
        this.scanForward = scanForward;
        averageError = 0f;
        maxError = 0f;
        this.stepper = line;
        System.Collections.Generic.LinkedList<int> tokens = new System.Collections.Generic.LinkedList<int>();
        averageScore = 0f;
        // A line longer than 6/5 of the region width is refused with null; for example, width 100
        // allows 120 steps.
        if (line.Remaining > this.Regions.Width * 6 / 5)
        {
            return null;
        }
        // Moves to the first pixel of the starting color so the first run starts cleanly. Forward
        // scans stop at the line end and direction scans at the region edge.
        if (scanForward)
        {
            while (!line.IsDone() && this.Regions.Overlaps(line.Current) != this.startsOnBar)
            {
                line.Advance();
            }
        }
        else
        {
            while (this.Regions.Contains(line.Current) && this.Regions.Overlaps(line.Current) != this.startsOnBar)
            {
                line.Advance();
            }
        }
        // Each decode resets the expected color and the module width, so measurements from an
        // earlier call do not carry over.
        this.currentBar = this.startsOnBar;
        int token = -1;
        bool lastDropped = false;
        this.currentModuleWidth = this.ModuleWidth;
        if (scanForward)
        {
            // Forward reading stops at the region edge, at the line end, after the stop token, or
            // when maxCount counts down to zero.
            while (this.Regions.Contains(line.Current) && !line.IsDone() && (this.stopToken == -1 || token != this.stopToken) && maxCount != 0)
            {
                float error;
                float score;
                token = this.ReadNextToken(tokens, out error, out score, out lastDropped);
                averageScore += score;
                // A token cut off by the line end is still kept, but its error is left out of
                // averageError and maxError; averageError is still divided by the full token
                // count.
                if (!line.IsDone())
                {
                    averageError += error;
                    if (error > maxError)
                    {
                        maxError = error;
                    }
                }
                tokens.AddLast(token);
                maxCount--;
            }
        }
        else
        {
            // Direction scans stop at the region edge, at the length limit, or after the stop
            // token.
            while (this.Regions.Contains(line.Current) && (this.unlimitedLength || tokens.Count < this.elementCounts.Length) && (this.stopToken == -1 || token != this.stopToken))
            {
                float error;
                float score;
                token = this.ReadNextToken(tokens, out error, out score, out lastDropped);
                // Without a stop token, an unreadable group (-1) ends the scan and is not kept.
                if (this.stopToken == -1 && token == -1)
                {
                    break;
                }
                averageScore += score;
                averageError += error;
                if (error > maxError)
                {
                    maxError = error;
                }
                tokens.AddLast(token);
                // A match that had to leave out its last element ends the scan after that token is
                // kept.
                if (lastDropped)
                {
                    break;
                }
            }
        }
        // Averages are taken per token read, including any -1 tokens.
        averageError /= tokens.Count;
        averageScore /= tokens.Count;
        int[] result = new int[tokens.Count];
        tokens.CopyTo(result, 0);
        return result;
    }

    private int ReadNextToken(System.Collections.Generic.LinkedList<int> previous, out float error, out float score, out bool lastDropped)
    {
        lastDropped = false;
        error = 1000f;
        score = 0f;
        // A null ratios array means no full group could be measured, which gives -1 with error
        // 1000 and score 0.
        float[] ratios = this.ComputeRatios(previous.Count);
        if (ratios == null)
        {
            return -1;
        }
        int[][][] patternLengths = this.usePairs ? this.pairTemplates : this.templates;
        int result = -1;
        // Positions beyond the end of templateIndices reuse its last entry.
        int index = (previous.Count < this.templateIndices.Length) ? previous.Count : (this.templateIndices.Length - 1);
        if (this.templateIndices[index] == -1)
        {
            // The aligner path and the default path leave error at 1000 and score at 0.
            if (this.aligner != null)
            {
                result = this.aligner.Align(ratios, previous);
            }
            else
            {
                result = 0;
            }
        }
        else
        {
            result = PatternMatcher.FindBestTemplate(this.MinimumScore, ratios, patternLengths[this.templateIndices[index]], this.usePairs, this.keepLastElement, out error, out score, out lastDropped);
        }
        return result;
    }

    /// <summary>
    /// Returns the index of the candidate, among those the same length as ratios, with the smallest
    /// squared error. It returns -1 if none fits or if the gap to the runner-up is below
    /// minimumScore. Non-pair matching first applies an offset that cancels a uniform widening of
    /// even-indexed elements at the cost of odd-indexed ones.
    /// </summary>
    public static int FindBestTemplate(float minimumScore, float[] ratios, int[][] candidates, bool usePairs, bool keepLast, out float bestError, out float score, out bool lastDropped)
    {
        bestError = 1000f;
        score = 0f;
        lastDropped = false;
        if (ratios == null)
        {
            return -1;
        }
        // The even and odd sums of the measured ratios feed the offset. lastEven or lastOdd holds
        // the final ratio so its share can be removed when that element is dropped.
        float evenSum = 0f;
        float oddSum = 0f;
        float lastEven = 0f;
        float lastOdd = 0f;
        if (!usePairs)
        {
            for (int j = 0; j < ratios.Length; j++)
            {
                if (j % 2 == 0)
                {
                    evenSum += ratios[j];
                }
                else
                {
                    oddSum += ratios[j];
                }
            }
            if (ratios.Length % 2 == 0)
            {
                lastOdd = ratios[ratios.Length - 1];
            }
            else
            {
                lastEven = ratios[ratios.Length - 1];
            }
        }
        int bestIndex = -1;
        float secondError = 1000f;
        for (int k = 0; k < candidates.Length; k++)
        {
            if (candidates[k].Length == ratios.Length)
            {
                bool dropped = false;
                int[] template = candidates[k];
                int count = ratios.Length;
                // Without keepLast, a last element that VectorMath.IsWithin does not place within
                // 1 of the template is excluded instead of rejecting the candidate.
                if (!keepLast && !VectorMath.IsWithin(ratios[count - 1], template[count - 1], 1f))
                {
                    count--;
                    dropped = true;
                }
                float offset = 0f;
                if (!usePairs)
                {
                    float templateEven = 0f;
                    float templateOdd = 0f;
                    for (int m = 0; m < count; m++)
                    {
                        if (m % 2 == 0)
                        {
                            templateEven += template[m];
                        }
                        else
                        {
                            templateOdd += template[m];
                        }
                    }
                    // For example, ratios [2.5, 0.5] against template [2, 1] give offset (0.5 - 1
                    // - 2.5 + 2) / 2 = -0.5. Both corrected differences then become 0, and the
                    // error is (-0.5)² = 0.25.
                    offset = (oddSum - templateOdd - evenSum + templateEven - (dropped ? (lastOdd - lastEven) : 0f)) / count;
                }
                float sum = 0f;
                for (int n = 0; n < count; n++)
                {
                    float difference = ratios[n] - template[n] + ((n % 2 == 0) ? offset : (-offset));
                    difference *= difference;
                    // Any element off by two modules or more (squared difference 4) rejects the
                    // candidate. The value -1 marks the rejection because a real sum is never
                    // negative.
                    if (difference < 4f)
                    {
                        sum += difference;
                    }
                    else
                    {
                        sum = -1f;
                        break;
                    }
                }
                if (sum != -1f)
                {
                    // The offset itself is penalized, so a large width correction cannot hide a
                    // poor fit.
                    sum += offset * offset;
                    if (sum < bestError)
                    {
                        secondError = bestError;
                        bestError = sum;
                        bestIndex = k;
                        lastDropped = dropped;
                    }
                    else if (sum < secondError)
                    {
                        secondError = sum;
                    }
                }
            }
        }
        // With a single match the runner-up stays at 1000, so the gap is large and the score is 1
        // - error/1000. With no match, bestIndex stays -1 and the score is 0.
        float margin = secondError - bestError;
        score = 1f - bestError / secondError;
        return (margin >= minimumScore) ? bestIndex : -1;
    }

    /// <summary>
    /// Scores each index by the squared differences of firstRatios and secondRatios against the
    /// parallel firstTemplates and secondTemplates at that index. Only templates whose length
    /// equals secondRatios.Length are tried, and firstRatios must be at least that long.
    /// </summary>
    public static int FindBestTemplatePair(float[] firstRatios, float[] secondRatios, int[][] firstTemplates, int[][] secondTemplates, bool checkSecond, out float bestError, out float score)
    {
        bestError = 1000f;
        score = 0f;
        if (secondRatios != null)
        {
            int bestIndex = -1;
            for (int i = 0; i < firstTemplates.Length; i++)
            {
                if (firstTemplates[i].Length == secondRatios.Length)
                {
                    int[] firstTemplate = firstTemplates[i];
                    int[] secondTemplate = secondTemplates[i];
                    float sum = 0f;
                    // Without checkSecond, only firstRatios is compared and the last element is
                    // skipped.
                    int count = checkSecond ? secondTemplate.Length : (secondTemplate.Length - 1);
                    for (int j = 0; j < count; j++)
                    {
                        float firstDifference = firstRatios[j] - firstTemplate[j];
                        firstDifference *= firstDifference;
                        float secondDifference = secondRatios[j] - secondTemplate[j];
                        secondDifference *= secondDifference;
                        float combined = checkSecond ? (secondDifference + firstDifference) : firstDifference;
                        // With checkSecond, a squared second difference above 3 rejects the
                        // candidate even when the combined value stays under 8.
                        if (checkSecond && secondDifference > 3f)
                        {
                            sum = -1f;
                            break;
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
                    if (sum != -1f && sum < bestError)
                    {
                        bestError = sum;
                        bestIndex = i;
                    }
                }
            }
            // The score is 1 minus the error per element; for example, error 1.5 over 6 elements
            // gives 0.75. An error at or above the element count gives 0.
            score = ((bestError < secondRatios.Length) ? (1f - bestError / secondRatios.Length) : 0f);
            return bestIndex;
        }
        return -1;
    }

    /// <summary>
    /// Compares the step from each ratio to the next with the same step in the template, so adding
    /// a constant to every ratio does not change the error.
    /// </summary>
    public static int FindBestDeltaTemplate(float[] ratios, int[][] candidates, bool wrap, out float bestError, out float score)
    {
        bestError = 1000f;
        score = 0f;
        if (ratios != null)
        {
            int bestIndex = -1;
            for (int i = 0; i < candidates.Length; i++)
            {
                if (candidates[i].Length == ratios.Length)
                {
                    int[] template = candidates[i];
                    float sum = 0f;
                    // With wrap, the step from the last element back to the first is also
                    // compared. For example, ratios [1,3,2] against [1,3,1] give step errors 0 and
                    // 1, plus 1 with wrap, so the total error is 1 or 2.
                    int count = wrap ? template.Length : (template.Length - 1);
                    for (int j = 0; j < count; j++)
                    {
                        float difference = ratios[(j + 1) % template.Length] - ratios[j] - (template[(j + 1) % template.Length] - template[j]);
                        difference *= difference;
                        if (difference < 8f)
                        {
                            sum += difference;
                        }
                        else
                        {
                            sum = -1f;
                            break;
                        }
                    }
                    if (sum != -1f && sum < bestError)
                    {
                        bestError = sum;
                        bestIndex = i;
                    }
                }
            }
            score = ((bestError < ratios.Length) ? (1f - bestError / ratios.Length) : 0f);
            return bestIndex;
        }
        return -1;
    }

    /// <summary>
    /// Measures the next elementCount runs from the stepper's position and returns each as a width
    /// in modules. It returns null when the group is too short or its total width does not agree
    /// with the current module width.
    /// </summary>
    public float[] ComputeRatios(int position)
    {
        if (this.scanForward && this.stepper.IsDone())
        {
            return null;
        }
        int length = this.elementCounts.Length;
        // Positions beyond the end of elementCounts reuse its last shape.
        int elementCount = this.elementCounts[(position < length) ? position : (length - 1)];
        int moduleCount = this.moduleCounts[(position < length) ? position : (length - 1)];
        int[] runs = new int[elementCount];
        int filled = 0;
        int run = 0;
        int total = 0;
        new LineStepper(this.stepper);
        // Direction scans are bounded only by Regions; forward scans are also bounded by the line
        // end.
        while (((this.scanForward && !this.stepper.IsDone()) || !this.scanForward) && this.Regions.Contains(this.stepper.Current) && filled < elementCount)
        {
            if (this.Regions.Overlaps(this.stepper.Current) == this.currentBar)
            {
                run++;
            }
            else if (run > (int)(this.currentModuleWidth / 3f))
            {
                runs[filled++] = run;
                total += run;
                run = 1;
                if (this.currentBar)
                {
                    this.lastBarEdge = this.stepper.Current;
                }
                this.currentBar = !this.currentBar;
            }
            else
            {
                // A shorter run counts as noise. It merges into the previous element together with
                // the current pixel, which has that element's color, and the expected color
                // returns to it. Before any element exists, the noise is simply added to the run.
                if (filled > 0)
                {
                    filled--;
                    run = runs[filled] + run + 1;
                    total -= runs[filled];
                }
                else
                {
                    run++;
                }
                this.currentBar = !this.currentBar;
            }
            // Once all runs are in, total / moduleCount divided by the current module width must
            // be within 0.3 of 1 per VectorMath.IsWithin. For example, 11 modules at width 3
            // expect a total near 33.
            if (filled == elementCount && !this.fixedModuleWidth && !VectorMath.IsWithin(total / (float)moduleCount / this.currentModuleWidth, 1f, 0.3f))
            {
                return null;
            }
            // The stepper is not advanced after the last run closes, so it stays on the first
            // pixel of the next token, which the next call counts.
            if (filled < elementCount)
            {
                this.stepper.Advance();
            }
        }
        // A run still open when the scan leaves the line or the region becomes the last element.
        if (filled < elementCount)
        {
            runs[filled++] = run;
            total += run;
            if (this.currentBar)
            {
                this.lastBarEdge = this.stepper.Current;
            }
            this.currentBar = !this.currentBar;
        }
        // One missing element is tolerated, and its slot stays 0.
        if (filled < elementCount - 1)
        {
            return null;
        }
        filled = elementCount;
        // The measured module width becomes the reference for the next token, which lets the scale
        // drift along the line.
        float unit = this.fixedModuleWidth ? this.currentModuleWidth : (total / (float)moduleCount);
        this.currentModuleWidth = unit;
        float[] ratios = new float[filled];
        for (int i = 0; i < filled; i++)
        {
            float ratio = 0f;
            if (this.usePairs)
            {
                // Pairs wrap around and are floored at 2 modules. For example, runs [6,3,3,9] with
                // 7 modules give unit 3, single ratios [2,1,1,3] and pair ratios [3,2,4,5].
                ratio = (runs[i] + runs[(i + 1) % filled]) / unit;
                if (ratio < 2f)
                {
                    ratio = 2f;
                }
            }
            else
            {
                ratio = runs[i] / unit;
            }
            ratios[i] = ratio;
        }
        return ratios;
    }
}
