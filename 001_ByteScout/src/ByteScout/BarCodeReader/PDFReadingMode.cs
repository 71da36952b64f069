namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// How barcodes are read from a PDF document: RenderPDF renders each page to an image and
	/// scans that.
	/// </summary>
	public enum PDFReadingMode
	{
		RenderPDF = 0
	}
}
