/// <summary>
/// Sets the stroking colour space to DeviceGray and sets the gray level, where 0 is black and 1 is
/// white.
/// </summary>
internal struct SetStrokeGray : IContentOperator
{
    private float gray;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetStrokeGray"/> struct.
    /// </summary>
    public SetStrokeGray(float value)
    {
        this.gray = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetStrokeGray; }
    }

    /// <summary>
    /// Gets the gray color component of the color.
    /// </summary>
    public float Gray
    {
        get { return this.gray; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes "gray G". For example, 0.5 gives "0.5 G".
        DataFormatting.WriteDouble(gray, stream);
        // Separates the operand from the operator.
        stream.WriteByte(32);
        stream.WriteByte(71);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
