namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// How a rendered page becomes a one-bit image: by Otsu's threshold over the grayscale image
    /// (the default) or by Bayer ordered dithering.
    /// </summary>
    internal enum OneBitConversionAlgorithm
    {
        OtsuThreshold,
        BayerOrderedDithering
    }
}
