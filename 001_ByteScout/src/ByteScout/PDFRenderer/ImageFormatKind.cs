namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// The file format a rendered page is saved in.
    /// </summary>
    internal enum ImageFormatKind
    {
        png,
        jpeg,
        bmp,
        gif,
        tiff
    }
}
