namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// The stage the renderer reports progress for: opening the document, then rendering a page.
    /// </summary>
    internal enum RenderStage
    {
        Loading,
        Rendering
    }
}
