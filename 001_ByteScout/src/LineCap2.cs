/*
 * Sets the line cap style with the PDF 'J' operator. The constructor stores the LineCapStyle value
 * as a byte, and EncodeToStream prints that number through WriteDouble, then ' J'. The enum's
 * numeric values therefore appear directly in the output.
 */
using System.IO;

internal struct LineCap2 : IContentOperator {
    
    // Constructors
    public LineCap2(LineCapStyle style) {
        this.cap = (byte)style;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.cap;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'J');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.LineCap;
        }
    }
    public byte Cap {
        get {
            return this.cap;
        }
    }

    // Fields
    private byte cap;
}
