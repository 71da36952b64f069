/*
 * Selects a color rendering intent with the PDF 'ri' operator. The stored string goes through
 * PdfName.WriteName as a name token, followed by ' ri'. DecodeFromStream appends it through
 * PathEmitter.WriteSegment.
 */
using System.IO;

internal struct RenderingIntent : IContentOperator {
    
    // Constructors
    public RenderingIntent(string intent) {
        this.intent = intent;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        string name = this.intent;
        PdfName.WriteName(stream, name);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'r');
        stream.WriteByte((byte)'i');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.RenderingIntent;
        }
    }
    public string Intent {
        get {
            return this.intent;
        }
    }

    // Fields
    private string intent;
}
