namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// The stage an extractor reports progress for: opening the document, then the text
    /// extraction (or, for the CSV extractor, the extraction of the table data).
    /// </summary>
    internal enum ProgressStage
    {
        Loading = 0,
        TextExtraction = 1,
        Extracting = 2
    }
}
