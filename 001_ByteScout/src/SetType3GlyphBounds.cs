/// <summary>
/// Declares a Type 3 glyph's width together with its bounding box, which marks the glyph as
/// shape-only with colour ignored.
/// </summary>
internal struct SetType3GlyphBounds : IContentOperator
{
    private float glyphWidthX;
    private float glyphWidthY;
    private float boundsLeft;
    private float boundsBottom;
    private float boundsRight;
    private float boundsTop;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetType3GlyphBounds"/> struct.
    /// </summary>
    public SetType3GlyphBounds(float widthX, float widthY, float left, float bottom, float right, float top)
    {
        this.glyphWidthX = widthX;
        this.glyphWidthY = widthY;
        this.boundsLeft = left;
        this.boundsBottom = bottom;
        this.boundsRight = right;
        this.boundsTop = top;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetType3GlyphBounds; }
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
    /// Gets the x-axis component of the lower-left corner
    /// of the bounding box of the glyph shape.
    /// </summary>
    public float BoundsLeft
    {
        get { return this.boundsLeft; }
    }

    /// <summary>
    /// Gets the y-axis component of the lower-left corner
    /// of the bounding box of the glyph shape.
    /// </summary>
    public float BoundsBottom
    {
        get { return this.boundsBottom; }
    }

    /// <summary>
    /// Gets the x-axis component of the upper-right corner
    /// of the bounding box of the glyph shape.
    /// </summary>
    public float BoundsRight
    {
        get { return this.boundsRight; }
    }

    /// <summary>
    /// Gets the y-axis component of the upper-right corner
    /// of the bounding box of the glyph shape.
    /// </summary>
    public float BoundsTop
    {
        get { return this.boundsTop; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Order is wx wy llx lly urx ury, then "d1". For example: "500 0 0 -10 450 700 d1".
        DataFormatting.WriteDouble(glyphWidthX, stream);
        // Each of the six operands is followed by a space.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(glyphWidthY, stream);
        stream.WriteByte(32);
        // The lower-left corner comes before the upper-right corner.
        DataFormatting.WriteDouble(boundsLeft, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(boundsBottom, stream);
        stream.WriteByte(32);
        // The upper-right corner follows.
        DataFormatting.WriteDouble(boundsRight, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(boundsTop, stream);
        stream.WriteByte(32);
        // The bytes written here and on the next line form "d1", which distinguishes this operator
        // from "d0".
        stream.WriteByte(100);
        stream.WriteByte(49);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
