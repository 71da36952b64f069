namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// Which objects an extraction area takes: every object that intersects it (the default), or
    /// only the objects lying wholly inside it.
    /// </summary>
    internal enum ExtractionAreaUsageMode
    {
        UseAllIntersectingObjects = 0,
        UseObjectsCompetelyInsideAreaOnly = 1
    }
}
