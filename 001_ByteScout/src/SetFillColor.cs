/// <summary>
/// Sets the fill colour. The number of components must match the current fill colour space.
/// </summary>
internal struct SetFillColor : IContentOperator
{
    private float[] components;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetFillColor"/> struct.
    /// </summary>
    public SetFillColor(float[] values)
    {
        this.components = values;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetFillColor; }
    }

    /// <summary>
    /// Gets the components of the color.
    /// </summary>
    public float[] Components
    {
        get { return this.components; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Each component is followed by a space. An empty array writes only "sc".
        for (int i = 0; i < this.components.Length; i++)
        {
            DataFormatting.WriteDouble(this.components[i], stream);
            stream.WriteByte(32);
        }
        // The bytes written here and on the next line form "sc", in lower case for fill.
        stream.WriteByte(115);
        stream.WriteByte(99);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
