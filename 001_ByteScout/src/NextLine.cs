/// <summary>
/// Moves to the next line using the current leading. It holds no state.
/// </summary>
internal struct NextLine : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.NextLine; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes "T*" with no operands.
        stream.WriteByte(84);
        stream.WriteByte(42);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
