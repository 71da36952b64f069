/*
 * Closes and then strokes the current path by writing the single PDF operator 's';
 * DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct CloseStroke : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'s');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.CloseStroke;
        }
    }
}
