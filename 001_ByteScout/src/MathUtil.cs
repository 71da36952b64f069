/*
 * Numeric helpers: ceiling division, truncation toward zero, an integer test, Euclid's GCD and a
 * double built from a 64-bit pattern.
 */
using System;

internal class MathUtil
{
	public static int CeilingDivide(int dividend, int divisor)
	{
		return (int)Math.Ceiling(dividend / (double)divisor);
	}

	/// <summary>
	/// Rounds toward zero: -2.7 gives -2.0 and 2.7 gives 2.0.
	/// </summary>
	public static double Truncate(double value)
	{
		if (value >= 0.0)
		{
			return Math.Floor(value);
		}
		return 0.0 - Math.Floor(0.0 - value);
	}

	public static bool IsInteger(double value)
	{
		if (Math.Abs(value - (int)value) <= double.Epsilon)
		{
			return true;
		}
		return false;
	}

	public static int Gcd(int a, int b)
	{
		while (b != 0)
		{
			// The left a is read before (a = b) assigns, so this is old a % old b: Gcd(12, 8)
			// steps to (8, 4), then (4, 0), returning 4.
			int remainder = a % (a = b);
			b = remainder;
		}
		return a;
	}

	public static double BitsToDouble(long bits)
	{
		if (bits == 0L)
		{
			return 0.0;
		}
		if (bits == 1L)
		{
			return double.Epsilon;
		}
		if (bits == -2251799813685248L)
		{
			return double.NaN;
		}
		int sign;
		if (bits > 0)
		{
			sign = 1;
		}
		else
		{
			sign = -1;
		}
		long mantissa = Math.Abs(bits & 0xFFFFFFFFFFFFFL);
		ushort exponent = (ushort)((bits >> 52) & 0x7FF);
		double fraction = 1.0 + mantissa / 4503599627370496.0;
		return sign * fraction * Math.Pow(2.0, exponent - 1023);
	}
}
