using System;

/* Whole-pixel distance between two GridPoints. Can be added to a GridPoint to
   get another GridPoint. */
internal struct Offset
{
    public static readonly Offset Zero = new Offset(0, 0);
    public int X;
    public int Y;

    public Offset(int x, int y)
    {
        this.X = x;
        this.Y = y;
    }

    /// <summary>
    /// The first product is done in float, the second in int.
    /// </summary>
    public float LengthSquared
    {
        get
        {
            return X * (float)this.X + this.Y * this.Y;
        }
    }

    public float Length
    {
        get
        {
            return (float)Math.Sqrt((double)this.LengthSquared);
        }
    }

    public float Angle
    {
        get
        {
            return (float)Math.Atan2(Y, X);
        }
    }

    /// <summary>
    /// The one-pixel step along the larger component. When |X| equals |Y| the vertical axis wins,
    /// and zero maps to (0, -1).
    /// </summary>
    public Offset UnitStep
    {
        get
        {
            if (Math.Abs(this.X) > (float)Math.Abs(this.Y))
            {
                if (this.X <= 0)
                {
                    return new Offset(-1, 0);
                }
                return new Offset(1, 0);
            }
            if (this.Y <= 0)
            {
                return new Offset(0, -1);
            }
            return new Offset(0, 1);
        }
    }

    /// <summary>
    /// True only when |X| is strictly greater than |Y|.
    /// </summary>
    public bool IsHorizontal()
    {
        return Math.Abs(this.X) > Math.Abs(this.Y);
    }

    public static bool operator ==(Offset a, Offset b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(Offset a, Offset b)
    {
        return a.X != b.X || a.Y != b.Y;
    }

    public static Offset operator +(Offset a, Offset b)
    {
        return new Offset(a.X + b.X, a.Y + b.Y);
    }

    public static Offset operator -(Offset a, Offset b)
    {
        return new Offset(a.X - b.X, a.Y - b.Y);
    }

    public static Offset operator -(Offset a)
    {
        return new Offset(-a.X, -a.Y);
    }

    public static Offset operator *(int i, Offset a)
    {
        return new Offset(a.X * i, a.Y * i);
    }

    public static Offset operator *(Offset a, int i)
    {
        return new Offset(a.X * i, a.Y * i);
    }

    public static Direction2 operator /(Offset a, float d)
    {
        return new Direction2(a.X / d, a.Y / d);
    }

    /// <summary>
    /// Dot product, computed in int before the cast to float.
    /// </summary>
    public static float operator *(Offset a, Offset b)
    {
        return a.X * b.X + a.Y * b.Y;
    }

    public static float Cross(Offset a, Offset b)
    {
        return a.X * b.Y - a.Y * b.X;
    }

    public static implicit operator Direction2(Offset offset)
    {
        return new Direction2(offset.X, offset.Y);
    }

    public override bool Equals(object obj)
    {
        return obj is Offset && this == (Offset)obj;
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
