/// <summary>
/// Steps through integer grid points along a line, Bresenham style with a floating-point error
/// term. The direction fixes a step sign per axis and a major axis, steep when |dy| exceeds |dx|;
/// Advance moves one unit along the major axis and steps the minor axis when the error passes 0.5,
/// and Retreat steps back. remaining drops per Advance and IsDone tests it below zero, so a segment
/// with major delta d visits d + 1 points.
/// </summary>
internal class LineStepper
{
	private GridPoint start;

	private GridPoint end;

	private Direction2 direction;

	private int remaining;

	private GridPoint current;

	private GridPoint step;

	private bool steep;

	private float error;

	private float slope;

	/// <summary>
	/// Cell center shifted along the minor axis by the error, where the ideal line crosses the
	/// current major-axis column.
	/// </summary>
	public FloatPoint SubpixelCenter
	{
		get
		{
			if (!steep)
			{
				return (FloatPoint)current + new Direction2(0.5f, 0.5f + error * step.Y);
			}
			return (FloatPoint)current + new Direction2(0.5f + error * step.X, 0.5f);
		}
	}

	public GridPoint Current => current;

	public int Remaining => remaining;

	public Direction2 Direction => direction;

	public float SegmentLength => (start - end).Length;

	public float TraveledLength => (current - start).Length;

	public LineStepper(LineStepper other)
	{
		start = other.start;
		end = other.end;
		direction = other.direction;
		remaining = other.remaining;
		current = other.current;
		step = other.step;
		steep = other.steep;
		error = other.error;
		slope = other.slope;
	}

	/// <summary>
	/// Horizontal run on row y; endX below startX makes remaining negative, so the stepper starts
	/// done.
	/// </summary>
	public LineStepper(int startX, int endX, int y)
	{
		start = new GridPoint(startX, y);
		end = new GridPoint(endX, y);
		direction = ((Direction2)(end - start)).Normalized;
		current = start;
		step = new GridPoint(1, 0);
		slope = (error = 0f);
		steep = false;
		remaining = endX - startX;
	}

	/// <summary>
	/// The signs of dx and dy pick the step, and the larger magnitude picks the major axis and
	/// remaining; ties go to the horizontal axis.
	/// </summary>
	public LineStepper(GridPoint from, GridPoint to)
	{
		start = from;
		end = to;
		direction = ((Direction2)(to - from)).Normalized;
		int num = to.X - from.X;
		int num2 = to.Y - from.Y;
		if (num >= 0)
		{
			if (num2 > 0)
			{
				if (num >= num2)
				{
					step = (GridPoint)new System.Drawing.Point(1, 1);
					steep = false;
					remaining = num;
				}
				else
				{
					step = (GridPoint)new System.Drawing.Point(1, 1);
					steep = true;
					remaining = num2;
				}
			}
			else if (num >= -num2)
			{
				step = (GridPoint)new System.Drawing.Point(1, -1);
				steep = false;
				remaining = num;
			}
			else
			{
				step = (GridPoint)new System.Drawing.Point(1, -1);
				steep = true;
				remaining = -num2;
			}
		}
		else if (num2 > 0)
		{
			if (-num >= num2)
			{
				step = (GridPoint)new System.Drawing.Point(-1, 1);
				steep = false;
				remaining = -num;
			}
			else
			{
				step = (GridPoint)new System.Drawing.Point(-1, 1);
				steep = true;
				remaining = num2;
			}
		}
		else if (-num >= -num2)
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = false;
			remaining = -num;
		}
		else
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = true;
			remaining = -num2;
		}
		current = from;
		error = 0f;
		// slope is |minor delta / major delta|, from 0 to 1. Example: (0,0) to (4,2) gives slope
		// 0.5 and remaining 4, and Advance visits (1,0), (2,1), (3,1), (4,2).
		slope = (steep ? (num * (float)step.X / num2 * step.Y) : (num2 * (float)step.Y / num * step.X));
	}

	/// <summary>
	/// Ray form from a sub-pixel origin; the octant tests mirror the segment constructor, and end
	/// and remaining keep their default values.
	/// </summary>
	public LineStepper(FloatPoint origin, Direction2 direction)
	{
		this.direction = direction;
		if (direction.X >= 0f)
		{
			if (direction.Y > 0f)
			{
				if (direction.X >= direction.Y)
				{
					step = (GridPoint)new System.Drawing.Point(1, 1);
					steep = false;
				}
				else
				{
					step = (GridPoint)new System.Drawing.Point(1, 1);
					steep = true;
				}
			}
			else if (direction.X >= 0f - direction.Y)
			{
				step = (GridPoint)new System.Drawing.Point(1, -1);
				steep = false;
			}
			else
			{
				step = (GridPoint)new System.Drawing.Point(1, -1);
				steep = true;
			}
		}
		else if (direction.Y > 0f)
		{
			if (0f - direction.X >= direction.Y)
			{
				step = (GridPoint)new System.Drawing.Point(-1, 1);
				steep = false;
			}
			else
			{
				step = (GridPoint)new System.Drawing.Point(-1, 1);
				steep = true;
			}
		}
		else if (0f - direction.X >= 0f - direction.Y)
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = false;
		}
		else
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = true;
		}
		// num is the ray parameter where it crosses the major-axis center of the origin's cell,
		// and error is the ray's minor-axis offset from that center there, signed along the step.
		current = origin.Truncate();
		float num;
		if (!steep)
		{
			num = (current.X - origin.X + 0.5f) / direction.X;
			error = (origin.Y + direction.Y * num - (current.Y + 0.5f)) * step.Y;
			slope = direction.Y * step.Y / direction.X * step.X;
			return;
		}
		num = (current.Y - origin.Y + 0.5f) / direction.Y;
		error = (origin.X + direction.X * num - (current.X + 0.5f)) * step.X;
		slope = direction.X * step.X / direction.Y * step.Y;
	}

	/// <summary>
	/// Recomputes remaining as the larger axis distance to end and zeroes the error, as if the line
	/// began at point.
	/// </summary>
	public void Reset(GridPoint point)
	{
		current = point;
		int num = end.X - current.X;
		int num2 = end.Y - current.Y;
		if (num < 0)
		{
			num = 0 - num;
		}
		if (num2 < 0)
		{
			num2 = 0 - num2;
		}
		remaining = ((num > num2) ? num : num2);
		error = 0f;
	}

	public bool IsDone()
	{
		return remaining < 0;
	}

	/// <summary>
	/// For a segment starting at error 0, adding slope and taking off 1 on each minor step keeps
	/// error within (-0.5, 0.5].
	/// </summary>
	public void Advance()
	{
		if (!steep)
		{
			current.X += step.X;
			error += slope;
			if (error > 0.5f)
			{
				current.Y += step.Y;
				error -= 1f;
			}
		}
		else
		{
			current.Y += step.Y;
			error += slope;
			if (error > 0.5f)
			{
				current.X += step.X;
				error -= 1f;
			}
		}
		remaining--;
	}

	/// <summary>
	/// Steps back one point: error drops by slope and the minor coordinate steps back when it falls
	/// below -0.5.
	/// </summary>
	public void Retreat()
	{
		if (!steep)
		{
			current.X -= step.X;
			error -= slope;
			if (error < -0.5f)
			{
				current.Y -= step.Y;
				error += 1f;
			}
		}
		else
		{
			current.Y -= step.Y;
			error -= slope;
			if (error < -0.5f)
			{
				current.X -= step.X;
				error += 1f;
			}
		}
		remaining++;
	}
}
