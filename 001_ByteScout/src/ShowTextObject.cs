/// <summary>
/// Shows one string at the current text position. A default instance has a null text.
/// </summary>
internal struct ShowTextObject : IContentOperator
{
    private PdfString text;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ShowTextObject"/> struct.
    /// </summary>
    public ShowTextObject(PdfString value)
    {
        this.text = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.ShowTextObject; }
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
        // The string writes its own delimiters through the visitor, then a space and "Tj" follow.
        this.text.Accept(new WriteContext(stream));
        // Separates the string token from the operator name.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(106);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
