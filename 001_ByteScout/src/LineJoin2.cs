/*
 * Sets the line join style with the PDF 'j' operator. The constructor stores the LineJoinStyle
 * value as a byte, and EncodeToStream prints that number through WriteDouble, then ' j'. The
 * enum's numeric values therefore appear directly in the output.
 */
using System.IO;

internal struct LineJoin2 : IContentOperator {
    
    // Constructors
    public LineJoin2(LineJoinStyle style) {
        this.join = (byte)style;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.join;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'j');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.LineJoin;
        }
    }
    public byte Join {
        get {
            return this.join;
        }
    }

    // Fields
    private byte join;
}
