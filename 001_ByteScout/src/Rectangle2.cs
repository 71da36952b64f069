/*
 * Whole rectangle path segment, written as the PDF 're' operator with origin, width and height.
 * EncodeToStream writes originX originY width height re, each value widened to double and
 * space-separated. DecodeFromStream appends it through PathEmitter.WriteSegment. Unlike
 * RoundedRectangle, it stores no sub-segments, and its sizes are written exactly as given.
 */
using System.IO;

internal struct Rectangle2 : IContentOperator {

    // Constructors
    public Rectangle2(float originX, float originY, float width, float height) {
        this.originX = originX;
        this.originY = originY;
        this.width = width;
        this.height = height;
    }
    /// <summary>
    /// The 're' operator reads x, y, width, height in that order, so swapping writes changes the
    /// shape.
    /// </summary>
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double first = this.originX;
        DataFormatting.WriteDouble(first, stream);
        stream.WriteByte((byte)' ');
        double second = this.originY;
        DataFormatting.WriteDouble(second, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.width, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.height, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'r');
        stream.WriteByte((byte)'e');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.Rectangle;
        }
    }
    public float OriginX {
        get {
            return this.originX;
        }
    }
    public float OriginY {
        get {
            return this.originY;
        }
    }
    public float Width {
        get {
            return this.width;
        }
    }
    public float Height {
        get {
            return this.height;
        }
    }

    // Fields
    private float originX;
    private float originY;
    private float width;
    private float height;
}
