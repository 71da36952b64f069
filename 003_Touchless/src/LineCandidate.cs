/*
 * Grows a line segment point by point, storing coordinates on a primary axis, the one the line
 * advances along, and a secondary axis, swapped when y is primary. A point is accepted only if its
 * slope from the start point keeps the running variance of all such slopes within a limit.
 * Accepted points move the end and mark the cached direction angle stale. Accessors convert back
 * to x-y order, and CloneShifted gives a reversed copy.
 */
using System;
using System.Drawing;

class LineCandidate: IComparable{
    int id;
    float weight;
    int startPrimary;
    int endPrimary;
    int startSecondary;
    int endSecondary;
    bool isMarked;
    bool primaryIsX;
    float maxVariance;
    int slopeCount;
    float meanSlope;
    float variance;
    float span;
    bool spanDirty;
    const float Pi = 3.1415926535897931F;
    /// <summary>
    /// Sets only the id; CloneShifted fills in the rest.
    /// </summary>
    protected LineCandidate(int lineId) { id = lineId; }

    /// <summary>
    /// When y is primary, the incoming x and y are swapped so all later arithmetic can treat
    /// primary as the advancing axis.
    /// </summary>
    public LineCandidate(int x, int y, bool marked, bool xIsPrimary, float varianceLimit, int lineId) {
        id=lineId;
        isMarked=marked;
        primaryIsX=xIsPrimary;
        if(!xIsPrimary){
            
            int swap =x;
            x=y;
            y=swap;

        }
        startPrimary=endPrimary=x;
        startSecondary=endSecondary=y;
        variance=meanSlope=0;
        slopeCount=0;
        spanDirty = true;
        maxVariance = varianceLimit;
    }

    /// <summary>
    /// Start and end swap and the cached angle turns by π, marked current so it isn't recomputed;
    /// slope count and mean restart at zero while the variance carries over.
    /// </summary>
    public LineCandidate CloneShifted(int newId) {
        LineCandidate clone = new LineCandidate(newId);
        clone.startPrimary = endPrimary;
        clone.startSecondary = endSecondary;
        clone.endPrimary = startPrimary;
        clone.endSecondary = startSecondary;
        clone.primaryIsX = primaryIsX;
        clone.variance = variance;
        clone.span = Span + (float)Math.PI;
        clone.spanDirty = false;
        clone.maxVariance = maxVariance;
        return clone;
    }



    public override int GetHashCode() { return id; }

    public bool Add(int x, int y) {
        if (!primaryIsX) {
            int swap = x;
            x = y;
            y = swap;
        }
        // A point that doesn't move along the primary axis is rejected; on a fresh candidate this
        // also keeps x - startPrimary from being zero.
        if (x == endPrimary) { return false; }
        // Slopes are measured from the start point, not from the previous point.
        float slope = (y - startSecondary) / (float)(x - startPrimary);
        float mean, newVariance;
        UpdateStatistics(slope, out mean, out newVariance);
        // On rejection no state changes.
        if (newVariance > maxVariance) { return false; }
        meanSlope = mean;
        variance = newVariance;
        endPrimary = x;
        endSecondary = y;
        slopeCount++;
        // The assignment's value is true, so an accepted point returns true, and the angle is
        // recomputed on its next read.
        return spanDirty = true;
    }

    /// <summary>
    /// Incremental mean and population variance with the new slope included; one slope of 1 with
    /// variance 0, plus a slope of 3, gives mean 2 and variance 0/2 + 4/2 - 1 = 1.
    /// </summary>
    void UpdateStatistics(float slope, out float mean, out float newVariance) {
        if (slopeCount != 0) {
            mean = (meanSlope * slopeCount + slope) / (slopeCount + 1);
            newVariance = (slopeCount * variance / (slopeCount + 1)) + (float)Math.Pow(slope - meanSlope, 2) / (slopeCount + 1) - (float)Math.Pow(mean - meanSlope, 2);
            return;
        }

        mean = slope;
        newVariance = 0;
    }

    public Point[] GetEndpoints() {
        // The returned x is one less than the stored x coordinate in either axis layout.
        return !primaryIsX ?
            new Point[] { new Point(startSecondary - 1, startPrimary), new Point(endSecondary - 1, endPrimary) } :
            new Point[] { new Point(startPrimary - 1, startSecondary), new Point(endPrimary - 1, endSecondary) };
    }

    public Rectangle GetBounds() {
        // Sizes count both ends, so start 2 and end 5 give 4; an end below its start gives a size
        // of 0 or less.
        return !primaryIsX ?
            new Rectangle(startSecondary, startPrimary, endSecondary - startSecondary + 1, endPrimary - startPrimary + 1) :
            new Rectangle(startPrimary, startSecondary, endPrimary - startPrimary + 1, endSecondary - startSecondary + 1);
    }

    public float Length {
        get {
            float primaryDelta = endPrimary - startPrimary, secondaryDelta = endSecondary - startSecondary;
            return (float)Math.Sqrt(primaryDelta * primaryDelta + secondaryDelta * secondaryDelta);
        }
    }

    public bool IsMarked { get { return isMarked; } }
    public Point Midpoint {
        get {
            return primaryIsX ?
            new Point((startPrimary + endPrimary) / 2, (startSecondary + endSecondary) / 2) :
            new Point((startSecondary + endSecondary) / 2, (startPrimary + endPrimary) / 2);
        }
    }
    public Point StartPoint { get { return primaryIsX ? new Point(startPrimary, startSecondary) : new Point(startSecondary, startPrimary); } }
    public Point EndPoint { get { return primaryIsX ? new Point(endPrimary, endSecondary) : new Point(endSecondary, endPrimary); } }
    /// <summary>
    /// Direction angle from start to end, computed through OptionalPoint and GridVector and cached
    /// until the next accepted point.
    /// </summary>
    public float Span {
        get {
            if (spanDirty) {
                GridVector direction = (OptionalPoint)EndPoint - (OptionalPoint)StartPoint;
                span = direction.Angle;
            }
            spanDirty = false;
            return span;
        }
    }

    public override string ToString() {
        return (primaryIsX ?
        "(" + startPrimary + ", " + startSecondary + ") - (" + endPrimary + ", " + endSecondary + ")" :
        "(" + startSecondary + ", " + startPrimary + ") - (" + endSecondary + ", " + endPrimary + ")") +
        "; " + variance;
    }

    /// <summary>
    /// Heavier candidates sort first. The difference is scaled by 10 and truncated, so weights
    /// closer than 0.1 compare equal; 0.55 and 0.5 give 0.
    /// </summary>
    public int CompareTo(object o) { return (int)((((LineCandidate)o).weight - weight) * 10); }

    public float Variance { get { return variance; } }
}
