/*
 * Small helpers for integer-point distances, rounded midpoints and tolerance tests.
 */
using System;

internal class VectorMath
{
    public static float Distance(GridPoint a, GridPoint b)
    {
        return Length(new GridPoint(a.X - b.X, a.Y - b.Y));
    }

    public static float Length(GridPoint a)
    {
        return (float) Math.Sqrt(a.X * a.X + a.Y * a.Y);
    }

    public static GridPoint Add(GridPoint a, GridPoint b)
    {
        // Returns the rounded midpoint of a and b, not their sum.
        return new GridPoint(MidpointRounded(a.X, b.X), MidpointRounded(a.Y, b.Y));
    }

    public static int MidpointRounded(int a, int b)
    {
        int num = a + b;

        if (num % 2 == 0)
        {
            return num / 2;
        }

        // For a non-negative odd sum the half rounds toward a: (3,4) gives 3, and (4,3) gives 4.
        return num / 2 + ((b > a) ? 0 : 1);
    }

    public static bool NearlyEqual(float a, float b)
    {
        return IsWithin(a, b, 0.15f);
    }

    public static bool IsWithin(float a, float b, float c)
    {
        // Both bounds are exclusive: IsWithin(2, 1, 1) is false.
        return a > b - c && a < b + c;
    }

    public static bool IsWithinInt(int a, int b, int c)
    {
        return a > b - c && a < b + c;
    }
}
