/*
 * Content operator with no operands: EncodeToStream writes three fixed bytes, and DecodeFromStream
 * passes the stream and this value to PathEmitter.WriteSegment.
 */
using System.IO;

internal struct EndMarkedContentOperator : IContentOperator
{
    public OperatorKind Kind => OperatorKind.EndMarkedContent;

    public void EncodeToStream(MemoryStream stream)
    {
        stream.WriteByte(69);
        stream.WriteByte(77);
        stream.WriteByte(67);
    }

    public void DecodeFromStream(MemoryStream stream)
    {
        PathEmitter.WriteSegment(stream, this);
    }
}
