/*
 * Finds, traces and refines edges between black and white regions of a one-bit DitheredBitmap,
 * working in integer pixels and in sub-pixel float positions. The integer tracers step column by
 * column or row by row and call FindTransition in each line, accepting a transition only when it
 * lies near the position predicted from the drift so far. LineWalker-based scanners measure hit
 * ratios, periodic run lengths, boundary points and crossings along arbitrary lines.
 * RefineEdgePair fits a least-squares line to measured run lengths, and RefineCorner centres a
 * point between nearby edges. The shared state is the bitmap given to the constructor and the
 * threshold, which FindThresholdRange, SetThreshold or Threshold must set before IsBelowThreshold,
 * IsInsideAt or RefineCorner read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

internal class EdgeSearcher : SearchBase
{
	/// <summary>
	/// Together with the three fields below, bounds a 3x3 neighbourhood of offsets from -1 to 1;
	/// all four are assigned in the static constructor.
	/// </summary>
	public static readonly int MinOffsetX;

	public static readonly int MaxOffsetX;

	public static readonly int MinOffsetY;

	public static readonly int MaxOffsetY;

	public static readonly OptionalPoint CornerLowLow;

	public static readonly OptionalPoint CornerLowHigh;

	public static readonly OptionalPoint CornerHighLow;

	public static readonly OptionalPoint CornerHighHigh;

	/// <summary>
	/// Holds the four diagonal neighbour offsets, in the order low-low, low-high, high-low,
	/// high-high.
	/// </summary>
	public static readonly OptionalPoint[] Corners;

	private DitheredBitmap bitmap;

	/// <summary>
	/// Cut-off compared against SampleValue results; black pixels weigh 0 and white pixels 1, so
	/// useful values lie between 0 and 1.
	/// </summary>
	private float threshold;

	private static readonly float AxisOffset;

	private static readonly float DiagonalOffset;

	/// <summary>
	/// Holds the centre plus eight directions used by MeasureError; each outer offset has length
	/// 2/3 before MeasureError scales it.
	/// </summary>
	private static readonly FloatPoint[] TestOffsets;

	private const int MaxMissingEdgePoints = 1;

	private const int MaxEdgeMisses = 6;

	private const int AbsMaxTotalAccumulatedEdgeWidthError = 4;

	private const float RequiredSimilarity = 0.85f;

	/// <summary>
	/// Assigned directly, by SetThreshold, or by FindThresholdRange; IsBelowThreshold and
	/// everything built on it read it.
	/// </summary>
	public float Threshold
	{
		get
		{
			return threshold;
		}
		set
		{
			threshold = value;
		}
	}

	public int Width => bitmap.Width;

	public int Height => bitmap.Height;

	static EdgeSearcher()
	{
		MinOffsetX = -1;
		MaxOffsetX = 1;
		MinOffsetY = -1;
		MaxOffsetY = 1;
		CornerLowLow = new OptionalPoint(MinOffsetX, MinOffsetY);
		CornerLowHigh = new OptionalPoint(MinOffsetX, MaxOffsetY);
		CornerHighLow = new OptionalPoint(MaxOffsetX, MinOffsetY);
		CornerHighHigh = new OptionalPoint(MaxOffsetX, MaxOffsetY);
		Corners = new OptionalPoint[4] { CornerLowLow, CornerLowHigh, CornerHighLow, CornerHighHigh };
		// Axis offsets are 2/3 along one axis, and diagonal offsets are sqrt(2)/3 on each axis,
		// which is also 2/3 from the origin, so the eight outer test points share one circle.
		AxisOffset = 2f / 3f;
		DiagonalOffset = (float)Math.Sqrt(2.0) / 3f;
		TestOffsets = new FloatPoint[9]
		{
			new FloatPoint(0f, 0f),
			new FloatPoint(AxisOffset, 0f),
			new FloatPoint(0f - AxisOffset, 0f),
			new FloatPoint(0f, AxisOffset),
			new FloatPoint(0f, 0f - AxisOffset),
			new FloatPoint(DiagonalOffset, DiagonalOffset),
			new FloatPoint(0f - DiagonalOffset, DiagonalOffset),
			new FloatPoint(DiagonalOffset, 0f - DiagonalOffset),
			new FloatPoint(0f - DiagonalOffset, 0f - DiagonalOffset)
		};
	}

	public EdgeSearcher(DitheredBitmap bitmap)
	{
		this.bitmap = bitmap;
	}

	public bool IsColumnInside(int x)
	{
		if (x >= 0)
		{
			return x < bitmap.Width;
		}
		return false;
	}

	public bool IsRowInside(int y)
	{
		if (y >= 0)
		{
			return y < bitmap.Height;
		}
		return false;
	}

	public bool IsXInside(float x)
	{
		if (x >= 0f)
		{
			return x < (float)bitmap.Width;
		}
		return false;
	}

	public bool IsYInside(float y)
	{
		if (y >= 0f)
		{
			return y < (float)bitmap.Height;
		}
		return false;
	}

	public bool IsPointInside(OptionalPoint p)
	{
		if (IsColumnInside(p.X))
		{
			return IsRowInside(p.Y);
		}
		return false;
	}

	public bool IsFloatPointInside(FloatPoint p)
	{
		if (IsXInside(p.X))
		{
			return IsYInside(p.Y);
		}
		return false;
	}

	/// <summary>
	/// Unlike IsColumnInside, this accepts a one-pixel margin on each side, so -1 and Width both
	/// count as in range.
	/// </summary>
	public bool IsColumnInRange(int x)
	{
		if (x >= -1)
		{
			return x <= bitmap.Width;
		}
		return false;
	}

	public bool IsRowInRange(int y)
	{
		if (y >= -1)
		{
			return y <= bitmap.Height;
		}
		return false;
	}

	public bool IsPointInRange(OptionalPoint p)
	{
		if (IsColumnInRange(p.X))
		{
			return IsRowInRange(p.Y);
		}
		return false;
	}

	/// <summary>
	/// Image column x is read through bitmap.GetRow(x), indexed by y; throughout this class
	/// bitmap.GetColumn(y) supplies image row y, indexed by x, as IsSet shows.
	/// </summary>
	public BitSet GetColumn(int x)
	{
		return bitmap.GetRow(x);
	}

	public BitSet GetRow(int y)
	{
		return bitmap.GetColumn(y);
	}

	public bool IsBlack(OptionalPoint p)
	{
		return IsSet(p.X, p.Y);
	}

	/// <summary>
	/// Coordinates outside the bitmap read as unset, so everything built on IsBlack treats the area
	/// beyond the border as white.
	/// </summary>
	public bool IsSet(int x, int y)
	{
		if (y >= 0 && y < bitmap.Height && x >= 0 && x < bitmap.Width)
		{
			return bitmap.GetColumn(y)[x];
		}
		return false;
	}

	/// <summary>
	/// Maps white, including any point outside the bitmap, to 1 and black to 0, so averages of
	/// weights measure brightness.
	/// </summary>
	public float PointWeight(OptionalPoint p)
	{
		if (!IsBlack(p))
		{
			return 1f;
		}
		return 0f;
	}

	public bool IsSetPoint(OptionalPoint p)
	{
		return IsBlack(p);
	}

	public bool IsUnsetPoint(OptionalPoint p)
	{
		return !IsBlack(p);
	}

	public bool IsBelowThreshold(FloatPoint p, float length)
	{
		return SampleValue(p, length) < threshold;
	}

	/// <summary>
	/// Returns a brightness between 0 and 1 near p, using bilinear weights for short lengths and a
	/// five-point average for lengths of 5 or more.
	/// </summary>
	public float SampleValue(FloatPoint p, float length)
	{
		OptionalPoint p2 = new OptionalPoint((int)Math.Truncate(p.X), (int)Math.Truncate(p.Y));
		float num3 = 0f;
		float num4 = p.X - p2.X;
		float num5 = p.Y - p2.Y;
		// The 2x2 block is chosen toward the nearer neighbours, with pixel centres at +0.5; the
		// fractions are flipped so they always measure distance from the centre of pixel p2. For
		// example, p = (3.2, 5.9) uses (3,5), (2,5), (3,6) and (2,6) with fy flipped to 0.1.
		if (length < 5f)
		{
			OptionalPoint[] array = new OptionalPoint[4];
			if (num4 < 0.5f)
			{
				if (num5 < 0.5f)
				{
					array[0] = new OptionalPoint(p2.X, p2.Y);
					array[1] = new OptionalPoint(p2.X - 1, p2.Y);
					array[2] = new OptionalPoint(p2.X, p2.Y - 1);
					array[3] = new OptionalPoint(p2.X - 1, p2.Y - 1);
				}
				else
				{
					array[0] = new OptionalPoint(p2.X, p2.Y);
					array[1] = new OptionalPoint(p2.X - 1, p2.Y);
					array[2] = new OptionalPoint(p2.X, p2.Y + 1);
					array[3] = new OptionalPoint(p2.X - 1, p2.Y + 1);
					num5 = 1f - num5;
				}
			}
			else if (num5 < 0.5f)
			{
				array[0] = new OptionalPoint(p2.X, p2.Y);
				array[1] = new OptionalPoint(p2.X + 1, p2.Y);
				array[2] = new OptionalPoint(p2.X, p2.Y - 1);
				array[3] = new OptionalPoint(p2.X + 1, p2.Y - 1);
				num4 = 1f - num4;
			}
			else
			{
				array[0] = new OptionalPoint(p2.X, p2.Y);
				array[1] = new OptionalPoint(p2.X + 1, p2.Y);
				array[2] = new OptionalPoint(p2.X, p2.Y + 1);
				array[3] = new OptionalPoint(p2.X + 1, p2.Y + 1);
				num4 = 1f - num4;
				num5 = 1f - num5;
			}
			float weight = PointWeight(array[0]);
			float weight2 = PointWeight(array[1]);
			float weight3 = PointWeight(array[2]);
			float weight4 = PointWeight(array[3]);
			// In that example the weights come to 0.7*0.6 = 0.42, 0.3*0.6 = 0.18, 0.7*0.4 = 0.28
			// and 0.3*0.4 = 0.12, which sum to 1.
			num3 = weight * (0.5f + num4) * (0.5f + num5) + weight2 * (0.5f - num4) * (0.5f + num5) + weight3 * (0.5f + num4) * (0.5f - num5) + weight4 * (0.5f - num4) * (0.5f - num5);
		}
		else
		{
			OptionalPoint[] array2 = new OptionalPoint[5];
			// The spread grows with length and uses Math.Round's round-to-even rule, so length 12
			// gives 2.4 → 2 and length 12.5 gives 2.5 → 2; the four corners sit at ±spread on both
			// axes.
			int num6 = (int)Math.Round(length / 5f);
			array2[0] = new OptionalPoint(p2.X + num6, p2.Y + num6);
			array2[1] = new OptionalPoint(p2.X + num6, p2.Y - num6);
			array2[2] = new OptionalPoint(p2.X - num6, p2.Y - num6);
			array2[3] = new OptionalPoint(p2.X - num6, p2.Y + num6);
			array2[4] = new OptionalPoint(p2.X, p2.Y);
			num3 = 0f;
			int i = 0;
			while (i < array2.Length)
			{
				num3 += PointWeight(array2[i]);
				i++;
			}
			num3 /= (float)array2.Length;
		}
		return num3;
	}

	/// <summary>
	/// Returns the average darkness (1 − brightness) of nine bilinear samples: the centre and eight
	/// points on a circle of radius 2·length/9. For length 9 the circle has radius 2, and a result
	/// of 1 means all nine samples are black.
	/// </summary>
	public float MeasureError(FloatPoint p, float length)
	{
		int count = 0;
		float sum = 0f;
		float scale = length / 3f;
		FloatPoint[] testOffsets = TestOffsets;
		foreach (FloatPoint offset in testOffsets)
		{
			FloatPoint p2 = p + offset * scale;
			sum += 1f - SampleValue(p2, 0f);
			count++;
		}
		return sum / (float)count;
	}

	/// <summary>
	/// Follows a horizontal transition sideways from p, first leftward and then rightward, finding
	/// the transition near the current row in each column. A column is rejected when its transition
	/// is 6 or more rows off the predicted row.
	/// </summary>
	public void TraceVerticalEdge(OptionalPoint p, out OptionalPoint leftPoint, out OptionalPoint rightPoint, bool inc, int dy)
	{
		bool flag = false;
		int drift = 0;
		int samples = 1;
		leftPoint = new OptionalPoint(p.X - 1, p.Y);
		// If the walk runs off the bitmap without being rejected, leftPoint ends at X = -1; the
		// right walk can likewise end at X = Width.
		while (leftPoint.X >= 0 && !flag)
		{
			BitSet column = bitmap.GetRow(leftPoint.X);
			int rowY = FindTransition(column, leftPoint.Y, inc, dy);
			if (rowY == -1)
			{
				flag = true;
				// Steps back to the last accepted column, since this column produced no
				// transition.
				leftPoint.X += 1;
				continue;
			}
			// drift telescopes to the current row minus p.Y, and integer division scales it by
			// (samples+1)/samples. After two one-row steps down, drift is 2 and samples is 3, so
			// the prediction is p.Y + 2*4/3 = p.Y + 2.
			int num = p.Y + drift * (samples + 1) / samples - rowY;
			if (num < 6 && num > -6)
			{
				drift += rowY - leftPoint.Y;
				samples++;
				leftPoint.X--;
				leftPoint.Y = rowY;
			}
			else
			{
				flag = true;
				leftPoint.X += 1;
			}
		}
		flag = false;
		drift = 0;
		samples = 1;
		rightPoint = new OptionalPoint(p.X + 1, p.Y);
		while (rightPoint.X < bitmap.Width && !flag)
		{
			BitSet column2 = bitmap.GetRow(rightPoint.X);
			int rowY2 = FindTransition(column2, rightPoint.Y, inc, dy);
			if (rowY2 == -1)
			{
				flag = true;
				rightPoint.X--;
				continue;
			}
			int num2 = p.Y + drift * (samples + 1) / samples - rowY2;
			if (num2 < 6 && num2 > -6)
			{
				drift += rowY2 - rightPoint.Y;
				samples++;
				rightPoint.X++;
				rightPoint.Y = rowY2;
			}
			else
			{
				flag = true;
				rightPoint.X--;
			}
		}
	}

	/// <summary>
	/// Walks row by row in steps of dp.Y, starting one row beyond p, and finds the transition in
	/// each row with FindTransition stepping dp.X. Rows within ±5 columns of the prediction are
	/// followed, but only those within ±1 are recorded as the result.
	/// </summary>
	public void TraceHorizontalEdgeUp(OptionalPoint p, out OptionalPoint upPoint, bool inc, OptionalPoint dp)
	{
		bool flag = false;
		OptionalPoint start = new OptionalPoint(p.X, p.Y + dp.Y);
		upPoint = start;
		OptionalPoint best = start;
		int drift = 0;
		int samples = 1;
		while (upPoint.Y >= 0 && upPoint.Y < bitmap.Height && !flag)
		{
			BitSet row = bitmap.GetColumn(upPoint.Y);
			int columnX = FindTransition(row, upPoint.X, inc, dp.X);
			if (columnX == -1)
			{
				flag = true;
				upPoint.Y -= dp.Y;
				continue;
			}
			// Here drift sums each accepted column's offset from p.X, not a telescoping change.
			// For a steady one-column-per-row slope, the accepted columns p.X+1 and then p.X+2
			// give predictions of round(p.X + 2*1/2) and round(p.X + 2*3/3), which track the slope
			// exactly.
			int num = (int)Math.Round(p.X + 2f * drift / samples) - columnX;
			if (num < 6 && num > -6)
			{
				if (num <= 1 && num >= -1)
				{
					best = new OptionalPoint(columnX, upPoint.Y);
				}
				drift += columnX - p.X;
				samples++;
				upPoint.Y += dp.Y;
				upPoint.X = columnX;
			}
			else
			{
				flag = true;
				upPoint.Y -= dp.Y;
			}
		}
		// Returns the last well-predicted point, or the start row if none qualified. Because
		// loop-recorded points always lie inside, the clamps below only act when the start row is
		// just outside the bitmap.
		upPoint = best;
		if (upPoint.Y == bitmap.Height)
		{
			upPoint.Y--;
		}
		else if (upPoint.Y == -1)
		{
			upPoint.Y++;
		}
	}

	/// <summary>
	/// Works like TraceHorizontalEdgeUp with the axes exchanged. It walks columns in steps of dp.X
	/// from one column beyond p, finds each column's transition along y with step dp.Y, and returns
	/// the last point within ±1 row of the prediction, clamped into the bitmap's columns.
	/// </summary>
	public void TraceHorizontalEdgeDown(OptionalPoint p, out OptionalPoint rightPoint, bool inc, OptionalPoint dp)
	{
		bool flag = false;
		OptionalPoint start = new OptionalPoint(p.X + dp.X, p.Y);
		rightPoint = start;
		OptionalPoint best = start;
		int drift = 0;
		int samples = 1;
		while (rightPoint.X >= 0 && rightPoint.X < bitmap.Width && !flag)
		{
			BitSet column = bitmap.GetRow(rightPoint.X);
			int rowY = FindTransition(column, rightPoint.Y, inc, dp.Y);
			if (rowY == -1)
			{
				flag = true;
				rightPoint.X -= dp.X;
				continue;
			}
			int num = (int)Math.Round(p.Y + 2f * drift / samples) - rowY;
			if (num < 6 && num > -6)
			{
				if (num <= 1 && num >= -1)
				{
					best = new OptionalPoint(rightPoint.X, rowY);
				}
				drift += rowY - p.Y;
				samples++;
				rightPoint.X += dp.X;
				rightPoint.Y = rowY;
			}
			else
			{
				flag = true;
				rightPoint.X -= dp.X;
			}
		}
		rightPoint = best;
		if (rightPoint.X == bitmap.Width)
		{
			rightPoint.X--;
		}
		else if (rightPoint.X == -1)
		{
			rightPoint.X++;
		}
	}

	/// <summary>
	/// Looks within three cells of start for the last cell equal to value before a cell equal to
	/// !value, in the direction of step, and returns -1 if there is none. For example, with step 1,
	/// value true and bits 1,1,1,0 from start 0, it returns 2.
	/// </summary>
	private int FindTransition(BitSet bits, int start, bool value, int step)
	{
		int i = start;
		int j = 1;
		if (i + step < 0 || i + step >= bits.Length)
		{
			return -1;
		}
		if (bits[i] == value && bits[i + step] == !value)
		{
			return i;
		}
		// When start already holds the opposite value, the search moves back against step instead.
		// For bits ...,1,0,0 at start 5, it checks index 4 and then 3, and returns 3.
		if (bits[i] == !value)
		{
			i -= step;
			for (; j < 4 && i >= 0 && i < bits.Length && bits[i] != value; i -= step, j++)
			{
			}
			if (i >= 0 && i < bits.Length && j < 4)
			{
				return i;
			}
			return -1;
		}
		// Start and its next cell both hold value, so the search runs forward to the end of the
		// run. Running off either end, landing on index 0, or needing more than three steps yields
		// -1.
		i += step;
		for (; j < 4 && i >= 0 && i < bits.Length && bits[i] == value; i += step, j++)
		{
		}
		if (i <= 0 || i >= bits.Length)
		{
			return -1;
		}
		if (j >= 4)
		{
			return -1;
		}
		return i - step;
	}

	/// <summary>
	/// Returns the fraction of points on the walk from p1 to p2 whose set state equals hit; outside
	/// points count as unset.
	/// </summary>
	public float MeasureRatio(bool hit, Point p1, Point p2)
	{
		int num = 0;
		int num2 = 0;
		LineWalker lineWalker = new LineWalker((OptionalPoint)p1, (OptionalPoint)p2);
		while (!lineWalker.IsAtEnd())
		{
			bool flag = IsSet(lineWalker.Current.X, lineWalker.Current.Y);
			if ((!flag && !hit) || (flag && hit))
			{
				num2++;
			}
			num++;
			lineWalker.Advance();
		}
		return (float)num2 / (float)num;
	}

	/// <summary>
	/// Along p1→p2 this returns the fraction of points matching hit, and it also records the length
	/// of every full period. A period is a run of the first colour plus the following run of the
	/// other colour. bestTransStep is the most common period, maxBWTransitions is the number of
	/// periods counted, and error weighs how tightly the periods cluster around bestTransStep.
	/// </summary>
	public float MeasureDensity(bool hit, bool first, OptionalPoint p1, OptionalPoint p2, out int maxBWTransitions, out int bestTransStep, out float error)
	{
		int testLength = 0;
		int hitCount = 0;
		SortedDictionary<int, int> trnCounts = new SortedDictionary<int, int>();
		int currentStep = 0;
		maxBWTransitions = 0;
		bool prevVal = false;
		bool firstVal = false;
		bool curVal = false;
		LineWalker pointGen = new LineWalker(p1, p2);
		// With first set, leading points of the wrong colour are skipped but still counted in
		// testLength, so they lower the returned fraction.
		if (first)
		{
			while (!pointGen.IsAtEnd() && IsBlack(pointGen.Current) != hit)
			{
				pointGen.Advance();
				testLength++;
			}
		}
		if (!pointGen.IsAtEnd())
		{
			firstVal = (prevVal = IsSet(pointGen.Current.X, pointGen.Current.Y));
			while (!pointGen.IsAtEnd())
			{
				curVal = IsSet(pointGen.Current.X, pointGen.Current.Y);
				if (curVal != prevVal)
				{
					// A period ends only when the colour returns to the starting colour;
					// currentStep then holds the length of both runs and restarts.
					if (curVal == firstVal)
					{
						if (trnCounts.ContainsKey(currentStep))
						{
							trnCounts[currentStep]++;
						}
						else
						{
							trnCounts.Add(currentStep, 1);
						}
						maxBWTransitions++;
						currentStep = 0;
					}
					prevVal = curVal;
				}
				if ((!curVal && !hit) || (curVal && hit))
				{
					hitCount++;
				}
				currentStep++;
				testLength++;
				pointGen.Advance();
			}
		}
		// A walk that ends on the other colour still counts its trailing partial period.
		if (currentStep > 0 && curVal != firstVal)
		{
			if (trnCounts.ContainsKey(currentStep))
			{
				trnCounts[currentStep]++;
			}
			else
			{
				trnCounts.Add(currentStep, 1);
			}
			maxBWTransitions++;
		}
		bestTransStep = -1;
		ArrayList arrayList = new ArrayList();
		foreach (int key in trnCounts.Keys)
		{
			if (bestTransStep == -1 || trnCounts[key] > trnCounts[bestTransStep])
			{
				bestTransStep = key;
				arrayList.Clear();
				arrayList.Add(key);
			}
			else if (bestTransStep != -1 && trnCounts[key] == trnCounts[bestTransStep])
			{
				arrayList.Add(key);
			}
		}
		if (bestTransStep != -1)
		{
			// Keys are visited in ascending order, so tied top periods are collected sorted and
			// the middle one is chosen.
			bestTransStep = (int)arrayList[arrayList.Count / 2];
			// The window is 10% of the best period plus one. With periods 8, 8, 9 and 20, best is
			// 8 and the window is 7..9, which gives 2*1 + 1*0.5 = 2.5; dividing by 4 periods gives
			// 0.625.
			int num5 = bestTransStep * 10 / 100 + 1;
			float num6 = 0f;
			for (int i = bestTransStep - num5; i <= bestTransStep + num5; i++)
			{
				if (trnCounts.ContainsKey(i))
				{
					float num7 = 1f / (float)(Math.Abs(i - bestTransStep) + 1);
					num6 += (float)trnCounts[i] * num7;
				}
			}
			error = num6 / (float)maxBWTransitions;
		}
		else
		{
			error = 0f;
		}
		return (float)hitCount / (float)testLength;
	}

	/// <summary>
	/// Walks from ep along the sp→ep direction and stops at the first point where a probe in the
	/// sp→step direction meets no black within 2.5 step lengths. It then shifts p along the step's
	/// major axis while a backward scan of the sp→ep length still finds black. If no clear probe is
	/// ever found, it returns sp.
	/// </summary>
	public void FindBoundaryPoint(OptionalPoint sp, OptionalPoint ep, OptionalPoint step, out OptionalPoint p)
	{
		GridVector vector = ep - sp;
		GridVector stepVector = step - sp;
		int backSteps = (int)vector.Length;
		int forwardSteps = (int)stepVector.Length;
		int searchLength = (int)(stepVector.Length * 2.5f);
		GridVector axis = stepVector.MajorAxis;
		LineWalker lineWalker = new LineWalker(sp, ep);
		LineWalker probe = new LineWalker(sp, step);
		lineWalker.StartPointsGenerationFrom(ep);
		p = sp;
		int remaining;
		bool found = false;
		while (!found && IsPointInside(lineWalker.Current))
		{
			p = lineWalker.Current;
			lineWalker.Advance();
			// A black point on the walk is backed off one major-axis step at a time until the walk
			// restarts on a white point.
			while (IsBlack(lineWalker.Current))
			{
				lineWalker.StartPointsGenerationFrom(lineWalker.Current - axis);
			}
			probe.StartPointsGenerationFrom(lineWalker.Current);
			remaining = searchLength;
			for (; remaining > 0 && !IsBlack(probe.Current); remaining--)
			{
				probe.Advance();
			}
			// found is set only when the probe used up its whole search length without meeting
			// black.
			found = remaining == 0;
		}
		if (!found)
		{
			p = sp;
			return;
		}
		// Phase two advances p up to forwardSteps times, stopping at the first position whose
		// backward scan reaches black.
		remaining = forwardSteps;
		bool done = false;
		while (remaining > 0 && !done)
		{
			lineWalker.StartPointsGenerationFrom(p);
			int num = backSteps;
			for (; num > 0 && !IsBlack(lineWalker.Current); num--)
			{
				lineWalker.AdvanceBack();
			}
			if (num != 0)
			{
				done = true;
			}
			else
			{
				p = p + axis;
				remaining--;
			}
		}
	}

	/// <summary>
	/// Moves ep back along the major axis of step − ep, up to fragWidth times, until a backward
	/// scan of fragLength points from ep is not cut short. A scan is cut short when fragWidth black
	/// points are counted before its last point.
	/// </summary>
	public void AdvanceAlongPath(OptionalPoint sp, ref OptionalPoint ep, OptionalPoint step, int fragLength, int fragWidth)
	{
		GridVector vector = step - ep;
		GridVector axis = vector.MajorAxis;
		LineWalker lineWalker = new LineWalker(sp, ep);
		int remaining = fragWidth;
		bool found = false;
		while (remaining > 0 && !found)
		{
			lineWalker.StartPointsGenerationFrom(ep);
			int num = fragLength;
			for (int hits = 0; num > 0 && hits < fragWidth; num--)
			{
				if (IsBlack(lineWalker.Current))
				{
					hits++;
				}
				lineWalker.AdvanceBack();
			}
			if (num == 0)
			{
				found = true;
			}
			else
			{
				ep = ep - axis;
				remaining--;
			}
		}
	}

	/// <summary>
	/// Moves ep forward along the major axis of step − ep, up to fragLength times, while a backward
	/// scan of fragLength points from ep finds no black. It stops at the first position whose scan
	/// reaches a black point.
	/// </summary>
	public void RetreatAlongPath(OptionalPoint sp, ref OptionalPoint ep, OptionalPoint step, int fragLength)
	{
		GridVector vector = step - ep;
		GridVector axis = vector.MajorAxis;
		LineWalker lineWalker = new LineWalker(sp, ep);
		int remaining = fragLength;
		bool found = false;
		while (remaining > 0 && !found)
		{
			lineWalker.StartPointsGenerationFrom(ep);
			int num = fragLength;
			for (; num > 0 && !IsBlack(lineWalker.Current); num--)
			{
				lineWalker.AdvanceBack();
			}
			if (num != 0)
			{
				found = true;
			}
			else
			{
				ep = ep + axis;
				remaining--;
			}
		}
	}

	/// <summary>
	/// Shifts both points across the edge by a least-squares line fitted to run lengths, measured
	/// perpendicular to the segment from each walk point whose bit equals preciseEndPoint. If the
	/// fitted slope is not within 0.5 of zero, the points are left unchanged.
	/// </summary>
	public void RefineEdgePair(ref FloatPoint p1, ref FloatPoint p2, bool preciseEndPoint, bool horz, int biasInc)
	{
		bool flag = false;
		FloatPoint start = p1;
		FloatPoint end = p2;
		// Orders the points by increasing X for horizontal segments or Y for vertical ones; flag
		// restores the caller's order at the end.
		if ((horz && p2.X < p1.X) || (!horz && p2.Y < p1.Y))
		{
			flag = true;
			end = p1;
			start = p2;
		}
		OptionalPoint from = (OptionalPoint)start;
		OptionalPoint to = (OptionalPoint)end;
		int num = ((to.X > from.X) ? (to.X - from.X) : (from.X - to.X));
		int num2 = ((to.Y > from.Y) ? (to.Y - from.Y) : (from.Y - to.Y));
		int num3 = ((num2 < num) ? num : num2) + 1;
		int[] array = new int[num3];
		int num4 = 0;
		LineWalker lineWalker = new LineWalker(from, to);
		while (!lineWalker.IsAtEnd())
		{
			BitSet bits;
			if (horz)
			{
				bits = (IsColumnInside(lineWalker.Current.X) ? bitmap.GetRow(lineWalker.Current.X) : null);
			}
			else
			{
				bits = (IsRowInside(lineWalker.Current.Y) ? bitmap.GetColumn(lineWalker.Current.Y) : null);
			}
			int num5 = (horz ? lineWalker.Current.Y : lineWalker.Current.X);
			int num6 = ((bits == null) ? 0 : bits.Length);
			// Counts how far the run of preciseEndPoint continues beyond this point in the biasInc
			// direction; runs of 5 or more are discarded.
			if (bits != null && num5 >= 0 && num5 < num6 && bits[num5] == preciseEndPoint)
			{
				num5 += biasInc;
				int num7;
				for (num7 = num5; num7 >= 0 && num7 < bits.Length && bits[num7] == preciseEndPoint; num7 += biasInc)
				{
				}
				if (num7 - num5 < 5)
				{
					array[num4++] = num7 - num5;
				}
			}
			lineWalker.Advance();
		}
		int num8 = num4;
		int num9 = 0;
		int num10 = num9;
		int num11 = num9;
		int num12 = num9;
		num4 = 0;
		// The fit uses the index among accepted samples, not the walk position. Run lengths
		// 2,2,3,3 give means i = 1.5, a = 2.5, i·a = 4.25 and i² = 3.5, so the slope is 0.5/1.25 =
		// 0.4 and the intercept is 2.5 − 0.6 = 1.9.
		while (num4 < num8)
		{
			num12 += num4;
			num11 += array[num4];
			num9 += num4 * array[num4];
			num10 += num4 * num4;
			num4++;
		}
		float num13 = (float)num12 / (float)num8;
		float num14 = (float)num11 / (float)num8;
		float num15 = (float)num9 / (float)num8;
		float num16 = (float)num10 / (float)num8;
		float num17 = (num15 - num13 * num14) / (num16 - num13 * num13);
		// Half a pixel in the bias direction places the offset on the pixel boundary. With biasInc
		// 1 in the example, start shifts by 2.4 and end by 2.4 + 0.4*4 = 4.0.
		float num18 = num14 - num17 * num13 + 0.5f * (float)biasInc;
		if (!Tolerance.IsWithin(num17, 0f, 0.5f))
		{
			return;
		}
		if (horz)
		{
			start.Y += num18;
			end.Y += num18 + num17 * (float)num8;
		}
		else
		{
			start.X += num18;
			end.X += num18 + num17 * (float)num8;
		}
		if (flag)
		{
			p1 = end;
			p2 = start;
		}
		else
		{
			p1 = start;
			p2 = end;
		}
	}

	/// <summary>
	/// Walks up to 20 steps from p and keeps the last white point before the first black run longer
	/// than fragLength. It then returns that white pixel's side facing the walk, or the pixel
	/// centre on an axis the walk did not move along.
	/// </summary>
	public FloatPoint FindEdgeCenter(FloatPoint p, FloatVector step, int fragLength)
	{
		LineWalker lineWalker = new LineWalker((OptionalPoint)p, (OptionalPoint)(p + step * 20f));
		OptionalPoint last = lineWalker.Current;
		int num = 0;
		bool prevVal = IsBlack(lineWalker.Current);
		while (IsPointInside(lineWalker.Current))
		{
			bool curVal = IsBlack(lineWalker.Current);
			// num counts the black points in the current run after the last tracked white point; a
			// white point resets it, and prevVal and last are frozen while it is positive.
			if (prevVal == curVal)
			{
				num = 0;
			}
			else if (!prevVal && curVal)
			{
				num++;
			}
			if (num > fragLength)
			{
				break;
			}
			if (num == 0)
			{
				prevVal = curVal;
				last = lineWalker.Current;
			}
			lineWalker.Advance();
		}
		FloatPoint result = (FloatPoint)last;
		// A negative component means the walk moved in the positive direction, so the far side
		// (+1) is used; zero uses the centre (+0.5).
		GridVector direction = last - lineWalker.Current;
		if (direction.X < 0)
		{
			result.X++;
		}
		else if (direction.X == 0)
		{
			result.X += 0.5f;
		}
		if (direction.Y < 0)
		{
			result.Y++;
		}
		else if (direction.Y == 0)
		{
			result.Y += 0.5f;
		}
		return result;
	}

	/// <summary>
	/// Moves from p in direction step until reaching a point whose set state equals inside, follows
	/// that run to its end, and returns the midpoint between the run's last position and the first
	/// position beyond it. The length argument does not affect the result.
	/// </summary>
	public FloatPoint FindEdgeMidpoint(FloatPoint p, FloatVector step, float length, bool inside)
	{
		LineWalker lineWalker = new LineWalker(p, step);
		if (IsSetPoint(lineWalker.Current) != inside)
		{
			lineWalker.Advance();
			while (IsPointInside(lineWalker.Current) && IsSetPoint(lineWalker.Current) != inside)
			{
				lineWalker.Advance();
			}
		}
		FloatPoint last = lineWalker.Position;
		lineWalker.Advance();
		while (IsPointInside(lineWalker.Current) && IsSetPoint(lineWalker.Current) == inside)
		{
			last = lineWalker.Position;
			lineWalker.Advance();
		}
		return (lineWalker.Position + last) / 2f;
	}

	/// <summary>
	/// Finds the last pixel whose set state equals inside along step and returns it with the
	/// midpoint of its side facing step. If p is outside, up to 10 steps are taken to enter the
	/// bitmap; a start on the wrong colour searches backward; NotFound is returned when the search
	/// leaves the bitmap.
	/// </summary>
	public OptionalPoint FindEdgeCrossing(OptionalPoint p, GridVector step, bool inside, out FloatPoint crossing)
	{
		crossing = FloatPoint.Empty;
		LineWalker lineWalker = new LineWalker(p, p + step);
		OptionalPoint last = OptionalPoint.NotFound;
		if (!IsPointInside(p))
		{
			int num = 10;
			for (; !IsPointInside(lineWalker.Current) && num > 0; num--)
			{
				last = lineWalker.Current;
				lineWalker.Advance();
			}
			if (num == 0)
			{
				return OptionalPoint.NotFound;
			}
			// If the first pixel inside is already the wrong colour, the crossing is on the
			// outside pixel just before it.
			if (IsSetPoint(lineWalker.Current) != inside)
			{
				crossing = GetCrossingPosition(last, step);
				return last;
			}
		}
		if (IsSetPoint(lineWalker.Current) == inside)
		{
			while (IsPointInside(lineWalker.Current) && IsSetPoint(lineWalker.Current) == inside)
			{
				last = lineWalker.Current;
				lineWalker.Advance();
			}
			if (!IsPointInside(last))
			{
				return OptionalPoint.NotFound;
			}
			crossing = GetCrossingPosition(last, step);
			return last;
		}
		// Starting on the wrong colour, the walker moves against step until it reaches a pixel of
		// the wanted state.
		while (IsPointInside(lineWalker.Current) && IsSetPoint(lineWalker.Current) != inside)
		{
			lineWalker.AdvanceBack();
		}
		if (!IsPointInside(lineWalker.Current))
		{
			return OptionalPoint.NotFound;
		}
		crossing = GetCrossingPosition(lineWalker.Current, step);
		return lineWalker.Current;
	}

	/// <summary>
	/// Returns the midpoint of the pixel side that step points through. For example, p = (4,7) with
	/// step (1,0) gives (5, 7.5), and any step not matching the first three cases gives the low-Y
	/// side (x+0.5, y).
	/// </summary>
	private FloatPoint GetCrossingPosition(OptionalPoint p, GridVector step)
	{
		FloatPoint result = (FloatPoint)p;
		if (step.X == -1)
		{
			result.Y += 0.5f;
		}
		else if (step.X == 1)
		{
			result += new FloatVector(1f, 0.5f);
		}
		else if (step.Y == 1)
		{
			result += new FloatVector(0.5f, 1f);
		}
		else
		{
			result.X += 0.5f;
		}
		return result;
	}

	/// <summary>
	/// True when the bilinear brightness at p is below the threshold, which means darker than the
	/// cut-off. The size and axis arguments do not affect the result.
	/// </summary>
	public bool IsInsideAt(FloatPoint p, float width, float height, FloatVector xAxis, FloatVector yAxis)
	{
		return IsBelowThreshold(p, 0f);
	}

	/// <summary>
	/// Checks one xAxis step on each side of p; wherever a side is not inside, p is pulled toward
	/// the edge in that direction, first along xAxis with width and then along yAxis with height.
	/// An edge counts only when it lies closer than 0.85 of the width or height; for width 10 that
	/// is 8.5.
	/// </summary>
	public FloatPoint RefineCorner(FloatPoint p, bool inside, float width, float height, FloatVector xAxis, FloatVector yAxis)
	{
		bool before = IsInsideAt(p - xAxis, width, height, xAxis, yAxis);
		bool after = IsInsideAt(p + xAxis, width, height, xAxis, yAxis);
		FloatVector distance;
		// Both sides are outside, so p is centred between the two edges, but only if both edges
		// are near enough.
		if (before != inside && after != inside)
		{
			FloatPoint low = FindEdgeMidpoint(p, -xAxis, width, inside);
			FloatPoint high = FindEdgeMidpoint(p, xAxis, width, inside);
			distance = low - p;
			if (distance.Length < width * RequiredSimilarity)
			{
				distance = high - p;
				if (distance.Length < width * RequiredSimilarity)
				{
					p = (low + high) / 2f;
				}
			}
		}
		else if (before != inside)
		{
			FloatPoint low2 = FindEdgeMidpoint(p, -xAxis, width, inside);
			distance = low2 - p;
			if (distance.Length < width * RequiredSimilarity)
			{
				// Only the low side is outside, so p is placed half an axis step inside from that
				// edge.
				p = low2 + xAxis / 2f;
			}
		}
		else if (after != inside)
		{
			FloatPoint high2 = FindEdgeMidpoint(p, xAxis, width, inside);
			distance = high2 - p;
			if (distance.Length < width * RequiredSimilarity)
			{
				p = high2 - xAxis / 2f;
			}
		}
		bool below = IsInsideAt(p - yAxis, width, height, xAxis, yAxis);
		bool above = IsInsideAt(p + yAxis, width, height, xAxis, yAxis);
		if (below != inside && above != inside)
		{
			FloatPoint low3 = FindEdgeMidpoint(p, -yAxis, height, inside);
			FloatPoint high3 = FindEdgeMidpoint(p, yAxis, height, inside);
			distance = low3 - p;
			if (distance.Length < height * RequiredSimilarity)
			{
				distance = high3 - p;
				if (distance.Length < height * RequiredSimilarity)
				{
					p = (low3 + high3) / 2f;
				}
			}
		}
		else if (below != inside)
		{
			FloatPoint low4 = FindEdgeMidpoint(p, -yAxis, height, inside);
			distance = low4 - p;
			if (distance.Length < height * RequiredSimilarity)
			{
				p = low4 + yAxis / 2f;
			}
		}
		else if (above != inside)
		{
			FloatPoint high4 = FindEdgeMidpoint(p, yAxis, height, inside);
			distance = high4 - p;
			if (distance.Length < height * RequiredSimilarity)
			{
				p = high4 - yAxis / 2f;
			}
		}
		return p;
	}

	/// <summary>
	/// Sets the threshold halfway between the darkest and brightest weights on the line. Weights
	/// are only 0 or 1, so the result is 0.5 for a mixed line, 0 for all black, 1 for all white,
	/// and 0.5 for an empty walk, where max 0 and min 1 are left untouched.
	/// </summary>
	public void FindThresholdRange(OptionalPoint p1, OptionalPoint p2)
	{
		LineWalker lineWalker = new LineWalker(p1, p2);
		float max = 0f;
		float min = 1f;
		while (!lineWalker.IsAtEnd())
		{
			float weight = PointWeight(lineWalker.Current);
			if (weight < min)
			{
				min = weight;
			}
			if (weight > max)
			{
				max = weight;
			}
			lineWalker.Advance();
		}
		Threshold = (max + min) / 2f;
	}

	public void SetThreshold(float value)
	{
		Threshold = value;
	}

	/// <summary>
	/// Extends from p both ways by step while points stay inside and match inside; the ends are the
	/// first points past the run. A 5-pixel run at x 3..7 with step (1,0) gives ends at x 8 and 2,
	/// a difference vector of 6. If p itself does not match, both ends equal p.
	/// </summary>
	public void FindSegmentEnds(OptionalPoint p, GridVector step, bool inside, out OptionalPoint endPoint, out OptionalPoint startPoint, out OptionalPoint center, out float length)
	{
		endPoint = p;
		startPoint = p;
		while (IsPointInside(endPoint) && IsSetPoint(endPoint) == inside)
		{
			endPoint = endPoint + step;
		}
		while (IsPointInside(startPoint) && IsSetPoint(startPoint) == inside)
		{
			startPoint = startPoint - step;
		}
		center = (endPoint + startPoint) / 2;
		length = (endPoint - startPoint).Length;
	}

	/// <summary>
	/// Returns -1 for black and +1 for white at each walk point. The bitmap is indexed without
	/// bounds checks, so both ends must lie inside; the loop relies on Advance reducing
	/// PointsCount.
	/// </summary>
	public float[] GetSignedSteps(OptionalPoint p1, OptionalPoint p2)
	{
		LineWalker lineWalker = new LineWalker(p1, p2);
		float[] array = new float[lineWalker.PointsCount];
		int num = 0;
		while (lineWalker.PointsCount > 0)
		{
			OptionalPoint current = lineWalker.Current;
			array[num++] = (bitmap.GetColumn(current.Y)[current.X] ? (-1) : 1);
			lineWalker.Advance();
		}
		return array;
	}

	/// <summary>
	/// Takes length×density bilinear samples from p1 toward p2, with the last one falling a step
	/// short of p2. For example, (0,0) to (10,0) at density 0.5 samples x = 0, 2, 4, 6 and 8; a
	/// count of zero gives an empty array.
	/// </summary>
	public float[] SampleLine(OptionalPoint p1, OptionalPoint p2, float density)
	{
		GridVector vector = p2 - p1;
		int count = (int)(vector.Length * density);
		float[] array = new float[count];
		float x = p1.X;
		float y = p1.Y;
		float dx = (float)vector.X / (float)count;
		float dy = (float)vector.Y / (float)count;
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = bitmap.SampleBilinear(x, y);
			x += dx;
			y += dy;
		}
		return array;
	}

	/// <summary>
	/// Works like SampleLine, but each entry sums three bilinear samples: on the line and spread
	/// pixels to either side along the perpendicular. Values therefore span three times the
	/// single-sample range.
	/// </summary>
	public float[] SampleProfile(OptionalPoint p1, OptionalPoint p2, float density, float spread = 1f)
	{
		GridVector vector = p2 - p1;
		float length = vector.Length;
		int count = (int)(length * density);
		float[] array = new float[count];
		float x = p1.X;
		float y = p1.Y;
		float dx = (float)vector.X / (float)count;
		float dy = (float)vector.Y / (float)count;
		FloatVector direction = vector / length;
		FloatVector side = direction.Perpendicular * spread;
		for (int i = 0; i < array.Length; i++)
		{
			float left = bitmap.SampleBilinear(x + side.X, y + side.Y);
			float middle = bitmap.SampleBilinear(x, y);
			float right = bitmap.SampleBilinear(x - side.X, y - side.Y);
			array[i] = left + middle + right;
			x += dx;
			y += dy;
		}
		return array;
	}
}
