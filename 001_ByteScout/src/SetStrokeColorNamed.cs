/// <summary>
/// Sets the stroking colour with an optional pattern name. An empty name means no pattern.
/// </summary>
internal struct SetStrokeColorNamed : IContentOperator
{
    private float[] components;
    private string patternName;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetStrokeColorNamed"/> struct.
    /// </summary>
    public SetStrokeColorNamed(float[] values)
    {
        this.components = values;
        // An empty string marks "no pattern", and the output step checks for it.
        this.patternName = "";
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetStrokeColorNamed; }
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetStrokeColorNamed"/> struct.
    /// </summary>
    public SetStrokeColorNamed(float[] values, string name)
    {
        this.components = values;
        this.patternName = name;
    }

    /// <summary>
    /// Gets the components of the color.
    /// </summary>
    public float[] Components
    {
        get { return this.components; }
    }

    /// <summary>
    /// Gets the pattern name of the color.
    /// </summary>
    public string PatternName
    {
        get { return this.patternName; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Components come first, each followed by a space. For example: "0.5 /P1 SCN".
        for (int i = 0; i < this.components.Length; i++)
        {
            DataFormatting.WriteDouble(this.components[i], stream);
            stream.WriteByte(32);
        }
        // The name is written only when set, and it must come after the components.
        if (this.patternName != "")
        {
            PdfName.WriteName(stream, this.patternName);
            stream.WriteByte(32);
        }
        // The bytes written here and on the next two lines form "SCN".
        stream.WriteByte(83);
        stream.WriteByte(67);
        stream.WriteByte(78);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
