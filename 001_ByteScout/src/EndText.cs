/// <summary>
/// Closes a text object opened by BeginText. It is a class, so unlike its siblings it is passed by
/// reference.
/// </summary>
internal class EndText : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.EndText; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes the operator "ET" with no operands and no trailing separator.
        stream.WriteByte(69);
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
