/// <summary>
/// Base for segments: each reports its kind, its x and y arrays, and its body stream.
/// </summary>
abstract class Segment
{

    public abstract SegmentKind Kind { get; }

    public abstract float[] Xs { get; set; }

    public abstract float[] Ys { get; set; }

    public abstract PdfStream2 Body { get; }

}
