/// <summary>
/// Closes the current subpath, then fills it with the even-odd rule and strokes it. A default
/// instance is complete because the struct holds no state.
/// </summary>
internal struct ClosePathFillStrokeEvenOdd : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.ClosePathFillStrokeEvenOdd; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes the two-byte operator "b*" with no operands and no trailing separator.
        stream.WriteByte(98);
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
