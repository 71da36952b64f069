/*
 * Content operator with one name operand. EncodeToStream writes the name through
 * PdfName.WriteName, then byte 32, then three fixed operator bytes, so the operand always comes
 * before the operator.
 */
using System.IO;

internal struct BeginMarkedContentOperator : IContentOperator
{
    /// <summary>
    /// Set only by the constructor; a default-constructed struct leaves it null, and that null goes
    /// unchanged to PdfName.WriteName.
    /// </summary>
    private string name;

    public OperatorKind Kind => OperatorKind.BeginMarkedContent;

    public string Name => name;

    public BeginMarkedContentOperator(string name)
    {
        this.name = name;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        PdfName.WriteName(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(66);
        stream.WriteByte(77);
        stream.WriteByte(67);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
