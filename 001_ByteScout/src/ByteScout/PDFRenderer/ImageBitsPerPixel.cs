namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// The colour depth of a rendered image (24 bits by default).
    /// </summary>
    internal enum ImageBitsPerPixel
    {
        BPP1,
        BPP8,
        BPP24,
        BPP32
    }
}
