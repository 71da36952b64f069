/*
 * Content operator with one name operand: EncodeToStream writes the name through
 * PdfName.WriteName, byte 32 and two fixed operator bytes, and its kind is
 * OperatorKind.InvokeXObject.
 */
using System.IO;

internal struct XObjectOperator : IContentOperator
{
    private string name;

    public OperatorKind Kind => OperatorKind.InvokeXObject;

    public string Name => name;

    public XObjectOperator(string name)
    {
        this.name = name;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        PdfName.WriteName(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(68);
        stream.WriteByte(111);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
