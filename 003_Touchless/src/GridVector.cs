/*
 * An integer 2D offset with float length and angle, dominant-axis tests, dot and cross products,
 * and value equality. Its operators shift OptionalPoint values or turn it into a FloatVector.
 */
using System;


/* Represents an absolute distance. Can be added to an absolute position 
   to get another absolute position. */
struct GridVector
{
    public static readonly GridVector Zero = new GridVector(0, 0);
    public int X;
    public int Y;
    public GridVector(int x, int y)
    {
        this.X = x;
        this.Y = y;
    }

    public float LengthSquared
    {
        get
        {
            // (3,4) gives 9 + 16 = 25.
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

    public GridVector Perpendicular
    {
        get
        {
            return new GridVector(this.Y, -this.X);
        }
    }

    /// <summary>
    /// Returns the unit vector along the component with the larger magnitude. Ties pick Y, and a
    /// zero or negative component gives the negative direction: (3,-5) gives (0,-1), (2,2) gives
    /// (0,1), and (0,0) gives (0,-1).
    /// </summary>
    public GridVector MajorAxis
    {
        get
        {
            if (Math.Abs(this.X) > (float)Math.Abs(this.Y))
            {
                if (this.X <= 0)
                {
                    return new GridVector(-1, 0);
                }
                return new GridVector(1, 0);
            }
            else
            {
                if (this.Y <= 0)
                {
                    return new GridVector(0, -1);
                }
                return new GridVector(0, 1);
            }
        }
    }

    /// <summary>
    /// Exchanges both components with other in place.
    /// </summary>
    public void Swap(ref GridVector other)
    {
        int x = this.X;
        int y = this.Y;
        this.X = other.X;
        this.Y = other.Y;
        other.X = x;
        other.Y = y;
    }

    /// <summary>
    /// Each branch flips signs to compare magnitudes, so this tests |X| &gt; |Y|. Ties give false,
    /// which matches MajorAxis choosing Y on a tie.
    /// </summary>
    public bool IsHorizontalDominant()
    {
        if (this.X > 0)
        {
            if (this.Y > 0)
            {
                return this.X > this.Y;
            }
            return this.X > -this.Y;
        }
        else
        {
            if (this.Y > 0)
            {
                return -this.X > this.Y;
            }
            return -this.X > -this.Y;
        }
    }

    public static bool operator ==(GridVector a, GridVector b)
    {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(GridVector a, GridVector b)
    {
        return a.X != b.X || a.Y != b.Y;
    }

    public static GridVector operator +(GridVector a, GridVector b)
    {
        return new GridVector(a.X + b.X, a.Y + b.Y);
    }

    public static GridVector operator -(GridVector a, GridVector b)
    {
        return new GridVector(a.X - b.X, a.Y - b.Y);
    }

    /// <summary>
    /// Only multiplication with the int on the left is defined.
    /// </summary>
    public static GridVector operator *(int i, GridVector a)
    {
        return new GridVector(a.X * i, a.Y * i);
    }

    public static OptionalPoint operator +(OptionalPoint p, GridVector a)
    {
        return new OptionalPoint(p.X + a.X, p.Y + a.Y);
    }

    public static OptionalPoint operator -(OptionalPoint p, GridVector a)
    {
        return new OptionalPoint(p.X - a.X, p.Y - a.Y);
    }

    /// <summary>
    /// Uses float division: (3,1)/2 gives (1.5,0.5), not integer halves.
    /// </summary>
    public static FloatVector operator /(GridVector a, float d)
    {
        return new FloatVector(a.X / d, a.Y / d);
    }

    public static float operator *(GridVector a, GridVector b)
    {
        // The dot product is computed in int, then widened to float.
        return a.X * b.X + a.Y * b.Y;
    }

    public static float Cross(GridVector a, GridVector b)
    {
        // The sign tells which side of a the vector b lies on; the result is zero when they are
        // parallel.
        return a.X * b.Y - a.Y * b.X;
    }

    public static implicit operator FloatVector(GridVector vector)
    {
        return new FloatVector(vector.X, vector.Y);
    }

    public override string ToString()
    {
        return StringTable.bdnr(309667) + this.X.ToString() + StringTable.bdnr(309693) + this.Y.ToString() + StringTable.bdnr(309695);
    }

    public bool IsEqualTo(GridVector other)
    {
        return other.X == this.X && other.Y == this.Y;
    }

    public override bool Equals(object obj)
    {
        // Only a boxed GridVector can be equal; other types, including FloatVector, give false.
        return obj != null && (object)obj.GetType() == typeof(GridVector) && this.IsEqualTo((GridVector)obj);
    }

    public override int GetHashCode()
    {
        // Equal vectors hash alike, but distinct ones may collide; for example, (1,0) and (0,397)
        // both give 397.
        return this.X * 397 ^ this.Y;
    }
}
