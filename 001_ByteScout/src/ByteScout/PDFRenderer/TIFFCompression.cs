namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// The compression of a rendered TIFF image (LZW by default).
    /// </summary>
    internal enum TIFFCompression
    {
        None,
        LZW,
        CCITT3,
        CCITT4,
        RLE,
        JPEG
    }
}
