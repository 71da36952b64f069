namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// The quality of text smoothing, vector smoothing or image interpolation when a page is
    /// rendered; the renderer takes 0 as the high-quality setting.
    /// </summary>
    internal enum GraphicsTransformationQuality
    {
        HighQuality = 0,
        HighSpeed = 1
    }
}
