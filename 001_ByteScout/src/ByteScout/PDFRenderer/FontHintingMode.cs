namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// Font hinting when glyphs are rendered: the normal hinting or a stronger one.
	/// </summary>
	public enum FontHintingMode
	{
		Default,
		Stronger
	}
}
