/// <summary>
/// Sets the text rise, a baseline shift used for superscripts and subscripts. A default instance
/// holds zero.
/// </summary>
internal struct SetTextRise : IContentOperator
{
    private float rise;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetTextRise"/> struct.
    /// </summary>
    public SetTextRise(float value)
    {
        this.rise = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetTextRise; }
    }

    /// <summary>
    /// Gets the rise of the text state.
    /// </summary>
    public float Rise
    {
        get { return this.rise; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Postfix form "value Ts". The float is widened to double only to suit the shared number
        // writer.
        DataFormatting.WriteDouble(rise, stream);
        // Separates the operand from the operator name.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(115);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
