namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Rotation applied to every page before extraction.
    /// </summary>
    internal enum RotationAngle
    {
        None = 0,
        Deg90,
        Deg180,
        Deg270
    }
}
