/*
 * Builds a closed pie-slice outline. It consists of an EllipticalArc for the curved edge, a line
 * to the center, a line back to the arc's start point, and a close-path operator. The segments are
 * stored at construction, and EncodeToStream writes them separated by carriage returns; the nested
 * arc expands into its own MoveTo and curves.
 */
using System.IO; 

internal class PieSlice : IContentOperator {
    
    // Constructors
    public PieSlice(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle) {
        this.segments = new global::System.Collections.Generic.List<IContentOperator>(); 
        // Negative radii throw here; EllipticalArc repeats the same checks on the values it
        // receives.
        if (radiusX < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 61546));
        }
        if (radiusY < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 57517));
        }
        // The arc receives the angles while they are still in degrees, because EllipticalArc
        // converts them itself. NormalizeAngles must run only after this call, or the angles would
        // be converted twice.
        this.segments.Add(new EllipticalArc(centerX, centerY, radiusX, radiusY, startAngle, sweepAngle));
        this.NormalizeAngles(ref startAngle, ref sweepAngle);
        this.segments.Add(new LineTo(centerX, centerY));
        // Recomputes the arc's start point from the normalized start angle. For example, center
        // (0, 0), radii 10 and a start of 90° give about (0, 10).
        this.segments.Add(new LineTo(centerX + radiusX * (float)global::System.Math.Cos(startAngle), centerY + radiusY * (float)global::System.Math.Sin(startAngle)));
        this.segments.Add(new ClosePath());
    }
    public void EncodeToStream(global::System.IO.MemoryStream stream) {
        for (int index = 0; index < this.segments.Count; index++) {
            if (index != 0) {
                stream.WriteByte((byte)'\r');
            }
            this.segments[index].EncodeToStream(stream);
        }
    }
    public void DecodeFromStream(global::System.IO.MemoryStream stream) {
        PathEmitter.WriteSegment(stream, this);
    }
    public OperatorKind Kind {
        get {
            return OperatorKind.Composite;
        }
    }
    // Methods
    private void NormalizeAngles(ref float startAngle, ref float sweepAngle) {
        startAngle *= 0.017453292f;
        sweepAngle *= 0.017453292f;

        while (startAngle > 6.2831855f) {
            startAngle -= 6.2831855f;
        }
        while (startAngle < 0) {
            startAngle += 6.2831855f;
        }
    }

    // Fields
    private global::System.Collections.Generic.List<IContentOperator> segments;
}
