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

	public FloatPoint SubpixelCenter
	{
		get
		{
			if (!steep)
			{
				return (FloatPoint)current + new Direction2(0.5f, 0.5f + error * (float)step.axds);
			}
			return (FloatPoint)current + new Direction2(0.5f + error * (float)step.axdr, 0.5f);
		}
	}

	public GridPoint Current => current;

	public int Remaining => remaining;

	public Direction2 Direction => direction;

	public float SegmentLength => (start - end).cheo;

	public float TraveledLength => (current - start).cheo;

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

	public LineStepper(int startX, int endX, int y)
	{
		start = new GridPoint(startX, y);
		end = new GridPoint(endX, y);
		direction = ((Direction2)(end - start)).chev;
		current = start;
		step = new GridPoint(1, 0);
		slope = (error = 0f);
		steep = false;
		remaining = endX - startX;
	}

	public LineStepper(GridPoint from, GridPoint to)
	{
		start = from;
		end = to;
		direction = ((Direction2)(to - from)).chev;
		int num = to.axdr - from.axdr;
		int num2 = to.axds - from.axds;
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
		slope = (steep ? ((float)num * (float)step.axdr / (float)num2 * (float)step.axds) : ((float)num2 * (float)step.axds / (float)num * (float)step.axdr));
	}

	public LineStepper(FloatPoint origin, Direction2 direction)
	{
		this.direction = direction;
		if (direction.axcu >= 0f)
		{
			if (direction.axcv > 0f)
			{
				if (direction.axcu >= direction.axcv)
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
			else if (direction.axcu >= 0f - direction.axcv)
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
		else if (direction.axcv > 0f)
		{
			if (0f - direction.axcu >= direction.axcv)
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
		else if (0f - direction.axcu >= 0f - direction.axcv)
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = false;
		}
		else
		{
			step = (GridPoint)new System.Drawing.Point(-1, -1);
			steep = true;
		}
		current = origin.axdp();
		float num;
		if (!steep)
		{
			num = ((float)current.axdr - origin.axdi + 0.5f) / direction.axcu;
			error = (origin.axdj + direction.axcv * num - ((float)current.axds + 0.5f)) * (float)step.axds;
			slope = direction.axcv * (float)step.axds / direction.axcu * (float)step.axdr;
			return;
		}
		num = ((float)current.axds - origin.axdj + 0.5f) / direction.axcv;
		error = (origin.axdi + direction.axcu * num - ((float)current.axdr + 0.5f)) * (float)step.axdr;
		slope = direction.axcu * (float)step.axdr / direction.axcv * (float)step.axds;
	}

	public void Reset(GridPoint point)
	{
		current = point;
		int num = end.axdr - current.axdr;
		int num2 = end.axds - current.axds;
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

	public void Advance()
	{
		if (!steep)
		{
			current.axdr += step.axdr;
			error += slope;
			if (error > 0.5f)
			{
				current.axds += step.axds;
				error -= 1f;
			}
		}
		else
		{
			current.axds += step.axds;
			error += slope;
			if (error > 0.5f)
			{
				current.axdr += step.axdr;
				error -= 1f;
			}
		}
		remaining--;
	}

	public void Retreat()
	{
		if (!steep)
		{
			current.axdr -= step.axdr;
			error -= slope;
			if (error < -0.5f)
			{
				current.axds -= step.axds;
				error += 1f;
			}
		}
		else
		{
			current.axds -= step.axds;
			error -= slope;
			if (error < -0.5f)
			{
				current.axdr -= step.axdr;
				error += 1f;
			}
		}
		remaining++;
	}
}
