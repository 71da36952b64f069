using System.Drawing;

/* Represents an absolute position on the pixel or module grid, in whole numbers. Can be moved by
   a GridVector; the difference of two positions is a GridVector. */
struct OptionalPoint
{
    /// <summary>
    /// The default value has unset false, so new OptionalPoint() is the valid origin (0, 0). Only
    /// Empty (also called NotFound) is unset.
    /// </summary>
    private bool unset;
    public int X;
    public int Y;

    public OptionalPoint(int x, int y)
    {
        this.X = x;
        this.Y = y;
        this.unset = false;
    }

    public bool IsUnset
    {
        get
        {
            return this.unset;
        }
    }

    /// <summary>
    /// The position that stands for "no point": searches return it when they find nothing.
    /// </summary>
    public static OptionalPoint Empty
    {
        get
        {
            return new OptionalPoint
            {
                unset = true
            };
        }
    }

    public static OptionalPoint NotFound
    {
        get
        {
            return OptionalPoint.Empty;
        }
    }

    public static GridVector operator -(OptionalPoint a, OptionalPoint b)
    {
        return new GridVector(a.X - b.X, a.Y - b.Y);
    }

    /// <summary>
    /// Adding positions is allowed so that midpoints like (a + b) / 2 can be formed.
    /// </summary>
    public static OptionalPoint operator +(OptionalPoint a, OptionalPoint b)
    {
        return new OptionalPoint(a.X + b.X, a.Y + b.Y);
    }

    /// <summary>
    /// Integer division truncates toward zero, so (3, -3) / 2 is (1, -1).
    /// </summary>
    public static OptionalPoint operator /(OptionalPoint a, int d)
    {
        return new OptionalPoint(a.X / d, a.Y / d);
    }

    public static bool operator ==(OptionalPoint a, OptionalPoint b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(OptionalPoint a, OptionalPoint b)
    {
        return !a.Equals(b);
    }

    /// <summary>
    /// An unset position becomes FloatPoint.Empty.
    /// </summary>
    public static implicit operator FloatPoint(OptionalPoint p)
    {
        if (p.unset)
        {
            return FloatPoint.Empty;
        }
        return new FloatPoint(p.X, p.Y);
    }

    public static implicit operator Point(OptionalPoint p)
    {
        return new Point(p.X, p.Y);
    }

    public static implicit operator OptionalPoint(Point p)
    {
        return new OptionalPoint(p.X, p.Y);
    }

    public bool Equals(OptionalPoint other)
    {
        if (this.unset || other.unset)
        {
            return this.unset == other.unset;
        }
        return this.X == other.X && this.Y == other.Y;
    }

    public override bool Equals(object obj)
    {
        return obj is OptionalPoint && this.Equals((OptionalPoint)obj);
    }

    public override int GetHashCode()
    {
        if (this.unset)
        {
            return -1;
        }
        return this.X * 397 ^ this.Y;
    }

    public override string ToString()
    {
        if (this.unset)
        {
            return "(none)";
        }
        return "(" + this.X.ToString() + ", " + this.Y.ToString() + ")";
    }
}
