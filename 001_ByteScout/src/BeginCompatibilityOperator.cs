/*
 * Content operator with no operands: EncodeToStream writes two fixed bytes, and DecodeFromStream
 * passes the stream and this value to PathEmitter.WriteSegment.
 */
using System.IO;

internal struct BeginCompatibilityOperator : IContentOperator
{
    public OperatorKind Kind => OperatorKind.BeginCompatibility;

    public void EncodeToStream(MemoryStream stream)
    {
        stream.WriteByte(66);
        stream.WriteByte(88);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
