/*
 * Sets the stroke width with the PDF 'w' operator. EncodeToStream writes the stored float widened
 * to double, a space, then 'w'. The value is written as given, and DecodeFromStream appends it
 * through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct LineWidth : IContentOperator {
    
    // Constructors
    public LineWidth(float width) {
        this.width = width;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.width;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'w');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.LineWidth;
        }
    }
    public float Width {
        get {
            return this.width;
        }
    }

    // Fields
    private float width;
}
