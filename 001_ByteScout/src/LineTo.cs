/*
 * Straight path segment from the current point to (x, y), written as 'x y l'. Each coordinate is
 * widened to double for DataFormatting.WriteDouble and followed by a space. DecodeFromStream
 * appends the operator through PathEmitter.WriteSegment. PieSlice uses it for the two radii of a
 * slice, and RoundedRectangle uses it for the straight edges.
 */
using System.IO;

internal struct LineTo : IContentOperator {
    
    // Constructors
    public LineTo(float x, float y) {
        this.pointX = x;
        this.pointY = y;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.pointX;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.pointY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'l');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.LineTo;
        }
    }
    public float PointX {
        get {
            return this.pointX;
        }
    }
    public float PointY {
        get {
            return this.pointY;
        }
    }

    // Fields
    private float pointX;
    private float pointY;
}
