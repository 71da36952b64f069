/// <summary>
/// Sets the stroking colour. The number of components must match the current stroking colour space.
/// </summary>
internal struct SetStrokeColor : IContentOperator
{
    private float[] components;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetStrokeColor"/> struct.
    /// </summary>
    public SetStrokeColor(float[] values)
    {
        this.components = values;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetStrokeColor; }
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
        // Each component is followed by a space, so the operator needs no extra separator. An
        // empty array writes only "SC".
        for (int i = 0; i < this.components.Length; i++)
        {
            DataFormatting.WriteDouble(this.components[i], stream);
            stream.WriteByte(32);
        }
        // The bytes written here and on the next line form "SC".
        stream.WriteByte(83);
        stream.WriteByte(67);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
