namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Which text edges mark column bounds. The values are cast to the page's snap mode (Left,
    /// Right, Both), so the order must stay the same.
    /// </summary>
    internal enum ColumnDetectionByTextAlignment
    {
        Left = 0,
        Right = 1,
        Both = 2
    }
}
