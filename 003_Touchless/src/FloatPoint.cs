/*
 * Two float coordinates used as an absolute position, with an unset marker, arithmetic with
 * FloatVector, and conversions to Point and OptionalPoint by rounding or truncation.
 */
using System;
using System.Drawing;


/* Represents absolute position. Can be added to a relative distance to
   get another absolute position. Can also be subtracted */
struct FloatPoint
{
    /// <summary>
    /// A default FloatPoint has this false, so it counts as a set point at (0,0); only Empty sets
    /// it.
    /// </summary>
    private bool unset;
    public float X;
    public float Y;

    public bool IsUnset
    {
        get
        {
            // NaN coordinates also count as unset, whatever the flag says.
            return this.unset || (float.IsNaN(this.X) || float.IsNaN(this.Y));
        }
    }

    public bool IsInvalid
    {
        get
        {
            // Checks the values only: infinities count here, and the unset flag is ignored.
            return float.IsNaN(this.X) || float.IsInfinity(this.X) || (float.IsNaN(this.Y) || float.IsInfinity(this.Y));
        }
    }

    public static FloatPoint Empty
    {
        get
        {
            return new FloatPoint
            {
                unset = true
            };
        }
    }

    public FloatPoint(float x, float y)
    {
        this.X = x;
        this.Y = y;
        this.unset = false;
    }

    public void Add(FloatVector vector)
    {
        this.X += vector.X;
        this.Y += vector.Y;
    }

    /// <summary>
    /// Exchanges coordinates only; each unset flag stays with its own instance.
    /// </summary>
    public void Swap(ref FloatPoint other)
    {
        float x = this.X;
        float y = this.Y;
        this.X = other.X;
        this.Y = other.Y;
        other.X = x;
        other.Y = y;
    }

    public static FloatPoint Lerp(FloatPoint a, FloatPoint b, float t)
    {
        // Weights the two points by t: a=(0,0), b=(10,4) and t=0.25 give (2.5,1); a t outside 0..1
        // extrapolates.
        return a * (1f - t) + b * t;
    }

    public static FloatVector operator -(FloatPoint a, FloatPoint b)
    {
        return new FloatVector(a.X - b.X, a.Y - b.Y);
    }

    public static FloatPoint operator +(FloatPoint a, FloatPoint b)
    {
        return new FloatPoint(a.X + b.X, a.Y + b.Y);
    }

    public static FloatPoint operator *(FloatPoint a, float b)
    {
        return new FloatPoint(a.X * b, a.Y * b);
    }

    public static FloatPoint operator /(FloatPoint a, float b)
    {
        return new FloatPoint(a.X / b, a.Y / b);
    }

    public static implicit operator OptionalPoint(FloatPoint pointF)
    {
        // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
        return new OptionalPoint((int)Math.Round(pointF.X), (int)Math.Round(pointF.Y));
    }

    public OptionalPoint ToTruncatedPoint()
    {
        // Truncation moves toward zero: -1.7 becomes -1 and 1.7 becomes 1.
        return new OptionalPoint((int)Math.Truncate(X), (int)Math.Truncate(Y));
    }

    public static implicit operator FloatPoint(FloatVector p)
    {
        return new FloatPoint(p.X, p.Y);
    }

    public static implicit operator FloatPoint(Point p)
    {
        return new FloatPoint(p.X, p.Y);
    }

    public static implicit operator Point(FloatPoint p)
    {
        return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
    }

    public override string ToString()
    {
        return string.Format(StringTable.bdnr(309646), this.X.ToString(StringTable.bdnr(309632)), this.Y.ToString(StringTable.bdnr(309632)));
    }
}
