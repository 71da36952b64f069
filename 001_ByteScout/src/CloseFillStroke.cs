/*
 * Closes, fills and strokes the current path with the nonzero rule by writing the single PDF
 * operator 'b'; DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct CloseFillStroke : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'b');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.CloseFillStroke;
        }
    }
}
