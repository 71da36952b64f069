namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Pixel format of rendered page images; each value is its number of bits per pixel.
	/// </summary>
	public enum ImageBitsPerPixel
	{
		BPP1 = 1,
		BPP8 = 8,
		BPP24 = 24,
		BPP32 = 32
	}
}
