/// <summary>
/// Selects the stroking colour space by name and resets the stroking colour to that space's initial
/// value.
/// </summary>
internal struct SetStrokeColorSpace : IContentOperator
{
    private string colorSpaceName;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetStrokeColorSpace"/> struct.
    /// </summary>
    public SetStrokeColorSpace(string name)
    {
        this.colorSpaceName = name;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetStrokeColorSpace; }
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
        // Writes the name token, a space, then "CS" in upper case for stroking.
        PdfName.WriteName(stream, this.colorSpaceName);
        // Separates the name from the operator.
        stream.WriteByte(32);
        stream.WriteByte(67);
        stream.WriteByte(83);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
