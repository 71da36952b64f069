/// <summary>
/// Joins the first three widths into a text key and returns its index among six decoded patterns,
/// or -1 if none match.
/// </summary>
internal class TripleLookup : SolverBase {
    public override int Search(int[] widths, int size, Bucket bucket) {
        // Needs at least three widths; widths 1, 2, 3 give key "123".
        string key = widths[0].ToString() + widths[1].ToString() + widths[2].ToString();
        return System.Array.IndexOf<string>(Patterns, key);
    }
    private static readonly string[] Patterns = new string[]{ResourceStrings.DecodeString("", 60290), ResourceStrings.DecodeString("", 61686), ResourceStrings.DecodeString("", 58633), ResourceStrings.DecodeString("", 62453), ResourceStrings.DecodeString("", 63354), ResourceStrings.DecodeString("", 57605)};
}
