namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// How table columns are found: from content groups and borders (the default) or by heuristics.
    /// </summary>
    internal enum ColumnDetectionMode
    {
        ContentGroupsAndBorders = 0,
        Heuristic
    }
}
