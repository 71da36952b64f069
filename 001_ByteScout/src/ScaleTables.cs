/// <summary>
/// Holds start and stop width patterns and their reversed forms, each reversed array mirroring a
/// row of StartStopPatterns. Normalize divides by 17, which is the total of the first row.
/// </summary>
internal class ScaleTables {
    public static readonly int[][] StartStopPatterns = new int[][] {new int[] {8, 1, 1, 1, 1, 1, 1, 3}, new int[] {1, 2, 1, 1, 1, 3, 1, 1, 7}};
    public static readonly int[] StopPatternReversed = new int[] {7, 1, 1, 3, 1, 1, 1, 2, 1};
    public static readonly int[] StartPatternReversed = new int[] {3, 1, 1, 1, 1, 1, 1, 8};
    public static readonly int[] ElementWidthsC = new int[] {9, 2, 2, 2, 2, 2, 4};

    public static float Normalize(float width) {
        return width / 17f;
    }
}
