using System;

/// <summary>
/// Sorts the scanner's reader types into the three kinds it treats apart: linear readers read
/// rows and get every rotated image, while matrix (2D) and shape (graphics) readers find
/// symbols at any angle and get the unrotated image only.
/// </summary>
internal static class ReaderTraits
{
    private static readonly Type[] LinearBases = new Type[] {
        typeof(DecoderBase), typeof(LineDetector), typeof(SegmentTracer), typeof(RegionDetector), typeof(PatternFillBuilder) };

    private static readonly Type[] MatrixBases = new Type[] {
        typeof(QrReader), typeof(TraceRouter), typeof(ShapeBuilder), typeof(SymbolBuilder), typeof(ShapeBuilder2),
        typeof(ShapeBuilder3), typeof(ScanPatternDetector), typeof(MicroPdfReader), typeof(TextLineDetector) };

    private static readonly Type[] ShapeBases = new Type[] {
        typeof(ShapeDetectorBase), typeof(RingBuilder), typeof(PolygonBuilder), typeof(RegionAnnotator) };

    public static bool IsLinearReader(Type readerType)
    {
        return IsOneOf(readerType, LinearBases);
    }

    public static bool IsMatrixReader(Type readerType)
    {
        return IsOneOf(readerType, MatrixBases);
    }

    public static bool IsShapeReader(Type readerType)
    {
        return IsOneOf(readerType, ShapeBases);
    }

    private static bool IsOneOf(Type readerType, Type[] bases)
    {
        foreach (Type type in bases)
        {
            if (type.IsAssignableFrom(readerType))
                return true;
        }
        return false;
    }
}
