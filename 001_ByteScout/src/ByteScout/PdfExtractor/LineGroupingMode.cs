namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// How text lines of a table are merged into rows or paragraphs.
    /// </summary>
    internal enum LineGroupingMode
    {
        None = 0,
        GroupByRows,
        JoinOrphanedRows,
        JoinTextLinesIntoParagraphs
    }
}
