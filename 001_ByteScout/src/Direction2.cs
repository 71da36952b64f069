using System;

/* Distance in sub-pixel units. Can be added to a FloatPoint to get another
   FloatPoint. */
internal struct Direction2
{
    public float X;
    public float Y;

    public Direction2(float x, float y)
    {
        this.X = x;
        this.Y = y;
    }

    public float LengthSquared
    {
        get
        {
            return this.X * this.X + this.Y * this.Y;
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
    /// A zero vector divides by zero here, giving NaN components.
    /// </summary>
    public Direction2 Normalized
    {
        get
        {
            return this / this.Length;
        }
    }

    /// <summary>
    /// The vector turned a quarter turn: (1, 0) becomes (0, -1).
    /// </summary>
    public Direction2 Perpendicular
    {
        get
        {
            return new Direction2(this.Y, -this.X);
        }
    }

    public bool IsZero()
    {
        return this.X == 0f && this.Y == 0f;
    }

    /// <summary>
    /// Removes the part of this vector lying along axis. This assumes axis has unit length,
    /// because the dot product is not divided by its length.
    /// </summary>
    public Direction2 Project(Direction2 axis)
    {
        float dot = this.X * axis.X + this.Y * axis.Y;
        return new Direction2(this.X - axis.X * dot, this.Y - axis.Y * dot);
    }

    /// <summary>
    /// Counterclockwise rotation by the angle in radians.
    /// </summary>
    public Direction2 Rotate(float angle)
    {
        float cos = (float)Math.Cos((double)angle);
        float sin = (float)Math.Sin((double)angle);
        return new Direction2(this.X * cos - this.Y * sin, this.X * sin + this.Y * cos);
    }

    public static Direction2 operator +(Direction2 a, Direction2 b)
    {
        return new Direction2(a.X + b.X, a.Y + b.Y);
    }

    public static Direction2 operator -(Direction2 a, Direction2 b)
    {
        return new Direction2(a.X - b.X, a.Y - b.Y);
    }

    public static Direction2 operator -(Direction2 v)
    {
        return new Direction2(-v.X, -v.Y);
    }

    public static Direction2 operator *(Direction2 a, float d)
    {
        return new Direction2(a.X * d, a.Y * d);
    }

    public static Direction2 operator *(float d, Direction2 a)
    {
        return new Direction2(a.X * d, a.Y * d);
    }

    public static Direction2 operator /(Direction2 a, float d)
    {
        return new Direction2(a.X / d, a.Y / d);
    }

    /// <summary>
    /// Dot product.
    /// </summary>
    public static float operator *(Direction2 a, Direction2 b)
    {
        return a.X * b.X + a.Y * b.Y;
    }

    public static FloatPoint operator +(FloatPoint p, Direction2 a)
    {
        return new FloatPoint(p.X + a.X, p.Y + a.Y);
    }

    public static FloatPoint operator -(FloatPoint p, Direction2 a)
    {
        return new FloatPoint(p.X - a.X, p.Y - a.Y);
    }

    public static float Cross(Direction2 a, Direction2 b)
    {
        return a.X * b.Y - a.Y * b.X;
    }

    /// <summary>
    /// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public static explicit operator Offset(Direction2 vector)
    {
        return new Offset((int)Math.Round(vector.X), (int)Math.Round(vector.Y));
    }

    public override string ToString()
    {
        return "(" + this.X.ToString() + ", " + this.Y.ToString() + ")";
    }
}
