/*
 * Content operator with no operands that writes two fixed bytes and passes itself to
 * PathEmitter.WriteSegment in DecodeFromStream.
 */
using System.IO;

internal struct EndCompatibilityOperator : IContentOperator
{
    public OperatorKind Kind => OperatorKind.EndCompatibility;

    public void EncodeToStream(MemoryStream stream)
    {
        stream.WriteByte(69);
        stream.WriteByte(88);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
