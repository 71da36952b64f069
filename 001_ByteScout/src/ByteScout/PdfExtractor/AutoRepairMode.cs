namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// The outcome of the scan of a text sample for damaged fonts: None when the sample was too
    /// short (or could not be scored), Analyzed when its score was taken, so that a repair pass
    /// with OCR may follow.
    /// </summary>
    internal enum AutoRepairMode
    {
        None = 0,
        Analyzed = 1
    }
}
