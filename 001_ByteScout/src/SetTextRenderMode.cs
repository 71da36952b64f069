/// <summary>
/// Sets the text rendering mode, a small integer that selects fill, stroke, clip or invisible text.
/// </summary>
internal struct SetTextRenderMode : IContentOperator
{
    private int renderMode;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetTextRenderMode"/> struct.
    /// </summary>
    public SetTextRenderMode(int value)
    {
        this.renderMode = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetTextRenderMode; }
    }

    /// <summary>
    /// Gets the rendering mode of the text state.
    /// </summary>
    public int RenderMode
    {
        get { return this.renderMode; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // The integer passes through the double writer, so mode 2 must still come out as a plain
        // whole number.
        DataFormatting.WriteDouble(renderMode, stream);
        // Postfix form "mode Tr". The space separates the operand from the operator.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(114);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
