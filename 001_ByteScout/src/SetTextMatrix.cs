/// <summary>
/// Replaces the text matrix and the line matrix outright rather than concatenating onto them. Six
/// values a to f form the affine matrix.
/// </summary>
internal struct SetTextMatrix : IContentOperator
{
    private float matrixA;
    private float matrixB;
    private float matrixC;
    private float matrixD;
    private float matrixE;
    private float matrixF;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetTextMatrix"/> struct.
    /// </summary>
    public SetTextMatrix(float a, float b, float c, float d, float e, float f)
    {
        this.matrixA = a;
        this.matrixB = b;
        this.matrixC = c;
        this.matrixD = d;
        this.matrixE = e;
        this.matrixF = f;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetTextMatrix; }
    }

    /// <summary>
    /// Gets the x-axis scaling factor of the transformation.
    /// </summary>
    public float MatrixA
    {
        get { return this.matrixA; }
    }

    /// <summary>
    /// Gets the y-axis skewing factor of the transformation.
    /// </summary>
    public float MatrixB
    {
        get { return this.matrixB; }
    }

    /// <summary>
    /// Gets the x-axis skewing factor of the transformation.
    /// </summary>
    public float MatrixC
    {
        get { return this.matrixC; }
    }

    /// <summary>
    /// Gets the y-axis scaling factor of the transformation.
    /// </summary>
    public float MatrixD
    {
        get { return this.matrixD; }
    }

    /// <summary>
    /// Gets the x-axis component of the translation.
    /// </summary>
    public float MatrixE
    {
        get { return this.matrixE; }
    }

    /// <summary>
    /// Gets the y-axis component of the translation.
    /// </summary>
    public float MatrixF
    {
        get { return this.matrixF; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // The order a b c d e f is fixed by the operator. For example, identity moved to (72, 700)
        // is "1 0 0 1 72 700 Tm".
        DataFormatting.WriteDouble(matrixA, stream);
        // Each of the six operands is followed by a space, including the last one.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(matrixB, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(matrixC, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(matrixD, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(matrixE, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(matrixF, stream);
        // This space keeps f apart from the operator letters.
        stream.WriteByte(32);
        // The bytes written here and on the next line form "Tm".
        stream.WriteByte(84);
        stream.WriteByte(109);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
