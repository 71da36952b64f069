/*
 * A relative 2D offset with float components. It provides length, angle in radians, rotation,
 * projection removal, and dot and cross products, plus operators that combine it with FloatPoint
 * and convert it to GridVector.
 */
using System;


/* Represents a relative distance. Can be added to a point to 
   get another point. */
struct FloatVector
{
    public float X;
    public float Y;
    private const float Pi = 3.14159f;

    public FloatVector(float x, float y)
    {
        this.X = x;
        this.Y = y;
    }

    public float LengthSquared
    {
         get{return 
            this.X * this.X + this.Y * this.Y;}
    }

    public float Length
    {
        get{ return
            (float)Math.Sqrt((double)this.LengthSquared);}
    }

    public float Angle
    {

        // Atan2 gives radians from -π to π, measured from the positive X axis.
        get { return (float)Math.Atan2(Y, X);}
    }

    /// <summary>
    /// Takes the difference of the two angles and wraps it once by 2π into about -π..π; for
    /// example, 3.0 minus -3.0 is 6.0, which becomes -0.28318.
    /// </summary>
    public float AngleDifference(FloatVector other)
    {
        float difference = this.Angle - other.Angle;
        if (difference > 3.14159f)
        {
            difference -= 6.28318f;
        }
        else
        {
            if (difference < -3.14159f)
            {
                difference += 6.28318f;
            }
        }
        return difference;
    }

    /// <summary>
    /// Subtracts other·(this·other) without dividing by the squared length of other. The result is
    /// the part perpendicular to other only when other has length 1; this=(3,4) and other=(1,0)
    /// give (0,4).
    /// </summary>
    public FloatVector RejectFrom(FloatVector other)
    {
        float dot = this.X * other.X + this.Y * other.Y;
        float projectedX = other.X * dot;
        float projectedY = other.Y * dot;
        return new FloatVector(this.X - projectedX, this.Y - projectedY);
    }

    public FloatVector Normalized
    {
        get
        {
            // For a zero vector this divides 0 by 0, which yields NaN components that HasNaN
            // detects.
            return this / this.Length;
        }
    }

    public FloatVector Perpendicular
    {
        get
        {
            // (1,0) maps to (0,-1): a quarter turn clockwise in standard axes.
            return new FloatVector(this.Y, -this.X);
        }
    }

    public FloatVector Rotate(float angle)
    {
        float cos = (float)Math.Cos((double)angle);
        float sin = (float)Math.Sin((double)angle);
        // Rotates counterclockwise by angle radians in standard axes: (1,0) rotated by π/2 gives
        // about (0,1).
        return new FloatVector(this.X * cos - this.Y * sin, this.X * sin + this.Y * cos);
    }

    public static FloatVector operator +(FloatVector a, FloatVector b)
    {
        return new FloatVector(a.X + b.X, a.Y + b.Y);
    }

    public static FloatVector operator -(FloatVector a, FloatVector b)
    {
        return new FloatVector(a.X - b.X, a.Y - b.Y);
    }

    public static FloatVector operator -(FloatVector v)
    {
        return new FloatVector(-v.X, -v.Y);
    }

    public static FloatVector operator *(FloatVector a, float d)
    {
        return new FloatVector(a.X * d, a.Y * d);
    }

    public static FloatPoint operator +(FloatPoint p, FloatVector a)
    {
        return new FloatPoint(p.X + a.X, p.Y + a.Y);
    }

    public static FloatPoint operator -(FloatPoint p, FloatVector a)
    {
        return new FloatPoint(p.X - a.X, p.Y - a.Y);
    }

    public static FloatVector operator /(FloatVector a, float d)
    {
        return new FloatVector(a.X / d, a.Y / d);
    }

    public static float operator *(FloatVector a, FloatVector b)
    {
        return a.X * b.X + a.Y * b.Y;
    }

    public static float Cross(FloatVector a, FloatVector b)
    {
        // This is the z part of the 3D cross product; its sign tells which side of a the vector b
        // lies on.
        return a.X * b.Y - a.Y * b.X;
    }

    public static explicit operator GridVector(FloatVector vectorF)
    {
        // Components are rounded with Math.Round, halves to even, then cast to int.
        return new GridVector((int)Math.Round(vectorF.X), (int)Math.Round(vectorF.Y));
    }

    public bool HasNaN()
    {
        return float.IsNaN(this.X) || float.IsNaN(this.Y);
    }

    public override string ToString()
    {
        return string.Format(StringTable.bdnr(309689), this.X.ToString(StringTable.bdnr(309683)), this.Y.ToString(StringTable.bdnr(309683)));
    }
}
