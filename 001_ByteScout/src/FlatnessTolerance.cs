/*
 * Sets the flatness tolerance with the PDF 'i' operator. EncodeToStream writes the stored float
 * widened to double, a space, then 'i'. The value is written exactly as given to the constructor,
 * and DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct FlatnessTolerance : IContentOperator {
    
    // Constructors
    public FlatnessTolerance(float tolerance) {
        this.tolerance = tolerance;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double value = this.tolerance;
        DataFormatting.WriteDouble(value, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'i');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.Flatness;
        }
    }
    public float Tolerance {
        get {
            return this.tolerance;
        }
    }

    // Fields
    private float tolerance;
}
