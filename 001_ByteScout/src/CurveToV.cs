/*
 * Cubic Bézier segment serialized as the PDF 'v' operator, which takes only the second control
 * point and the end point, because the first control point is the current point. That is why no
 * field holds a first control point. DecodeFromStream appends the operator through
 * PathEmitter.WriteSegment.
 */
using System.IO;

internal struct CurveToV : IContentOperator {
    
    // Constructors
    public CurveToV(float control2X, float control2Y, float endX, float endY) {
        this.control2X = control2X;
        this.control2Y = control2Y;
        this.endX = endX;
        this.endY = endY;
    }
    /// <summary>
    /// Writes control2X control2Y endX endY v, each value widened to double and followed by a
    /// space. The operator expects exactly four operands, so the count and order here must stay
    /// fixed.
    /// </summary>
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double first = this.control2X;
        DataFormatting.WriteDouble(first, stream);
        stream.WriteByte((byte)' ');
        double second = this.control2Y;
        DataFormatting.WriteDouble(second, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endX, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'v');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.CurveToV;
        }
    }
    public float Control2X {
        get {
            return this.control2X;
        }
    }
    public float Control2Y {
        get {
            return this.control2Y;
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
    private float control2X;
    private float control2Y;
    private float endX;
    private float endY;
}
