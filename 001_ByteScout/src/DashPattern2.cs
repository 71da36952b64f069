/*
 * Wraps a DashPattern and serializes it as the PDF dash operator: a bracketed array of dash
 * lengths, a space, the phase, then 'd'. DecodeFromStream appends the operator through
 * PathEmitter.WriteSegment.
 */
using System.IO; 

internal class DashPattern2 : IContentOperator {
    
    // Constructors
    public DashPattern2(DashPattern pattern) {
        this.pattern = pattern;
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        stream.WriteByte((byte)'[');
        float[] dashes = this.pattern.GetDashArray();

        // A space goes only between elements and never before ']'. For an empty array this
        // produces '[]', which is still followed by the phase and 'd'.
        for (int index = 0; index < dashes.Length; index++) {
            double value = dashes[index];
            DataFormatting.WriteDouble(value, stream);
            if (index != dashes.Length - 1) {
                stream.WriteByte((byte)' ');
            }
        }
            stream.WriteByte((byte)']');
            stream.WriteByte((byte)' ');
            double phase = this.pattern.DashPhase;
            DataFormatting.WriteDouble(phase, stream);
            stream.WriteByte((byte)' ');
            stream.WriteByte((byte)'d');
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.DashPattern;
        }
    }
    public DashPattern Source {
        get {
            return this.pattern;
        }
    }

    // Fields
    private DashPattern pattern;
}
