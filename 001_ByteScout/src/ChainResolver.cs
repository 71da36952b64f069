/// <summary>
/// Computes one value from a set of widths: SplitOdd and SplitEven each yield a group and its sum,
/// SelectGroup picks a fixed parameter set keyed on the odd sum, and CountCombinations results for
/// both groups are merged in Search; a false SelectGroup result makes Search return -1.
/// </summary>
internal class ChainResolver : SolverBase {
    public override int Search(int[] widths, int size, Bucket bucket) {
        int oddSum;
        int[] oddWidths = SplitOdd(widths, out oddSum);
        int evenSum;
        int[] evenWidths = SplitEven(widths, out evenSum);
        int oddWidest, evenWidest, groupSum, oddCombinations, evenCombinations;
        // Only odd sums of 12, 10, 8, 6 or 4 have parameters; any other sum returns -1 before
        // counting.
        if (!SelectGroup(oddSum, size, out oddWidest, out evenWidest, out groupSum, out oddCombinations, out evenCombinations)) {
            return -1;
        }
        int oddValue = CountCombinations(oddWidths, 4, oddWidest, bucket == Bucket.Odd);
        int evenValue = CountCombinations(evenWidths, 4, evenWidest, bucket == Bucket.Even);
        // The odd count is scaled by the even group's combination count, then offset by the group
        // base; for oddSum 10, oddValue 3 and evenValue 5 give 3 * 20 + 5 + 348 = 413.
        return oddValue * evenCombinations + evenValue + groupSum;
    }
    private bool SelectGroup(int oddSum, int size, out int oddWidest, out int evenWidest, out int groupSum, out int oddCombinations, out int evenCombinations) {
        // Outs start at -1, so the default case leaves groupSum at -1; success tests against -1,
        // not zero, because case 12 sets groupSum to 0.
        oddWidest = groupSum = oddCombinations = evenCombinations = -1;
        evenWidest = -1;
        switch (oddSum) {
        case 12:
            oddWidest = 7;
            evenWidest = 2;
            groupSum = 0;
            oddCombinations = 87;
            evenCombinations = 4;
            break;
        case 10:
            oddWidest = 5;
            evenWidest = 4;
            groupSum = 348;
            oddCombinations = 52;
            evenCombinations = 20;
            break;
        case 8:
            oddWidest = 4;
            evenWidest = 5;
            groupSum = 1388;
            oddCombinations = 30;
            evenCombinations = 52;
            break;
        case 6:
            oddWidest = 3;
            evenWidest = 6;
            groupSum = 2948;
            oddCombinations = 10;
            evenCombinations = 104;
            break;
        case 4:
            oddWidest = 1;
            evenWidest = 8;
            groupSum = 3988;
            oddCombinations = 1;
            evenCombinations = 204;
            break;
        default:
            break;
        }
        return groupSum != -1;
    }
}
