namespace Bytescout.PDF
{
	/// <summary>
	/// Line ending styles of line annotations; the member names are the PDF names written by LineEndingOptions.
	/// </summary>
	internal enum LineEndingStyle
	{
		None,
		Square,
		Circle,
		Diamond,
		OpenArrow,
		ClosedArrow,
		Butt,
		ROpenArrow,
		RClosedArrow,
		Slash
	}
}
