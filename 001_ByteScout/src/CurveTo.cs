using System.IO;

/// <summary>
/// Describes a cubic Bézier segment that starts at the current point, with two control points and
/// an end point, and serializes it as the PDF 'c' operator. EncodeToStream writes the six
/// coordinates space-separated in constructor order, and DecodeFromStream appends the operator
/// through PathEmitter.WriteSegment. EllipticalArc and RoundedRectangle build their curved parts
/// from instances of this struct.
/// </summary>
internal struct CurveTo : IContentOperator {
    
    // Constructors
    public CurveTo(float control1X, float control1Y, float control2X, float control2Y, float endX, float endY) {
        this.control1X = control1X;
        this.control1Y = control1Y;
        this.control2X = control2X;
        this.control2Y = control2Y;
        this.endX = endX;
        this.endY = endY;
    }
    /// <summary>
    /// Produces control1X control1Y control2X control2Y endX endY c. The start point is never
    /// written because the operator continues from wherever the previous segment ended; the
    /// trailing space keeps the last operand apart from 'c'.
    /// </summary>
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double first = this.control1X;
        DataFormatting.WriteDouble(first, stream);
        stream.WriteByte((byte)' ');
        double second = this.control1Y;
        DataFormatting.WriteDouble(second, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.control2X, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.control2Y, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endX, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.endY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'c');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.CurveTo;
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
    private float control1X;
    private float control1Y;
    private float control2X;
    private float control2Y;
    private float endX;
    private float endY;
}
