/// <summary>
/// Sets word spacing and character spacing, moves to the next line, and then shows the string.
/// </summary>
internal struct SetSpacingNextLineShowTextObject : IContentOperator
{
    private float wordSpacing;
    private float charSpacing;
    private PdfString text;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SetSpacingNextLineShowTextObject"/> struct.
    /// </summary>
    public SetSpacingNextLineShowTextObject(float wordSpacingValue, float charSpacingValue, PdfString textValue)
    {
        // The fields keep the operand order used on output: word spacing comes before character
        // spacing.
        this.wordSpacing = wordSpacingValue;
        this.charSpacing = charSpacingValue;
        this.text = textValue;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.SetSpacingNextLineShowTextObject; }
    }

    /// <summary>
    /// Gets the word spacing of the text state.
    /// </summary>
    public float WordSpacing
    {
        get { return this.wordSpacing; }
    }

    /// <summary>
    /// Gets the character spacing of the text state.
    /// </summary>
    public float CharSpacing
    {
        get { return this.charSpacing; }
    }

    /// <summary>
    /// Gets the text to show.
    /// </summary>
    public PdfString Text
    {
        get { return this.text; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Writes "aw ac string" followed by the double-quote operator. Swapping the two spacing
        // values would silently change the layout.
        DataFormatting.WriteDouble(wordSpacing, stream);
        stream.WriteByte(32);
        DataFormatting.WriteDouble(charSpacing, stream);
        stream.WriteByte(32);
        // The string comes last among the operands.
        this.text.Accept(new WriteContext(stream));
        stream.WriteByte(32);
        // The double-quote byte is the whole operator name.
        stream.WriteByte(34);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
