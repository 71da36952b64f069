/// <summary>
/// Reads digits from groups of five bars, matching each group to the nearest of ten patterns that
/// each have two set bars. The last group is treated as a check digit.
/// </summary>
internal class SymbolClassifier : ITextWriter {
    private int[][] digitPatterns = new int[][] {new int[] {1, 1, 0, 0, 0}, new int[] {0, 0, 0, 1, 1}, new int[] {0, 0, 1, 0, 1}, new int[] {0, 0, 1, 1, 0}, new int[] {0, 1, 0, 0, 1}, new int[] {0, 1, 0, 1, 0}, new int[] {0, 1, 1, 0, 0}, new int[] {1, 0, 0, 0, 1}, new int[] {1, 0, 0, 1, 0}, new int[] {1, 0, 1, 0, 0}};

    /// <summary>
    /// Counts mismatches against the first flag of bars[start] to bars[start + 4]. The first
    /// pattern with the fewest mismatches wins, and a best of 3 or more gives -1.
    /// </summary>
    protected int FindBestPattern(bool[][] bars, int start) {
        int bestDistance = int.MaxValue;
        int bestDigit = -1;
        for (int digit = 0; digit < digitPatterns.Length; digit++) {
            int distance = 0;
            for (int offset = 0; offset < 5; offset++) {
                distance = distance + ((digitPatterns[digit][offset] - ((bars[start + offset][0] ? 1 : 0)) == 0 ? 0 : 1));
            }
            if (distance < bestDistance) {
                bestDistance = distance;
                bestDigit = digit;
            }
        }
        if (bestDistance < 3) {
            return bestDigit;
        }
        return -1;
    }

    public virtual string Serialize(bool[][] bars, out float confidence) {
        confidence = 1f;
        string text = "";
        int sum = 0;
        // Skips the first and last bar. The group starting at bars.Length - 6 is the check digit,
        // so 32 bars give data groups at 1, 6, 11, 16 and 21 and the check group at 26.
        for (int start = 1; start < bars.Length - 1; start = start + 5) {
            int digit = FindBestPattern(bars, start);
            if (start == bars.Length - 6) {
                // The check digit must equal 10 minus the digit sum mod 10, or 0 when the sum ends
                // in 0, so digits summing to 23 need 7. A mismatch lowers confidence to 0.1, or to
                // 0 if it is already below 1.
                sum = sum % 10;
                if (sum != 0) {
                    sum = 10 - sum;
                }
                if (sum != digit) {
                    confidence = confidence == 1f ? 0.1f : 0f;
                }
            }
            else if (digit != -1) {
                text = text + System.Convert.ToString(digit);
                sum = sum + digit;
            }
            else {
                text = text + ResourceStrings.DecodeString("", 61629);
                confidence = 0f;
            }
        }
        return text;
    }
}
