/*
 * Fills the current path with the even-odd rule and then strokes it, by writing the two-byte PDF
 * operator 'B*'; DecodeFromStream appends it through PathEmitter.
 */
using System.IO;

internal struct FillStrokeEvenOdd : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'B');
        stream.WriteByte((byte)'*');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.FillStrokeEvenOdd;
        }
    }
}
