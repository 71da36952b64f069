/// <summary>
/// Reads a sequence of pattern indices along a line across a quad: FindPath walks the grid between
/// the quad's left and right edges and turns each point into a 0 to 1 value with SampleColor, then
/// DecodeRuns splits the values into elements of alternating-color runs that MatchNextElement
/// measures in modules and matches through PatternMatcher. The module size is re-estimated after
/// every element and carried into the next one, and the mean match score is written to the quad.
/// Map.Overlaps supplies the color of a grid point and Map.Contains bounds every walk.
/// </summary>
internal class EdgeTracer
{
	internal IRegionSet Map;

	private Quad quad = null;

	private float initialModuleSize;

	private float moduleSize;

	private int[] elementCounts;

	private int[] moduleCounts;

	/// <summary>
	/// Tried in order by DecodeRuns: first a wide band where values below 0.2 or above 0.8 count as
	/// certain, then a narrow one.
	/// </summary>
	private float[] thresholds = new float[2] { 0.2f, 0.05f };

	private bool startColor;

	internal float NoScore = float.MinValue;

	private bool countLastElement;

	private int[][][] patterns;

	private int[][][] pairPatterns;

	private int stopPattern;

	private FloatPoint startTarget;

	private FloatPoint endTarget;

	private float lineLength;

	private bool usePairs;

	private const float SideWeight = 0.3f;

	public EdgeTracer(IRegionSet map, int elementCount, int moduleCount, bool startColor, int[][] patterns, int stopPattern, bool countLastElement, bool usePairs)
	{
		Initialize(map, new int[1] { elementCount }, new int[1] { moduleCount }, startColor, new int[1][][] { patterns }, stopPattern, countLastElement, usePairs);
	}

	public EdgeTracer(IRegionSet map, int[] elementCounts, int[] moduleCounts, bool startColor, int[][][] patterns, int stopPattern, bool countLastElement, bool usePairs)
	{
		Initialize(map, elementCounts, moduleCounts, startColor, patterns, stopPattern, countLastElement, usePairs);
	}

	private void Initialize(IRegionSet map, int[] elementCounts, int[] moduleCounts, bool startColor, int[][][] patterns, int stopPattern, bool countLastElement, bool usePairs)
	{
		Map = map;
		this.elementCounts = elementCounts;
		this.moduleCounts = moduleCounts;
		this.startColor = startColor;
		this.patterns = patterns;
		this.stopPattern = stopPattern;
		this.countLastElement = countLastElement;
		this.usePairs = usePairs;
		if (!usePairs)
		{
			return;
		}
		// Each template also gets a cyclic table of adjacent-element sums, so widths 1,1,2 become
		// 2,3,3; measured widths are summed the same way in MatchNextElement.
		pairPatterns = new int[this.patterns.Length][][];
		for (int i = 0; i < this.patterns.Length; i++)
		{
			int[][] array = this.patterns[i];
			int[][] array2 = (pairPatterns[i] = new int[array.Length][]);
			for (int j = 0; j < array.Length; j++)
			{
				int[] array3 = array[j];
				int[] array4 = (array2[j] = new int[array3.Length]);
				for (int k = 0; k < array3.Length; k++)
				{
					array4[k] = array3[k] + array3[(k + 1) % array3.Length];
				}
			}
		}
	}

	/// <summary>
	/// num = 0.5 + position/2 places the scan line p..p2 at blend num from the top toward the
	/// bottom edge and startTarget..endTarget at the mirrored blend; position 0 puts both on the
	/// midline, so each sample covers a single point.
	/// </summary>
	public int[] FindPath(Quad region, float size, float position)
	{
		quad = region;
		initialModuleSize = size;
		moduleSize = size;
		float num = 0.5f + position / 2f;
		startTarget = region.TopLeft * num + region.BottomLeft * (1f - num);
		endTarget = region.TopRight * num + region.BottomRight * (1f - num);
		FloatPoint p = region.TopLeft * (1f - num) + region.BottomLeft * num;
		FloatPoint p2 = region.TopRight * (1f - num) + region.BottomRight * num;
		LineStepper stepper = new LineStepper((GridPoint)p, (GridPoint)p2);
		// Scan lines longer than 1.2 times the map width return null before any sampling.
		if (stepper.Remaining > Map.Width * 6 / 5)
		{
			return null;
		}
		lineLength = stepper.Remaining;
		// One entry per grid point; if the walk leaves the map early, the rest stay 0.
		float[] array = new float[stepper.Remaining + 1];
		int num2 = 0;
		// Leading points whose color differs from startColor are stored as 1 without sampling.
		while (!stepper.IsDone() && Map.Overlaps(stepper.Current) != startColor)
		{
			array[num2++] = 1f;
			stepper.Advance();
		}
		while (!stepper.IsDone() && Map.Contains(stepper.Current))
		{
			// num3 falls from 1 to 0 along the line, so each sample runs from the current point
			// toward the matching point of the target line.
			float num3 = stepper.Remaining / lineLength;
			GridPoint target = (GridPoint)(startTarget * num3 + endTarget * (1f - num3));
			array[num2++] = SampleColor(new LineStepper(stepper.Current, target));
			stepper.Advance();
		}
		// The decode that absorbs thin runs goes first; only if it fails is every color change
		// taken as a run boundary.
		int[] array2 = DecodeRuns(array, tolerant: true);
		if (array2 == null)
		{
			array2 = DecodeRuns(array, tolerant: false);
		}
		return array2;
	}

