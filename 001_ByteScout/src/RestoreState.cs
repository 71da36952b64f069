/*
 * Writes the single PDF operator 'Q', which restores the graphics state saved by the matching 'q'
 * that SaveState writes.
 */
using System.IO;

internal struct RestoreState : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'Q');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.RestoreState;
        }
    }
}
