/*
 * Content operator with a name operand and a properties object. EncodeToStream writes the name,
 * byte 32, the serialized properties, byte 32 and three fixed operator bytes, in that order.
 */
using System.IO;

internal struct BeginMarkedContentWithPropertiesOperator : IContentOperator
{
    private string name;

    private PdfObject properties;

    public OperatorKind Kind => OperatorKind.BeginMarkedContentWithProperties;

    public string Name => name;

    public BeginMarkedContentWithPropertiesOperator(string name, PdfObject properties)
    {
        this.name = name;
        this.properties = properties;
    }

    public void EncodeToStream(MemoryStream stream)
    {
        PdfName.WriteName(stream, name);
        stream.WriteByte(32);
        // The properties object writes itself through Accept, using a WriteContext over the same
        // stream, so its bytes land between the two separators.
        properties.Accept(new WriteContext(stream));
        stream.WriteByte(32);
        stream.WriteByte(66);
        stream.WriteByte(68);
        stream.WriteByte(67);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
