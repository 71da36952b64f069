namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// How a rendered page is turned into a 1-bit (black and white) image: a threshold computed by
	/// Otsu's method, or ordered dithering.
	/// </summary>
	public enum OneBitConversionAlgorithm
	{
		OtsuThreshold,
		BayerOrderedDithering
	}
}
