/*
 * Content operator with one name operand: EncodeToStream writes the name through
 * PdfName.WriteName, byte 32, then two fixed operator bytes.
 */
using System.IO;

internal struct MarkedPointOperator : IContentOperator
{
    private string name;

    public OperatorKind Kind => OperatorKind.MarkedPoint;

    public string Name => name;

    public MarkedPointOperator(string name)
    {
        this.name = name;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        PdfName.WriteName(stream, name);
        stream.WriteByte(32);
        stream.WriteByte(77);
        stream.WriteByte(80);
    }

    /// <summary>
    /// Passes the stream and this value to PathEmitter.WriteSegment, as the other operators do.
    /// </summary>
    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
