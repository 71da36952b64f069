/// <summary>
/// Moves to the next line and then shows a string, the same as "T*" followed by "Tj".
/// </summary>
internal struct NextLineShowTextObject : IContentOperator
{
    private PdfString text;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="NextLineShowTextObject"/> struct.
    /// </summary>
    public NextLineShowTextObject(PdfString value)
    {
        this.text = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.NextLineShowTextObject; }
    }

    /// <summary>
    /// Gets the text to show.
    /// </summary>
    public PdfString Text
    {
        get { return this.text; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // The string is written first, then a space, then the single-quote operator.
        this.text.Accept(new WriteContext(stream));
        stream.WriteByte(32);
        // The apostrophe byte is the whole operator name.
        stream.WriteByte(39);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
