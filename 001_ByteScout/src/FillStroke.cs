/*
 * Fills the current path with the nonzero rule and then strokes it, by writing the PDF operator
 * 'B'; DecodeFromStream appends it through PathEmitter.
 */
using System.IO;

internal struct FillStroke : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'B');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.FillStroke;
        }
    }
}
