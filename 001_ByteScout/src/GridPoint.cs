using System;
using System.Drawing;

/* Whole-pixel position. Subtracting two positions gives an Offset, and an
   Offset can be added to a position to get another position. */
internal struct GridPoint
{
    /// <summary>
    /// A point that was not found. The default value has invalid false, so new GridPoint() is the
    /// origin.
    /// </summary>
    public static readonly GridPoint Invalid = new GridPoint { invalid = true };
    private bool invalid;
    public int X;
    public int Y;

    public GridPoint(int x, int y)
    {
        this.X = x;
        this.Y = y;
        this.invalid = false;
    }

    public bool IsInvalid
    {
        get
        {
            return this.invalid;
        }
    }

    public static Offset operator -(GridPoint a, GridPoint b)
    {
        return new Offset(a.X - b.X, a.Y - b.Y);
    }

    /// <summary>
    /// Adding points is allowed so that sums like (a + b) / 2, the midpoint, can be formed.
    /// </summary>
    public static GridPoint operator +(GridPoint a, GridPoint b)
    {
        return new GridPoint(a.X + b.X, a.Y + b.Y);
    }

    /// <summary>
    /// Integer division cuts toward zero.
    /// </summary>
    public static GridPoint operator /(GridPoint a, int d)
    {
        return new GridPoint(a.X / d, a.Y / d);
    }

    public static GridPoint operator +(GridPoint p, Offset a)
    {
        return new GridPoint(p.X + a.X, p.Y + a.Y);
    }

    public static GridPoint operator -(GridPoint p, Offset a)
    {
        return new GridPoint(p.X - a.X, p.Y - a.Y);
    }

    public static bool operator ==(GridPoint a, GridPoint b)
    {
        return a.X == b.X && a.Y == b.Y && a.invalid == b.invalid;
    }

    public static bool operator !=(GridPoint a, GridPoint b)
    {
        return !(a == b);
    }

    public static implicit operator FloatPoint(GridPoint p)
    {
        return new FloatPoint(p.X, p.Y);
    }

    public static implicit operator Point(GridPoint p)
    {
        return new Point(p.X, p.Y);
    }

    public static implicit operator GridPoint(Point p)
    {
        return new GridPoint(p.X, p.Y);
    }

    public override bool Equals(object obj)
    {
        return obj is GridPoint && this == (GridPoint)obj;
    }

    public override int GetHashCode()
    {
        return this.X * 397 ^ this.Y;
    }

    public override string ToString()
    {
        return "(" + this.X.ToString() + ", " + this.Y.ToString() + ")";
    }
}
