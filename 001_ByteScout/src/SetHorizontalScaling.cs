/// <summary>
/// Sets the horizontal text scaling. A default instance holds zero, which would squash glyphs to
/// nothing.
/// </summary>
internal struct SetHorizontalScaling : IContentOperator
{
    private float horizontalScale;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetHorizontalScaling"/> struct.
    /// </summary>
    public SetHorizontalScaling(float value)
    {
        this.horizontalScale = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetHorizontalScaling; }
    }

    /// <summary>
    /// Gets the horizontal scaling of the text state.
    /// </summary>
    public float HorizontalScale
    {
        get { return this.horizontalScale; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Postfix form "value Tz". The float is widened to double only to suit the shared number
        // writer.
        DataFormatting.WriteDouble(horizontalScale, stream);
        // Without this space the number and "Tz" would merge into one token.
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(122);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
