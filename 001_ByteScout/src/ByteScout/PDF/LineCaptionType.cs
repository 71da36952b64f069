namespace Bytescout.PDF
{
	/// <summary>
	/// Where a line annotation shows its caption: inside the line or on top of it; the member names
	/// are the PDF names the annotation writes and reads.
	/// </summary>
	internal enum LineCaptionType
	{
		Inline,
		Top
	}
}
