/// <summary>
/// Sets the text-state word spacing, which is extra space added at each word break. A default
/// instance holds zero.
/// </summary>
internal struct SetWordSpacing : IContentOperator
{
    private float wordSpacing;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetWordSpacing"/> struct.
    /// </summary>
    public SetWordSpacing(float value)
    {
        this.wordSpacing = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetWordSpacing; }
    }

    /// <summary>
    /// Gets the word spacing of the text state.
    /// </summary>
    public float WordSpacing
    {
        get { return this.wordSpacing; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Postfix form "value Tw". The float is widened to double only to suit the shared number
        // writer.
        DataFormatting.WriteDouble(wordSpacing, stream);
        // Separates the operand from the operator name.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(119);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
