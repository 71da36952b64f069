namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// How OCR results are cached: WholePage keeps the recognized text of each page.
    /// </summary>
    internal enum OCRCacheMode
    {
        WholePage = 0
    }
}
