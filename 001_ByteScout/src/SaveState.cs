/*
 * Writes the single PDF operator 'q', which saves the graphics state until a matching 'Q' written
 * by RestoreState.
 */
using System.IO;

internal struct SaveState : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'q');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.SaveState;
        }
    }
}