	/// <summary>
	/// For each threshold, restarts from the first value with the initial module size and matches
	/// elements until one fails, the values run out, or the stop pattern appears as a later
	/// element. The first threshold that completes wins, both failing gives null, and the quad's
	/// score is the mean element score.
	/// </summary>
	private int[] DecodeRuns(float[] values, bool tolerant)
	{
		bool flag = false;
		float num = 0f;
		System.Collections.Generic.LinkedList<int> linkedList = new System.Collections.Generic.LinkedList<int>();
		float[] array = thresholds;
		for (int i = 0; i < array.Length; i++)
		{
			float num2 = array[i];
			int j = 0;
			moduleSize = initialModuleSize;
			linkedList.Clear();
			num = 0f;
			flag = false;
			while (j < values.Length && !flag)
			{
				int num3 = MatchNextElement(values, ref j, linkedList, num2, tolerant, out var score);
				if (num3 == -1)
				{
					flag = true;
					break;
				}
				linkedList.AddLast(num3);
				num += score;
				if (linkedList.Count > 1 && num3 == stopPattern)
				{
					break;
				}
			}
			if (!flag)
			{
				break;
			}
		}
		if (flag)
		{
			return null;
		}
		quad.Score = num / linkedList.Count;
		int[] array2 = new int[linkedList.Count];
		linkedList.CopyTo(array2, 0);
		return array2;
	}

	private int MatchNextElement(float[] values, ref int position, System.Collections.Generic.LinkedList<int> matched, float threshold, bool tolerant, out float score)
	{
		score = 0f;
		// The first elements take their run and module counts from their own slot; every later
		// element reuses the last slot.
		int index = ((matched.Count < elementCounts.Length) ? matched.Count : (elementCounts.Length - 1));
		int k = elementCounts[index];
		int num7 = moduleCounts[index];
		int[] array = new int[k];
		float[] array2 = new float[k];
		bool flag = true;
		bool flag2 = false;
		int l = 0;
		int m = 0;
		int n = 0;
		float num8 = 0f;
		// Minimum rise or fall, 70% of the threshold, for a mid-range value to count as a peak or
		// valley.
		float num9 = threshold * 0.7f;
		while (position < values.Length && m < k)
		{
			float num10 = values[position];
			bool flag3 = num10 > 0.5f;
			bool flag4 = false;
			if (num10 > 1f - threshold)
			{
				flag3 = true;
				flag4 = true;
			}
			else if (num10 < threshold)
			{
				flag3 = false;
				flag4 = true;
			}
			else if (position > 0 && position < values.Length - 1)
			{
				float num11 = num10 - values[position - 1];
				float num12 = num10 - values[position + 1];
				// At a local maximum the slopes are followed outward to their bottoms, and the
				// value is forced true only if it stands more than num9 above both; otherwise the
				// 0.5 split holds.
				if (num11 > 0f && num12 > 0f)
				{
					int num13 = position - 1;
					while (num13 > 0 && values[num13] > values[num13 - 1])
					{
						num13--;
					}
					int num14 = position + 1;
					while (num14 < values.Length - 1 && values[num14] > values[num14 + 1])
					{
						num14++;
					}
					num11 = num10 - values[num13];
					num12 = num10 - values[num14];
					if (num11 > num9 && num12 > num9)
					{
						flag3 = true;
					}
				}
				else if (num11 < 0f && num12 < 0f)
				{
					// Mirror case: a local minimum is forced false when it lies more than num9
					// below both sides.
					int num13 = position - 1;
					while (num13 > 0 && values[num13] < values[num13 - 1])
					{
						num13--;
					}
					int num14 = position + 1;
					while (num14 < values.Length - 1 && values[num14] < values[num14 + 1])
					{
						num14++;
					}
					num11 = num10 - values[num13];
					num12 = num10 - values[num14];
					if (num11 < 0f - num9 && num12 < 0f - num9)
					{
						flag3 = false;
					}
				}
			}
			// Confidence in the chosen color; runs sum this in place of a plain point count.
			float num15 = (flag3 ? num10 : (1f - num10));
			if (flag3 == flag)
			{
				l++;
				num8 += num15;
				n++;
				position++;
				flag2 |= flag4;
				continue;
			}
			// A color change closes the run unless tolerant decoding sees a run no longer than
			// moduleSize/3.8; with moduleSize 8 the limit is 2, so runs of 1 or 2 points are
			// merged back.
			if (m == 0 || !tolerant || (tolerant && l > (int)(moduleSize / 3.8f)))
			{
				array2[m] = num8;
				array[m++] = l;
				flag = !flag;
				l = 1;
				num8 = num15;
				flag2 = flag4;
				// When this closed the element's last run, the point is not consumed and starts
				// the next element.
				if (m < k)
				{
					n++;
					position++;
				}
				continue;
			}
			// Merge: the previous run is reopened, takes the short run plus the current point, and
			// the color flips back to that run's color.
			m--;
			l = array[m] + l + 1;
			num8 = array2[m] + num8 + num15;
			n++;
			position++;
			flag = !flag;
		}
		// A run still open when the values end counts as the element's last run.
		if (l > 0 && m < k)
		{
			array2[m] = num8;
			array[m++] = l;
		}
		if (m < k)
		{
			return -1;
		}
		// Module size is points consumed over the module count; without countLastElement the last
		// run is left out of both, so n = 36 with a 6-point last run and 11 modules gives 30/10 =
		// 3.
		float num16 = (countLastElement ? (n / (float)num7) : ((n - array[k - 1]) / (float)(num7 - 1)));
		// The estimate is checked against the running size with VectorMath.IsWithin at tolerance
		// 0.15, and the accepted value becomes the size for the next element, letting the scale
		// drift along the line.
		if (!VectorMath.IsWithin(num16 / moduleSize, 1f, 0.15f))
		{
			return -1;
		}
		moduleSize = num16;
		float[] array3 = new float[k];
		float[] array4 = new float[k];
		// Runs become confidence-weighted widths in modules, then cyclic sums of neighbouring
		// widths matching the pair tables.
		for (int num17 = 0; num17 < array.Length; num17++)
		{
			array4[num17] = array2[num17] / num16;
		}
		for (int num18 = 0; num18 < array.Length; num18++)
		{
			array3[num18] = array4[num18] + array4[(num18 + 1) % k];
		}
		float bestFit;
		if (!usePairs)
		{
			bool flipped;
			return PatternMatcher.FindBestTemplate(NoScore, array3, usePairs ? pairPatterns[index] : patterns[index], usePairs, countLastElement, out bestFit, out score, out flipped);
		}
		// Both the single widths and the paired sums go to PatternMatcher against the element's
		// template tables.
		return PatternMatcher.FindBestTemplatePair(array4, array3, patterns[index], pairPatterns[index], countLastElement, out bestFit, out score);
	}

