/*
 * Outlines a rectangle with quarter-circle corners as one composite path fragment. The constructor
 * validates the sizes, then records a MoveTo, four straight edges and four corner curves, going
 * counterclockwise in a y-up space from just right of the origin corner. EncodeToStream writes
 * these segments separated by carriage returns. AddCornerArc fits each quarter circle with one
 * cubic, using the same formula as EllipticalArc's arc segments.
 */
using System.IO; 

internal class RoundedRectangle : IContentOperator {
    
    // Constructors
    public RoundedRectangle(float x, float y, float width, float height, float radius) {
        this.segments = new global::System.Collections.Generic.List<IContentOperator>(); 
        if (radius < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 58142));
        }
        if (width < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 59034));
        }
        if (height < 0) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 60254));
        }
        // The radius may be at most half of each side, so opposite corners never overlap; with
        // width 100 and height 50, the limit is 25. A zero radius is accepted and collapses each
        // corner to a point.
        if (radius > height / 2 || radius > width / 2) {
            throw new global::System.ArgumentOutOfRangeException(ResourceStrings.DecodeString("PBJIJH", 58142));
        } 
        // Trace for x=0, y=0, width=100, height=50, radius=10: (10,0) → (90,0) → arc about (90,10)
        // from 270° to (100,10) → (100,40) → arc to (90,50) → (10,50) → arc to (0,40) → (0,10) →
        // arc back to (10,0). No ClosePath follows the last arc.
        this.segments.Add(new MoveTo(x + radius, y));
        this.segments.Add(new LineTo(x + width - radius, y));
        this.AddCornerArc(x + width - radius, y + radius, radius, radius, 4.712389f, 1.5707964f);
        this.segments.Add(new LineTo(x + width, y + height - radius));
        this.AddCornerArc(x + width - radius, y + height - radius, radius, radius, 0, 1.5707964f);
        this.segments.Add(new LineTo(x + radius, y + height));
        this.AddCornerArc(x + radius, y + height - radius, radius, radius, 1.5707964f, 1.5707964f);
        this.segments.Add(new LineTo(x, y + radius));
        this.AddCornerArc(x + radius, y + radius, radius, radius, 3.1415927f, 1.5707964f);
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
    private void AddCornerArc(float centerX, float centerY, float radiusX, float radiusY, float startAngle, float sweepAngle) {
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

    // Fields
    private global::System.Collections.Generic.List<IContentOperator> segments;
}
