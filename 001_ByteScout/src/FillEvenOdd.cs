/*
 * Fills the current path with the even-odd rule by writing the two-byte PDF operator 'f*';
 * DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct FillEvenOdd : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'f');
        stream.WriteByte((byte)'*');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.FillEvenOdd;
        }
    }
}
