/*
 * Sets the miter limit with the PDF 'M' operator. EncodeToStream writes the stored float widened
 * to double, a space, then 'M'. The value is written as given, and DecodeFromStream appends it
 * through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct MiterLimit : IContentOperator {
    
    // Constructors
    public MiterLimit(float limit) {
        this.limit = limit;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.limit;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'M');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.MiterLimit;
        }
    }
    public float Limit {
        get {
            return this.limit;
        }
    }

    // Fields
    private float limit;
}
