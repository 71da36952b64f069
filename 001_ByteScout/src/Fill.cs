/*
 * Fills the current path with the nonzero winding rule by writing the PDF operator 'f';
 * DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct Fill : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'f');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.Fill;
        }
    }
}
