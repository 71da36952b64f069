/// <summary>
/// Sets the fill colour space to DeviceRGB with the given components, each in the range 0 to 1.
/// </summary>
internal struct SetFillRgb : IContentOperator
{
    private float red;
    private float green;
    private float blue;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetFillRgb"/> struct.
    /// </summary>
    public SetFillRgb(float r, float g, float b)
    {
        this.red = r;
        this.green = g;
        this.blue = b;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetFillRgb; }
    }

    /// <summary>
    /// Gets the red color component of the color.
    /// </summary>
    public float Red
    {
        get { return this.red; }
    }

    /// <summary>
    /// Gets the green color component of the color.
    /// </summary>
    public float Green
    {
        get { return this.green; }
    }

    /// <summary>
    /// Gets the blue color component of the color.
    /// </summary>
    public float Blue
    {
        get { return this.blue; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // The order is red, green, blue, then "rg". For example, pure blue is "0 0 1 rg".
        DataFormatting.WriteDouble(red, stream);
        // Each component is followed by a space.
        stream.WriteByte(32);
        DataFormatting.WriteDouble(green, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(blue, stream);
        stream.WriteByte(32);
        // The bytes written here and on the next line form "rg", in lower case for fill.
        stream.WriteByte(114);
        stream.WriteByte(103);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
