/*
 * Represents a line as A·x + B·y + C = 0, built either from raw coefficients or from two points,
 * and intersects two lines by Cramer's rule. Intersect returns FloatPoint.Empty when the lines are
 * parallel or when every coefficient is zero.
 */
using System;

class LineEquation
{
	private float coefA;
	private float coefB;
	private float coefC;
	public LineEquation(float coefficientA, float coefficientB, float coefficientC)
	{
		this.coefA = coefficientA;
		this.coefB = coefficientB;
		this.coefC = coefficientC;
	}
	/// <summary>
	/// Fixes C at -1, so the line becomes A·x + B·y = 1 and A, B solve that for both points. For
	/// (1,0) and (0,1), cross = 1, A = 1 and B = 1, giving x + y - 1 = 0. This form cannot express
	/// a line through the origin, where cross is zero.
	/// </summary>
	public LineEquation(FloatPoint first, FloatPoint second)
	{
		this.coefC = -1f;
		float cross = first.X * second.Y - first.Y * second.X;
		this.coefA = (second.Y - first.Y) / cross;
		this.coefB = (first.X - second.X) / cross;
	}
	public Direction2 GetNormal()
	{
		return new Direction2(this.coefA, this.coefB);
	}
	public FloatPoint Intersect(LineEquation other)
	{
		float pivot;
		if (Math.Abs(this.coefA) > Math.Abs(this.coefB))
		{
			if (Math.Abs(this.coefA) > Math.Abs(this.coefC))
			{
				pivot = this.coefA;
			}
			else
			{
				pivot = this.coefC;
			}
		}
		else
		{
			if (Math.Abs(this.coefB) > Math.Abs(this.coefC))
			{
				pivot = this.coefB;
			}
			else
			{
				pivot = this.coefC;
			}
		}
		if (pivot == 0f)
		{
			return FloatPoint.Empty;
		}
		// When |A| > |B|, y is solved first so that x comes from dividing by the larger
		// coefficient. For x + y - 1 = 0 meeting x - y = 0, the else branch runs: determinant 2, x
		// = 0.5, y = 0.5.
		if (Math.Abs(this.coefA / pivot) > Math.Abs(this.coefB / pivot))
		{
			float determinant = -other.coefA * this.coefB + other.coefB * this.coefA;
			if (determinant == 0f)
			{
				return FloatPoint.Empty;
			}
			float y = (other.coefA * this.coefC - other.coefC * this.coefA) / determinant;
			if (this.coefA == 0f)
			{
				return FloatPoint.Empty;
			}
			return new FloatPoint((-this.coefB * y - this.coefC) / this.coefA, y);
		}
		else
		{
			float determinant = other.coefA * this.coefB - other.coefB * this.coefA;
			if (determinant == 0f)
			{
				return FloatPoint.Empty;
			}
			float x = (other.coefB * this.coefC - other.coefC * this.coefB) / determinant;
			if (this.coefB == 0f)
			{
				return FloatPoint.Empty;
			}
			float y = (-this.coefA * x - this.coefC) / this.coefB;
			return new FloatPoint(x, y);
		}
	}
}
