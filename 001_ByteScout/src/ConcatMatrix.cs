/*
 * Holds the six numbers of a PDF transformation matrix and serializes them as the 'cm' operator.
 * EncodeToStream writes the values in constructor order, each followed by a space, then 'cm'.
 * DecodeFromStream does not read anything: it appends the whole operator to an accumulating stream
 * through PathEmitter.WriteSegment, which keeps that stream wrapped in one q … Q pair.
 */
using System.IO;

internal struct ConcatMatrix : IContentOperator {
    
    // Constructors
    public ConcatMatrix(float scaleX, float shearY, float shearX, float scaleY, float translateX, float translateY) {
        this.scaleX = scaleX;
        this.shearY = shearY;
        this.shearX = shearX;
        this.scaleY = scaleY;
        this.translateX = translateX;
        this.translateY = translateY;
    }
    /// <summary>
    /// Each float is widened to double for DataFormatting.WriteDouble. The output is scaleX shearY
    /// shearX scaleY translateX translateY cm, which is the operand order the matrix operator
    /// reads, so reordering these writes changes the transform.
    /// </summary>
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        double first = this.scaleX;
        DataFormatting.WriteDouble(first, stream);
        stream.WriteByte((byte)' ');
        double second = this.shearY;
        DataFormatting.WriteDouble(second, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.shearX, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.scaleY, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.translateX, stream);
        stream.WriteByte((byte)' ');
        DataFormatting.WriteDouble(this.translateY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'c');
        stream.WriteByte((byte)'m');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.ConcatMatrix;
        }
    }
    public float ScaleX {
        get {
            return this.scaleX;
        }
    }
    public float ShearY {
        get {
            return this.shearY;
        }
    }
    public float ShearX {
        get {
            return this.shearX;
        }
    }
    public float ScaleY {
        get {
            return this.scaleY;
        }
    }
    public float TranslateX {
        get {
            return this.translateX;
        }
    }
    public float TranslateY {
        get {
            return this.translateY;
        }
    }

    // Fields
    private float scaleX;
    private float shearY;
    private float shearX;
    private float scaleY;
    private float translateX;
    private float translateY;
}
