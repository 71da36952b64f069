using System;
using System.Drawing;

/* Sub-pixel position. Subtracting two positions gives a Direction2, and a
   Direction2 can be added to a position to get another position. */
internal struct FloatPoint
{
    /// <summary>
    /// A point with NaN coordinates, for positions that are not known yet.
    /// </summary>
    public static readonly FloatPoint Invalid = new FloatPoint(float.NaN, float.NaN);
    public static readonly FloatPoint Zero = new FloatPoint(0f, 0f);

    /// <summary>
    /// The default value has unset false, so new FloatPoint() counts as a valid origin. Only Empty,
    /// or NaN coordinates, count as empty.
    /// </summary>
    private bool unset;
    public float X;
    public float Y;

    public FloatPoint(float x, float y)
    {
        this.X = x;
        this.Y = y;
        this.unset = false;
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

    public bool IsEmpty
    {
        get
        {
            return this.unset || float.IsNaN(this.X) || float.IsNaN(this.Y);
        }
    }

    /// <summary>
    /// Unlike IsEmpty, this ignores the unset flag and also rejects infinities.
    /// </summary>
    public bool IsUndefined
    {
        get
        {
            return float.IsNaN(this.X) || float.IsInfinity(this.X) || float.IsNaN(this.Y) || float.IsInfinity(this.Y);
        }
    }

    public static FloatPoint Lerp(FloatPoint a, FloatPoint b, float t)
    {
        // Gives a when t is 0 and b when t is 1; other values of t extrapolate past the ends.
        return a * (1f - t) + b * t;
    }

    /// <summary>
    /// Rounds halves to even: 2.5 becomes 2.
    /// </summary>
    public GridPoint Round()
    {
        return new GridPoint((int)Math.Round(X), (int)Math.Round(Y));
    }

    /// <summary>
    /// Cuts toward zero, so -1.5 becomes -1 where Round gives -2.
    /// </summary>
    public GridPoint Truncate()
    {
        return new GridPoint((int)Math.Truncate(X), (int)Math.Truncate(Y));
    }

    public static Direction2 operator -(FloatPoint a, FloatPoint b)
    {
        return new Direction2(a.X - b.X, a.Y - b.Y);
    }

    /// <summary>
    /// Adding points is allowed so that weighted sums like Lerp can be formed.
    /// </summary>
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

    public static implicit operator GridPoint(FloatPoint p)
    {
        return p.Round();
    }

    public static implicit operator FloatPoint(Direction2 v)
    {
        return new FloatPoint(v.X, v.Y);
    }

    public static implicit operator FloatPoint(Point p)
    {
        return new FloatPoint(p.X, p.Y);
    }

    /// <summary>
    /// Rounding here also uses banker's rounding, so 0.5 becomes 0.
    /// </summary>
    public static implicit operator Point(FloatPoint p)
    {
        return new Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
    }

    public override string ToString()
    {
        return "(" + this.X.ToString() + ", " + this.Y.ToString() + ")";
    }
}
