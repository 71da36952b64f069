/// <summary>
/// Sets the text-state character spacing, which is extra space added after each glyph. A default
/// instance holds zero.
/// </summary>
internal struct SetCharacterSpacing : IContentOperator
{
    private float charSpacing;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetCharacterSpacing"/> struct.
    /// </summary>
    public SetCharacterSpacing(float value)
    {
        this.charSpacing = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetCharacterSpacing; }
    }

    /// <summary>
    /// Gets the character spacing of the text state.
    /// </summary>
    public float CharSpacing
    {
        get { return this.charSpacing; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Operand first, then a space, then "Tc". The content syntax is postfix, so the value must
        // come before the operator.
        DataFormatting.WriteDouble(charSpacing, stream);
        // The space keeps the number from running into the operator letters.
        stream.WriteByte(32);
        stream.WriteByte(84);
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