	/// <summary>
	/// Keeps two tallies along the sample line: num for points where Map.Overlaps holds, num2 for
	/// points where it does not. A point of the other color still adds 0.3 if its right or left
	/// neighbour has the tallied color, and num3/num4 stop the next point from using the opposite
	/// side. The larger tally wins. Example: one clear point with a set right neighbour gives num
	/// 0.3 and num2 1, so 0 for module size above 2, otherwise about 0.23.
	/// </summary>
	private float SampleColor(LineStepper stepper)
	{
		float num = 0f;
		float num2 = 0f;
		int num5 = stepper.Remaining + 1;
		int num3 = 0;
		int num4 = 0;
		while (!stepper.IsDone() && Map.Contains(stepper.Current))
		{
			GridPoint point = stepper.Current;
			if (Map.Overlaps(point))
			{
				num3 = 0;
				num += 1f;
			}
			else
			{
				point.X++;
				if (num3 != -1 && Map.Overlaps(point))
				{
					num3 = 1;
					num += 0.3f;
				}
				else
				{
					point.X -= 2;
					if (num3 != 1 && Map.Overlaps(point))
					{
						num3 = -1;
						num += 0.3f;
					}
					else
					{
						num3 = 0;
					}
				}
			}
			point = stepper.Current;
			if (!Map.Overlaps(point))
			{
				num4 = 0;
				num2 += 1f;
			}
			else
			{
				point.X++;
				if (num4 != -1 && !Map.Overlaps(point))
				{
					num4 = 1;
					num2 += 0.3f;
				}
				else
				{
					point.X -= 2;
					if (num4 != 1 && !Map.Overlaps(point))
					{
						num4 = -1;
						num2 += 0.3f;
					}
					else
					{
						num4 = 0;
					}
				}
			}
			stepper.Advance();
		}
		// num5 is fixed before the walk, so stopping early at the map edge lowers the tallies but
		// not this divisor.
		if (initialModuleSize > 2f)
		{
			if (num > num2)
			{
				return num / num5;
			}
			return 1f - num2 / num5;
		}
		if (num > num2)
		{
			return num / (num + num2);
		}
		return 1f - num2 / (num + num2);
	}
}
