/// <summary>
/// Like MoveTextPosition, but also sets the leading to the negated y offset. For example, y of -14
/// sets the leading to 14.
/// </summary>
internal struct MoveTextPositionAndSetLeading : IContentOperator
{
    private float offsetX;
    private float offsetY;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MoveTextPositionAndSetLeading"/> struct.
    /// </summary>
    public MoveTextPositionAndSetLeading(float x, float y)
    {
        this.offsetX = x;
        this.offsetY = y;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.MoveTextPositionAndSetLeading; }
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
        // Writes x, then y, then "TD" in upper case. The case is what distinguishes it from "Td".
        DataFormatting.WriteDouble(offsetX, stream);
        // Each operand needs a separating space.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(offsetY, stream);
        // This space keeps y apart from the operator letters.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(68);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
