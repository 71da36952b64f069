namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// What an opened document holds: text only, scanned pages only, or both.
    /// </summary>
    internal enum DocumentKind
    {
        Text = 0,
        Scanned = 1,
        Mixed = 2
    }
}
