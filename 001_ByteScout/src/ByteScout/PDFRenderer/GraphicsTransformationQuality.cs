namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Quality of text smoothing, vector smoothing and image interpolation when a page is rendered.
	/// The page renderer takes the value as its WriteMode: 0 draws in high quality, 1 fast.
	/// </summary>
	public enum GraphicsTransformationQuality
	{
		HighQuality,
		HighSpeed
	}
}
