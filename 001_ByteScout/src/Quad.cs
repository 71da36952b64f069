/*
 * Stores a four-cornered region with its bounding box and top-left-to-bottom-right diagonal, both
 * cached by SetCorners. The region can be tested for point containment, overlap and near-equal
 * corners against another quad, grown to cover one, or converted to an integer Rectangle. Values
 * hold the decoded content, which HasSameShapes compares.
 */
using System;

using System.Drawing;


class Quad
{
	public int Id;
	public FloatPoint TopLeft;
	public FloatPoint TopRight;
	public FloatPoint BottomRight;
	public FloatPoint BottomLeft;
	protected float MinX;
	protected float MinY;
	protected float MaxX;
	protected float MaxY;
	public DataValue[] Values = null;
	public float Score = 0;
	public float Diagonal = 0.0f;
	public bool Marked = false;
	// Set when the shape was read from right to left.
	public bool IsReversed;
	// Search level of the tracer that found the shape.
	public int Level;
	public Quad()
	{
	}
	/// <summary>
	/// Copies Id, corners, cached bounds, Diagonal and Marked. Values is set to null, and Score,
	/// IsReversed and Level keep their defaults.
	/// </summary>
	public Quad(Quad other)
	{
		Id = other.Id;
		TopLeft = other.TopLeft;
		TopRight = other.TopRight;
		BottomRight = other.BottomRight;
		BottomLeft = other.BottomLeft;
		MinX = other.MinX;
		MinY = other.MinY;
		MaxX = other.MaxX;
		MaxY = other.MaxY;
		Values = null;
		Diagonal = other.Diagonal;
		Marked = other.Marked;
	}
	public Quad(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomRight, FloatPoint bottomLeft)
	{
		SetCorners(topLeft, topRight, bottomRight, bottomLeft);
	}
	/// <summary>
	/// Returns the smallest of the four. On ties the later argument is returned, which has the same
	/// value.
	/// </summary>
	private static float Min4(float first, float second, float third, float fourth)
	{
		if (first < second && first < third && first < fourth)
		{
			return first;
		}
		if (second < third && second < fourth)
		{
			return second;
		}
		if (third < fourth)
		{
			return third;
		}
		return fourth;
	}
	private static float Max4(float first, float second, float third, float fourth)
	{
		if (first > second && first > third && first > fourth)
		{
			return first;
		}
		if (second > third && second > fourth)
		{
			return second;
		}
		if (third > fourth)
		{
			return third;
		}
		return fourth;
	}
	public void SetCorners(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomRight, FloatPoint bottomLeft)
	{
		TopLeft = topLeft;
		TopRight = topRight;
		BottomRight = bottomRight;
		BottomLeft = bottomLeft;
		MinX = Min4(topLeft.X, topRight.X, bottomRight.X, bottomLeft.X);
		MinY = Min4(topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y);
		MaxX = Max4(topLeft.X, topRight.X, bottomRight.X, bottomLeft.X);
		MaxY = Max4(topLeft.Y, topRight.Y, bottomRight.Y, bottomLeft.Y);
		Diagonal = (topLeft - bottomRight).Length;
	}
	/// <summary>
	/// Inclusive test against the cached axis-aligned box, not the exact quadrilateral.
	/// </summary>
	public bool Contains(GridPoint point)
	{
		FloatPoint floatPoint = (FloatPoint)point;
		if (floatPoint.X < MinX || floatPoint.Y < MinY)
		{
			return false;
		}
		if (floatPoint.X > MaxX)
		{
			return false;
		}
		return floatPoint.Y <= MaxY;
	}
	public override string ToString()
	{
		return "[" + this.TopLeft.ToString() + ", " + this.TopRight.ToString() + ", " + this.BottomRight.ToString() + ", " + this.BottomLeft.ToString() + "]";
	}
	/// <summary>
	/// True only for the same Id with all four corners within a tolerance of 2 per coordinate, as
	/// judged by VectorMath.IsWithin.
	/// </summary>
	public bool Matches(Quad other)
	{
		return this.Id == other.Id && this.CountSharedCorners(other) == 4;
	}
	/// <summary>
	/// Compares spans taken from TopLeft with width TopRight.X − TopLeft.X and height BottomLeft.Y
	/// − TopLeft.Y, each padded by margin on both sides. With this at x 0..10, other starting at 11
	/// and margin 1, 10 &lt; 11 so the x spans overlap.
	/// </summary>
	public bool Overlaps(Quad other, float margin)
	{
		if (other.TopLeft.X - margin < margin + this.TopLeft.X + (this.TopRight.X - this.TopLeft.X) && this.TopLeft.X - margin < margin + other.TopLeft.X + (other.TopRight.X - other.TopLeft.X))
		{
			if (other.TopLeft.Y - margin < margin + this.TopLeft.Y + (this.BottomLeft.Y - this.TopLeft.Y))
			{
				return this.TopLeft.Y - margin < margin + other.TopLeft.Y + (other.BottomLeft.Y - other.TopLeft.Y);
			}
		}
		return false;
	}
	public int CountSharedCorners(Quad other)
	{
		int count = 0;
		if (VectorMath.IsWithin(other.TopLeft.X, this.TopLeft.X, 2.0f))
		{
			if (VectorMath.IsWithin(other.TopLeft.Y, this.TopLeft.Y, 2.0f))
			{
				count++;
			}
		}
		if (VectorMath.IsWithin(other.TopRight.X, this.TopRight.X, 2.0f) && VectorMath.IsWithin(other.TopRight.Y, this.TopRight.Y, 2.0f))
		{
			count++;
		}
		if (VectorMath.IsWithin(other.BottomRight.X, this.BottomRight.X, 2.0f) && VectorMath.IsWithin(other.BottomRight.Y, this.BottomRight.Y, 2.0f))
		{
			count++;
		}
		if (VectorMath.IsWithin(other.BottomLeft.X, this.BottomLeft.X, 2.0f))
		{
			if (VectorMath.IsWithin(other.BottomLeft.Y, this.BottomLeft.Y, 2.0f))
			{
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// Compares Values pairwise in order, so both quads must have Values set; the copy constructor
	/// leaves it null.
	/// </summary>
	public bool HasSameShapes(Quad other)
	{
		int count = this.Values.Length;
		int otherCount = other.Values.Length;
		if (count == otherCount)
		{
			for (int i = 0; i < this.Values.Length; i++)
			{
				bool equal = this.Values[i].IsEqualTo(other.Values[i]);
				if (!equal)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Moves each corner outward to cover other. Only the corner fields change; MinX through MaxY
	/// and Diagonal keep their earlier values.
	/// </summary>
	internal void ExpandTo(Quad other)
	{
		this.TopLeft.X = Math.Min(other.TopLeft.X, this.TopLeft.X);
		this.TopLeft.Y = Math.Min(other.TopLeft.Y, this.TopLeft.Y);
		this.TopRight.X = Math.Max(other.TopRight.X, this.TopRight.X);
		this.TopRight.Y = Math.Min(other.TopRight.Y, this.TopRight.Y);
		this.BottomRight.X = Math.Max(other.BottomRight.X, this.BottomRight.X);
		this.BottomRight.Y = Math.Max(other.BottomRight.Y, this.BottomRight.Y);
		this.BottomLeft.X = Math.Min(other.BottomLeft.X, this.BottomLeft.X);
		this.BottomLeft.Y = Math.Max(other.BottomLeft.Y, this.BottomLeft.Y);
	}
	/// <summary>
	/// Takes the outermost corner on each side and truncates to int with casts.
	/// </summary>
	public Rectangle ToRectangle()
	{
		float x = Math.Min(TopLeft.X, BottomLeft.X);
		float y = Math.Min(TopLeft.Y, TopRight.Y);
		float right = Math.Max(TopRight.X, BottomRight.X);
		float bottom = Math.Max(BottomRight.Y, BottomLeft.Y);
		return Rectangle.FromLTRB((int)x, (int)y, (int)right, (int)bottom);
	}
}
