/// <summary>
/// Selects a font resource by name together with its size. A default instance has a null name.
/// </summary>
internal struct SetFontAndSize : IContentOperator
{
    private string fontName;
    private float fontSize;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetFontAndSize"/> struct.
    /// </summary>
    public SetFontAndSize(string name, float size)
    {
        this.fontName = name;
        this.fontSize = size;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetFontAndSize; }
    }

    /// <summary>
    /// Gets the name of the font.
    /// </summary>
    public string FontName
    {
        get { return this.fontName; }
    }

    /// <summary>
    /// Gets the size of the font.
    /// </summary>
    public float FontSize
    {
        get { return this.fontSize; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // The name comes first, then the size, then "Tf". This operand order is fixed by the
        // operator.
        PdfName.WriteName(stream, this.fontName);
        // Separates the name token from the size.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(fontSize, stream);
        // Separates the size from the operator letters.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(102);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
