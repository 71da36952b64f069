/*
 * Cubic Bézier segment serialized as the PDF 'y' operator, whose second control point coincides
 * with the end point. Only the first control point and the end point are stored. DecodeFromStream
 * appends the operator through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct CurveToY : IContentOperator {
    
    // Constructors
    public CurveToY(float control1X, float control1Y, float endX, float endY) {
        this.control1X = control1X;
        this.control1Y = control1Y;
        this.endX = endX;
        this.endY = endY;
    }
    /// <summary>
    /// Writes control1X control1Y endX endY y, each value widened to double and followed by a
    /// space. The operator expects exactly four operands in this order, so swapping writes moves
    /// the curve.
    /// </summary>
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double first = this.control1X;
        DataFormatting.WriteDouble(first, stream);
        stream.WriteByte((byte)' ');
        double second = this.control1Y;
        DataFormatting.WriteDouble(second, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endX, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'y');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.CurveToY;
        }
    }
    public float Control1X {
        get {
            return this.control1X;
        }
    }
    public float Control1Y {
        get {
            return this.control1Y;
        }
    }
    public float EndX {
        get {
            return this.endX;
        }
    }
    public float EndY {
        get {
            return this.endY;
        }
    }

    // Fields
    private float control1X;
    private float control1Y;
    private float endX;
    private float endY;
}
