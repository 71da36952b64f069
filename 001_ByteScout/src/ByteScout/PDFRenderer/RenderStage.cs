namespace Bytescout.PDFRenderer
{
	/// <summary>
	/// The stage that a progress report of the renderer is about: loading the document or rendering
	/// a page.
	/// </summary>
	public enum RenderStage
	{
		Loading,
		Rendering
	}
}
