/// <summary>
/// Reads a bar pattern across a candidate quad along five lines and turns an agreed reading into a
/// number. CreateSegment runs a PatternMatcher built from ElementPatterns on each line. At least
/// three lines must give the same reading as the first usable one. Then the quad is narrowed to the
/// matched width and the reading goes to StoreValue, which weights each element by a power of two.
/// </summary>
internal class PatternLocator : SegmentTracer {
    private static readonly int[][] BarPatterns = new int[][] {new int[] {1, 2, 1, 2, 1, 2}, new int[] {1, 2, 1, 2, 3, 2}, new int[] {1, 2, 3, 2, 1, 2}, new int[] {1, 2, 3, 2, 3, 2}, new int[] {3, 2, 1, 2, 1, 2}, new int[] {3, 2, 1, 2, 3, 2}, new int[] {3, 2, 3, 2, 1, 2}, new int[] {3, 2, 3, 2, 3, 2}};
    private static readonly int[][] ElementPatterns = new int[][] {new int[] {1, 2}, new int[] {3, 2}};
    /// <summary>
    /// These are weights between the bottom and top edges: 0.5 is the middle line, 0.2 lies nearer
    /// the bottom edge and 0.8 nearer the top.
    /// </summary>
    private float[] scanPositions = new float[] {0.5f, 0.2f, 0.35f, 0.65f, 0.8f};

    public PatternLocator() {
        levelTables = BarPatterns;
        trackTables = null;
        useFastPath = false;
    }

    public override Token GetIterator() {
        return Token.Pharmacode;
    }

    protected override Quad CreateSegment(BitmapAnalyzer analyzer, int index, Quad quad, Candidate2 candidate) {
        PatternMatcher matcher = new PatternMatcher(analyzer, 2, new int[] {3, 5}, false, true, candidate.ModuleAngle, ElementPatterns, useFastPath, null);
        float minimumScore = 1e-07f;
        matcher.MinimumScore = minimumScore;
        Offset shift = Offset.Zero;
        int[] firstMatch = null;
        int agreeing = 0;
        quad.Score = 0f;
        float[] positions = scanPositions;
        for (int k = 0; k < positions.Length; k++) {
            float weight = positions[k];
            GridPoint start = (GridPoint)(quad.TopLeft * weight + quad.BottomLeft * (1.0f - weight));
            GridPoint end = (GridPoint)(quad.TopRight * weight + quad.BottomRight * (1.0f - weight));
            float first, second, score;
            GridPoint found;
            int[] match = matcher.DecodeWithPattern((FloatPoint)start, (Direction2)(end - start), out first, out second, out score, out found);
            // Every line's score is summed, including lines that matched nothing, so the final
            // average is over all five lines.
            quad.Score += score;
            if (match != null && match.Length > 3) {
                // The first reading with more than three elements becomes the reference. A later
                // reading counts only if it matches in length and in every element; other readings
                // are ignored rather than counted against it.
                if (firstMatch == null) {
                    firstMatch = match;
                    agreeing = 1;
                    shift = found - start;
                }
                else if (match.Length == firstMatch.Length) {
                    bool same = true;
                    for (int u = 0; u < match.Length && same; u++) {
                        if (match[u] != firstMatch[u]) {
                            same = false;
                        }
                    }
                    if (same) {
                        agreeing++;
                    }
                }
            }
        }
        // The reference counts as one, so three of the five lines must agree. The right edge then
        // moves to the left edge plus the offset of the point the first match reported.
        if (agreeing >= 3 && StoreValue(quad, firstMatch)) {
            quad.TopRight = (FloatPoint)((GridPoint)quad.TopLeft + shift);
            quad.BottomRight = (FloatPoint)((GridPoint)quad.BottomLeft + shift);
            quad.Score /= scanPositions.Length;
            return quad;
        }
        return null;
    }

    private bool StoreValue(Quad quad, int[] bars) {
        int value = 0;
        for (int position = 0; position < bars.Length; position++) {
            // Elements are read from last to first: the element at distance p from the end adds
            // 2^p when it is 0 and 2^(p+1) otherwise. For example, [1, 0, 0] gives 1 + 2 + 8 = 11.
            int weight = bars[bars.Length - 1 - position] == 0 ? (int)System.Math.Pow(2, position) : (int)System.Math.Pow(2, position + 1);
            value = value + weight;
        }
        string text = System.Convert.ToString(value);
        quad.Values = new DataValue[] {new TextValue(text)};
        return true;
    }
}
