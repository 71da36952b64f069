namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Compression of rendered pages saved as TIFF images.
	/// </summary>
	public enum TIFFCompression
	{
		None,
		LZW,
		CCITT3,
		CCITT4,
		RLE,
		JPEG
	}
}
