namespace Bytescout.PDFRenderer
{
    /// <summary>
    /// How strongly glyph outlines are hinted when text is rendered.
    /// </summary>
    internal enum FontHintingMode
    {
        Default,
        Stronger
    }
}
