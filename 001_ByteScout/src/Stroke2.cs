/*
 * Strokes the current path by writing the PDF operator 'S'; DecodeFromStream appends it through
 * PathEmitter.WriteSegment.
 */
using System.IO;

internal struct Stroke2 : IContentOperator {
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'S');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.Stroke;
        }
    }
}
