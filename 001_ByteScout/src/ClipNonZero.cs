/// <summary>
/// Sets the clipping path with the nonzero winding rule. It holds no state, so any instance is
/// complete.
/// </summary>
internal struct ClipNonZero : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.ClipNonZero; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes the single-byte operator "W". Clipping takes effect only after the following
        // path-ending operator.
        stream.WriteByte(87);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
