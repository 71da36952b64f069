namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// File format of a rendered page image.
	/// </summary>
	public enum ImageFormatKind
	{
		bmp,
		gif,
		jpeg,
		png,
		tiff
	}
}
