/*
 * Fits two parallel lines by least squares, one to each of two point sets, for example the two
 * edges of a strip. Each added point is stored relative to its set's origin, and its running sums
 * are updated so that Fit never rescans for means. Fit regresses each set separately, takes the
 * normal from the set with the lower mean squared residual (or averages the two on a tie) and
 * places each line through its set's centroid. Adding a point clears fitted, and every getter that
 * needs results calls Fit first. That makes results lazy and always current.
 */
using System;
using System.Collections.Generic;

class LineFit
{
	private FloatPoint firstOrigin;
	private FloatPoint secondOrigin;
	private float normalX = 0;
	private float normalY = 0;
	private float firstOffset = 0;
	private float secondOffset = 0;
	/// <summary>
	/// Per-set line in origin-relative coordinates, scaled by FitLine so that (A, B) is a unit
	/// vector.
	/// </summary>
	private float firstA = 0;
	private float firstB = 0;
	private float firstC = 0;
	private float secondA = 0;
	private float secondB = 0;
	private float secondC = 0;
	private float normalLength = 0;
	/// <summary>
	/// Holds the unnormalized direction from the most recent FitLine call, which is the second set
	/// whenever it has points.
	/// </summary>
	private float directionX = 0;
	private float directionY = 0;
	private float firstSumX = 0;
	private float firstSumY = 0;
	private float firstSumXY = 0;
	private float firstSumXX = 0;
	private float firstSumYY = 0;
	private float firstError = 0;
	private float secondSumX = 0;
	private float secondSumY = 0;
	private float secondSumXY = 0;
	private float secondSumXX = 0;
	private float secondSumYY = 0;
	private float secondError = 0;
	/// <summary>
	/// Only first-set points update these bounds, and FitLine uses them to choose the regression
	/// axis for both sets.
	/// </summary>
	private float minX = 0;
	private float minY = 0;
	private float maxX = 0;
	private float maxY = 0;
	private int firstPointCount = 0;
	private int secondPointCount = 0;
	private bool fitted = false;
	private LinkedList<FloatPoint> firstPoints = new LinkedList<FloatPoint>();
	private LinkedList<FloatPoint> secondPoints = new LinkedList<FloatPoint>();
	private bool keepFitted;
	public LineFit(FloatPoint origin)
	{
		this.firstOrigin = origin;
		this.secondOrigin = origin;
		this.Reset();
	}
	public LineFit(FloatPoint firstOrigin, FloatPoint secondOrigin)
	{
		this.firstOrigin = firstOrigin;
		this.secondOrigin = secondOrigin;
		this.Reset();
	}
	public LineFit(FloatPoint origin, Direction2 direction)
	{
		this.firstOrigin = origin;
		// The second origin is the first origin moved by direction.
		this.secondOrigin = this.firstOrigin + direction;
		this.Reset();
	}
	private void Reset()
	{
		this.firstSumX = (this.firstSumY = (this.firstSumXY = (this.firstSumXX = (this.firstSumYY = 0f))));
		this.secondSumX = (this.secondSumY = (this.secondSumXY = (this.secondSumXX = (this.secondSumYY = 0f))));
		// Starts at ±float.MaxValue so the first UpdateBounds call sets both min and max.
		this.minX = (this.minY = 3.40282347E+38f);
		this.maxX = (this.maxY = -3.40282347E+38f);
		this.firstPointCount = (this.secondPointCount = 0);
		this.fitted = false;
	}
	/// <summary>
	/// Stores dx, dy relative to firstOrigin and adds them to the running sums, so the centroid
	/// later is origin + sum / count.
	/// </summary>
	public void AddFirstPoint(FloatPoint point)
	{
		float dx = point.X - this.firstOrigin.X;
		float dy = point.Y - this.firstOrigin.Y;
		this.firstPoints.AddLast(new FloatPoint(dx, dy));
		this.firstPointCount++;
		this.firstSumX += dx;
		this.firstSumY += dy;
		this.firstSumXY += dx * dy;
		this.firstSumXX += dx * dx;
		this.firstSumYY += dy * dy;
		this.UpdateBounds(point);
		this.fitted = false;
	}
	public void AddSecondPoint(FloatPoint point)
	{
		float dx = point.X - this.secondOrigin.X;
		float dy = point.Y - this.secondOrigin.Y;
		this.secondPoints.AddLast(new FloatPoint(dx, dy));
		this.secondPointCount++;
		this.secondSumX += dx;
		this.secondSumY += dy;
		this.secondSumXY += dx * dy;
		this.secondSumXX += dx * dx;
		this.secondSumYY += dy * dy;
		this.fitted = false;
	}
	private void UpdateBounds(FloatPoint point)
	{
		if (point.X < this.minX)
		{
			this.minX = point.X;
		}
		if (point.X > this.maxX)
		{
			this.maxX = point.X;
		}
		if (point.Y < this.minY)
		{
			this.minY = point.Y;
		}
		if (point.Y > this.maxY)
		{
			this.maxY = point.Y;
		}
	}
	/// <summary>
	/// Requires at least one point in some set. An empty set keeps its previous A, B, C. The error
	/// comparison uses mean squared residuals: first error 4 over 4 points gives 1, second error 1
	/// over 2 points gives 0.5, so the second normal wins.
	/// </summary>
	public void Fit()
	{
		if (this.firstPointCount > 0)
		{
			this.FitLine(this.firstSumX, this.firstSumY, this.firstSumXY, this.firstSumXX, this.firstSumYY, this.firstPointCount, this.firstPoints, out this.firstA, out this.firstB, out this.firstC, out this.firstError);
		}
		if (this.secondPointCount > 0)
		{
			this.FitLine(this.secondSumX, this.secondSumY, this.secondSumXY, this.secondSumXX, this.secondSumYY, this.secondPointCount, this.secondPoints, out this.secondA, out this.secondB, out this.secondC, out this.secondError);
		}
		if (this.firstPointCount == 0)
		{
			this.normalX = this.secondA;
			this.normalY = this.secondB;
		}
		else
		{
			if (this.secondPointCount == 0)
			{
				this.normalX = this.firstA;
				this.normalY = this.firstB;
			}
			else
			{
				if (this.secondError / secondPointCount < this.firstError / firstPointCount)
				{
					this.normalX = this.secondA;
					this.normalY = this.secondB;
				}
				else
				{
					if (this.secondError / secondPointCount > this.firstError / firstPointCount)
					{
						this.normalX = this.firstA;
						this.normalY = this.firstB;
					}
					else
					{
						this.normalX = (this.firstA + this.secondA) / 2f;
						this.normalY = (this.firstB + this.secondB) / 2f;
					}
				}
			}
		}
		// Once the normal is made unit length, each offset is minus the dot product of the normal
		// with that set's absolute centroid. Both lines then share the normal and pass through
		// their own centroids.
		this.normalLength = (float)Math.Sqrt((double)(this.normalX * this.normalX + this.normalY * this.normalY));
		this.normalX /= this.normalLength;
		this.normalY /= this.normalLength;
		this.firstOffset = -this.normalX * (this.firstOrigin.X + this.firstSumX / firstPointCount) - this.normalY * (this.firstOrigin.Y + this.firstSumY / firstPointCount);
		this.secondOffset = -this.normalX * (this.secondOrigin.X + this.secondSumX / secondPointCount) - this.normalY * (this.secondOrigin.Y + this.secondSumY / secondPointCount);
		this.fitted = true;
	}
	/// <summary>
	/// When the x spread is wider than the y spread, y is regressed on x: directionX = n·Σxx −
	/// (Σx)² and directionY = n·Σxy − Σx·Σy. The line (directionY, −directionX) passes through the
	/// centroid. Otherwise the roles of x and y swap. A spread within 1e-5 of zero gives an
	/// axis-parallel line through the mean instead.
	/// </summary>
	private void FitLine(float sumX, float sumY, float sumXY, float sumXX, float sumYY, int count, LinkedList<FloatPoint> points, out float lineA, out float lineB, out float lineC, out float error)
	{
		bool wide = this.maxX - this.minX > this.maxY - this.minY;
		if (wide)
		{
			this.directionX = sumXX * count - sumX * sumX;
			bool vertical = VectorMath.IsWithin(this.directionX, 0f, 1E-05f);
			if (vertical)
			{
				this.directionY = (lineA = 1f);
				this.directionX = (lineB = 0f);
				lineC = -sumX / count;
				if (count == 0)
				{
					throw new Exception("Exception_16");
				}
			}
			else
			{
				this.directionY = sumXY * count - sumX * sumY;
				lineA = this.directionY;
				lineB = -this.directionX;
				lineC = (this.directionX * sumY - this.directionY * sumX) / count;
				if (count == 0)
				{
					throw new Exception("Exception_16");
				}
			}
		}
		else
		{
			this.directionY = sumYY * count - sumY * sumY;
			bool horizontal = VectorMath.IsWithin(this.directionY, 0f, 1E-05f);
			if (horizontal)
			{
				this.directionY = (lineA = 0f);
				this.directionX = (lineB = 1f);
				if (count == 0)
				{
					throw new Exception("Exception_16");
				}
				lineC = -sumY / count;
			}
			else
			{
				this.directionX = sumXY * count - sumX * sumY;
				lineA = -this.directionY;
				lineB = this.directionX;
				if (count == 0)
				{
					throw new Exception("Exception_16");
				}
				lineC = (this.directionY * sumX - this.directionX * sumY) / count;
			}
		}
		// Dividing A, B and C by |(A, B)| makes A·x + B·y + C a signed perpendicular distance. The
		// error is then the sum of squared distances of the stored relative points.
		float length = (float)Math.Sqrt((double)(lineA * lineA + lineB * lineB));
		lineA = lineA / length;
		lineB = lineB / length;
		lineC = lineC / length;
		error = 0f;
		foreach (FloatPoint point in points)
		{
			float distance = lineA * point.X + lineB * point.Y + lineC;
			error += distance * distance;
		}
	}
	/// <summary>
	/// Returns float.MaxValue for an empty point. Otherwise it evaluates the shared line expression
	/// at the absolute point and divides by normalLength. That length is 1 when one set's unit
	/// normal was taken, and at most 1 when two normals were averaged.
	/// </summary>
	public float DistanceToFirst(FloatPoint point)
	{
		if (point.IsEmpty)
		{
			return float.MaxValue;
		}
		if (!this.fitted)
		{
			this.Fit();
		}
		if (this.normalLength == 0f)
		{
			throw new Exception("Exception_17");
		}
		return (this.normalX * point.X + this.normalY * point.Y + this.firstOffset) / this.normalLength;
	}
	public float DistanceToSecond(FloatPoint point)
	{
		if (point.IsEmpty)
		{
			return float.MaxValue;
		}
		if (!this.fitted)
		{
			this.Fit();
		}
		if (this.normalLength == 0f)
		{
			throw new Exception("Exception_18");
		}
		return (this.normalX * point.X + this.normalY * point.Y + this.secondOffset) / this.normalLength;
	}
	public FloatPoint Project(GridPoint point)
	{
		return this.ProjectPoint((FloatPoint)point);
	}
	/// <summary>
	/// Projects onto the first set's own fitted line, not the shared-normal line. It computes the
	/// foot of the perpendicular in origin-relative coordinates and solves the remaining coordinate
	/// through the larger coefficient. If no first points were fitted, firstA and firstB are still
	/// zero and this throws.
	/// </summary>
	public FloatPoint ProjectPoint(FloatPoint point)
	{
		if (!this.fitted)
		{
			this.Fit();
		}
		float squareA = this.firstA * this.firstA;
		float squareB = this.firstB * this.firstB;
		float squareSum = squareB + squareA;
		float x = 0f;
		float y = 0f;
		float dx = point.X - this.firstOrigin.X;
		float dy = point.Y - this.firstOrigin.Y;
		if (squareA < squareB)
		{
			if (squareSum == 0f)
			{
				throw new Exception(ResourceStrings.DecodeString("", 63461));
			}
			x = (this.firstB * (this.firstB * dx - this.firstA * dy) - this.firstA * this.firstC) / squareSum;
			if (this.firstB == 0f)
			{
				throw new Exception(ResourceStrings.DecodeString("", 63461));
			}
			y = (-this.firstA * x - this.firstC) / this.firstB;
		}
		else
		{
			if (squareSum == 0f)
			{
				throw new Exception(ResourceStrings.DecodeString("", 63461));
			}
			y = (this.firstA * (this.firstA * dy - this.firstB * dx) - this.firstB * this.firstC) / squareSum;
			if (this.firstA == 0f)
			{
				throw new Exception(ResourceStrings.DecodeString("", 63461));
			}
			x = (-this.firstB * y - this.firstC) / this.firstA;
		}
		return new FloatPoint(x + this.firstOrigin.X, y + this.firstOrigin.Y);
	}
	/// <summary>
	/// When offset.X is 0, keeps point.Y and solves the first line for X; otherwise keeps X and
	/// solves for Y. Convert.ToInt32 rounds to the nearest integer, with halves going to even.
	/// </summary>
	public GridPoint SnapToGrid(GridPoint point, Offset offset)
	{
		if (!this.fitted)
		{
			this.Fit();
		}
		if (offset.X == 0)
		{
			point.X = Convert.ToInt32(this.firstOrigin.X - (this.firstB * (point.Y - this.firstOrigin.Y) + this.firstC) / this.firstA);
		}
		else
		{
			point.Y = Convert.ToInt32(this.firstOrigin.Y - (this.firstA * (point.X - this.firstOrigin.X) + this.firstC) / this.firstB);
		}
		return point;
	}
	public float FirstNormalX
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return this.normalX;
		}
	}
	public float FirstNormalY
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return this.normalY;
		}
	}
	public float DirectionX
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return this.directionX;
		}
	}
	
	public float DirectionY
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return this.directionY;
		}
	}
	/// <summary>
	/// Not unit length. Perpendicular rotates it by 90° as (−y, x).
	/// </summary>
	public Direction2 Direction
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return new Direction2(this.directionX, this.directionY);
		}
	}
	public Direction2 Perpendicular
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return new Direction2(-this.directionY, this.directionX);
		}
	}
	public int SecondCount
	{
		get
		{
			return this.secondPoints.Count;
		}
	}
	public int FirstCount
	{
		get
		{
			return this.firstPoints.Count;
		}
	}
	public LineEquation FirstLine
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			// Builds the line from the shared unit normal and the first offset in absolute
			// coordinates. SecondLine is parallel to it.
			return new LineEquation(this.normalX, this.normalY, this.firstOffset);
		}
	}
	public LineEquation SecondLine
	{
		get
		{
			if (!this.fitted)
			{
				this.Fit();
			}
			return new LineEquation(this.normalX, this.normalY, this.secondOffset);
		}
	}
	public void SetKeepFitted(bool value)
	{
		// Clears fitted so the next getter refits.
		this.fitted = false;
		this.keepFitted = value;
	}
	/// <summary>
	/// Returns the live list of origin-relative points.
	/// </summary>
	public LinkedList<FloatPoint> FirstPoints
	{
		get
		{
			return this.firstPoints;
		}
	}
	public LinkedList<FloatPoint> SecondPoints
	{
		get
		{
			return this.secondPoints;
		}
	}
}
