/*
 * Approximates an elliptical arc with cubic Bézier curves and emits it as one composite path
 * fragment. The constructor takes angles in degrees and converts them to radians. It adds a MoveTo
 * at the arc's start point, then splits the sweep into pieces of at most a quarter turn, each
 * turned into a CurveTo by AddArcSegment. EncodeToStream writes the stored segments separated by
 * carriage returns, so the arc opens its own subpath.
 */
using System.IO; 

internal class EllipticalArc : IContentOperator {
    
    // Constructors
    public EllipticalArc(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle) {
        this.segments = new global::System.Collections.Generic.List<IContentOperator>(); 
        // Negative radii throw before any segment is built; a zero radius is accepted and flattens
        // the arc along that axis.
        if (radiusX < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 62375));
        }
        if (radiusY < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 57463));
        }
        // Only the start angle is wrapped into [0, 2π]. The sweep keeps its sign and size, so a
        // sweep longer than a full turn still produces that many quarter segments.
        this.NormalizeAngles(ref startAngle, ref sweepAngle);
        float angle = startAngle;
        this.segments.Add(new MoveTo((float)(centerX + radiusX * global::System.Math.Cos(startAngle)), (float)(centerY + radiusY * global::System.Math.Sin(startAngle))));
        // Quarter turns are peeled off in the sweep's direction until at most π/2 remains. For
        // example, a 200° sweep (3.491 rad) gives two quarter segments and a final 0.349 rad one,
        // making 1 MoveTo plus 3 CurveTo.
        while (global::System.Math.Abs(sweepAngle) > 1.5707964f) {
            if (sweepAngle < 0) {
                this.AddArcSegment(centerX, centerY, radiusX, radiusY, angle, -1.5707964f);
                sweepAngle += 1.5707964f;
                angle -= 1.5707964f;
            } else {
                this.AddArcSegment(centerX, centerY, radiusX, radiusY, angle, 1.5707964f);
                sweepAngle -= 1.5707964f;
                angle += 1.5707964f;
            }
        }
        this.AddArcSegment(centerX, centerY, radiusX, radiusY, angle, sweepAngle);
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
    private void AddArcSegment(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle) {
        float cosHalf = (float)global::System.Math.Cos(sweepAngle / 2);
        float sinHalf = (float)global::System.Math.Sin(sweepAngle / 2);
        float handle = (1 - cosHalf) * 4 / 3;
        float cosMid = (float)global::System.Math.Cos(startAngle + sweepAngle / 2);
        float sinMid = (float)global::System.Math.Sin(startAngle + sweepAngle / 2);
        float control1X = centerX + radiusX * ((cosHalf + handle) * cosMid + (sinHalf - handle * cosHalf / sinHalf) * sinMid);
        float control1Y = centerY + radiusY * ((cosHalf + handle) * sinMid - (sinHalf - handle * cosHalf / sinHalf) * cosMid);
        float control2X = centerX + radiusX * ((cosHalf + handle) * cosMid - (sinHalf - handle * cosHalf / sinHalf) * sinMid);
        float control2Y = centerY + radiusY * ((cosHalf + handle) * sinMid + (sinHalf - handle * cosHalf / sinHalf) * cosMid);
        float endX = centerX + radiusX * (cosHalf * cosMid - sinHalf * sinMid);
        float endY = centerY + radiusY * (cosHalf * sinMid + sinHalf * cosMid);
        this.segments.Add(new CurveTo(control1X, control1Y, control2X, control2Y, endX, endY));
    }
    private void NormalizeAngles(ref float startAngle, ref float sweepAngle) {
        // Degrees become radians, and a wrapped start keeps the same point. For example, −90°
        // becomes −1.5708, then 4.7124.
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
