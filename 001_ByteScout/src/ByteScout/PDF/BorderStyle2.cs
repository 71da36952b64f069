namespace Bytescout.PDF
{
	/// <summary>
	/// Border line of a table drawn by PdfCanvas.
	/// </summary>
	internal enum BorderStyle2
	{
		Solid,
		Dashed
	}
}
