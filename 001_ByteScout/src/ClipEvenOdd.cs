/// <summary>
/// Sets the clipping path with the even-odd rule. It holds no state, so any instance is complete.
/// </summary>
internal struct ClipEvenOdd : IContentOperator
{
    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.ClipEvenOdd; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes "W*". The star distinguishes it from the nonzero variant, so both bytes are
        // required.
        stream.WriteByte(87);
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
