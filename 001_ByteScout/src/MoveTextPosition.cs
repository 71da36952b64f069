/// <summary>
/// Moves to the start of the next line, offset from the start of the current line. Leading is left
/// unchanged.
/// </summary>
internal struct MoveTextPosition : IContentOperator
{
    private float offsetX;
    private float offsetY;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MoveTextPosition"/> struct.
    /// </summary>
    public MoveTextPosition(float x, float y)
    {
        this.offsetX = x;
        this.offsetY = y;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.MoveTextPosition; }
    }

    /// <summary>
    /// Gets the x-axis offset from the start of
    /// the current line.
    /// </summary>
    public float OffsetX
    {
        get { return this.offsetX; }
    }

    /// <summary>
    /// Gets the y-axis offset from the start of
    /// the current line.
    /// </summary>
    public float OffsetY
    {
        get { return this.offsetY; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes x, then y, then "Td". For example, offsets 10 and -12 give "10 -12 Td".
        DataFormatting.WriteDouble(offsetX, stream);
        // Each operand needs a separating space.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(offsetY, stream);
        // This space keeps y apart from the operator letters.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(100);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
