/// <summary>
/// Declares a Type 3 glyph's width. It is used only at the start of a glyph procedure.
/// </summary>
internal struct SetType3GlyphWidth : IContentOperator
{
    private float glyphWidthX;
    private float glyphWidthY;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetType3GlyphWidth"/> struct.
    /// </summary>
    public SetType3GlyphWidth(float x, float y)
    {
        this.glyphWidthX = x;
        this.glyphWidthY = y;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetType3GlyphWidth; }
    }

    /// <summary>
    /// Gets the x-axis component of the glyph width.
    /// </summary>
    public float GlyphWidthX
    {
        get { return this.glyphWidthX; }
    }

    /// <summary>
    /// Gets the y-axis component of the glyph width.
    /// </summary>
    public float GlyphWidthY
    {
        get { return this.glyphWidthY; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes wx, then wy, then "d0". For example, a width of 500 becomes "500 0 d0".
        DataFormatting.WriteDouble(glyphWidthX, stream);
        // Each operand needs a separating space.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(glyphWidthY, stream);
        // This space keeps wy apart from the operator letters.
        stream.WriteByte(32);
        stream.WriteByte(100);
        stream.WriteByte(48);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
