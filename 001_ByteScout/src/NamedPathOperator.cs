/*
 * Content operator with one name operand that reports OperatorKind.PaintShading as its kind.
 * EncodeToStream writes the name, byte 32 and two fixed operator bytes.
 */
using System.IO;

internal struct NamedPathOperator : IContentOperator
{
    private string name;

    public OperatorKind Kind => OperatorKind.PaintShading;

    public string Name => name;

    public NamedPathOperator(string name)
    {
        this.name = name;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        PdfName.WriteName(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(115);
        stream.WriteByte(104);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
