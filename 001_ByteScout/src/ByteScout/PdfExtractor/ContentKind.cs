namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Whether the page cache of an extractor owns (and disposes) the pages it builds, or keeps
    /// them shared with the caller (the default).
    /// </summary>
    internal enum ContentKind
    {
        Shared = 0,
        Owned = 1
    }
}
