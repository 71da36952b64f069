/// <summary>
/// Shows strings mixed with numeric position adjustments, which are given in thousandths of text
/// space.
/// </summary>
internal struct ShowTextArray : IContentOperator
{
    private object[] elements;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ShowTextArray"/> struct.
    /// </summary>
    public ShowTextArray(object[] value)
    {
        this.elements = value;
    }

    /// <summary>
    /// Gets the identifier of the instruction.
    /// </summary>
    public OperatorKind Kind
    {
        get { return OperatorKind.ShowTextArray; }
    }

    /// <summary>
    /// Gets the strings and position adjustments of the array.
    /// </summary>
    public object[] Elements
    {
        get { return this.elements; }
    }

    /// <summary>
    /// Handles the specified <see cref="System.IO.MemoryStream"/>.
    /// </summary>
    public void EncodeToStream(System.IO.MemoryStream stream)
    {
        // Opens the array with "[" and closes it with "]", then writes a space and "TJ".
        stream.WriteByte(91);
        for (int i = 0; i < this.elements.Length; i++)
        {
            // Each element is either a PdfString or a boxed float. No other type is accepted.
            PdfString text = this.elements[i] as PdfString;
            if (text != null)
            {
                text.Accept(new WriteContext(stream));
            }
            else
            {
                // An unboxing cast accepts only a boxed float. A boxed double or int throws
                // InvalidCastException.
                DataFormatting.WriteDouble((double)(float)this.elements[i], stream);
            }
        }
        stream.WriteByte(93);
        stream.WriteByte(32);
        stream.WriteByte(84);
        stream.WriteByte(74);
    }

    /// <summary>
    /// Passes the instruction to the path emitter.
    /// </summary>
    public void DecodeFromStream(System.IO.MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
