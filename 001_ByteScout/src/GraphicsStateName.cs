/*
 * Selects a named graphics state parameter dictionary with the PDF 'gs' operator.
 * PdfName.WriteName formats the stored string as a name token, then ' gs' follows. The name is
 * passed through unchanged, so it has to match an entry in the page's resources. DecodeFromStream
 * appends it through PathEmitter.
 */
using System.IO;

internal struct GraphicsStateName : IContentOperator {
    
    // Constructors
    public GraphicsStateName(string stateName) {
        this.stateName = stateName;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        string name = this.stateName;
        PdfName.WriteName(stream, name);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'g');
        stream.WriteByte((byte)'s');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.GraphicsState;
        }
    }
    public string StateName {
        get {
            return this.stateName;
        }
    }

    // Fields
    private string stateName;
}
