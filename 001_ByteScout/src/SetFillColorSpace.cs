/// <summary>
/// Selects the non-stroking (fill) colour space by name and resets the fill colour.
/// </summary>
internal struct SetFillColorSpace : IContentOperator
{
    private string colorSpaceName;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetFillColorSpace"/> struct.
    /// </summary>
    public SetFillColorSpace(string name)
    {
        this.colorSpaceName = name;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetFillColorSpace; }
    }

    /// <summary>
    /// Gets the name of the color space.
    /// </summary>
    public string ColorSpaceName
    {
        get { return this.colorSpaceName; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes the name token, a space, then "cs" in lower case for fill.
        PdfName.WriteName(stream, this.colorSpaceName);
        // Separates the name from the operator.
        stream.WriteByte(32);
        stream.WriteByte(99);
        stream.WriteByte(115);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
