/// <summary>
/// Sets the text leading, the distance between baselines used by the next-line operators.
/// </summary>
internal struct SetTextLeading : IContentOperator
{
    private float leading;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetTextLeading"/> struct.
    /// </summary>
    public SetTextLeading(float value)
    {
        this.leading = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetTextLeading; }
    }

    /// <summary>
    /// Gets the leading of the text state.
    /// </summary>
    public float Leading
    {
        get { return this.leading; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Postfix form "value TL". The float is widened to double only to suit the shared number
        // writer.
        DataFormatting.WriteDouble(leading, stream);
        // Separates the operand from the operator name.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(76);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
