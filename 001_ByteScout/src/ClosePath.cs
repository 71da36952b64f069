/*
 * Closes the current subpath with a straight line back to its start by writing the PDF operator
 * 'h'; DecodeFromStream appends it through PathEmitter.WriteSegment.
 */
using System.IO;

internal struct ClosePath : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'h');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.ClosePath;
        }
    }
}
