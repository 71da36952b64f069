/*
 * Begins a new subpath at (x, y), written as 'x y m' with each coordinate widened to double and
 * followed by a space. EllipticalArc and RoundedRectangle place one first so their curves start
 * from a known point. DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct MoveTo : IContentOperator {
    
    // Constructors
    public MoveTo(float x, float y) {
        this.pointX = x;
        this.pointY = y;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.pointX;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.pointY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'m');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.MoveTo;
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
