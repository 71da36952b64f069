/// <summary>
/// Opens a text object. Text-state and text-showing operators belong between this and EndText.
/// </summary>
internal struct BeginText : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.BeginText; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes the operator "BT" with no operands and no trailing separator.
        stream.WriteByte(66);
        stream.WriteByte(84);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
